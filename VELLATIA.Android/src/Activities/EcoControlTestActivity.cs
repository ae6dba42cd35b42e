/*
 * Drives an EcoDrivingControl by hand from a seek bar and four buttons. Moving the seek bar sets
 * the RPM value, and the four buttons are handled by one OnTouch method that raises a flag while a
 * finger is down and clears it on release. The engine-braking and idle buttons also share one
 * one-second timer: pressing either resets its counter, subscribes the tick handler and starts the
 * timer, and releasing stops the timer, unsubscribes the handler and resets the counter. The timer
 * is created in OnCreate but stays stopped until one of those buttons is pressed.
 */
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using VELLATIA.Adapters;
using VELLATIA.Adapters.Android;
using static VELLATIA.Adapters.Android.NavigationService;
using VELLATIA.Android.UILogic.CustomComponents;
using GalaSoft.MvvmLight.Ioc;
using View = Android.Views.View;

namespace VELLATIA.Android.Activities
{
    [Activity]
    public class EcoControlTestActivity : ActivityBaseEx, SeekBar.IOnSeekBarChangeListener, View.IOnTouchListener
    {
        private EcoDrivingControl _ecoDrivingControl;
        private Button _buttonBreak, _buttonIdle;
        private DispatcherTimerAdapter _timer;
        private Button _buttonVBreak;
        private Button _buttonVAcc;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            SetContentView(Resource.Layout.ExampleEcoControl);

            _ecoDrivingControl = FindViewById<EcoDrivingControl>(Resource.Id.ecoView);
            var seekBarRpm = FindViewById<SeekBar>(Resource.Id.seekBarRpm);
            _buttonBreak = FindViewById<Button>(Resource.Id.buttonBreak);
            _buttonIdle = FindViewById<Button>(Resource.Id.buttonIdle);
            _buttonVBreak = FindViewById<Button>(Resource.Id.buttonVBreak);
            _buttonVAcc = FindViewById<Button>(Resource.Id.buttonVAcc);

            _buttonBreak.SetOnTouchListener(this);
            _buttonIdle.SetOnTouchListener(this);
            _buttonVAcc.SetOnTouchListener(this);
            _buttonVBreak.SetOnTouchListener(this);

            seekBarRpm.SetOnSeekBarChangeListener(this);

            // Interval of 1000 ms, so while a button is held each counter grows by about one per
            // second.
            _timer = new DispatcherTimerAdapter() {Interval = System.TimeSpan.FromMilliseconds(1000)};
            SimpleIoc.Default.GetInstance<INavigationService>().SetPageActivity(typeof(EcoControlTestActivity),this);
        }

        /// <summary>
        /// Each tick increments both counters, no matter which button started the timer.
        /// </summary>
        private void TimerOnTick(object sender, System.EventArgs eventArgs)
        {
            _ecoDrivingControl.IdleTimerValue++;
            _ecoDrivingControl.EngineBreakingTimerValue++;
        }

        /// <summary>
        /// Progress is scaled by 50, so progress 40 gives RpmValue 2000 and the text "2000";
        /// progress 0 gives 0.
        /// </summary>
        public void OnProgressChanged(SeekBar seekBar, int progress, bool fromUser)
        {
            _ecoDrivingControl.RpmValue = progress*50;
            _ecoDrivingControl.StringedRpmValue = (progress*50).ToString();
        }

        /// <summary>
        /// Required by SeekBar.IOnSeekBarChangeListener; only progress changes are used here.
        /// </summary>
        public void OnStartTrackingTouch(SeekBar seekBar)
        {
            
        }

        public void OnStopTrackingTouch(SeekBar seekBar)
        {
            
        }

        /// <summary>
        /// Only Down and Up change anything; other actions such as Move pass through untouched.
        /// </summary>
        public bool OnTouch
            (View v, MotionEvent e)
        {
            if (v == _buttonBreak)
            {
                if (e.Action == MotionEventActions.Down)
                {
                    if (!_ecoDrivingControl.EngineBreakingEnabled)//prvy tap
                    {
                        // The counter restarts at zero on each press, so holding the button for
                        // three ticks leaves it at 3.
                        _ecoDrivingControl.EngineBreakingTimerValue = 0;
                        _timer.Tick += TimerOnTick;
                        _timer.Start();
                        _ecoDrivingControl.EngineBreakingEnabled = true;
                    }
                }
                else if (e.Action == MotionEventActions.Up)
                {
                    if (_ecoDrivingControl.EngineBreakingEnabled)//repeated call
                    {
                        // Stopping and unsubscribing before the reset keeps a pending tick from
                        // raising the counter again after it was zeroed.
                        _timer.Stop();
                        _timer.Tick -= TimerOnTick;
                        _ecoDrivingControl.EngineBreakingTimerValue = 0;
                        _ecoDrivingControl.EngineBreakingEnabled = false;
                    }
                }
            }
            else if (v == _buttonIdle)
            {
                if (e.Action == MotionEventActions.Down)
                {
                    if (!_ecoDrivingControl.IdleEnabled)//prvy tap
                    {
                        _ecoDrivingControl.IdleTimerValue = 0;
                        _timer.Tick += TimerOnTick;
                        _timer.Start();
                        _ecoDrivingControl.IdleEnabled = true;
                    }
                }
                else if (e.Action == MotionEventActions.Up)
                {
                    if (_ecoDrivingControl.IdleEnabled) //repeated call
                    {
                        _timer.Stop();
                        _timer.Tick -= TimerOnTick;
                        _ecoDrivingControl.IdleTimerValue = 0;
                        _ecoDrivingControl.IdleEnabled = false;
                    }
                }
            }
            else if (v == _buttonVAcc)
            {
                // The sudden-acceleration and sudden-braking buttons only toggle a flag; they do
                // not use the timer or any counter.
                if (e.Action == MotionEventActions.Down)
                {
                    if (!_ecoDrivingControl.SuddenAcceletrationEnabled)//prvy tap
                    {
                        _ecoDrivingControl.SuddenAcceletrationEnabled = true;
                    }
                }
                else if (e.Action == MotionEventActions.Up)
                {
                    if (_ecoDrivingControl.SuddenAcceletrationEnabled) //repeated call
                    {
                        _ecoDrivingControl.SuddenAcceletrationEnabled = false;
                    }
                }
            }
            else if (v == _buttonVBreak)
            {
                if (e.Action == MotionEventActions.Down)
                {
                    if (!_ecoDrivingControl.SuddenBreakingEnabled)//prvy tap
                    {
                        _ecoDrivingControl.SuddenBreakingEnabled = true;
                    }
                }
                else if (e.Action == MotionEventActions.Up)
                {
                    if (_ecoDrivingControl.SuddenBreakingEnabled) //repeated call
                    {
                        _ecoDrivingControl.SuddenBreakingEnabled = false;
                    }
                }
            }

            // Returning true consumes every touch on these four buttons, so the buttons' own touch
            // handling does not run.
            return true;
        }
    }
}
