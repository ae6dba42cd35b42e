/*
 * Combines an RPM bar, two timer bars for engine idle and engine braking, and two indicator bars
 * for sudden acceleration and braking into one LinearLayout, and exposes their values as its own
 * properties. RPM values pass straight to the standard bar, which judges them against its
 * threshold line. Each timer setter first asks App.Locator's EcoDrivingControl view model for a
 * bar height. Changing one of the four enabled flags animates that bar's own look and then shares
 * out layout weight: the bar switched on grows to 28 while the other three shrink to 9, and
 * switching any flag off returns all four to 14. Initialize inflates the layout and finds the bars
 * before any property is touched, because every property reads or writes a child bar.
 */
using Android.Animation;
using Android.Content;
using Android.Content.Res;
using Android.Util;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using Java.Lang;
using System.Collections.Generic;

namespace VELLATIA.Android.UILogic.CustomComponents
{
    public class EcoDrivingControl : LinearLayout
    {
        /// <summary>
        /// References to the inflated child bars, set once in Initialize. Every property below goes
        /// through them, so none of those properties may be used before inflation.
        /// </summary>
        private EcoStandardBar _rpmBar;
        private EcoCounterBar _idleBar;
        private EcoCounterBar _engineBreakingBar;
        private EcoIndicatorBar _accelerationBar;
        private EcoIndicatorBar _breakingBar;


        /// <summary>
        /// The indicator bar keeps no enabled state of its own, so the two sudden-event flags live
        /// here. They are never read from XML and start false.
        /// </summary>
        private bool _suddenAcceletrationEnabled = false;
        private bool _suddenBreakingEnabled = false;

