/*
 * Turns a System.Threading.Timer into a dispatcher-style timer: each timer callback is handed to
 * IDispatcherAdapter.Invoke, which raises Tick with a null sender. Stop disposes the running timer
 * and builds a fresh idle one, so Start and Stop can alternate.
 */
using System;

using VELLATIA.Models;
using GalaSoft.MvvmLight.Ioc;

namespace VELLATIA.Adapters.Android
{
    public class DispatcherTimerAdapter : IDispacherTimerAdapter
    {
        private System.Threading.Timer _timer;

        private bool _isEnabled;

        private System.TimeSpan _interval;

        public TimeSpan Interval
        {
            get
            {
                return _interval;
            }
            set
            {
                _interval = value;
            }
        }

        public bool IsEnabled
        {
            get
            {
                return _isEnabled;
            }
        }

        public event EventHandler Tick;

        private readonly IDispatcherAdapter _dispatcherAdapter;

        public DispatcherTimerAdapter()
        {
            // The dispatcher must be registered in SimpleIoc before this timer is constructed.
            _dispatcherAdapter = SimpleIoc.Default.GetInstance<IDispatcherAdapter>();
            InitializeTimer();
        }

        public void Start()
        {
            // A zero due time fires the first Tick at once and then one every Interval; changing
            // Interval later has no effect until the next Start.
            _timer.Change(TimeSpan.Zero, _interval);
            _isEnabled = true;
        }

        public void Stop()
        {
            var timer = _timer;
            _isEnabled = false;
            _dispatcherAdapter.Invoke(delegate
            {
                timer.Dispose();
            });
            InitializeTimer();
        }

        private void InitializeTimer()
        {
            // The callback-only constructor sets an infinite due time and period, so a new timer
            // stays silent until Start.
            _timer = new System.Threading.Timer((state) =>
            {
                _dispatcherAdapter.Invoke(delegate
                {
                    if (Tick != null)
                        Tick(null, EventArgs.Empty);
                });
            });
        }
    }
}
