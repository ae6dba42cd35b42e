/*
 * Validates a first or last name in its constructor, accepting only ASCII letters.
 */
using VELLATIA.LocalizedResources.Resources;
using VELLATIA.Models.CustomExceptions;
using System.Text.RegularExpressions;

namespace VELLATIA.BL.Validators
{
    public class NameValidator
    {
        public NameValidator(string name)
        {
            if (name != null)
            {
                // The + requires at least one letter, so an empty string gets the only-letters
                // message. Spaces, hyphens and accented letters are also rejected.
                if (Regex.Match(name, @"^[a-zA-Z]+$").Success)
                {
                    return;
                }
                throw new ValidationException(AppResources.MessageBoxNameOrSurnameOnlyLetters);
            }
            throw new ValidationException(AppResources.MessageBoxNameOrSurnameNotEntered);
        }
    }
}
