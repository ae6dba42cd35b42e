/*
 * Connects the app to the B2B backend through the injected HTTP client: it logs a driver in by
 * personal code and reads phone numbers, vehicles and message history. Those reads build their
 * paths from driver and company ids read from Settings, so the right ids must already be stored
 * when they run. Calls this instance does not support throw WrongInstanceRequestException, except
 * vehicle update, which only logs.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using VELLATIA.Adapters;
using VELLATIA.BL.Interfaces;
using static VELLATIA.BL.Static.Resources;
using static VELLATIA.BL.Static.StaticClasses;
using VELLATIA.Models;
using VELLATIA.Models.ApiModels;
using VELLATIA.Models.CustomExceptions;
using VELLATIA.Models.SignalR;

namespace VELLATIA.BL.Classes
{
    public class B2BApiConnector : IInstanceApiConnector
    {
        private readonly IHttpClient _httpClient;
        private readonly IDeviceDataProvider _deviceDataProvider;

        public B2BApiConnector(IHttpClient httpClient, IDeviceDataProvider deviceDataProvider)
        {
            _deviceDataProvider = deviceDataProvider;
            _httpClient = httpClient;
        }

        /// <summary>
        /// Posts the personal code together with this device's unique id to Driver/Login and
        /// returns the IdsBatch the server answers with.
        /// </summary>
        public async Task<IdsBatch> SetPersonalCode(string personalCode)
        {
            var loginModel = new PersonalCodeLoginModel()
            {
                PersonalCode = personalCode,
                CurrentDeviceId = _deviceDataProvider.GetUniqueDeviceId()
            };

            return await _httpClient.Post<IdsBatch>("Driver/Login", loginModel, Configuration.DefaultApiTimeout);
        }

        public async Task<ObservableCollection<PhoneNumber>> GetCompanyPhoneNumbers()
        {
            return await _httpClient.Get<ObservableCollection<PhoneNumber>>("Driver/" + Settings.Read<Guid>(SettingsKeys.DriverId) + "/PhoneNumber", Configuration.DefaultApiTimeout);
        }

        public async Task<List<VehicleModel>> GetVehicles()
        {
            // The timeout here is 30000 above the default used by the other calls. Only the Data
            // list of the wrapper is returned, so a null response would throw
            // NullReferenceException on the next line.
            var apiVehicleModel = await _httpClient.Get<ApiVehicleModel>("Company/" + Settings.Read<Guid>(SettingsKeys.CompanyId) + "/Vehicle", Configuration.DefaultApiTimeout + 30000);

            return apiVehicleModel.Data;
        }

        public async Task<IEnumerable<DriverQuestionModel>> GetUnansweredNotfications()
        {
            // Requests the driver's whole MessageHistory path; no filtering for unanswered items
            // happens in this method.
            return await _httpClient.Get<IEnumerable<DriverQuestionModel>>("Driver/" + Settings.Read<Guid>(SettingsKeys.DriverId) + "/MessageHistory", Configuration.DefaultApiTimeout);
        }

        public async Task AddVehicle(VehicleModel vehicleModel)
        {
            // The throw sits inside an async body, so the exception surfaces when the returned
            // task is awaited, not when the method is called.
            throw new WrongInstanceRequestException("Tried to add vehicle on B2B instance");
        }

        public async Task RemoveVehicle(VehicleModel vehicleModel)
        {
            throw new WrongInstanceRequestException("Tried to remove vehicle on B2B instance");
        }

        /// <summary>
        /// Unlike add and remove, update does not throw; it writes a log entry and completes
        /// normally.
        /// </summary>
        public async Task UpdateVehicle(VehicleModel vehicleModel)
        {
            Logger.Append("Tried to update vehicle on B2B instance", LogLevel.Any);
        }
        
        public async Task<string> GetDriverEmail(Guid driverId)
        {
            throw new WrongInstanceRequestException("Tried to get driver email on B2B instance");
        }

        public async Task RegisterSingleUser(RegisterUserModel registerUserModel)
        {
            throw new WrongInstanceRequestException("Tried to register single user on B2B instance");
        }

        public async Task<string> GetPersonalCode(GetPersonalCodeModel getPersonalCodeModel)
        {
            throw new WrongInstanceRequestException("Tried to get personal code from email/password on B2B instance");
        }

        public async Task RequestPasswordReset(PasswordResetModel passwordResetModel)
        {
            throw new WrongInstanceRequestException("Tried to reset password on B2B instance");
        }
    }
}
