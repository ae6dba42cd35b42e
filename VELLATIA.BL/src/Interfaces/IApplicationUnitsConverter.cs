/*
 * Declares unit handling. Each quantity has a string overload that returns its unit label and a
 * double overload that converts a value. There are also generic converters keyed by OBD type or
 * average name, and SetUnits to choose the unit system.
 */
using VELLATIA.Models;

namespace VELLATIA.BL.Interfaces
{
    public interface IApplicationUnitsConverter
    {
        double ConvertValue(ObdDataType obdType, double value);
        double ConvertValue(string averageType, double value);
        string GetDistance();
        double GetDistance(double value);
        string GetFuelConsumptionPerDistance();
        double GetFuelConsumptionPerDistance(double value);
        string GetFuelConsumptionPerTime();
        double GetFuelConsumptionPerTime(double value);
        string GetSpeed();
        double GetSpeed(double value);
        string GetTemperature();
        double GetTemperature(double value);
        string GetVolume();
        double GetVolume(double value);
        void SetUnits(ApplicationUnits units);

    }
}
