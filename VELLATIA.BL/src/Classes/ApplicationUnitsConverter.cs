/*
 * Converts stored metric measurements into the user's chosen unit system and supplies matching
 * unit labels. The constructor loads the persisted choice into the shared GlobalVariables.Units
 * and resolves Unset from the current region. Every conversion and label method reads that shared
 * value on each call, so any code that changes it affects all of them at once. The ConvertValue
 * overloads route by average name or OBD data type to the per-quantity helpers. Any setting other
 * than Imperial returns the value unchanged.
 */
using VELLATIA.BL.Interfaces;
using VELLATIA.BL.Static;
using static VELLATIA.BL.Static.Resources;
using VELLATIA.Models;

namespace VELLATIA.BL.Classes
{
	public class ApplicationUnitsConverter : IApplicationUnitsConverter
	{
		public ApplicationUnitsConverter()
		{
			// Auto is resolved once from the current region and persisted, so later runs no longer
			// follow the region.
			GlobalVariables.Units = StaticClasses.Settings.Read<ApplicationUnits>(SettingsKeys.ApplicationUnits);
			if (GlobalVariables.Units == ApplicationUnits.Unset)
			{
				if (System.Globalization.RegionInfo.CurrentRegion.IsMetric)
				{
					StaticClasses.Settings.Write(SettingsKeys.ApplicationUnits, ApplicationUnits.Metric);
					GlobalVariables.Units = ApplicationUnits.Metric;
				}
				else
				{
					StaticClasses.Settings.Write(SettingsKeys.ApplicationUnits, ApplicationUnits.Imperial);
					GlobalVariables.Units = ApplicationUnits.Imperial;
				}
			}
			
		}
		public void SetUnits(Models.ApplicationUnits units)
		{
			// Only persists; GlobalVariables.Units keeps its old value, so conversions change only
			// after a new converter is constructed.
			StaticClasses.Settings.Write(SettingsKeys.ApplicationUnits, units);
		}

		/// <summary>
		/// Matching is by string equality against the AveragesNames constants, checked in order;
		/// GPSSpeed and Speed both use GetSpeed.
		/// </summary>
		public double ConvertValue(string averageType, double value)
		{
			if (averageType == AveragesNames.CoolantTemperature)
				return GetTemperature(value);
			if (averageType == AveragesNames.FuelBurnt)
				return GetVolume(value);
			if (averageType == AveragesNames.FuelConsumptionPer100km)
				return GetFuelConsumptionPerDistance(value);
			if (averageType == AveragesNames.FuelConsumptionPerHour)
				return GetFuelConsumptionPerTime(value);
			if (averageType == AveragesNames.GPSSpeed)
				return GetSpeed(value);
			if (averageType == AveragesNames.Speed)
				return GetSpeed(value);
			if (averageType == AveragesNames.TraveledDistance)
				return GetDistance(value);
			// Unrecognised averages pass through unconverted.
			return value;
		}

		/// <summary>
		/// For OBD data, only coolant temperature and speed are converted; any other type, such as
		/// RPM, passes through unchanged.
		/// </summary>
		public double ConvertValue(ObdDataType obdType, double value)
		{
			if (obdType == ObdDataType.CoolantTemperature)
				return GetTemperature(value);
			if (obdType == ObdDataType.Speed)
				return GetSpeed(value);
			return value;
		}

		/// <summary>
		/// Converts km/h to mph: 100 km/h gives 62.14 mph. GetDistance uses the same factor to turn
		/// kilometres into miles.
		/// </summary>
		public double GetSpeed(double value)
		{
			if(GlobalVariables.Units == ApplicationUnits.Imperial)
				return value * 0.6214;
			return value;
		}


		/// <summary>
		/// Each label overload returns "not set" when the units are neither Imperial nor Metric,
		/// such as Unset.
		/// </summary>
		public string GetSpeed()
		{
			if (GlobalVariables.Units == ApplicationUnits.Imperial)
				return "mph";
			if (GlobalVariables.Units == ApplicationUnits.Metric)
				return "km/h";
			return "not set";
		}

		public double GetDistance(double value)
		{
			if (GlobalVariables.Units == ApplicationUnits.Imperial)
				return value * 0.6214;
			return value;		
		}

		public string GetDistance()
		{
			if (GlobalVariables.Units == ApplicationUnits.Imperial)
				return "mi";
			if (GlobalVariables.Units == ApplicationUnits.Metric)
				return "km";
			return "not set";
		}

		public double GetVolume(double value)
		{
			// Litres to US gallons: 50 l becomes 13.21 gal.
			if (GlobalVariables.Units == ApplicationUnits.Imperial)
				return value * 0.2642;
			return value;		
		}

		public string GetVolume()
		{
			if (GlobalVariables.Units == ApplicationUnits.Imperial)
				return "gal";
			if (GlobalVariables.Units == ApplicationUnits.Metric)
				return "l";
			return "not set";
		}

		public double GetFuelConsumptionPerDistance(double value)
		{
			// Inverts the unit, since l/100km and mpg are reciprocal: 8 l/100km gives about 29.4
			// mpg; 0 gives infinity.
			if (GlobalVariables.Units == ApplicationUnits.Imperial)
				return 235.214582/value;
			return value;		
		}

		public string GetFuelConsumptionPerDistance()
		{
			if (GlobalVariables.Units == ApplicationUnits.Imperial)
				return "mpg";
			if (GlobalVariables.Units == ApplicationUnits.Metric)
				return "l/100km";
			return "not set";
		}

		/// <summary>
		/// Uses the same litre-to-gallon factor as GetVolume: 10 l/h gives 2.642 gal/h.
		/// </summary>
		public double GetFuelConsumptionPerTime(double value)
		{
			if (GlobalVariables.Units == ApplicationUnits.Imperial)
				return value * 0.2642;
			return value;		
		}

		public string GetFuelConsumptionPerTime()
		{
			if (GlobalVariables.Units == ApplicationUnits.Imperial)
				return "gal/h";
			if (GlobalVariables.Units == ApplicationUnits.Metric)
				return "l/h";
			return "not set";
		}

		/// <summary>
		/// Converts Celsius to Fahrenheit: 90 °C gives 32 + 162 = 194 °F.
		/// </summary>
		public double GetTemperature(double value)
		{
			if (GlobalVariables.Units == ApplicationUnits.Imperial)
				return 32 + 1.8*value;
			return value;
		}

		public string GetTemperature()
		{
			if (GlobalVariables.Units == ApplicationUnits.Imperial)
				return "°F";
			if (GlobalVariables.Units == ApplicationUnits.Metric)
				return "°C";
			return "not set";
		}
	}
}
