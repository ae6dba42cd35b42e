/*
 * Turns Android activity lifecycle and navigation callbacks into three application-level events:
 * launched, activated and backgrounded. Each Handle method appends a string tag to a per-instance
 * list. HandleOnStop and HandleOnWindowFocusChanged then compare the tail of that list against
 * fixed patterns, raise the matching static handler shared by all instances, and clear the list.
 * HandleOnStart, HandleGoBack and HandleOnNavigate only record, so detection depends on the caller
 * reporting callbacks in the order the platform delivers them. A sequence that matches no pattern
 * keeps growing until a later pattern matches or HandleOnStop runs, because every HandleOnStop
 * branch clears the list.
 */
using System;
using System.Collections.Generic;
using VELLATIA.Adapters.Android.Interfaces;
using VELLATIA.BL.Classes;
using static VELLATIA.BL.Static.Resources;
using static VELLATIA.BL.Static.StaticClasses;

namespace VELLATIA.Adapters.Android
{
    /// <summary>
    /// Same tail matching as the B2C provider, but a return after Back exit raises
    /// ApplicationActivated, not a second launch.
    /// </summary>
    public class B2BApplicationEventsProvider : IApplicationEventsProvider
    {
        /// <summary>
        /// Tags are compared with string equality, so each constant's text must stay distinct from
        /// the others.
        /// </summary>
        private const string OnStart = "OnStart";
        private const string OnStop = "OnStop";
        private const string OnBackPressed = "OnBackPressed";
        private const string OnWindowFocusChangedTrue = "OnWindowFocusChangedTrue";
        private const string OnWindowFocusChangedFalse = "OnWindowFocusChangedFalse";
        private const string Navigating = "Navigating";

        /// <summary>
        /// Static, yet reset to true by every constructor, so a new instance makes the next match a
        /// first launch for all instances.
        /// </summary>
        private static bool _firstTimeLaunched;
        /// <summary>
        /// Holds the tags recorded since the last match or clear, oldest first. It belongs to this
        /// instance, while the launch flag and the handlers are shared.
        /// </summary>
        private readonly List<string> _eventsSequence;
        /// <summary>
        /// Static handlers are shared across instances; a setter on one replaces the handler for
        /// all.
        /// </summary>
        private static EventHandler _applicationLaunched;
        private static EventHandler _applicationActivated;
        private static EventHandler _applicationInBackground;

        /// <summary>
        /// Each instance starts with an empty sequence of its own.
        /// </summary>
        public B2BApplicationEventsProvider()
        {
            _eventsSequence = new List<string>();

            _firstTimeLaunched = true;
        }

        private string EventsSequenceString
        {
            // Rebuilt on every read for logging only, e.g. "OnStart, OnWindowFocusChangedTrue".
            get { return String.Join(", ", _eventsSequence.ToArray()); }
        }

        /// <summary>
        /// Assigning null silences the event, since every raise goes through ?.Invoke.
        /// </summary>
        public EventHandler ApplicationLaunched { get { return _applicationLaunched; } set { _applicationLaunched = value; } }

        public EventHandler ApplicationActivated { get { return _applicationActivated; } set { _applicationActivated = value; } }

        public EventHandler ApplicationInBackground { get { return _applicationInBackground; } set { _applicationInBackground = value; } }

        /// <summary>
        /// Only records the tag. Launch detection waits for the focus change that follows.
        /// </summary>
        public void HandleOnStart()
        {
            _eventsSequence.Add(OnStart);
            Logger.Append(EventsSequenceString, LogLevel.Exception);
        }

        public void HandleOnStop()
        {
            // HandleOnStop inspects the list without adding an OnStop tag first.
            var eventsCount = _eventsSequence.Count;

            // Checked before the two-event Back pattern so this longer tail is not taken as
            // backgrounding.
            if (eventsCount >= 4 && _eventsSequence[eventsCount - 4] == OnBackPressed &&
                _eventsSequence[eventsCount - 3] == OnStart && _eventsSequence[eventsCount - 2] == OnWindowFocusChangedTrue &&
                _eventsSequence[eventsCount - 1] == OnWindowFocusChangedFalse)
            {
                // Back, restart, focus gained and then lost before the stop is only logged and
                // cleared. No event is raised.
                Logger.Append("Back nie wychodzi z appki", LogLevel.Exception);
                ShowToast("Back nie wychodzi z appki");
                _eventsSequence.Clear();
            }
            else if (eventsCount >= 4 && _eventsSequence[eventsCount - 4] == OnStart && _eventsSequence[eventsCount - 3] == Navigating &&
                     _eventsSequence[eventsCount - 2] == OnStart && _eventsSequence[eventsCount - 1] == OnWindowFocusChangedTrue)
            {
                // Example: OnStart, Navigating, OnStart, OnWindowFocusChangedTrue at stop.
                // HandleOnWindowFocusChanged skipped this tail because it contains Navigating, so
                // the launch is raised here instead.
                if (_firstTimeLaunched)
                {
                    _applicationLaunched?.Invoke(this, new ApplicationLaunchedEventArgs() { FirstRun = true });
                    // Clearing the static flag makes later matches non-first for every instance
                    // until a constructor sets it again.
                    _firstTimeLaunched = false;
                    Logger.Append("Launched FirstTime", LogLevel.Exception);
                    ShowToast("Launched FirstTime");
                }
                else
                {
                    // On this path a repeat match is still reported as a launch with FirstRun
                    // false, whereas the focus path reports Activated.
                    _applicationLaunched?.Invoke(this, new ApplicationLaunchedEventArgs() { FirstRun = false });
                    Logger.Append("Launched not FirstTime", LogLevel.Exception);
                    ShowToast("Launched not FirstTime");
                }
                _eventsSequence.Clear();
            }
            else if (eventsCount >= 2 && _eventsSequence[eventsCount - 2] == OnBackPressed &&
                     _eventsSequence[eventsCount - 1] == OnWindowFocusChangedFalse)
            {
                // No state is kept for the Back exit, so the later return is judged only by the
                // static first-launch flag.
                _applicationInBackground?.Invoke(this, EventArgs.Empty);
                Logger.Append("Back wychodzi z appki", LogLevel.Exception);
                ShowToast("Back wychodzi z appki");
                _eventsSequence.Clear();
            }
            else if (eventsCount >= 1 && _eventsSequence[eventsCount - 1] == OnWindowFocusChangedFalse && !_eventsSequence.Contains(Navigating))
            {
                // Focus was lost with no Navigating anywhere in the list, e.g. a lone
                // OnWindowFocusChangedFalse left after a launch match cleared the list.
                _applicationInBackground?.Invoke(this, EventArgs.Empty);
                Logger.Append("Background", LogLevel.Exception);
                ShowToast("Background");
                _eventsSequence.Clear();
            }
            else if (_eventsSequence.Contains(Navigating))
            {
                // Any other list containing Navigating is discarded without raising an event.
                Logger.Append("Navigated, Do not clear", LogLevel.Exception);
                _eventsSequence.Clear();
                Logger.Append(EventsSequenceString, LogLevel.Exception);
            }
            else
            {
                // OnStop is left as the sole entry so a later focus loss can match the background
                // pattern.
                Logger.Append("Clear only", LogLevel.Exception);
                _eventsSequence.Clear();
                _eventsSequence.Add(OnStop);
                Logger.Append(EventsSequenceString, LogLevel.Exception);
            }
        }

