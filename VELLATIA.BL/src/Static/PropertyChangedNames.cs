namespace VELLATIA.BL.Static
{
    /// <summary>
    /// Property names raised by AlertsProvider and read by the data sending and the dashboard.
    /// Constants, because DataSendingController switches on them.
    /// </summary>
    public static class PropertyChangedNames
    {
        public const string NotificationTemperatureHigh = "NotificationTemperatureHigh";
        public const string NotificationRPMHigh = "NotificationRPMHigh";
        public const string NotificationHighRPMStanding = "NotificationHighRPMStanding";
        public const string NotificationFuelConsumptionHigh = "NotificationFuelConsumptionHigh";
        public const string SuddenBreakingChanged = "SuddenBreakingChanged";
    }
}
