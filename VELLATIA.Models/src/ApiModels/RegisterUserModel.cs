/*
 * Registration data: email, first and last name, and a BraneMexLinkId, all plain strings.
 */
namespace VELLATIA.Models.ApiModels
{
	public class RegisterUserModel
	{
		public RegisterUserModel()
		{
		}

        public string Email { get; set; }

        public string Firstname { get; set; }

        public string Lastname { get; set; }

        public string BraneMexLinkId { get; set; }
    }
}