        public void HandleGoBack()
        {
            // Only records the tag. While OnBackPressed is in the list it blocks every pattern in
            // HandleOnWindowFocusChanged, so only HandleOnStop can resolve it.
            _eventsSequence.Add(OnBackPressed);
            Logger.Append(EventsSequenceString, LogLevel.Exception);
        }

        public void HandleOnWindowFocusChanged(bool hasFocus)
        {
            if (hasFocus)
            {
                _eventsSequence.Add(OnWindowFocusChangedTrue);
                Logger.Append(EventsSequenceString, LogLevel.Exception);
            }
            else
            {
                _eventsSequence.Add(OnWindowFocusChangedFalse);
                Logger.Append(EventsSequenceString, LogLevel.Exception);
            }

            // Read after the append, so index eventsCount - 1 is the focus change just recorded.
            var eventsCount = _eventsSequence.Count;

            // Excludes lists holding Navigating or OnBackPressed, which HandleOnStop resolves.
            if (eventsCount >= 2 && _eventsSequence[eventsCount - 2] == OnStop && _eventsSequence[eventsCount - 1] == OnWindowFocusChangedFalse && !_eventsSequence.Contains(Navigating) && !_eventsSequence.Contains(OnBackPressed))
            {
                // Example: the "Clear only" branch left [OnStop]; a focus loss makes [OnStop,
                // OnWindowFocusChangedFalse], which is reported as background.
                _applicationInBackground?.Invoke(this, EventArgs.Empty);
                Logger.Append("Background", LogLevel.Exception);
                ShowToast("Background");
                _eventsSequence.Clear();
            }
            else if (eventsCount >= 2 && _eventsSequence[eventsCount - 2] == OnStart && _eventsSequence[eventsCount - 1] == OnWindowFocusChangedTrue && !_eventsSequence.Contains(Navigating) && !_eventsSequence.Contains(OnBackPressed))
            {
                // Example: [OnStart, OnWindowFocusChangedTrue] after construction raises a first
                // launch, and the same tail later raises Activated.
                if (_firstTimeLaunched)
                {
                    _applicationLaunched?.Invoke(this, new ApplicationLaunchedEventArgs() { FirstRun = true });
                    _firstTimeLaunched = false;
                    Logger.Append("Launched FirstTime", LogLevel.Exception);
                    ShowToast("Launched FirstTime");
                }
                else
                {
                    _applicationActivated?.Invoke(this, EventArgs.Empty);
                    Logger.Append("Activated", LogLevel.Exception);
                    ShowToast("Activated");
                }
                _eventsSequence.Clear();
            }
            else if (eventsCount >= 2 && _eventsSequence[eventsCount - 2] == OnWindowFocusChangedFalse && _eventsSequence[eventsCount - 1] == OnWindowFocusChangedTrue &&
                     !_eventsSequence.Contains(Navigating) && !_eventsSequence.Contains(OnBackPressed))
            {
                // Focus was lost and regained without a stop in between. This is only logged and
                // cleared, and no event is raised.
                Logger.Append("Long Hardware On&Off / Bar top  On&Off / Popup On&Off", LogLevel.Exception);
                ShowToast("Long Hardware On&Off / Bar top  On&Off / Popup On&Off");
                _eventsSequence.Clear();
            }
        }

        public void HandleOnNavigate()
        {
            // While Navigating is present, the focus handler cannot match until HandleOnStop
            // clears the list.
            _eventsSequence.Add(Navigating);
            Logger.Append(EventsSequenceString, LogLevel.Exception);
        }

        // For test purposes
        private void ShowToast(string content)
        {
        }

        /// <summary>
        /// Carries FirstRun to subscribers, who receive it typed as EventArgs because the class is
        /// private.
        /// </summary>
        private class ApplicationLaunchedEventArgs : EventArgs
        {
            public bool FirstRun { get; set; }
        }
    }
}
