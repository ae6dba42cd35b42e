/*
 * Holds the string names that identify each driver statistic, with four of them switched to other
 * spellings when the stats model is Classic. The constructor fixes the spelling once, and
 * UsedAverages later collects whatever the public fields hold at its first read into a cached
 * list.
 */
using System.Collections.Generic;

namespace VELLATIA.BL.Static.ResourceClasses
{
    /// <summary>
    /// Names of the driver statistics. The Legacy stats model renames four of them in the
    /// constructor.
    /// </summary>
    public class AveragesNames
    {
        public string EcoDriving = "EcoDriving";
        public string RPM = "Rpm";
        public string Airflow = "Airflow";
        public string Lambda = "Lambda";
        public string FuelLevel = "FuelLevel";
        public string ThrottlePosition = "ThrottlePosition";
        /// <summary>
        /// Defaults to "OBDSpeed", which keeps this speed apart from GPSSpeed; under Classic it
        /// becomes plain "Speed".
        /// </summary>
        public string Speed = "OBDSpeed";
        public string CoolantTemperature = "CoolantTemperature";
        public string ShortFuelTrim = "ShortFuelTrim";
        public string LongFuelTrim = "LongFuelTrim";
        public string EngineLoad = "EngineLoad";
        public string FuelPressure = "FuelPressure";
        public string FuelRate = "FuelRate";
        public string AcceleratorPedal = "AcceleratorPedal";
        public string FuelConsumptionPerHour = "FuelConsumptionPerHour";
        public string FuelConsumptionPer100km = "FuelConsumptionPer100km";
        public string GPSSpeed = "GPSSpeed";
        /// <summary>
        /// Under Unified this is "Distance" and TraveledTime is "Duration"; under Classic both take
        /// their field names, "TraveledDistance" and "TraveledTime".
        /// </summary>
        public string TraveledDistance = "Distance";
        public string TraveledTime = "Duration";
        public string FuelBurnt = "FuelBurnt";
        public string Voltage = "Voltage";

        /// <summary>
        /// The rename depends on ApplicationConfiguration.DriverStatsModel at construction time and
        /// is not re-evaluated afterwards.
        /// </summary>
        public AveragesNames()
        {
            // Field initializers run before this body, so any other model, including the Unified
            // default, keeps the initializer values above.
            if (ApplicationConfiguration.DriverStatsModel == DriverStatsModel.Classic)
            {
                TraveledDistance = "TraveledDistance";
                TraveledTime = "TraveledTime";
                RPM = "RPM";
                Speed = "Speed";
            }
        }

        /// <summary>
        /// Stays null until the first read of UsedAverages fills it.
        /// </summary>
        private List<string> _usedAverages;
        /// <summary>
        /// The list is built on first read and cached, so it reflects the names as they were at
        /// that moment.
        /// </summary>
        public List<string> UsedAverages
        {
            get
            {
                // The last four entries repeat fields listed earlier, so the list has 25 entries
                // and, for example under Classic, both "RPM" and "Speed" occur twice.
                return _usedAverages ?? (_usedAverages = new List<string>
                {
                    EcoDriving,
                    RPM,
                    Airflow,
                    Lambda,
                    FuelLevel,
                    ThrottlePosition,
                    Speed,
                    CoolantTemperature,
                    ShortFuelTrim,
                    LongFuelTrim,
                    EngineLoad,
                    FuelPressure,
                    FuelRate,
                    AcceleratorPedal,
                    FuelConsumptionPerHour,
                    FuelConsumptionPer100km,
                    GPSSpeed,
                    TraveledDistance,
                    TraveledTime,
                    FuelBurnt,
                    Voltage,
                    TraveledDistance, TraveledTime, RPM, Speed
                });
            }
        }
    }
}
