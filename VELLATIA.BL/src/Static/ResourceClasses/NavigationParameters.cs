namespace VELLATIA.BL.Static.ResourceClasses
{
    /// <summary>
    /// Arguments passed with a navigation and read back from Navigation.NavigationParameter by
    /// the page navigated to; as in PageNames, each value matches its field name.
    /// </summary>
    public class NavigationParameters
    {
        public string DriverStatsPageShouldShowErrorCodes = "DriverStatsPageShouldShowErrorCodes";
        public string FromTile = "FromTile";
        public string SelectVehiclePageSelectionDisabled = "SelectVehiclePageSelectionDisabled";
        public string StartPageShouldConnectToDevice = "StartPageShouldConnectToDevice";
        public string StartPageShouldDisplayLastUsedApplicationMode = "StartPageShouldDisplayLastUsedApplicationMode";
    }
}
