/*
 * Validates a dotted IPv4 address in its constructor, throwing a ValidationException on empty
 * input, on a field count other than 4, on a field that is not an integer, or on a field outside 0
 * to 255.
 */
using VELLATIA.Models.CustomExceptions;
using VELLATIA.LocalizedResources.Resources;

namespace VELLATIA.BL.Validators
{
    public class IPAddressValidator
    {
        public IPAddressValidator(string ipAddress)
        {
            if (!string.IsNullOrEmpty(ipAddress))
            {
                // Splitting on dots keeps empty fields, so "1..2.3" has four fields and the empty
                // one fails parsing below.
                var ipFragments = ipAddress.Split('.');
                if (ipFragments.Length == 4)
                {
                    foreach (var ipFragment in ipFragments)
                    {
                        var intIpFragment = 0;
                        // int.TryParse with default styles accepts surrounding whitespace, a
                        // leading sign and leading zeros, so " 10", "+1" and "010" all pass as
                        // fields.
                        if (!int.TryParse(ipFragment, out intIpFragment))
                            throw new ValidationException("IP address can only contain digits and dots");
                        if (intIpFragment < 0 || intIpFragment > 255)
                            throw new ValidationException("each IP address field must contain value between 0 and 255");
                    }
                    return;
                }
                throw new ValidationException("IP address does not contain 4 fields");
            }
            throw new ValidationException("No IP address entered.");
        }
    }
}
