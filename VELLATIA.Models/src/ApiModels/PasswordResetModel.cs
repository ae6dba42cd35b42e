/*
 * Holds only the email address for a password reset request.
 */
namespace VELLATIA.Models.ApiModels
{
	public class PasswordResetModel
	{
		public PasswordResetModel()
		{
		}

        public string Email { get; set; }
    }
}
