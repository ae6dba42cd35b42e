namespace VELLATIA.Adapters
{
    /// <summary>
    /// Gives a new platform thread or timer on every call.
    /// </summary>
    public interface IInstanceFactory
    {
        IThreadAdapter GetThread();
        IDispacherTimerAdapter GetDispatcherTimer();
    }
}
