/*
 * Signs business-to-consumer drivers in with e-mail and password, registers them, requests
 * password resets and signs them out, all against the instance API connector. The public async
 * operations return an empty string on success, or a localized message chosen by the type of
 * exception caught. Login state lives in the shared settings store: a non-empty PersonalCode means
 * logged in, and login writes it last. A cancelled task makes an operation call itself again with
 * the same arguments. LogOut resets the stored account keys and clears queued data, in-memory
 * route history and global vehicle state.
 */
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using VELLATIA.BL.Interfaces;
using VELLATIA.BL.Static;
using static VELLATIA.BL.Static.Resources;
using VELLATIA.LocalizedResources.Resources;
using VELLATIA.Models;
using VELLATIA.Models.ApiModels;
using VELLATIA.Models.CustomExceptions;
using TimeoutException = VELLATIA.Models.CustomExceptions.TimeoutException;

namespace VELLATIA.BL.Classes
{
	/// <summary>
	/// Identity is stored in StaticClasses.Settings and GlobalVariables, so every instance sees the
	/// same login state.
	/// </summary>
	public class B2CUserAuthorizationProvider : IUserAuthorizationProvider
	{
		private readonly IVehicleDataProvider _vehicleDataProvider;
		private readonly IDriverAveragesProvider _driverAveragesProvider;
		private readonly IInstanceApiConnector _apiConnector;
		private readonly ICommonApiConnector _commonApiConnector;
		private readonly IRouteManager _routeManager;
		private readonly IDataSendingController _dataSendingController;

		#region Constructors

		public B2CUserAuthorizationProvider(IVehicleDataProvider vehicleDataProvider,
			IDriverAveragesProvider driverAveragesProvider, IInstanceApiConnector apiConnector,
			IRouteManager routeManager, IDataSendingController dataSendingController, ICommonApiConnector commonApiConnector)
		{
			_routeManager = routeManager;
			_vehicleDataProvider = vehicleDataProvider;
			_driverAveragesProvider = driverAveragesProvider;
			_apiConnector = apiConnector;
			_dataSendingController = dataSendingController;
			_commonApiConnector = commonApiConnector;

			// Restores the driver id saved by an earlier login, so GlobalVariables is filled
			// before any login runs in this process.
			GlobalVariables.DriverId = StaticClasses.Settings.Read<Guid>(SettingsKeys.DriverId);
			StaticClasses.Insights.SetIdentity();
		}

		#endregion

		public bool LoggedIn
		{
			// Gives the same answer as the static IsUserLoggedIn, which callers can use without an
			// instance.
			get { return StaticClasses.Settings.Read<string>(SettingsKeys.PersonalCode) != string.Empty; }
		}

		public async Task<string> LogIn(string email, string password)
		{
			StaticClasses.Logger.Append("[UserAuthorizationProvider:LogIn] by email and password called",
				LogLevel.Any);
			var tryAgainMode = false;
			var cancelMessage = string.Empty;
			string result;

			try
			{
				var pCode = await _apiConnector.GetPersonalCode(new GetPersonalCodeModel
				{
					Email = email,
					Password = password
				});

				// PersonalCode is emptied first and written again only after every step below
				// succeeds, so a failure anywhere in between leaves LoggedIn false.
				StaticClasses.Settings.Write(SettingsKeys.PersonalCode, string.Empty);
				StaticClasses.Settings.Write(SettingsKeys.PersonalCodeCandidate, pCode);

				// The returned Ids dictionary is indexed by the keys "driver", "person" and
				// "company"; a missing key throws KeyNotFoundException, which the general catch
				// turns into the unpredicted-failure message.
				var ids = await _apiConnector.SetPersonalCode(pCode);
				StaticClasses.Settings.Write(SettingsKeys.UserEmail, email);
				StaticClasses.Settings.Write(SettingsKeys.DriverId, ids.Ids["driver"]);
				StaticClasses.Settings.Write(SettingsKeys.PersonId, ids.Ids["person"]);
				StaticClasses.Settings.Write(SettingsKeys.CompanyId, ids.Ids["company"]);

                // Both downloads run after the ids are stored but before PersonalCode is set, so
                // if either throws, the user stays logged out.
                await _vehicleDataProvider.GetVehicleDataFromApi(true);
                await _driverAveragesProvider.DownloadFromApi(true);
                
				StaticClasses.Settings.Write(SettingsKeys.PersonalCode, pCode);

				// Keeps the in-memory driver id in step with the value just written to settings,
				// as the constructor does at startup.
				GlobalVariables.DriverId = ids.Ids["driver"];

				await Task.Delay(500);
                StaticClasses.Insights.SetIdentity();

				result = string.Empty;
			}
			catch (TimeoutException)
			{
				cancelMessage = AppResources.MessageBoxServerDoesNotReponse;
			}
			catch (NoInternetConnectionException)
			{
				cancelMessage = AppResources.MessageBoxNoInternetConnectionPleaseEnsure;
			}
			catch (WrongCredentialsException)
			{
				cancelMessage = AppResources.MessageBoxInvalidLoginCredentialsB2C;
            }
            catch (TaskCanceledException)
            {
                tryAgainMode = true;
			}
			catch (Exception)
			{
				cancelMessage = AppResources.MessageBoxLoggingInFailedUnpredictedException;
			}

			// On cancellation, the method calls itself again with the same credentials, and keeps
			// doing so until an attempt succeeds or fails some other way.
			if (tryAgainMode)
				result = await this.LogIn(email, password);
			else result = cancelMessage;

			return result;
		}

