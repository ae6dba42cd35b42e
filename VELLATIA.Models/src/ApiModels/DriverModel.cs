/*
 * Driver record that joins a PersonModel with device identifiers, licence and emergency phone
 * numbers, and a personal code.
 */
using System;

namespace VELLATIA.Models.ApiModels
{
	public class DriverModel
	{
		public DriverModel()
		{
		}

        public Guid Id { get; set; }

        public string CurrentDeviceId { get; set; }

        public string DrivingLicenseNumber { get; set; }

        public string EmergencyPhoneNumber { get; set; }

        public string PersonalCode { get; set; }

        public PersonModel Person { get; set; }

        public Guid MobileId { get; set; }
    }
}
