/*
 * Validates a password in its constructor, throwing one localized message for empty input and
 * another for a failed pattern match.
 */
using VELLATIA.LocalizedResources.Resources;
using VELLATIA.Models.CustomExceptions;
using System.Text.RegularExpressions;

namespace VELLATIA.BL.Validators
{
    public class PasswordValidator
    {
        /// <summary>
        /// The lookahead needs at least one digit anywhere, and the whole string must be 8 to 20
        /// characters other than a newline. For example, "abcdefg1" passes, while "abcdefgh" fails.
        /// </summary>
        public const string PasswordRegex = "^((?=.*\\d).{8,20})$";

        public PasswordValidator(string password)
        {
            if (string.IsNullOrEmpty(password))
            {
                throw new ValidationException(AppResources.MessageBoxPasswordCannotBeEmpty);
            }

            if (!Regex.Match(password, PasswordRegex).Success)
            {
                throw new ValidationException(AppResources.MessageBoxPasswordNotValid);
            }
        }
    }
}
