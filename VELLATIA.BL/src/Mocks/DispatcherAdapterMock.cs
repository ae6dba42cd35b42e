/*
 * Implements IDispatcherAdapter by running each action passed to Invoke at once on the caller's
 * thread, with no queueing or thread switch.
 */
using System;
using VELLATIA.Adapters;

namespace VELLATIA.BL.Mocks
{
    public class DispatcherAdapterMock : IDispatcherAdapter
    {
        public string GetCurrentThreadName()
        {
            throw new NotImplementedException();
        }

        public void Invoke(Action action)
        {
            // The action's own exceptions reach the caller directly.
            action.Invoke();
        }

        public void NameCurrentThread(string name)
        {
            throw new NotImplementedException();
        }
    }
}
