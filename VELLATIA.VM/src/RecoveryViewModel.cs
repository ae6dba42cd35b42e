/*
 * Drives a password-recovery screen. Next checks the entered email locally, then asks the
 * authorization provider for a reset and reports the outcome in a way that depends on the
 * platform. On WP8, success switches SelectedPage to 1, and SuccessNext later goes back and resets
 * it to 0. Other platforms except iPhone navigate to a success page. On iPhone the outcome is
 * stored in volatile fields and acted on only when the view calls NotifyIOSOverlayDidHide after
 * the recovery overlay has hidden.
 */
using System;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using VELLATIA.BL.Static;
using VELLATIA.BL.Interfaces;
using VELLATIA.Models.CustomExceptions;
using VELLATIA.BL.Validators;
using static VELLATIA.BL.Static.StaticClasses;
using System.Threading.Tasks;
using VELLATIA.Models;
using VELLATIA.LocalizedResources.Resources;

namespace VELLATIA.VM
{
    public class RecoveryViewModel : ViewModelBase
    {

        #region Private Parameters

        private readonly IUserAuthorizationProvider _userAuthorizationProvider;
        private string _email;
        private bool _nextButtonEnabled;
        private bool _recoveringOverlayVisible;
        private int _selectedPage;
        /// <summary>
        /// These hold an iPhone outcome between NextExecute and NotifyIOSOverlayDidHide. They are
        /// volatile so that a write is visible to whichever thread later reads it.
        /// </summary>
        private volatile string _iosMessageBoxString;
        private volatile bool _iosNeedsMessageBox;
        private volatile bool _iosSuccessfulRecovery;

        #endregion

        #region Constructors

        public RecoveryViewModel(IUserAuthorizationProvider userAuthorizationProvider)
        {
            _userAuthorizationProvider = userAuthorizationProvider;
        }

        #endregion

        #region Public Properties

        public string Email
        {
            get
            {
                return _email;
            }
            set
            {
                _email = value;
                RaisePropertyChanged(() => Email);
                // Next stays disabled for a null or empty email, so clearing the text box disables
                // the button.
                UpdateNextButtonEnabled();
            }
        }

        public bool NextButtonEnabled
        {
            get
            {
                return _nextButtonEnabled;
            }
            set
            {
                _nextButtonEnabled = value;
                RaisePropertyChanged(() => NextButtonEnabled);
            }
        }

        public bool RecoveringOverlayVisible
        {
            get
            {
                return _recoveringOverlayVisible;
            }
            set
            {
                _recoveringOverlayVisible = value;
                RaisePropertyChanged(() => RecoveringOverlayVisible);
            }
        }

        public int SelectedPage
        {
            get
            {
                return _selectedPage;
            }
            set
            {
                _selectedPage = value;
                RaisePropertyChanged(() => SelectedPage);
            }
        }

        #endregion

        #region Public Methods

        public void NavigatedTo()
        {
            // Clearing Email on each visit also disables Next, through the Email setter.
            Email = "";
        }

        #endregion

        #region Commands

        public RelayCommand Next
        {
            get
            {
                return new RelayCommand(NextExecute);
            }
        }

