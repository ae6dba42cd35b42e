/*
 * Event arguments carrying the fuel consumption data and current eco-driving score for one OBD
 * cycle, set only in the constructor.
 */
using System;
using VELLATIA.Models.ApiModels;

namespace VELLATIA.Models
{
    public class NewOBDCycleDataEventArgs : EventArgs
    {
        /// <summary>
        /// Private setters let handlers read these values but not replace them.
        /// </summary>
        public FuelConsumptionData FuelConsumptionData { get; private set; }
        public DriverAverageModel CurrentEcoDrivingScore { get; private set; }

        public NewOBDCycleDataEventArgs(FuelConsumptionData fuelConsumptionData, DriverAverageModel currentEco) : base()
        {
            FuelConsumptionData = fuelConsumptionData;
            CurrentEcoDrivingScore = currentEco;
        }
    }
}
