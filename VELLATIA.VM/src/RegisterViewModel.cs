/*
 * View model for a registration form. It holds an email and two password fields and keeps Next
 * enabled only while all three are non-empty and no request is running. Next validates the input,
 * calls the authorization provider's Register, and treats an empty returned string as success and
 * any other string as an error message. On Android success flips SelectedPage to 1, on other
 * non-iPhone platforms it navigates to a success page, and errors become message boxes. On iPhone
 * the outcome is parked in volatile flags and acted on only when the view calls
 * NotifyIOSOverlayDidHide.
 */
using VELLATIA.BL.Static;
using static VELLATIA.BL.Static.Resources;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using System;
using System.Threading.Tasks;
using VELLATIA.Models.CustomExceptions;
using VELLATIA.Models;
using Static = VELLATIA.BL.Static;

namespace VELLATIA.VM
{
	public class RegisterViewModel : ViewModelBase
	{

		/// <summary>
		/// Register's returned text is compared against localized resource strings in
		/// RegisterFailedAction to choose which dialog to show.
		/// </summary>
		private readonly BL.Interfaces.IUserAuthorizationProvider  _userAuthorizationProvider;

		/* DATA PROPERTIES */
		#region
		private string _email;
		private string _password;
		private string _retypedPassword;
		private bool _nextButtonEnabled;
		private bool _registeringOverlayVisible;

		// Bound to TabPage to select the proper page shown
		private int _selectedPage;

		// Shared IOS state variables, sync with NotifyIOSOverlayDidHide
		private volatile string _iosMessageBoxString;
		/// <summary>
		/// NextCommand sets these instead of acting at once. NotifyIOSOverlayDidHide clears each
		/// one before running its action, so a repeated notification does nothing.
		/// </summary>
		private volatile bool _iosNeedsMessageBox;
		private volatile bool _iosSuccessfulRegister;
		#endregion


		public RegisterViewModel(BL.Interfaces.IUserAuthorizationProvider userAuthorizationProvider)
		{
			_userAuthorizationProvider = userAuthorizationProvider;
		}

		/// <summary>
		/// Each setter recomputes NextButtonEnabled, so after this reset the button is disabled.
		/// </summary>
		public void NavigatedTo()
		{
			Email = "";
			Password = "";
			RetypedPassword = "";

		}

		public string Email
		{
			get { return _email; }
			set
			{
				_email = value;
				RaisePropertyChanged(() => Email);
				// Every input change re-runs the enable check.
				UpdateNextButtonEnabled();
			}
		}

		public string Password
		{
			get { return _password; }
			set
			{
				_password = value;
				RaisePropertyChanged(() => Password);
				UpdateNextButtonEnabled();
			}
		}

		public string RetypedPassword
		{
			get { return _retypedPassword; }
			set
			{
				_retypedPassword = value;
				RaisePropertyChanged(() => RetypedPassword);
				UpdateNextButtonEnabled();
			}
		}
		public bool NextButtonEnabled
		{
			get { return _nextButtonEnabled; }
			set
			{
				_nextButtonEnabled = value;
				RaisePropertyChanged(() => NextButtonEnabled);
			}
		}

		public bool RegisteringOverlayVisible
		{
			get { return _registeringOverlayVisible; }
			set
			{
				_registeringOverlayVisible = value;
				RaisePropertyChanged(() => RegisteringOverlayVisible);
			}
		}

		public int SelectedPage
		{
			get { return _selectedPage; }
			set
			{
				_selectedPage = value;
				RaisePropertyChanged(() => SelectedPage);
			}
		}


		/// <summary>
		/// A fresh RelayCommand is built on each get and has no CanExecute, so blocking repeat
		/// presses depends on the view binding NextButtonEnabled.
		/// </summary>
		public RelayCommand Next
		{
			get
			{
				return new RelayCommand(NextCommand);
			}
		}

		private async void NextCommand()
		{
			string returnedMessage = "";
			// Do validation
			try
			{
				// The validator's constructor performs the checks. A failure surfaces as a
				// ValidationException whose message becomes returnedMessage.
				var v = new BL.Validators.DriverRegisterValidator(Email, Password, RetypedPassword);
			}
			catch (ValidationException exc)
			{
				returnedMessage = exc.Message;
                StaticClasses.Logger.Append("[RegisterViewModel:NextCommand] Validation failed: " + exc.Message, BL.Classes.LogLevel.WrongBehavior);
			}

			// If we didnt reach success, show warning and return (current state is pre-register)
			if (!String.IsNullOrEmpty(returnedMessage))
			{
				// The validator's password-mismatch message is swapped for dedicated content and
				// title texts. Any other message is shown as-is under the invalid-credentials
				// title.
				if (returnedMessage == LocalizedResources.Resources.AppResources.MessageBoxBothPasswordsMustMatch)
					await Static.StaticClasses.MessageBox.Show(LocalizedResources.Resources.AppResources.MessageBoxPasswordsMismatchContentText, LocalizedResources.Resources.AppResources.MessageBoxPasswordsMismatchTitle);
				else
					await Static.StaticClasses.MessageBox.Show(returnedMessage, LocalizedResources.Resources.AppResources.MessageBoxInvalidCredentialsTitle);

				return;
			}

			// Setting the overlay flag and then recomputing makes NextButtonEnabled false while
			// Register is awaited.
			RegisteringOverlayVisible = true;
			UpdateNextButtonEnabled();

			// Execute the register request
			string returnedString = await _userAuthorizationProvider.Register(Email, Password, RetypedPassword);

			// An error has occurred if returnedstring is not null or empty
			if (String.IsNullOrEmpty(returnedString))
			{
				// if phone, navigate to success page
				if (Static.GlobalVariables.CurrentPlatform == MobilePlatform.Android)
					SelectedPage = 1;
				else if (Static.GlobalVariables.CurrentPlatform == MobilePlatform.IPhone)
				{
					// On iPhone navigation waits until the overlay has hidden. Hiding it here is
					// what later triggers NotifyIOSOverlayDidHide.
					_iosSuccessfulRegister = true;
					RegisteringOverlayVisible = false;
				}
				else
					await RegisterSuccessAction();
			}
			else
			{
				if (Static.GlobalVariables.CurrentPlatform == MobilePlatform.IPhone)
				{
					_iosNeedsMessageBox = true;
					_iosMessageBoxString = returnedString;
					RegisteringOverlayVisible = false;
				}
				else
					await RegisterFailedAction(returnedString);
			}

			// Clear password fields
			Password = "";
			// With the passwords cleared, the recompute at the end leaves Next disabled on every
			// platform.
			RetypedPassword = "";

			// For android, wait till the overlay has been scheduled for hiding animation
			// For IOS, delayed to when the overlay is hidden
			if (Static.GlobalVariables.CurrentPlatform != MobilePlatform.IPhone)
				RegisteringOverlayVisible = false;

			UpdateNextButtonEnabled();

		}

