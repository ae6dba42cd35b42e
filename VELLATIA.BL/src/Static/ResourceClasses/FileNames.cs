namespace VELLATIA.BL.Static.ResourceClasses
{
    /// <summary>
    /// Names of the files that keep unsent data on the phone, one file per collection. The same
    /// names go into the names of the dumps uploaded after a failed synchronization.
    /// </summary>
    public class FileNames
    {
        public string DataPackages = "DataPackages.json";
        public string Routes = "Routes.json";
        public string RoutesData = "RoutesData.json";
        public string RoutesEvents = "RoutesEvents.json";
        public string RoutesHistory = "RoutesHistory.json";
        public string ErrorCodes = "ErrorCodes.json";
        public string CounterImages = "CounterImages.json";
        public string RoutesToSetHasGpsData = "RoutesToSetHasGpsData.json";
    }
}