		public async Task<string> Register(RegisterUserModel model)
		{
			var tryAgainMode = false;
			var cancelMessage = string.Empty;
			string res;

			try
			{
				await _apiConnector.RegisterSingleUser(model);
				res = string.Empty;
			}
			catch (TimeoutException)
			{
				cancelMessage = AppResources.MessageBoxServerDoesNotReponse;
			}
			catch (NoInternetConnectionException)
			{
                cancelMessage = AppResources.MessageBoxNoInternetConnectionPleaseEnsure;
            }
            catch (WrongCredentialsException ex)
            {
                // Duplicate-e-mail failures are told apart by the text of the exception message,
                // so this match depends on the exact wording the connector puts there.
                if(ex.Message.Contains("Email duplicated."))
                {
                    cancelMessage = AppResources.MessageBoxAccountFoundTitle;
                }
                else
                {
                    cancelMessage = AppResources.MessageBoxInvalidLoginCredentialsB2C;
                }
            }
            catch (AdapterIdDuplicatedException)
            {
                cancelMessage = AppResources.MessageBoxAdapterNumberInvalid;
            }
            catch (TaskCanceledException)
            {
                tryAgainMode = true;
            }
			catch (Exception)
			{
				cancelMessage = AppResources.MessageBoxRegisterFailedUnpredictedException;
			}

			// Like LogIn, registration is sent again with the same model after a cancelled task.
			if (tryAgainMode)
				res = await this.Register(model);
			else res = cancelMessage;

			return res;
        }

        // B2C drivers sign in with e-mail and password, and register with RegisterUserModel.
        public Task<string> LogIn(string personalCode) { throw new NotSupportedException(); }
        public Task<string> Register(string email, string password, string retypedPassword) { throw new NotSupportedException(); }

        public async Task<string> RequestPasswordReset(string email)
        {
            var tryAgainMode = false;
            var cancelMessage = string.Empty;
            string result;

            try
            {
                await _apiConnector.RequestPasswordReset(new PasswordResetModel
                {
                    Email = email,
                });
                result = string.Empty;
            }
            catch (TimeoutException)
            {
                cancelMessage = AppResources.MessageBoxServerDoesNotReponse;
            }
            catch (NoInternetConnectionException)
            {
                cancelMessage = AppResources.MessageBoxNoInternetConnectionPleaseEnsure;
            }
            catch (WrongCredentialsException ex)
            {
                // Only a message containing this exact text maps to "account not found"; any other
                // credentials failure is reported as an invalid e-mail.
                if (ex.Message.Contains("Account does not exist."))
                {
                    cancelMessage = AppResources.MessageBoxAccountNotFoundTitle;
                }
                else
                {
                    cancelMessage = AppResources.MessageBoxEmailNotValid;
                }
            }
            catch (TaskCanceledException)
            {
                tryAgainMode = true;
            }
            catch (Exception)
            {
                // Unexpected failures reuse the login-failure message, not a reset-specific one.
                cancelMessage = AppResources.MessageBoxLoggingInFailedUnpredictedException;
            }

            // A cancelled task sends the reset request again for the same address.
            if (tryAgainMode)
                result = await this.RequestPasswordReset(email);
            else result = cancelMessage;

            return result;
        }

        public static bool IsUserLoggedIn()
		{
			return StaticClasses.Settings.Read<string>(SettingsKeys.PersonalCode) != string.Empty;
		}

