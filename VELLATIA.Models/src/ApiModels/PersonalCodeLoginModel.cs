/*
 * Pairs a personal code with the current device identifier.
 */
namespace VELLATIA.Models.ApiModels
{
	public class PersonalCodeLoginModel
	{
		public PersonalCodeLoginModel()
		{
		}

        public string PersonalCode { get; set; }

        public string CurrentDeviceId { get; set; }
    }
}
