using VELLATIA.Models;

namespace VELLATIA.BL.Classes
{
    public static class ApplicationModeExtensions
    {
        /// <summary>
        /// Only the Bluetooth 2, Bluetooth 4 and WiFi modes count as OBD.
        /// </summary>
        public static bool IsOBD(this ApplicationMode type)
        {
            return (type == ApplicationMode.OBDBluetooth2) || (type == ApplicationMode.OBDBluetooth4) || (type == ApplicationMode.OBDWifi);
        }
    }
}
