/*
 * Holds process-wide static switches that pick the product instance, the business model, the
 * driver statistics model, the smart adapter protocol version and whether the camera and SignalR
 * features start on or off; GlobalVariables branches on CurrentInstance and ApplicationModel to
 * derive names and addresses.
 */
using VELLATIA.BL.Interfaces;

namespace VELLATIA.BL.Static
{
    public class ApplicationConfiguration
    {
        public static ApplicationModel ApplicationModel = ApplicationModel.B2C;
        public static DriverStatsModel DriverStatsModel = DriverStatsModel.Unified;
        public static FunctionalityState CameraFunctionality = FunctionalityState.On;
        public static FunctionalityState SignalRFunctionality = FunctionalityState.Off;
        public static Instance CurrentInstance = Instance.B2C_MP;
        public static int SmartAdapterProtocolVersion = 1;
    }
}
