/*
 * Carries an email and a password, both as plain strings.
 */
namespace VELLATIA.Models.ApiModels
{
	public class GetPersonalCodeModel
	{
		public GetPersonalCodeModel()
		{
		}

        public string Password { get; set; }

        public string Email { get; set; }
    }
}
