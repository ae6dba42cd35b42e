/*
 * Reports an application mode as OBD only when it is one of the three adapter modes: OBD_BT2,
 * OBD_BT4 or OBD_WiFi.
 */
using VELLATIA.Models;

namespace VELLATIA.BL.Classes
{
    public static class ApplicationModeExtensions
    {
        public static bool IsOBD(this ApplicationMode type)
        {
            return (type == ApplicationMode.OBD_BT2) || (type == ApplicationMode.OBD_BT4) || (type == ApplicationMode.OBD_WiFi);
        }
    }
}
