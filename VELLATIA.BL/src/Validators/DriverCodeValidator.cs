/*
 * Validates a driver's personal code in its constructor, throwing a ValidationException with a
 * localized message on null, on a length other than 9, or on non-digits.
 */
using VELLATIA.Models.CustomExceptions;
using System.Text.RegularExpressions;
using VELLATIA.LocalizedResources.Resources;

namespace VELLATIA.BL.Validators
{
    public class DriverCodeValidator
    {
        public DriverCodeValidator(string personalCode)
        {
            if (personalCode != null)
            {
                // An empty string is not null, so it gets the 9-digits message rather than the
                // not-entered one.
                if (personalCode.Length == 9)
                {
                    var isNumber = Regex.Match(personalCode, @"^\d+$");
                    if (isNumber.Success)
                    {
                        return;
                    }
                    throw new ValidationException(AppResources.MessageBoxDriverCodeOnlyNumbers);
                }
                throw new ValidationException(AppResources.MessageBoxDriverCode9Digits);
            }
            throw new ValidationException(AppResources.MessageBoxDriverCodeNotEntered);
        }
    }
}
