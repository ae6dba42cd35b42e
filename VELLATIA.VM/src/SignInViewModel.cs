/*
 * Runs a sign-in screen: it holds the credential fields bound to the view, validates them, calls
 * the authorization provider and acts on its string result. The configured application model
 * decides which inputs count: email and password for B2C, the personal code for B2B. Every field
 * or overlay change goes through UpdateSignInButtonEnabled, so the button is on only when the
 * needed fields are filled and no request is running. On iPhone the outcome is parked in volatile
 * flags and handled later, when the view calls NotifyIOSOverlayDidHide. Other platforms handle it
 * at once.
 */
using System;
using System.Threading.Tasks;
using VELLATIA.BL.Classes;
using VELLATIA.BL.Interfaces;
using VELLATIA.BL.Static;
using VELLATIA.BL.Validators;
using VELLATIA.LocalizedResources.Resources;
using VELLATIA.Models;
using VELLATIA.Models.CustomExceptions;

using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;

namespace VELLATIA.VM
{
	public class SignInViewModel : ViewModelBase
	{
		/// <summary>
		/// LogIn returns an empty or null string on success; any other text is the failure message
		/// shown to the user.
		/// </summary>
		private readonly IUserAuthorizationProvider _userAuthorizationProvider;
		private readonly Adapters.IThreadAdapter _threadAdapter;

		private string _email;
		private string _password;
		private string _personalCode;

		private bool _signInButtonEnabled;
		private bool _signingInOverlayVisible;

		/// <summary>
		/// These three hold an iPhone sign-in outcome. SignInExecute sets them, and
		/// NotifyIOSOverlayDidHide reads and clears them.
		/// </summary>
		volatile private string _iosMessageBoxString;
		volatile private bool _iosNeedsMessageBox;
		volatile private bool _iosSuccessfulLogin;



		public SignInViewModel (
			IUserAuthorizationProvider userAuthorizationProvider,
			Adapters.IThreadAdapter threadAdapter
		)
		{
			_userAuthorizationProvider = userAuthorizationProvider;
			_threadAdapter = threadAdapter;
		}



		/// <summary>
		/// Resets the form each time the page is shown. The setters run UpdateSignInButtonEnabled,
		/// so the button ends up disabled because the fields are empty.
		/// </summary>
		public void NavigatedTo ()
		{
			// Clear
			if(ApplicationConfiguration.ApplicationModel == ApplicationModel.B2B)
				StaticClasses.Navigation.PopAllFromBackstack();
				
			Email = "";
			Password = "";
			PersonalCode = "";
			SigningInOverlayVisible = false;
		}

		public string Email
		{
			get { return _email; }
			set
			{
				// Skipping equal values avoids a redundant change notification and a needless
				// recompute of the button state.
				if (_email != value)
				{
					_email = value;
					RaisePropertyChanged (() => Email);
					UpdateSignInButtonEnabled ();
				}
			}
		}

		public string Password
		{
			get { return _password; }
			set
			{
				if (_password != value)
				{
					_password = value;
					RaisePropertyChanged (() => Password);
					UpdateSignInButtonEnabled ();
				}
			}
		}

		public string PersonalCode
		{
			get { return _personalCode; }
			set
			{
				if (_personalCode != value)
				{
					_personalCode = value;
					RaisePropertyChanged (() => PersonalCode);
					UpdateSignInButtonEnabled ();
				}
			}
		}

		public bool SignInButtonEnabled
		{
			get { return _signInButtonEnabled; }
			// Raises a notification on every set, even when the value is unchanged.
			set { _signInButtonEnabled = value; RaisePropertyChanged (() => SignInButtonEnabled); }
		}

		public bool SigningInOverlayVisible
		{
			get { return _signingInOverlayVisible; }
			set { _signingInOverlayVisible = value; RaisePropertyChanged (() => SigningInOverlayVisible); }
		}



		public RelayCommand SignIn
		{
			get
			{
				// Each read of the property builds a new command instance.
				return new RelayCommand (async () =>
					{
						// Async void is used instead of async task. Task can be awaited
						// and that leaves UI unresponsive for the time.
						await SignInExecute ();
					}
				);
			}
		}

