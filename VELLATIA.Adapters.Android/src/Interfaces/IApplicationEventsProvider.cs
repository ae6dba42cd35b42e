/*
 * Contract for receiving activity lifecycle, back and navigation callbacks, and for holding
 * handlers raised when the application launches, activates or goes to the background.
 */
using System;

namespace VELLATIA.Adapters.Android.Interfaces
{
    public interface IApplicationEventsProvider
    {
        EventHandler ApplicationLaunched { get; set; }
        EventHandler ApplicationActivated { get; set; }
        EventHandler ApplicationInBackground { get; set; }

        void HandleOnStart();
        void HandleOnStop();
        void HandleGoBack();
        void HandleOnWindowFocusChanged(bool hasFocus);
        void HandleOnNavigate();
    }
}
