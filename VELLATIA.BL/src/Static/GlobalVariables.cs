/*
 * Holds mutable process-wide state that screens and services read and write directly, plus helpers
 * that derive the application name, API address, iOS app id and platform string from
 * ApplicationConfiguration and CurrentPlatform. Most fields are plain statics with no locking.
 * Only AddingPointsToRouteAllowed and the backing field of ShouldStartNewRoute are volatile.
 * UnitTestsMode also changes how StaticClasses resolves its services. Setting ShouldStartNewRoute
 * logs through StaticClasses.Logger, so an ILogger must be resolvable from the container before
 * that property is first assigned.
 */
using VELLATIA.Models;
using System;
using VELLATIA.Models.ApiModels;

namespace VELLATIA.BL.Static
{
    public static class GlobalVariables
    {
        public static string VehicleLabel;
        public static VehicleModel Vehicle;
        public static VehicleModel VehicleToEdit;
        public static bool IncognitoMode;
        public static ApplicationMode ApplicationMode;
        public static bool ShouldPopFromBackstack;
        public static bool UnhandledExceptionOccured;
        public static bool NeedToShowCarToast;
        public static bool ShouldStartNewRouteImmediately;
        public static int CustomFieldToUpdate;
        #region diagnostic

        public static bool AutomaticConnectionNeedTimer;

        #endregion
        /// <summary>
        /// volatile makes each read see the latest write from other threads, but it does not make a
        /// read followed by a write on this field atomic.
        /// </summary>
        public static volatile bool AddingPointsToRouteAllowed;
        private static volatile ShouldStartNewRouteStatus _shouldStartNewRoute;
        /// <summary>
        /// Every assignment, including one that repeats the current value, writes a log line, so
        /// frequent setting produces frequent log output.
        /// </summary>
        public static ShouldStartNewRouteStatus ShouldStartNewRoute
        {
            get { return _shouldStartNewRoute;}
            set
            {
                _shouldStartNewRoute = value;
                StaticClasses.Logger.Append("setting ShouldStartNewRoute to " + value);
            }
        }
        public static string WiFiHostIP;
        public static string WiFiHostPort;
        public static string CurrentProtocol;
        public static MobilePlatform CurrentPlatform;
        public static int SystemVersionMajor;
        public static int SystemVersionMinor;

        public static RouteDataModel CurrentRouteData;
        public static RouteDataModel SelectedTrip;
        public static string UniqueDeviceId;
        public static ApplicationUnits Units;
        public static bool EngineTurnedOn;
        public static Guid DriverId;
        /// <summary>
        /// When true, every StaticClasses service property goes back to the container on each
        /// access instead of using its cached Lazy instance.
        /// </summary>
        public static bool UnitTestsMode;
        /// <summary>
        /// Always returns false; no field or configuration value changes it.
        /// </summary>
        public static bool AreMocksAllowed
        {
            get
            {
                return false;
            }
        }

        public static bool ShouldSelectModeOnNewRoutePage;

        /// <summary>
        /// B2C_MP and B2B_MP share one name, and any instance not tested here, such as ROOT or B2C,
        /// gets the final default name.
        /// </summary>
        public static string GetApplicationName()
        {
            if (ApplicationConfiguration.CurrentInstance == Instance.B2C_MP || 
                ApplicationConfiguration.CurrentInstance == Instance.B2B_MP)
                return "Garage Connect";
            if (ApplicationConfiguration.CurrentInstance == Instance.B2C_GARSALOR)
                return "Roadly";   
            if (ApplicationConfiguration.CurrentInstance == Instance.B2C_SM)
                return "Nova";
            return "EcuDrive";
        }

        /// <summary>
        /// An environment variable that is set and not empty overrides every instance and model
        /// check. For ROOT the result depends on ApplicationModel, and any other model gives an
        /// empty string. B2C_SM and B2C_GARSALOR map to the same address, and unlisted instances
        /// such as B2B_MP return an empty string that callers must handle. For example, with the
        /// default CurrentInstance of B2C_MP and no variable set, the link-api address is returned.
        /// </summary>
        public static string GetApiUrl()
        {
            // VELLATIA_API_URL, when set, points the app at another API address.
            if (!string.IsNullOrEmpty(Environment.GetEnvironmentVariable("VELLATIA_API_URL"))) return Environment.GetEnvironmentVariable("VELLATIA_API_URL");
            if (ApplicationConfiguration.CurrentInstance == Instance.ROOT)
            {
                if (ApplicationConfiguration.ApplicationModel == ApplicationModel.B2B)
                    return "http://api-b2b.example";
                if (ApplicationConfiguration.ApplicationModel == ApplicationModel.B2C)
                    return "http://api-b2c.example/";
                return "";
            }
            if (ApplicationConfiguration.CurrentInstance == Instance.B2C_MP)
                return "https://link-api.example/";
            if (ApplicationConfiguration.CurrentInstance == Instance.B2C)
                return "http://api-b2c.example/";
            if (ApplicationConfiguration.CurrentInstance == Instance.B2C_SM)
                return "http://api-sm.example/";
            if (ApplicationConfiguration.CurrentInstance == Instance.B2C_GARSALOR)
                return "http://api-sm.example/";
            return "";
        }

        /// <summary>
        /// Only B2C_MP and B2C have an id; every other instance returns an empty string.
        /// </summary>
        public static string GetiOSAppId()
        {
            if (ApplicationConfiguration.CurrentInstance == Instance.B2C_MP)
                return "IOS_APP_ID_MP";
            if (ApplicationConfiguration.CurrentInstance == Instance.B2C)
                return "IOS_APP_ID_B2C";
            return "";
        }

        /// <summary>
        /// Any platform value other than Android or IPhone, including the enum's default if it is
        /// neither, is reported as "WP8".
        /// </summary>
        public static string GetPlatformString()
        {
            if (CurrentPlatform == MobilePlatform.Android)
                return "Android";
            if (CurrentPlatform == MobilePlatform.IPhone)
                return "iOS";
            return "WP8";
        }
    }
}