		async private Task SignInExecute ()
		{
			string validationResult = "";
			// The validators report failure only by throwing ValidationException from their
			// constructors, so the objects are discarded. In B2C a bad email throws before the
			// password is checked.
			try
			{
				if (ApplicationConfiguration.ApplicationModel == ApplicationModel.B2C)
				{
					new EmailValidator (Email);
					new PasswordValidator (Password);
				}
				else
				{
					new DriverCodeValidator (PersonalCode);
				}
			}
			catch (ValidationException e)
			{
				validationResult = e.Message;
				StaticClasses.Logger.Append ("[SignInViewModel:SignInExecute] Validation failed: " + e.Message, LogLevel.Any);
			}

			// The user sees a fixed resource message rather than the exception text. Returning
			// here means the overlay never appears and no login is attempted.
			if (!string.IsNullOrEmpty (validationResult))
			{
				if (ApplicationConfiguration.ApplicationModel == ApplicationModel.B2C)
				{
					await StaticClasses.MessageBox.Show (AppResources.MessageBoxInvalidCredentialsContentText, AppResources.MessageBoxInvalidCredentialsTitle);
				}
				else
				{
					await StaticClasses.MessageBox.Show (AppResources.MessageBoxInvalidCodeContentText, AppResources.MessageBoxInvalidCodeTitle);
				}
				return;
			}

			// The overlay goes up before the recompute so the button is disabled for the whole
			// request, which blocks repeated taps.
			SigningInOverlayVisible = true;
			UpdateSignInButtonEnabled ();

			string result = "";

			if (ApplicationConfiguration.ApplicationModel == ApplicationModel.B2B)
			{
				result = await _userAuthorizationProvider.LogIn (PersonalCode);
			}

			if (ApplicationConfiguration.ApplicationModel == ApplicationModel.B2C)
			{
				result = await _userAuthorizationProvider.LogIn (Email, Password);
			}

			// An empty result means success.
			if (string.IsNullOrEmpty (result))
			{
				if (GlobalVariables.CurrentPlatform == MobilePlatform.IPhone)
				{
					// iPhone only hides the overlay here. The navigation runs once
					// NotifyIOSOverlayDidHide sees the flag.
					_iosSuccessfulLogin = true;
					SigningInOverlayVisible = false;
				}
				else
				{
					SignInSucceededAction ();
				}
			}
			else
			{
				if (GlobalVariables.CurrentPlatform == MobilePlatform.IPhone)
				{
					_iosNeedsMessageBox = true;
					_iosMessageBoxString = result;
					SigningInOverlayVisible = false;
				}
				else
				{
					// The dialog is awaited before the fields are cleared. Email is kept and the
					// secret inputs are emptied.
					await SignInFailedMessagebox (result);

					Password = "";
					PersonalCode = "";
					SigningInOverlayVisible = false;
				}
			}
			// After a non-iPhone B2C failure Password is "", so the button stays disabled until a
			// new password is typed.
			UpdateSignInButtonEnabled ();
		}

		/// <summary>
		/// Each flag is cleared before it is acted on, so a repeated call does not show the message
		/// or navigate twice.
		/// </summary>
		public async Task NotifyIOSOverlayDidHide ()
		{
			// Due to iOS-specific bug input fields become unresponsive after 
			// the overlay bugs out. This method is called every time when 
			// overlay disappears. It is a workaround for iOS to display message box
			// because on iOS it is not allowed to display modal dialogs inside
			// MasterDetailPages.

			if (_iosNeedsMessageBox)
			{
				_iosNeedsMessageBox = false;
				SignInFailedMessagebox (_iosMessageBoxString);
			}

			if (_iosSuccessfulLogin)
			{
				_iosSuccessfulLogin = false;
				SignInSucceededAction ();
			}
		}

