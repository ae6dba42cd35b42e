using System;
using VELLATIA.BL.Interfaces;
using VELLATIA.Models;
using VELLATIA.BL.Static;
using static VELLATIA.BL.Static.Resources;
using VELLATIA.Adapters;

namespace VELLATIA.BL.Classes
{
    /// <summary>
    /// Handles the loss of the connection to the attached Obd device.
    /// </summary>
    public class ObdDisconnectHandler : IAttachedDeviceDisconnectHandler
    {
        /// <summary>
        /// Volatile because the device loss and the app state change can be raised on different
        /// threads.
        /// </summary>
        private volatile bool _disconnectedWhileBackground;
        IAppFlowProvider _appFlowProvider;
        private IAttachedDeviceTransmission _attachedDevice;
        /// <summary>
        /// Indicates that the application was not able to reconnect and shows a specific disconnect-screen to the user.
        /// </summary>
        public bool DisconnectedWhileBackground { get { return _disconnectedWhileBackground; } }
        private readonly IDispatcherAdapter _dispatcherAdapter;

        /// <summary>
        /// Constructor of ObdDisconnectHandler.
        /// </summary>
        /// <param name="appFlowProvider">Object that provides access to the application via commands and indicates state change.</param>
        /// <param name="attachedDevice">Object representing attached physical device.</param>
        /// <param name="dispatcherAdapter">Object that can invoke actions on UI dispatcher thread.</param>
        public ObdDisconnectHandler(IAppFlowProvider appFlowProvider, IAttachedDeviceTransmission attachedDevice, IDispatcherAdapter dispatcherAdapter)
        {
            _appFlowProvider = appFlowProvider;
            _attachedDevice = attachedDevice;
            _dispatcherAdapter = dispatcherAdapter;

            // Both subscriptions are made here and never removed, so this handler stays attached
            // to the device and the app-flow provider for their lifetime.
            _attachedDevice.TransmissionLost += AttachedDeviceConnectionLost;
            _appFlowProvider.ApplicationStateChanged += AppFlowProvider_ApplicationStateChanged;
        }
        #region Eventhandler
        /// <summary>
        /// Eventhandler for attached connection that services given request to reconnect.
        /// </summary>
        /// <param name="sender">Expected attached-device sending this request.</param>
        /// <param name="e">Empty event arguments that are required for event.</param>
        private void AttachedDeviceConnectionLost(object sender, EventArgs e)
        {
            DisconnectedWithAttachedDevice();
        }

        /// <summary>
        /// Eventhandler for appFlowProvider that indicates that reconnect should be done if the app is returning to the foreground.
        /// </summary>
        /// <param name="sender">Expected appFlowProvider sending this request.</param>
        /// <param name="applicationState">Event arguments that indicate the new application state.</param>
        void AppFlowProvider_ApplicationStateChanged(object sender, ApplicationState applicationState)
        {
            if (_disconnectedWhileBackground)
            {
                // Either foreground state counts as a return from the background; the flag is
                // cleared before reconnecting so a second state change does not run Reconnect
                // again.
                if (applicationState == ApplicationState.Launched || applicationState == ApplicationState.BackToActive)
                {
                    _disconnectedWhileBackground = false;
                    Reconnect();
                }
            }
        }
        #endregion

        /// <summary>
        /// Reconnects the device after a disconnect.
        /// </summary>
        public void DisconnectedWithAttachedDevice()
        {
            // In the background only the collection is stopped and the flag set; the timestamp and
            // navigation are deferred to Reconnect once the app is in the foreground again.
            if (_appFlowProvider.ApplicationState == ApplicationState.Background)
            {
                // As it is not possible to reconnect in the background, we are stopping all obd transmission and are going to reconnect when the app returns to the foreground.
                _appFlowProvider.StopDataCollection();
                _disconnectedWhileBackground = true;
            }
            else
            {
                Reconnect();
            }
        }


        /// <summary>
        /// Reconnects to Obd AR2.
        /// </summary>
        async void Reconnect()
        {
            // Stores the moment of the loss before anything else, so it is recorded even when no
            // collection was running.
            StaticClasses.Settings.Write(SettingsKeys.ApplicationDisconnectedTimestamp, DateTime.Now);
            // The running state is read from the static AppFlowProvider member, not from the
            // injected instance that performs the stop.
            if (AppFlowProvider.CollectionRunning)
            {
                _appFlowProvider.StopDataCollection();
            }
            
            // Each platform resets navigation in its own way; only the matching branch runs.
            if (GlobalVariables.CurrentPlatform == MobilePlatform.IPhone)
            {
                // iOS calls currently do not work as awaited, so the code is executed oon UI thread without awaiting it.
                _dispatcherAdapter.Invoke(() => StaticClasses.Navigation.GoBackToController(PageNames.StartPage));
            }
            else if (GlobalVariables.CurrentPlatform == MobilePlatform.Android)
            {
                _dispatcherAdapter.Invoke(() =>
                {
                    // Pops pages one at a time until the start page is current; the CanGoBack
                    // check ends the loop on an empty back stack so it cannot spin forever.
                    while (
                    !StaticClasses.Navigation.GetCurrentPage().Equals(PageNames.StartPage) &&
                    StaticClasses.Navigation.CanGoBack)
                    {
                        // Animation is turned off before each step so the intermediate pages are
                        // not visibly animated while the stack unwinds.
                        StaticClasses.Navigation.DisableAnimationForNextNavigation();
                        StaticClasses.Navigation.GoBack();
                    }
                });
            }
            if (GlobalVariables.CurrentPlatform == MobilePlatform.WP8)
            {
                // On this platform navigation goes straight to the start page with a parameter,
                // instead of unwinding the back stack.
                StaticClasses.Navigation.NavigateUIThread(PageNames.StartPage,NavigationParameters.StartPageShouldDisplayLastUsedApplicationMode);
            }
        }
    }
}
