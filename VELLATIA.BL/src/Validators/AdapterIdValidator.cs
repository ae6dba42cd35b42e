/*
 * Validates an adapter id in its constructor. It either returns normally or throws a
 * ValidationException carrying a localized message. Checks run in order: null, length of 8, then
 * digits only.
 */
using VELLATIA.LocalizedResources.Resources;
using VELLATIA.Models.CustomExceptions;
using System.Text.RegularExpressions;

namespace VELLATIA.BL.Validators
{
    public class AdapterIdValidator
    {
        public AdapterIdValidator(string adapterId)
        {
            if (adapterId != null)
            {
                if (adapterId.Length == 8)
                {
                    // In .NET, \d matches any Unicode decimal digit, not only ASCII 0 to 9. For
                    // example, "1234567a" passes the length check but fails here.
                    var isNumber = Regex.Match(adapterId, @"^\d+$");
                    if (isNumber.Success)
                    {
                        return;
                    }
                    throw new ValidationException(AppResources.MessageBoxAdapterNumberInvalid);
                }
                throw new ValidationException(AppResources.MessageBoxAdapterNumber8Digits);
            }
            throw new ValidationException(AppResources.MessageBoxAdapterNumberNotEntered);
        }
    }
}
