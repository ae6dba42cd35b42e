/*
 * Connects the B2C instance to its REST API. Driver login, vehicle, registration and
 * password-reset operations each become one call on the injected HTTP client, with a timeout
 * derived from Configuration.DefaultApiTimeout. Listing vehicles depends on a driver id already
 * stored in settings. Requests for company phone numbers or unanswered notifications throw
 * WrongInstanceRequestException. Registration and password reset pass an error handler that turns
 * a WebException into a domain exception, chosen by the failure status, the HTTP status code and
 * the text of the response body.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Net;
using System.Threading.Tasks;
using VELLATIA.Adapters;
using VELLATIA.BL.Interfaces;
using VELLATIA.BL.Static.Extensions;
using static VELLATIA.BL.Static.Resources;
using static VELLATIA.BL.Static.StaticClasses;
using VELLATIA.Models.CustomExceptions;
using VELLATIA.Models.SignalR;
using VELLATIA.Models.ApiModels;
using System.Collections.Generic;

namespace VELLATIA.BL.Classes
{
    public class B2CApiConnector : IInstanceApiConnector
    {
        #region Private Members

        private readonly IHttpClient _httpClient;
        private readonly IDeviceDataProvider _deviceDataProvider;

        private int _defaultTimeout;

        #endregion

        #region Constructors

        public B2CApiConnector(IHttpClient httpClient, IDeviceDataProvider deviceDataProvider)
        {
            _deviceDataProvider = deviceDataProvider;
            _httpClient = httpClient;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Posts the code to the login endpoint and returns the server's answer deserialised as an
        /// IdsBatch.
        /// </summary>
        public async Task<IdsBatch> SetPersonalCode(string personalCode)
        {
            var model = new PersonalCodeLoginModel { PersonalCode = personalCode };

            return
                await
                    _httpClient.Post<IdsBatch>("Driver/Login", model, Configuration.DefaultApiTimeout);
        }

        public async Task<ObservableCollection<PhoneNumber>> GetCompanyPhoneNumbers()
        {
            // Because the method is async, the exception is stored on the returned task and raised
            // when it is awaited, not when the method is called.
            throw new WrongInstanceRequestException("Tried to get company phone numbers on B2C instance");
        }

        public async Task<List<VehicleModel>> GetVehicles()
        {
            // The driver id is read from settings, so it must have been saved under
            // SettingsKeys.DriverId first. The timeout is the default plus 30000; a default of
            // 30000 gives 60000.
            var ret =
            await
                _httpClient.Get<List<VehicleModel>>("Driver/" + Settings.Read<Guid>(SettingsKeys.DriverId) + "/Vehicles",
                    Configuration.DefaultApiTimeout + 30000);
            return ret;
        }

        public async Task AddVehicle(VehicleModel vehicleModel)
        {
             await _httpClient.Post("Vehicle/Register", vehicleModel, Configuration.DefaultApiTimeout);
        }

        public async Task RemoveVehicle(VehicleModel vehicleModel)
        {
            await _httpClient.Delete("Vehicle/" + vehicleModel.Id + "/Delete", Configuration.DefaultApiTimeout);
        }

        public async Task UpdateVehicle(VehicleModel vehicleModel)
        {
            await _httpClient.Put("Vehicle/" + vehicleModel.Id + "/Update", vehicleModel,
                Configuration.DefaultApiTimeout);
        }

        public async Task<string> GetDriverEmail(Guid driverId)
        {
            // The untyped Get returns an indexable result, and the email is read from its
            // Person.Email path.
            var driver = await _httpClient.Get("Driver/" + driverId, Configuration.DefaultApiTimeout);

            string ret;

            // Any exception while indexing or casting yields an empty string, so callers see ""
            // both for a missing email and for an empty one.
            try
            {
                ret = (string)driver["Person"]["Email"];
            }

            catch
            {
                ret = "";
            }

            return ret;
        }

        public Task<IEnumerable<DriverQuestionModel>> GetUnansweredNotfications()
        {
            // This method is not async, so the exception is thrown at the call itself, before any
            // task exists.
            throw new WrongInstanceRequestException("Tried to get unanswered notfications on B2C instance");
        }

        public async Task RegisterSingleUser(RegisterUserModel registerUserModel)
        {
            // Registration gets the default timeout plus 10000. The lambda receives the failure
            // and converts it.
            await _httpClient.Post<object>("Register", registerUserModel, Configuration.DefaultApiTimeout + 10000, e =>
            {
                
                try
                {
                    // Rethrowing the received exception lets the catch select on its type; any
                    // other exception type leaves the handler unchanged.
                    throw e;
                }
                catch (WebException ex)
                {
                    // A connect failure with no response, or any name-resolution failure, becomes
                    // NoInternetConnectionException before the response is read.
                    if (ex.Response == null && ex.Status == WebExceptionStatus.ConnectFailure ||
                        ex.Status == WebExceptionStatus.NameResolutionFailure)
                    {
                        throw new NoInternetConnectionException("No internet connection or server is down.", e);
                    }

                    var exResponse = (HttpWebResponse)ex.Response;

                    Logger.Append("[HttpClient.Post] Account/RequestPasswordReset response status code: " + exResponse.StatusCode);

                    // The error body is read to the end and waited on through RunSync so its text
                    // can be logged and matched below.
                    var errorDetails =
                        new StreamReader(exResponse.GetResponseStream()).ReadToEndAsync().RunSync(1000);

                    Logger.Append("[HttpClient.LogErrorResponse] response: " + errorDetails);


                    // A 404 is reported as an unreachable server rather than a missing resource.
                    if (exResponse.StatusCode == HttpStatusCode.NotFound) throw new NoInternetConnectionException("No internet connection or server is down.", e);
                    // For a 400 the body text decides the exception: "Email duplicated." gives
                    // WrongCredentialsException and "BraneMexLinkId already exists" gives
                    // AdapterIdDuplicatedException. Any other body gives BadRequestException. The
                    // checks run in that order, so a body containing both strings maps to the
                    // first.
                    if (exResponse.StatusCode == HttpStatusCode.BadRequest)
                    {
                        if (errorDetails.Contains("Email duplicated."))
                            throw new WrongCredentialsException(errorDetails, e);
                        if (errorDetails.Contains("BraneMexLinkId already exists"))
                            throw new AdapterIdDuplicatedException(errorDetails, e);
                        throw new BadRequestException("Bad Request.", e);
                    }

                    // Any other status code rethrows the original WebException.
                    throw;
                }
            });
        }

        public async Task<string> GetPersonalCode(GetPersonalCodeModel getPersonalCodeModel)
        {
            // Uses the default timeout plus 5000 and returns the response body as a string.
            return await _httpClient.Post<string>("Driver/PersonalCode", getPersonalCodeModel, Configuration.DefaultApiTimeout + 5000);
        }

        public async Task RequestPasswordReset(PasswordResetModel passwordResetModel)
        {
            // Uses the same error mapping as registration, but with the default timeout.
            await _httpClient.Post<object>("Account/RequestPasswordReset", passwordResetModel, Configuration.DefaultApiTimeout, e =>
            {
                try
                {
                    throw e;
                }
                catch (WebException ex)
                {
                    if (ex.Response == null && ex.Status == WebExceptionStatus.ConnectFailure ||
                        ex.Status == WebExceptionStatus.NameResolutionFailure)
                    {
                        throw new NoInternetConnectionException("No internet connection or server is down.", e);
                    }

                    var exResponse = (HttpWebResponse)ex.Response;

                    Logger.Append("[HttpClient.Post] Account/RequestPasswordReset response status code: " + exResponse.StatusCode);

                    var errorDetails =
                        new StreamReader(exResponse.GetResponseStream()).ReadToEndAsync().RunSync(1000);

                    Logger.Append("[HttpClient.LogErrorResponse] response: " + errorDetails);


                    if (exResponse.StatusCode == HttpStatusCode.NotFound) throw new NoInternetConnectionException("No internet connection or server is down.", e);
                    if (exResponse.StatusCode == HttpStatusCode.BadRequest)
                    {
                        // On a 400, only "Account does not exist." is singled out, as
                        // WrongCredentialsException.
                        if (errorDetails.Contains("Account does not exist."))
                            throw new WrongCredentialsException(errorDetails, e);
                        throw new BadRequestException("Bad Request.", e);
                    }

                    // Statuses other than 404 and 400 rethrow the original WebException.
                    throw;
                }
            });
        }
        #endregion
    }
}
