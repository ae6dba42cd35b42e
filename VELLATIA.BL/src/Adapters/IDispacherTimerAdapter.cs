using System;

namespace VELLATIA.Adapters
{
    /// <summary>
    /// A timer whose Tick is raised on the UI thread.
    /// </summary>
    public interface IDispacherTimerAdapter
    {
        TimeSpan Interval { get; set; }
        bool IsEnabled { get; }
        event EventHandler Tick;
        void Start();
        void Stop();
    }
}
