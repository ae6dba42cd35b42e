using System;

namespace VELLATIA.Adapters
{
    /// <summary>
    /// Runs actions on the UI thread and names threads; the Android part implements it.
    /// </summary>
    public interface IDispatcherAdapter
    {
        void Invoke(Action action);
        void NameCurrentThread(string name);
        string GetCurrentThreadName();
    }
}