        /// <summary>
        /// Activation constructor used when the runtime wraps an existing Java peer. It does not
        /// call Initialize, so on this path the bar fields stay null.
        /// </summary>
        protected EcoDrivingControl(System.IntPtr javaReference, global::Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public EcoDrivingControl(Context context) : base(context)
        {
            Initialize(context, null);
        }

        public EcoDrivingControl(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Initialize(context, attrs);
        }

        public EcoDrivingControl(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            Initialize(context, attrs);
        }

        public EcoDrivingControl(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
        {
            Initialize(context, attrs);
        }


        private void Initialize(Context context, IAttributeSet attrs)
        {
            // Attaching to this view makes the inflated bars its children, which the FindViewById
            // calls below depend on.
            LayoutInflater.From(context).Inflate(Resource.Layout.EcoDrivingControl, this, true);

            _rpmBar = FindViewById<EcoStandardBar>(Resource.Id.eco_driving_control_rpm_bar);
            _idleBar = FindViewById<EcoCounterBar>(Resource.Id.eco_driving_control_idle_bar);
            _engineBreakingBar = FindViewById<EcoCounterBar>(Resource.Id.eco_driving_control_engine_breakign_bar);
            _accelerationBar = FindViewById<EcoIndicatorBar>(Resource.Id.eco_driving_control_sudden_acceleration_bar);
            _breakingBar = FindViewById<EcoIndicatorBar>(Resource.Id.eco_driving_control_sudden_breaking_bar);

            // With a null attribute set, as from the context-only constructor, only theme values
            // or the defaults passed below apply.
            TypedArray array = context.Theme.ObtainStyledAttributes(attrs, Resource.Styleable.EcoDrivingControl, 0, 0);

            try
            {
                // Values go through the properties so the bars animate to them. The optimum is set
                // before the RPM and average values so those are judged against the new threshold
                // line.
                RpmOptimumValue = array.GetFloat(Resource.Styleable.EcoDrivingControl_eco_driving_control_rpm_optimum, 0);
                RpmAverageValue = array.GetFloat(Resource.Styleable.EcoDrivingControl_eco_driving_control_rpm_average, 0);
                RpmValue = array.GetFloat(Resource.Styleable.EcoDrivingControl_eco_driving_control_rpm, 0);
                // GetString gives null when the attribute is absent, and that null then clears the
                // bar's value text.
                StringedRpmValue = array.GetString(Resource.Styleable.EcoDrivingControl_eco_driving_control_rpm_stringed);

                IdleTimerValue = array.GetFloat(Resource.Styleable.EcoDrivingControl_eco_driving_control_idle_timer, 0);
                EngineBreakingTimerValue = array.GetFloat(Resource.Styleable.EcoDrivingControl_eco_driving_control_engine_breaking_timer, 0);

                // The setters act only on a change, so whether these start an animation depends on
                // the state the counter bars report after their own setup.
                IdleEnabled = array.GetBoolean(Resource.Styleable.EcoDrivingControl_eco_driving_control_idle_enabled, false);
                EngineBreakingEnabled = array.GetBoolean(Resource.Styleable.EcoDrivingControl_eco_driving_control_engineBreaking_enabled, false);
            }
            finally
            {
                // Recycling in finally hands the TypedArray back even when a getter throws. The
                // array must not be read after this.
                array.Recycle();
            }
        }

        /// <summary>
        /// The optimum maps to the RPM bar's threshold line, and setting it makes that bar re-judge
        /// the stored RPM and average against the new line.
        /// </summary>
        public float RpmOptimumValue
        {
            get
            {
                return _rpmBar.AverageLineValue;
            }
            set
            {
                _rpmBar.AverageLineValue = value;
            }
        }

        public float RpmAverageValue
        {
            get
            {
                return _rpmBar.AverageValue;
            }
            set
            {
                _rpmBar.AverageValue = value;
            }
        }

        public float RpmValue
        {
            get
            {
                return _rpmBar.CurrentValue;
            }
            set
            {
                _rpmBar.CurrentValue = value;
            }
        }

        public string StringedRpmValue
        {
            get
            {
                return _rpmBar.StringedCurrentValue;
            }
            set
            {
                _rpmBar.StringedCurrentValue = value;
            }
        }

        public float IdleTimerValue
        {
            get
            {
                return _idleBar.TimerValue;
            }
            set
            {
                // The height comes from the view model for a fixed control height of 100 and the
                // EngineIdle action, and it is set before the timer. Reading the property returns
                // only the timer, not the height.
                _idleBar.BarHeight = App.Locator.EcoDrivingControl.GetEngineBarHeightByControlHeight(100, value, VELLATIA.VM.EngineBarAction.EngineIdle);
                _idleBar.TimerValue = value;
            }
        }

        public float EngineBreakingTimerValue
        {
            get
            {
                return _engineBreakingBar.TimerValue;
            }
            set
            {
                // Works like the idle timer but passes the EngineBraking action to the view model.
                _engineBreakingBar.BarHeight = App.Locator.EcoDrivingControl.GetEngineBarHeightByControlHeight(100, value, VELLATIA.VM.EngineBarAction.EngineBraking);
                _engineBreakingBar.TimerValue = value;
            }
        }


        public bool IdleEnabled
        {
            get
            {
                return _idleBar.BehaviourEnabled;
            }
            set
            {
                // Assigning the current value again does nothing, so repeated updates do not
                // restart the animations.
                if(value != _idleBar.BehaviourEnabled)
                {
                    _idleBar.BehaviourEnabled = value;
                    _idleBar.AnimateBehavoiur(value);

                    if (value)
                    {
                        // Worked weights: idle goes to 28 and the other three to 9 each, a total
                        // of 55. When no bar is active the total is 4 × 14 = 56.
                        AnimateBarActive(_idleBar, new List<RelativeLayout> { _engineBreakingBar, _accelerationBar, _breakingBar });
                    }
                    else
                    {
                        // Turning this flag off restores every bar to weight 14, even if another
                        // flag is still on.
                        AnimateBarsInactive(new List<RelativeLayout> { _idleBar, _engineBreakingBar, _accelerationBar, _breakingBar });
                    }
                }
            }
        }

        public bool EngineBreakingEnabled
        {
            get
            {
                return _engineBreakingBar.BehaviourEnabled;
            }
            set
            {
                if (value != _engineBreakingBar.BehaviourEnabled)
                {
                    _engineBreakingBar.BehaviourEnabled = value;
                    _engineBreakingBar.AnimateBehavoiur(value);

                    if (value)
                    {
                        AnimateBarActive(_engineBreakingBar, new List<RelativeLayout> { _idleBar, _accelerationBar, _breakingBar });
                    }
                    else
                    {
                        AnimateBarsInactive(new List<RelativeLayout> { _idleBar, _engineBreakingBar, _accelerationBar, _breakingBar });
                    }
                }
            }
        }

        public bool SuddenAcceletrationEnabled
        {
            get
            {
                return _suddenAcceletrationEnabled;
            }
            set
            {
                if (value != _suddenAcceletrationEnabled)
                {
                    _suddenAcceletrationEnabled = value;
                    // The indicator bar only animates here; the flag itself is tracked in the
                    // field above.
                    _accelerationBar.AnimateBehavoiur(value);

                    if (value)
                    {
                        AnimateBarActive(_accelerationBar, new List<RelativeLayout> { _idleBar, _engineBreakingBar, _breakingBar });
                    }
                    else
                    {
                        AnimateBarsInactive(new List<RelativeLayout> { _idleBar, _engineBreakingBar, _accelerationBar, _breakingBar });
                    }
                }
            }
        }

        public bool SuddenBreakingEnabled
        {
            get
            {
                return _suddenBreakingEnabled;
            }
            set
            {
                if (value != _suddenBreakingEnabled)
                {
                    _suddenBreakingEnabled = value;
                    _breakingBar.AnimateBehavoiur(value);

                    if (value)
                    {
                        AnimateBarActive(_breakingBar, new List<RelativeLayout> { _idleBar, _engineBreakingBar, _accelerationBar });
                    }
                    else
                    {
                        AnimateBarsInactive(new List<RelativeLayout> { _idleBar, _engineBreakingBar, _accelerationBar, _breakingBar });
                    }
                }
            }
        }

        /// <summary>
        /// Each WeightAnimation starts from the bar's present weight, read by casting its layout
        /// params to LinearLayout.LayoutParams. Each bar must therefore sit directly in a
        /// LinearLayout, or the cast throws. All animations run for 500 ms and start together.
        /// </summary>
        private void AnimateBarActive(RelativeLayout activeBar, List<RelativeLayout> barsToGetTighter)
        {
            foreach (RelativeLayout r in barsToGetTighter)
            {
                r.StartAnimation(new Animations.WeightAnimation(r, ((LayoutParams)r.LayoutParameters).Weight, 9) { Duration = 500 });
            }

            activeBar.StartAnimation(new Animations.WeightAnimation(activeBar, ((LayoutParams)activeBar.LayoutParameters).Weight, 28) { Duration = 500 });
        }

        /// <summary>
        /// Animates every given bar to weight 14 over 500 ms, starting from its present weight.
        /// </summary>
        private void AnimateBarsInactive(List<RelativeLayout> bars)
        {
            foreach(RelativeLayout r in bars)
            {
                r.StartAnimation(new Animations.WeightAnimation(r, ((LayoutParams)r.LayoutParameters).Weight, 14) { Duration = 500});
            }
        }
    }
}
