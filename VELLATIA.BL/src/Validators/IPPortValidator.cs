/*
 * Validates a port string in its constructor, throwing a ValidationException when it is empty, not
 * an integer, or outside 1 to 65535.
 */
using VELLATIA.Models.CustomExceptions;
using VELLATIA.LocalizedResources.Resources;

namespace VELLATIA.BL.Validators
{
    public class IPPortValidator
    {
        public IPPortValidator(string ipPort)
        {
            if (!string.IsNullOrEmpty(ipPort))
            {
                int intPort;
                if (!int.TryParse(ipPort, out intPort))
                   throw new ValidationException("port can only contain digits");
                // Zero is rejected. As with the address fields, int.TryParse accepts surrounding
                // whitespace and a leading sign, so " 80" passes.
                if (intPort < 1 || intPort > 65535)
                   throw new ValidationException("port must be between 1 and 65535");
                return;
            }
            throw new ValidationException("port is empty");
        }
    }
}
