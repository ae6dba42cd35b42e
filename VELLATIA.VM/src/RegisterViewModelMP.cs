/*
 * Drives a registration form that collects email, first name, last name and an adapter id,
 * validates them, and sends them to the user authorization provider. Every field setter recomputes
 * NextButtonEnabled, and the overlay flag is part of that check. An empty or null result from
 * Register means success, and any other string is an error message. What happens next depends on
 * the platform: Android switches SelectedPage to 1, and other non-iPhone platforms navigate or
 * show a dialog at once. On iPhone the outcome is stored in volatile flags and replayed once the
 * view calls NotifyIOSOverlayDidHide.
 */
using System;
using System.Threading.Tasks;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using static VELLATIA.BL.Static.StaticClasses;
using VELLATIA.BL.Interfaces;
using VELLATIA.BL.Validators;
using VELLATIA.Models.ApiModels;
using static VELLATIA.BL.Static.Resources;
using VELLATIA.Models.CustomExceptions;
using VELLATIA.BL.Static;
using VELLATIA.Models;
using VELLATIA.LocalizedResources.Resources;

namespace VELLATIA.VM
{
  public class RegisterViewModelMP : ViewModelBase
  {
    #region Private Member Variables

    readonly IUserAuthorizationProvider _userAuthorizationProvider;

    string _email;
    string _firstName;
    string _lastName;
    string _adapterId;

    bool _nextButtonEnabled;
    bool _registeringOverlayVisible;

    int _selectedPage;

    /// <summary>
    /// Pending iPhone failure message and its flag, set by NextCommand and consumed and cleared by
    /// NotifyIOSOverlayDidHide.
    /// </summary>
    volatile string _iosMessageBoxString;
    volatile bool _iosNeedsMessageBox;

    /// <summary>
    /// Pending iPhone success, replayed as navigation to the success page by
    /// NotifyIOSOverlayDidHide.
    /// </summary>
    volatile bool _iosSuccessfulRegister;
    #endregion


    #region Constructor

    public RegisterViewModelMP(IUserAuthorizationProvider userAuthorizationProvider)
    {
      _userAuthorizationProvider = userAuthorizationProvider;
    }

    #endregion


    #region Public Methods

    /// <summary>
    /// Clears all four inputs; each setter re-runs UpdateNextButtonEnabled, so Next ends up
    /// disabled.
    /// </summary>
    public void NavigatedTo()
    {
      Email = "";
      FirstName = "";
      LastName = "";
      AdapterId = "";
    }

    #endregion


    #region Properties

    public string Email
    {
      get { return _email; }
      set { _email = value; RaisePropertyChanged(() => Email); UpdateNextButtonEnabled(); }
    }

    public string FirstName
    {
      get { return _firstName; }
      set { _firstName = value; RaisePropertyChanged(() => FirstName); UpdateNextButtonEnabled(); }
    }

    public string LastName
    {
      get { return _lastName; }
      set { _lastName = value; RaisePropertyChanged(() => LastName); UpdateNextButtonEnabled(); }
    }

    public string AdapterId
    {
      get { return _adapterId; }
      set { _adapterId = value; RaisePropertyChanged(() => AdapterId);  UpdateNextButtonEnabled(); }
    }

    public bool NextButtonEnabled
    {
      get { return _nextButtonEnabled; }
      set { _nextButtonEnabled = value; RaisePropertyChanged(() => NextButtonEnabled); }
    }

    public bool RegisteringOverlayVisible
    {
      get { return _registeringOverlayVisible; }
      set { _registeringOverlayVisible = value; RaisePropertyChanged(() => RegisteringOverlayVisible); }
    }

    public int SelectedPage
    {
      get { return _selectedPage; }
      set { _selectedPage = value; RaisePropertyChanged (() => SelectedPage); }
    }

    #endregion


    #region Commands

    /// <summary>
    /// Each read builds a new RelayCommand with no CanExecute, so disabling Next relies on the
    /// bound NextButtonEnabled.
    /// </summary>
    public RelayCommand Next
    {
      get
      {
        return new RelayCommand(NextCommand);
      }
    }

    /// <summary>
    /// Returns to sign-in; on Android it also sets SelectedPage back to 0, undoing the switch to 1
    /// that NextCommand makes after a successful registration.
    /// </summary>
    public RelayCommand SuccessNext
    {
      get
      {
        return new RelayCommand(() =>
        {
          Navigation.Navigate(PageNames.SignInPage);
          if (GlobalVariables.CurrentPlatform == MobilePlatform.Android) SelectedPage = 0;
        });
      }
    }

