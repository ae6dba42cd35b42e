/*
 * Returns a new ThreadAdapter or DispatcherTimerAdapter on each call; no instance is cached.
 */
namespace VELLATIA.Adapters.Android
{
    public class InstanceFactory : IInstanceFactory
    {
        public IThreadAdapter GetThread()
        {
            return new ThreadAdapter();
        }

        public IDispacherTimerAdapter GetDispatcherTimer()
        {
            return new DispatcherTimerAdapter();
        }
    }
}
