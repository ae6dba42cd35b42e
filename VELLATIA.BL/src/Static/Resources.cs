/*
 * Exposes one shared instance of each resource class through static fields, created in declaration
 * order during type initialization, so callers reach names, keys and requests as
 * Resources.Name.Member.
 */
using VELLATIA.BL.Interfaces;
using VELLATIA.BL.Static.ResourceClasses;
using Flags = VELLATIA.BL.Static.ResourceClasses.Flags;

namespace VELLATIA.BL.Static
{
    /// <summary>
    /// These singletons are created once, when Resources is first touched. AveragesNames reads
    /// ApplicationConfiguration.DriverStatsModel at that moment.
    /// </summary>
    public static class Resources
    {
        public static FileNames FileNames = new FileNames();
        public static Flags Flags = new Flags();
        public static Configuration Configuration = new Configuration();
        public static SettingsKeys SettingsKeys = new SettingsKeys();
        public static PageNames PageNames = new PageNames();
        public static OBDRequests OBDRequests = new OBDRequests();
        public static SARequests SARequests = new SARequests();
        public static OBDConsts OBDConsts = new OBDConsts();
        /// <summary>
        /// DriverStatsModel must therefore be set before Resources initializes, which happens no
        /// later than the first access to any of these fields.
        /// </summary>
        public static AveragesNames AveragesNames = new AveragesNames();
        public static NavigationParameters NavigationParameters = new NavigationParameters();
    }
}