		/// <summary>
		/// The result is matched against localized resource strings to choose a tailored dialog.
		/// Any text that matches none is shown raw.
		/// </summary>
		async private Task SignInFailedMessagebox (string result)
		{
			// Errors are in english, decided that making new filler callback with
			// all languages doesn't have much sense.
			// In worst case scenario it is possible to check result string against
			// all countries (or language codes), that have english as official language.

			if (result == AppResources.MessageBoxNoInternetConnectionPleaseEnsure)
			{
				if (GlobalVariables.CurrentPlatform == MobilePlatform.IPhone)
				{
					await StaticClasses.MessageBox.Show (AppResources.MessageBoxInternetConnectionContentText, AppResources.MessageBoxInternetConnectionTitle);
				}
				else
				{
					// This two-button dialog offers settings; an answer.Button of 1 opens the
					// overall settings page.
					GlobalMessageBoxResult answer = await StaticClasses.MessageBox.Show (AppResources.MessageBoxInternetConnectionTitle, AppResources.MessageBoxInternetConnectionContentText, AppResources.Settings, AppResources.AddVehiclePagePopupCancel);
			
					if (answer.Button == 1)
					{
						StaticClasses.Navigation.NavigateToSettings (SystemPages.OverallSettings);
					}
				}
			}
			else if (result == AppResources.MessageBoxInvalidLoginCredentialsB2C)
			{
				await StaticClasses.MessageBox.Show (AppResources.MessageBoxInvalidCredentialsContentText, AppResources.MessageBoxInvalidCredentialsTitle);
			}
			else if (result == AppResources.MessageBoxInvalidLoginCredentialsB2B)
			{
				await StaticClasses.MessageBox.Show (AppResources.MessageBoxInvalidCodeContentText, AppResources.MessageBoxInvalidCodeTitle);
			}
			else
			{
				await StaticClasses.MessageBox.Show (result);
			}
		}

		/// <summary>
		/// The previous back-stack entry decides where to go. After SetupPage, RegisterSuccessPage
		/// or RegisterPage, and in every B2B sign-in, StartPage is opened and the back stack is
		/// cleared. Otherwise the app returns to the page that opened sign-in.
		/// </summary>
		private void SignInSucceededAction ()
		{
			// Preventing user from popping to RecoveryPage
			StaticClasses.Logger.Append (StaticClasses.Navigation.BackstackPreviousItem (), LogLevel.Any);
			if (StaticClasses.Navigation.BackstackPreviousItem () == Resources.PageNames.SetupPage)
			{
				// StartPage is pushed first and the back stack emptied after it, so back cannot
				// lead to the earlier setup or recovery pages.
				StaticClasses.Navigation.Navigate(Resources.PageNames.StartPage);
				StaticClasses.Navigation.PopAllFromBackstack();
			}
			else if (StaticClasses.Navigation.BackstackPreviousItem () == Resources.PageNames.RegisterSuccessPage ||
					 StaticClasses.Navigation.BackstackPreviousItem () == Resources.PageNames.RegisterPage)
			{
				StaticClasses.Navigation.Navigate(Resources.PageNames.StartPage);
				StaticClasses.Navigation.PopAllFromBackstack();
			}
			else if (ApplicationConfiguration.ApplicationModel == ApplicationModel.B2B)
			{
				StaticClasses.Navigation.Navigate(Resources.PageNames.StartPage);
				StaticClasses.Navigation.PopAllFromBackstack();
			}
			else
			{
				StaticClasses.Navigation.GoBack ();
			}
		}



		public RelayCommand RecoverPassword
		{
			get
			{
				return new RelayCommand (() =>
					{
						StaticClasses.Navigation.Navigate (Resources.PageNames.RecoveryPage);
					}
				);
			}
		}

		public RelayCommand Register
		{
			get
			{
				return new RelayCommand (() =>
					{
						StaticClasses.Navigation.Navigate (Resources.PageNames.RegisterPage);
					}
				);
			}
		}

		public RelayCommand GoBackCommand
		{
			get
			{
				return new RelayCommand (() =>
					{
						StaticClasses.Navigation.GoBack ();
					}
				);
			}
		}



		/// <summary>
		/// When the model is neither B2B nor B2C, the button state is left as it was.
		/// </summary>
		void UpdateSignInButtonEnabled ()
		{
			if (ApplicationConfiguration.ApplicationModel == ApplicationModel.B2B)
			{
				SignInButtonEnabled = !SigningInOverlayVisible && !string.IsNullOrEmpty (PersonalCode);
			}
			else if (ApplicationConfiguration.ApplicationModel == ApplicationModel.B2C)
			{
				SignInButtonEnabled = !SigningInOverlayVisible && !string.IsNullOrEmpty (Email) && !string.IsNullOrEmpty (Password);
			}
		}
	}
}
