/*
 * Validates an email address in its constructor, separating the empty case from the malformed case
 * with different localized ValidationException messages.
 */
using VELLATIA.LocalizedResources.Resources;
using VELLATIA.Models.CustomExceptions;
using System.Text.RegularExpressions;

namespace VELLATIA.BL.Validators
{
    public class EmailValidator
    {
        /// <summary>
        /// The local part is either a quoted string or starts and ends with a letter or digit with
        /// no consecutive dots. The domain is either a bracketed dotted four-number literal or
        /// letter-digit labels ending in a 2 to 6 letter top-level label.
        /// </summary>
        public const string EmailRegex =
        "^(?(\")(\"[^\"]+?\"@)|(([0-9a-zA-Z]((\\.(?!\\.))|[-!#\\$%&'\\*\\+/=\\?\\^`\\{\\}\\|~\\w])*)(?<=[0-9a-zA-Z])@))" +
        "(?(\\[)(\\[(\\d{1,3}\\.){3}\\d{1,3}\\])|(([0-9a-zA-Z][-\\w]*[0-9a-zA-Z]\\.)+[a-zA-Z]{2,6}))$";

        public EmailValidator(string email)
        {
            if (string.IsNullOrEmpty(email))
            {
                throw new ValidationException(AppResources.MessageBoxEmailCannotBeEmpty);
            }

            if (!Regex.Match(email, EmailRegex).Success)
            {
                throw new ValidationException(AppResources.MessageBoxEmailNotValid);
            }
        }
    }
}
