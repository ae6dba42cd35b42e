/*
 * Declares async calls for personal codes, vehicles, unanswered driver questions, company phone
 * numbers, registration and password reset. Vehicle add, remove and update take a whole
 * VehicleModel and return a plain Task, so a failure can only reach the caller as a faulted task.
 */
using VELLATIA.Models.ApiModels;
using VELLATIA.Models.SignalR;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Collections.ObjectModel;

namespace VELLATIA.BL.Interfaces
{
    public interface IInstanceApiConnector
    {
        Task<IdsBatch> SetPersonalCode(string personalCode);

        Task<List<VehicleModel>> GetVehicles();

        Task<IEnumerable<DriverQuestionModel>> GetUnansweredNotfications();

        /// <summary>
        /// Returns an ObservableCollection, unlike GetVehicles, which returns a List.
        /// </summary>
        Task<ObservableCollection<PhoneNumber>> GetCompanyPhoneNumbers();

        Task AddVehicle(VehicleModel vehicleModel);

        Task RemoveVehicle(VehicleModel vehicleModel);

        Task UpdateVehicle(VehicleModel vehicleModel);

        Task<string> GetDriverEmail(Guid driverId);

        /// <summary>
        /// Unlike GetDriverEmail, which takes a Guid, this lookup takes a GetPersonalCodeModel and
        /// returns a string.
        /// </summary>
        Task<string> GetPersonalCode(GetPersonalCodeModel getPersonalCodeModel);

        Task RegisterSingleUser(RegisterUserModel registerUserModel);

        Task RequestPasswordReset(PasswordResetModel passwordResetModel);
    }
}
