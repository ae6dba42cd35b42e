/*
 * Declares a nullable mapping from a litres-per-hour reading to a fuel-burnt value.
 */
namespace VELLATIA.BL.Interfaces
{
    public interface IFuelBurntProvider
    {
        double? GetLastFuelBurnt(double? litresPerHour);
    }
}
