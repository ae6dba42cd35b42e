using System.Collections.Generic;

namespace VELLATIA.BL.Static.ResourceClasses
{
    /// <summary>
    /// Fixed tuning values: timeouts in milliseconds, limits, and the analytics keys of each
    /// instance.
    /// </summary>
    public class Configuration
    {
        /// <summary>
        /// Base timeout of an API call; the connectors add extra time for slow calls.
        /// </summary>
        public int DefaultApiTimeout = 10000;

        /// <summary>
        /// The ELM327 prompt that ends every reply.
        /// </summary>
        public string OBD2EndOfMessageSign = ">";

        // Automatic connection: connect timeouts, tries, and the timeouts and error limits of the
        // first requests sent to a newly connected adapter. The long timeout is for a device the
        // user picked by hand.
        public int AutomaticConnectionInitalizationTimeout = 5000;
        public int AutomaticConnectionInitalizationTimeoutLong = 10000;
        public int AutomaticConnectionInitalizationTries = 3;
        public int AutomaticConnectionSoftResetTimeout = 3000;
        public int AutomaticConnectionSoftResetErrLimitFirst = 3;
        public int AutomaticConnectionSoftResetErrLimitNext = 3;
        public int AutomaticConnectionRPMTimeout = 3000;
        public int AutomaticConnectionRPMRetryTimeout = 5000;

        /// <summary>
        /// A GPS fix counts only with an accuracy, in meters, above zero and up to this limit.
        /// </summary>
        public double GpsAccuracyLimitInclusive = 50;

        /// <summary>
        /// Smart adapter frames in a row without a fix before the GPS data is flagged old.
        /// </summary>
        public int OBDPackagesBeforeGpsDataIsOld = 5;

        /// <summary>
        /// Below this speed, in km/h, the no-GPS overlay is not shown.
        /// </summary>
        public double SpeedBelowNotShowingNoGpsOverlay = 5;

        public double BeamNGLastTraveledMetersReset = 100;
        public double BeamNGStartPointAccuracy = 0.001;

        /// <summary>
        /// Length of one camera clip; the counter and arc of the camera view count it down.
        /// </summary>
        public int VideoLengthSeconds = 30;

        /// <summary>
        /// Memory, in bytes, below which the camera shows a low-memory warning.
        /// </summary>
        public long CameraRecommendedMemory = 512L * 1024 * 1024;

        /// <summary>
        /// Appended to log lines of level WrongBehavior, so they can be searched for.
        /// </summary>
        public string LogWrongBehaviorTag = "#WrongBehavior";

        public Dictionary<Instance, string> LocalyticsApiKeys = new Dictionary<Instance, string>
        {
            { Instance.ROOT, "LOCALYTICS_KEY" }, { Instance.B2B, "LOCALYTICS_KEY_B2B" }, { Instance.B2C, "LOCALYTICS_KEY_B2C" },
            { Instance.B2C_MP, "LOCALYTICS_KEY_MP" }, { Instance.B2B_MP, "LOCALYTICS_KEY_B2B_MP" }, { Instance.B2C_SM, "LOCALYTICS_KEY_SM" },
            { Instance.B2C_JIVR, "LOCALYTICS_KEY_JIVR" }, { Instance.B2C_GARSALOR, "LOCALYTICS_KEY_GARSALOR" }
        };

        public Dictionary<Instance, string> XamarinApiKeys = new Dictionary<Instance, string>
        {
            { Instance.ROOT, "XAMARIN_KEY" }, { Instance.B2B, "XAMARIN_KEY_B2B" }, { Instance.B2C, "XAMARIN_KEY_B2C" },
            { Instance.B2C_MP, "XAMARIN_KEY_MP" }, { Instance.B2B_MP, "XAMARIN_KEY_B2B_MP" }, { Instance.B2C_SM, "XAMARIN_KEY_SM" },
            { Instance.B2C_JIVR, "XAMARIN_KEY_JIVR" }, { Instance.B2C_GARSALOR, "XAMARIN_KEY_GARSALOR" }
        };
    }
}
