/*
 * Per-vehicle thresholds for engine speed, fuel consumption and temperature.
 */
namespace VELLATIA.Models.ApiModels
{
	public class Limit
	{
        public int MaxRPM { get; set; }

        public double MaxFuelConsumption { get; set; }

        public double MaxTemp { get; set; }
    }
}
