/*
 * Runs actions on the Android UI thread through Activity.RunOnUiThread and sets or reads the name
 * of the current managed thread.
 */
using System;

using System.Threading;

using Android.App;

namespace VELLATIA.Adapters.Android
{
    public class DispatcherAdapter : IDispatcherAdapter
    {
        private readonly Activity _activity;

        public DispatcherAdapter()
        {
            // The activity is constructed directly here and used only for its RunOnUiThread call.
            _activity = new Activity();
        }

        public void Invoke(Action action)
        {
            _activity.RunOnUiThread(action);
        }

        public void NameCurrentThread(string name)
        {
            Thread.CurrentThread.Name = name;
        }

        public string GetCurrentThreadName()
        {
            return Thread.CurrentThread.Name;
        }
    }
}