		/// <summary>
		/// Only one of the two flags is set per NextCommand run, so at most one action normally
		/// runs.
		/// </summary>
		public async Task NotifyIOSOverlayDidHide()
		{
			if (_iosNeedsMessageBox)
			{
				_iosNeedsMessageBox = false;
				await RegisterFailedAction(_iosMessageBoxString);
			}
			if (_iosSuccessfulRegister)
			{
				_iosSuccessfulRegister = false;
				await RegisterSuccessAction();
			}
		}

		/// <summary>
		/// Contains no await and navigates synchronously; it is a Task so both outcome paths can be
		/// awaited alike.
		/// </summary>
		private async Task RegisterSuccessAction()
		{
			// Navigate to register success

			Static.StaticClasses.Navigation.Navigate(PageNames.RegisterSuccessPage);
		}

		/// <summary>
		/// Known localized result strings map to dedicated dialogs, and anything else is shown raw.
		/// The four-argument Show takes the title first, whereas the two-argument form takes
		/// content first.
		/// </summary>
		private async Task RegisterFailedAction(string result)
		{
			// Show error
			if (result == LocalizedResources.Resources.AppResources.MessageBoxNoInternetConnectionPleaseEnsure)
			{
				if (Static.GlobalVariables.CurrentPlatform == MobilePlatform.IPhone)
					await Static.StaticClasses.MessageBox.Show(LocalizedResources.Resources.AppResources.MessageBoxInternetConnectionContentText, LocalizedResources.Resources.AppResources.MessageBoxInternetConnectionTitle);
				else
				{
					// Only non-iPhone platforms get the two-button variant with a Settings
					// shortcut.
					var r = await Static.StaticClasses.MessageBox.Show(LocalizedResources.Resources.AppResources.MessageBoxInternetConnectionTitle,
						LocalizedResources.Resources.AppResources.MessageBoxInternetConnectionContentText,
						LocalizedResources.Resources.AppResources.Settings, LocalizedResources.Resources.AppResources.AddVehiclePagePopupCancel);
					// Button 1 is the Settings choice and opens the system's overall settings
					// page.
					if (r.Button == 1)
						Static.StaticClasses.Navigation.NavigateToSettings(SystemPages.OverallSettings);
				}
			}
			else if (result == LocalizedResources.Resources.AppResources.MessageBoxAccountFoundTitle)
			{
				var r = await
					Static.StaticClasses.MessageBox.Show(
						LocalizedResources.Resources.AppResources.MessageBoxAccountFoundTitle,
						LocalizedResources.Resources.AppResources.MessageBoxAccountFoundContentText,
						LocalizedResources.Resources.AppResources.MessageBoxAccountFoundButtonPositiveText,
						LocalizedResources.Resources.AppResources.MessageBoxAccountFoundButtonNegativeText);
				// The positive button leads to the sign-in page.
				if (r.Button == 1)
					Static.StaticClasses.Navigation.Navigate(PageNames.SignInPage);
			}
			else if (result == LocalizedResources.Resources.AppResources.MessageBoxInvalidLoginCredentialsB2C)
			{
				await
					Static.StaticClasses.MessageBox.Show(LocalizedResources.Resources.AppResources.MessageBoxInvalidCodeContentText, LocalizedResources.Resources.AppResources.MessageBoxInvalidCodeTitle);
			}
			else
				await Static.StaticClasses.MessageBox.Show(result);
		}






		public RelayCommand SuccessNext
		{
			get
			{
				// After navigating to sign-in, Android resets the tab back to the form page so the
				// view shows the form again if it is reused.
				return new RelayCommand(() =>
				{
					StaticClasses.Navigation.Navigate(PageNames.SignInPage);
					if (Static.GlobalVariables.CurrentPlatform == MobilePlatform.Android)
						SelectedPage = 0;
				});
			}
		}




		public RelayCommand GoBackCommand
		{
			get
			{
				return new RelayCommand(() => { StaticClasses.Navigation.GoBack(); });
			}
		}


		/// <summary>
		/// For example, Email "a@b", Password "x" and RetypedPassword "" give false, and any value
		/// with the overlay visible also gives false.
		/// </summary>
		private void UpdateNextButtonEnabled()
		{
			NextButtonEnabled = RegisteringOverlayVisible == false && !String.IsNullOrEmpty(Email) && !String.IsNullOrEmpty(Password) && !String.IsNullOrEmpty(RetypedPassword);
		}
	}


}