		public async Task<bool> LogOut()
		{
			// Resetting PersonalCode is what makes LoggedIn and IsUserLoggedIn return false.
			StaticClasses.Settings.Reset(SettingsKeys.PersonalCode);
			StaticClasses.Settings.Reset(SettingsKeys.PersonalCodeCandidate);
			StaticClasses.Settings.Reset(SettingsKeys.DriverId);
			StaticClasses.Settings.Reset(SettingsKeys.DeviceId);
			StaticClasses.Settings.Reset(SettingsKeys.PersonId);
			StaticClasses.Settings.Reset(SettingsKeys.CompanyId);
			StaticClasses.Settings.Reset(SettingsKeys.RouteHistoryData);
			StaticClasses.Settings.Reset(SettingsKeys.CurrentRouteData);

            StaticClasses.Settings.Reset(SettingsKeys.UserEmail);
            StaticClasses.Settings.Reset(SettingsKeys.CompanyVehicles);

            StaticClasses.Settings.Reset(SettingsKeys.RouteHistoryData);
            StaticClasses.Settings.Reset(SettingsKeys.CurrentRouteData);

			// Per-user prompt choices and connection preferences go back to their defaults, so the
			// next account starts with the first-run questions again.
			StaticClasses.Settings.Reset(SettingsKeys.NeverAskIncognito);
            StaticClasses.Settings.Reset(SettingsKeys.NeverAskGps);

            StaticClasses.Settings.Reset(SettingsKeys.LimitToWifi);
            StaticClasses.Settings.Reset(SettingsKeys.BluetoothInBackground);

            // The custom-field layout is stored separately for OBD mode and GPS mode, and both
            // sets are reset here.
            StaticClasses.Settings.Reset(SettingsKeys.CustomFieldLargeTypeObdMode);
            StaticClasses.Settings.Reset(SettingsKeys.CustomFieldLargeValueObdMode);
            StaticClasses.Settings.Reset(SettingsKeys.CustomFieldSmall1TypeObdMode);
            StaticClasses.Settings.Reset(SettingsKeys.CustomFieldSmall1ValueObdMode);
            StaticClasses.Settings.Reset(SettingsKeys.CustomFieldSmall2TypeObdMode);
            StaticClasses.Settings.Reset(SettingsKeys.CustomFieldSmall2ValueObdMode);

            StaticClasses.Settings.Reset(SettingsKeys.CustomFieldLargeTypeGpsMode);
            StaticClasses.Settings.Reset(SettingsKeys.CustomFieldLargeValueGpsMode);
            StaticClasses.Settings.Reset(SettingsKeys.CustomFieldSmall1TypeGpsMode);
            StaticClasses.Settings.Reset(SettingsKeys.CustomFieldSmall1ValueGpsMode);
            StaticClasses.Settings.Reset(SettingsKeys.CustomFieldSmall2TypeGpsMode);
            StaticClasses.Settings.Reset(SettingsKeys.CustomFieldSmall2ValueGpsMode);

            StaticClasses.Settings.Reset(SettingsKeys.DriverAverages);
            StaticClasses.Settings.Reset(SettingsKeys.OverallEcoDrivingScore);

            StaticClasses.Settings.Reset(SettingsKeys.AppRunCounter);

            // Awaited before in-memory state is cleared; if it throws, the exception reaches the
            // caller, and the later steps and the true result are skipped.
            await _dataSendingController.ClearAllData();

			_routeManager.RoutesHistoryData.Clear();
			// Resets the averages provider's in-progress state, so the next route does not carry
			// the previous driver's figures.
			_driverAveragesProvider.StartForNewRoute();
			GlobalVariables.Vehicle = null;
			GlobalVariables.CurrentRouteData = new RouteDataModel();
            // After logout the stored application mode is ApplicationMode.OBD_BT2, and the
            // new-route page is flagged to ask for a mode again.
            StaticClasses.Settings.Write(SettingsKeys.LastAppliactionMode, ApplicationMode.OBD_BT2);
            GlobalVariables.ShouldSelectModeOnNewRoutePage = true;

			return true;
		}

		/// <summary>
		/// Raises LoginStatusChanged with a null sender and the given name as the property name;
		/// nothing happens when no handler is attached.
		/// </summary>
		private void NotifyPropertyChanged(string newStatusName)
		{
			if (LoginStatusChanged != null)
			{
				var e = new PropertyChangedEventArgs(newStatusName);
				LoginStatusChanged(null, e);
			}
		}

		public event PropertyChangedEventHandler LoginStatusChanged;
	}
}
