/*
 * Declares a worker-thread wrapper whose work is an Action given to Initalize; it can start, stop
 * and sleep, reports its state as a string, and can run actions on the UI thread.
 */
using System;

namespace VELLATIA.Adapters
{
    /// <summary>
    /// One platform worker thread.
    /// </summary>
    public interface IThreadAdapter
    {
        string ThreadState { get; }
        EventHandler PropertyChanged { get; set; }
        void Initalize(Action target);
        void Start();
        void Stop();
        void Sleep(int milliseconds);
        void RunInUIThread(Action action);
        void UiNotifyPropertyChanged(string propertyName);
    }
}