    async void NextCommand()
    {
      string error = "";

      try
      {
        // The validator is constructed only for its side effect: invalid input throws
        // ValidationException, and its message becomes the error shown below.
        new DriverRegisterValidator(Email, FirstName, LastName, AdapterId);
      }
      catch (ValidationException x)
      {
        error = x.Message;
        Logger.Append("[RegisterViewModel:NextCommand] Validation failed: " + x.Message, BL.Classes.LogLevel.Any);
      }

      if (!string.IsNullOrEmpty(error))
      {
        // The validator's password-mismatch message gets its own dialog text; any other message is
        // shown under the invalid-credentials title.
        if (error == AppResources.MessageBoxBothPasswordsMustMatch)
          await MessageBox.Show(AppResources.MessageBoxPasswordsMismatchContentText, AppResources.MessageBoxPasswordsMismatchTitle);
        else
          await MessageBox.Show(error, AppResources.MessageBoxInvalidCredentialsTitle);

        return;
      }

      // The overlay is shown before recomputing, so Next stays disabled while Register is awaited.
      RegisteringOverlayVisible = true;
      UpdateNextButtonEnabled();

      RegisterUserModel registerUser = new RegisterUserModel
      {
        Email = Email,
        Firstname = FirstName,
        Lastname = LastName,
        BraneMexLinkId = AdapterId
      };

      string result = await _userAuthorizationProvider.Register(registerUser);

      // A null or empty result is success; any non-empty string is passed on to be matched against
      // resource strings in RegisterFailedAction.
      if (string.IsNullOrEmpty(result))
      {
        if (GlobalVariables.CurrentPlatform == MobilePlatform.Android)
        {
          SelectedPage = 1;
        }
        else if (GlobalVariables.CurrentPlatform == MobilePlatform.IPhone)
        {
          // On iPhone only the overlay is hidden here; navigation or the dialog waits for the
          // view's NotifyIOSOverlayDidHide call.
          _iosSuccessfulRegister = true;
          RegisteringOverlayVisible = false;
        }
        else
        {
          await RegisterSuccessAction();
        }
      }
      else
      {
        if (GlobalVariables.CurrentPlatform == MobilePlatform.IPhone)
        {
          _iosNeedsMessageBox = true;
          _iosMessageBoxString = result;

          RegisteringOverlayVisible = false;
        }
        else
        {
          await RegisterFailedAction(result);
        }
      }

      // The adapter id is cleared after every attempt, successful or not, so Next stays disabled
      // until it is entered again.
      AdapterId = "";

      // On iPhone the overlay was already hidden in the branches above.
      if (GlobalVariables.CurrentPlatform != MobilePlatform.IPhone) RegisteringOverlayVisible = false;

      UpdateNextButtonEnabled();
    }
    /// <summary>
    /// Each flag is cleared before awaiting, so a second call made while a dialog is open does not
    /// replay the same outcome.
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

    async Task RegisterSuccessAction()
    {
      Navigation.Navigate(PageNames.RegisterSuccessPage);
    }

    async Task RegisterFailedAction(string result)
    {
      // Errors are recognised by exact equality with localized resource strings, so the provider's
      // messages must match them.
      if (result == AppResources.MessageBoxNoInternetConnectionPleaseEnsure)
      {
        if (GlobalVariables.CurrentPlatform == MobilePlatform.IPhone)
        {
          await MessageBox.Show(AppResources.MessageBoxInternetConnectionContentText, AppResources.MessageBoxInternetConnectionTitle);
        }
        else
        {
          var msgBoxResult = await MessageBox.Show(
            AppResources.MessageBoxInternetConnectionTitle,
            AppResources.MessageBoxInternetConnectionContentText,
            AppResources.Settings,
            AppResources.AddVehiclePagePopupCancel
          );

          // A Button value of 1 opens the overall system settings; any other value only closes the
          // dialog.
          if (msgBoxResult.Button == 1)
          {
            Navigation.NavigateToSettings(SystemPages.OverallSettings);
          }
        }
      }
      else if (result == AppResources.MessageBoxAccountFoundTitle)
      {
        var msgBoxResult = await MessageBox.Show(AppResources.MessageBoxAccountFoundTitle, AppResources.MessageBoxAccountFoundContentText,
          AppResources.MessageBoxAccountFoundButtonPositiveText, AppResources.MessageBoxAccountFoundButtonNegativeText
        );

        // A Button value of 1 takes the user to sign-in.
        if (msgBoxResult.Button == 1)
          Navigation.Navigate(PageNames.SignInPage);
      }
      else if (result == AppResources.MessageBoxInvalidLoginCredentialsB2C)
      {
        await MessageBox.Show(AppResources.MessageBoxInvalidCodeContentText, AppResources.MessageBoxInvalidCodeTitle);
      }
      else
      {
        // Unrecognised errors are shown verbatim, without a title.
        await MessageBox.Show(result);
      }
    }

    public RelayCommand GoBackCommand => new RelayCommand(() =>
    {
      Navigation.GoBack();
    });

    /// <summary>
    /// Every input must be non-empty and no registration may be running; for example, with a filled
    /// email and names but AdapterId "", the result is false.
    /// </summary>
    void UpdateNextButtonEnabled()
    {
      NextButtonEnabled =
        !RegisteringOverlayVisible
        && !string.IsNullOrEmpty(Email)
        && !string.IsNullOrEmpty(FirstName)
        && !string.IsNullOrEmpty(LastName)
        && !string.IsNullOrEmpty(AdapterId);
    }

    #endregion
  }
}
