/*
 * Runs one action on a dedicated thread and marshals work onto the UI thread through a dispatcher
 * resolved from the IoC container at construction. Initalize must be called before Start or
 * ThreadState, since both use _thread. Calling Initalize again first waits for the previous thread
 * to end, then builds a new one.
 */
using System;
using System.ComponentModel;
using System.Threading;
using GalaSoft.MvvmLight.Ioc;

namespace VELLATIA.Adapters.Android
{
    public class ThreadAdapter : IThreadAdapter
    {
        private readonly IDispatcherAdapter _dispatcherAdapter;
        private Thread _thread;
        private EventHandler _propertyChanged;

        public string ThreadState => _thread.ThreadState.ToString();

        public ThreadAdapter()
        {
            _dispatcherAdapter = SimpleIoc.Default.GetInstance<IDispatcherAdapter>();
        }

        public void Start()
        {
            _thread.Start();
        }

        public void Initalize(Action target)
        {
            if (_thread != null)
            {
                // Join blocks the caller until the earlier thread ends, and throws
                // ThreadStateException if that thread was never started.
                _thread.Join();
            }

            // The thread is only created here; it begins running when Start is called.
            _thread = new Thread(target.Invoke);
        }

        public EventHandler PropertyChanged
        {
            get { return _propertyChanged; }
            set { _propertyChanged = value; }
        }

        public void UiNotifyPropertyChanged(string propertyName)
        {
            // Raises PropertyChangedEventArgs on the UI thread and throws if no handler has been
            // set.
            _dispatcherAdapter.Invoke(() => { _propertyChanged(null, new PropertyChangedEventArgs(propertyName)); });
        }

        public void RunInUIThread(Action action)
        {
            // Runs the action through the dispatcher, so it executes on the UI thread as the
            // dispatcher schedules it.
            _dispatcherAdapter.Invoke(action);
        }

        public void Stop()
        {
            try
            {
                _thread.Abort();
            }
            catch (Exception)
            {
                //ignore
            }
        }

        public void Sleep(int milliseconds)
        {
            // Blocks whichever thread calls it, not the managed thread.
            Thread.Sleep(milliseconds);

        }
    }
}
