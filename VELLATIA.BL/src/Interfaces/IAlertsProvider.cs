/*
 * Declares an alert source with four threshold flags and property change notification, plus calls
 * to update the limits, the fuel type, and an Update method.
 */
using VELLATIA.Models;
using System.ComponentModel;
using VELLATIA.Models.ApiModels;

namespace VELLATIA.BL.Interfaces
{
    public interface IAlertsProvider
    {
        bool RpmTooHigh { get; }
        bool FuelConsumptionTooHigh { get; }
        bool TemperatureTooHigh { get; }
        bool RpmStandingTooHigh { get; }
        event PropertyChangedEventHandler PropertyChanged;
        void UpdateConditions(Limit l);
        void UpdateFuelType(FuelTypes value);
        void Update();
    }
}
