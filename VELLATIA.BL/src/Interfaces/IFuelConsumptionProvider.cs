/*
 * Declares a provider updated with ObdData for a set fuel type, exposing its FuelConsumptionData
 * and a NewReading event.
 */
using VELLATIA.Models;
using System;

namespace VELLATIA.BL.Interfaces
{
    public interface IFuelConsumptionProvider
    {
        FuelConsumptionData Data { get; }

        void SetFuelType(FuelTypes fuelType);

        void Update(ObdData obdData);

        event EventHandler NewReading;
    }
}