        public RelayCommand SuccessNext
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // Pops one backstack entry before GoBack. On WP8 it then puts SelectedPage
                    // back to 0, which undoes the switch to 1 made on success.
                    Navigation.PopFromBackstack();
                    Navigation.GoBack();
                    if (GlobalVariables.CurrentPlatform == MobilePlatform.WP8)
                    {
                        SelectedPage = 0;
                    }
                });
            }
        }

        private async void NextExecute()
        {
            // Mail pattern validation
            string result = "";

            try
            {
                // The constructor is used only for its check. An invalid address throws
                // ValidationException, and its message becomes result, which stops the request.
                new EmailValidator(Email);
            }
            catch (ValidationException e)
            {
                result = e.Message;
                Logger.Append("[RecoveryViewModel:NextExecute] Validation failed: " + e.Message, BL.Classes.LogLevel.Any);
            }

            // If mail is OK
            if (String.IsNullOrEmpty(result))
            {
                // Showing the overlay first lets UpdateNextButtonEnabled disable Next while the
                // request is awaited.
                RecoveringOverlayVisible = true;
                UpdateNextButtonEnabled();
                // An empty or null string means the reset succeeded. Any other text is treated as
                // the error to report.
                string recoveryResult = await _userAuthorizationProvider.RequestPasswordReset(Email);

                // if successfuly resetted
                if (String.IsNullOrEmpty(recoveryResult))
                {
                    if (GlobalVariables.CurrentPlatform == MobilePlatform.WP8)
                    {
                        SelectedPage = 1;
                    }
                    else if (GlobalVariables.CurrentPlatform == MobilePlatform.IPhone)
                    {
                        // On iPhone the overlay is hidden here, but navigation waits until
                        // NotifyIOSOverlayDidHide finds this flag.
                        _iosSuccessfulRecovery = true;
                        RecoveringOverlayVisible = false;
                    }
                    else
                    {
                        await RecoverySuccessAction();
                    }
                }
                else
                {
                    if (GlobalVariables.CurrentPlatform == MobilePlatform.IPhone)
                    {
                        _iosNeedsMessageBox = true;
                        _iosMessageBoxString = recoveryResult;
                        RecoveringOverlayVisible = false;
                    }
                    else
                    {
                        await RecoveryFailedAction(recoveryResult);
                    }
                }
            }
            else
            {
                // A validation failure returns early and leaves the overlay and button state
                // untouched.
                await MessageBox.Show(result, AppResources.MessageBoxInvalidCredentialsTitle);
                return;
            }
            // The iPhone branches have already hidden the overlay. Other platforms hide it only
            // after the success or failure handling has finished, and then Next is enabled again
            // if Email is still non-empty.
            if (GlobalVariables.CurrentPlatform != MobilePlatform.IPhone)
            {
                RecoveringOverlayVisible = false;
            }
            UpdateNextButtonEnabled();
        }

        public async Task NotifyIOSOverlayDidHide()
        {
            // Each flag is cleared before the await, so a second call during the dialog or
            // navigation does not repeat the action.
            if (_iosNeedsMessageBox)
            {
                _iosNeedsMessageBox = false;
                await RecoveryFailedAction(_iosMessageBoxString);
            }
            if (_iosSuccessfulRecovery)
            {
                _iosSuccessfulRecovery = false;
                await RecoverySuccessAction();
            }
        }

        /// <summary>
        /// Contains no await, so it completes as soon as Navigate returns.
        /// </summary>
        private async Task RecoverySuccessAction()
        {
            Navigation.Navigate(BL.Static.Resources.PageNames.RecoverySuccessPage);
        }

        private async Task RecoveryFailedAction(string result)
        {
            // result is compared with localized resource strings, so only an exact match picks one
            // of the specific dialogs. Any other text is shown as it is.
            if (result == AppResources.MessageBoxNoInternetConnectionPleaseEnsure)
            {
                if (GlobalVariables.CurrentPlatform == MobilePlatform.IPhone)
                {
                    await MessageBox.Show(AppResources.MessageBoxInternetConnectionContentText, AppResources.MessageBoxInternetConnectionTitle);
                }
                else
                {
                    // Outside iPhone the dialog offers Settings and Cancel labels. When the
                    // returned Button is 1, the system settings page is opened.
                    if ((await MessageBox.Show(AppResources.MessageBoxInternetConnectionTitle, 
                        AppResources.MessageBoxInternetConnectionContentText, 
                        AppResources.Settings, 
                        AppResources.AddVehiclePagePopupCancel)).Button == 1)
                    {
                        Navigation.NavigateToSettings(SystemPages.OverallSettings);
                    }
                }
            }
            else if(result == AppResources.MessageBoxAccountNotFoundTitle)
            {
                await MessageBox.Show(AppResources.MessageBoxAccountNotFoundContentText, AppResources.MessageBoxAccountNotFoundTitle);
            }
            else if (result == AppResources.MessageBoxEmailNotValid)
            {
                await MessageBox.Show(AppResources.MessageBoxInvalidCredentialsContentText, AppResources.MessageBoxInvalidCredentialsTitle);
            }
            else
            {
                await MessageBox.Show(result);
            }
        }

        public RelayCommand GoBackCommand
        {
            get
            {
                return new RelayCommand(()=>{
                    Navigation.GoBack();
                });
            }
        }

        #endregion

        #region Private Methods

        private void UpdateNextButtonEnabled()
        {
            NextButtonEnabled = !RecoveringOverlayVisible && !String.IsNullOrEmpty(Email);
        }

        #endregion

    }
}
