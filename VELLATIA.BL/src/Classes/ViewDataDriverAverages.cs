/*
 * Builds display entries for driver statistics, each holding a type name, a unit label, a
 * localized description, a number format and a formatted value string. GetDriverStatModel does the
 * work and the public methods call it, then adjust its result. A value is looked up in a set
 * order: route fields first for a few types, then the caller's dictionary or the route's Averages,
 * and then the static DriverAveragesProvider.OverallAverages. The sentinel "notSetYet" marks an
 * entry that has no value yet, and "n/a" marks one for which no source had it.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using VELLATIA.BL.Interfaces;
using VELLATIA.BL.Static.Extensions;
using static VELLATIA.BL.Static.Resources;
using VELLATIA.Models;

namespace VELLATIA.BL.Classes
{
	public class ViewDataDriverAverages:IViewDataDriverAverages
	{
		private IEcoDrivingProvider _ecoDrivingProvider;
		private IApplicationUnitsConverter _units;

		/// <summary>
		/// Starting format for every entry and the only format FormatDistance uses: one decimal
		/// place, so 12.345 becomes "12.3" with the current culture's decimal separator.
		/// </summary>
		private string _defaultFormat = "0.0";
		public ViewDataDriverAverages(IEcoDrivingProvider ecoDrivingProvider,IApplicationUnitsConverter units)
		{
			_units = units;
			_ecoDrivingProvider = ecoDrivingProvider;
		}
		/// <summary>
		/// Returns fourteen entries in a fixed display order; Voltage and EngineLoad are not among
		/// them. When from is null, values come from the overall averages and the eco-driving
		/// provider's overall score.
		/// </summary>
		public ObservableCollection<DriverStatisticsModel> GetDataForDriverStats(RouteDataModel from = null)
		{
			var driverStatisticsModel = new ObservableCollection<DriverStatisticsModel>();
			
			driverStatisticsModel.Add(GetDriverStatModel(AveragesNames.TraveledDistance, from));
			driverStatisticsModel.Add(GetDriverStatModel(AveragesNames.TraveledTime, from));
			driverStatisticsModel.Add(GetDriverStatModel(AveragesNames.FuelBurnt, from));
			
			driverStatisticsModel.Add(GetDriverStatModel(AveragesNames.FuelConsumptionPer100km, from));
			driverStatisticsModel.Add(GetDriverStatModel(AveragesNames.FuelConsumptionPerHour, from));
			
			driverStatisticsModel.Add(GetDriverStatModel(AveragesNames.Speed, from));
			driverStatisticsModel.Add(GetDriverStatModel(AveragesNames.RPM, from));
			driverStatisticsModel.Add(GetDriverStatModel(AveragesNames.AcceleratorPedal, from));
			driverStatisticsModel.Add(GetDriverStatModel(AveragesNames.ThrottlePosition, from));
			driverStatisticsModel.Add(GetDriverStatModel(AveragesNames.CoolantTemperature, from));
			driverStatisticsModel.Add(GetDriverStatModel(AveragesNames.Airflow, from));
			driverStatisticsModel.Add(GetDriverStatModel(AveragesNames.ShortFuelTrim, from));
			driverStatisticsModel.Add(GetDriverStatModel(AveragesNames.LongFuelTrim, from));
			driverStatisticsModel.Add(GetDriverStatModel(AveragesNames.EcoDriving, from));
			
			return driverStatisticsModel;
		}

		/// <summary>
		/// The dictionary, if given, replaces the global averages as the lookup source. Units are
		/// cleared for "n/a" so that no unit label is shown next to a missing value.
		/// </summary>
		public DriverStatisticsModel GetForType(string type,Dictionary<string,VELLATIA.Models.ApiModels.DriverAverageModel> dict = null)
		{
			var item = GetDriverStatModel(type, null, dict);
			if (item.Value == "n/a") {
				item.Units = string.Empty;
			}
			return item;
		}
		/// <summary>
		/// Returns the formatted value only, including "n/a" when no source has the type.
		/// </summary>
		public string GetValueForType(string type,Dictionary<string,VELLATIA.Models.ApiModels.DriverAverageModel> dict = null)
		{
			return GetDriverStatModel(type, null, dict).Value;
		}

		/// <summary>
		/// For example, an RPM average of 2150 gives "2150.0 r/min", while a missing value gives
		/// "n/a" with no unit after it.
		/// </summary>
		public string GetValueForTypeWithUnits(string type, Dictionary<string, VELLATIA.Models.ApiModels.DriverAverageModel> dict = null)
		{
			var item = GetDriverStatModel(type, null, dict);
			var valueWithUnits = item.Value;
			if (valueWithUnits != "n/a") {
				valueWithUnits = valueWithUnits + " "+item.Units;
			}

			return valueWithUnits;
		}
		/// <summary>
		/// The long else-if chain only sets units, description, format and kind, and for a few
		/// overall types it reads a value from the route. Every other value is filled in by the
		/// lookup after the chain. An unknown type keeps the default format and the average kind.
		/// </summary>
		private DriverStatisticsModel GetDriverStatModel(string type, RouteDataModel from=null,Dictionary<string,VELLATIA.Models.ApiModels.DriverAverageModel> dict=null)
		{
		    var item = new DriverStatisticsModel(){Type = type,Kind = VELLATIA.LocalizedResources.Resources.AppResources.CustomFieldKindAverage,Format = _defaultFormat};
			// The lookup below runs only while Value still equals this sentinel, so a branch that
			// writes a value skips it.
			item.Value = "notSetYet";
			
			
			if (type == AveragesNames.Speed)
			{
				item.Units = _units.GetSpeed();
				item.Description=VELLATIA.LocalizedResources.Resources.AppResources.CustomFieldDescriptionSpeedCounter;
			}
			else if (type == AveragesNames.RPM)
			{
				item.Units = "r/min";
				item.Description=VELLATIA.LocalizedResources.Resources.AppResources.CustomFieldDescriptionRPMCounter;
			}
			else if (type == AveragesNames.Voltage)
			{
                item.Units = "V";
                item.Format = "0.00";
				item.Description=VELLATIA.LocalizedResources.Resources.AppResources.CustomFieldDescriptionRPMCounter;
			}
			else if (type == AveragesNames.ThrottlePosition)
			{
				item.Units = VELLATIA.LocalizedResources.Resources.AppResources.DriverStatisticsPercentUnit;
				item.Description=VELLATIA.LocalizedResources.Resources.AppResources.CustomFieldDescriptionThroothlePosition;
			}
			else if (type == AveragesNames.AcceleratorPedal)
			{
				item.Units = VELLATIA.LocalizedResources.Resources.AppResources.DriverStatisticsPercentUnit;
				item.Description=VELLATIA.LocalizedResources.Resources.AppResources.CustomFieldDescriptionAcceleratorPedal;
			}
			else if (type == AveragesNames.CoolantTemperature)
			{
				item.Units = _units.GetTemperature();
				item.Description=VELLATIA.LocalizedResources.Resources.AppResources.CustomFieldDescriptionCoolantTemperature;
			}
			else if (type == AveragesNames.Airflow)
			{
				item.Units = "g/s";
                item.Format = "0.00";
				item.Description=VELLATIA.LocalizedResources.Resources.AppResources.CustomFieldDescriptionMassAirflow;
			}
			else if (type == AveragesNames.FuelConsumptionPer100km)
			{
				item.Units = _units.GetFuelConsumptionPerDistance();
				item.Description=VELLATIA.LocalizedResources.Resources.AppResources.CustomFieldDescriptionFuelConsumption;
				item.Format = "0.00";
			}
			else if (type == AveragesNames.FuelConsumptionPerHour)
			{
				item.Units = _units.GetFuelConsumptionPerTime();
				item.Description=VELLATIA.LocalizedResources.Resources.AppResources.CustomFieldDescriptionFuelConsumption;
				item.Format = "0.00";
			}
			else if (type == AveragesNames.EngineLoad)
			{
				item.Units = VELLATIA.LocalizedResources.Resources.AppResources.DriverStatisticsPercentUnit;
				item.Description=VELLATIA.LocalizedResources.Resources.AppResources.CustomFieldDescriptionEngineLoad;
                item.Format = "0.0";
			}
			else if (type == AveragesNames.ShortFuelTrim)
			{
				item.Units = VELLATIA.LocalizedResources.Resources.AppResources.DriverStatisticsPercentUnit;
				item.Description=VELLATIA.LocalizedResources.Resources.AppResources.CustomFieldDescriptionShortFuelTrim;
				item.Format = "0.00";
			}
			else if (type == AveragesNames.LongFuelTrim)
			{
				item.Units = VELLATIA.LocalizedResources.Resources.AppResources.DriverStatisticsPercentUnit;
				item.Description=VELLATIA.LocalizedResources.Resources.AppResources.CustomFieldDescriptionLongFuelTrim;
				item.Format = "0.00";
			}
			else if (type == AveragesNames.TraveledDistance)
			{
				item.Units = _units.GetDistance();
				item.Description=VELLATIA.LocalizedResources.Resources.AppResources.CustomFieldDescriptionTraveledDistance;
				item.Kind = VELLATIA.LocalizedResources.Resources.AppResources.CustomFieldKindOverall;
				// Distance is read from the route only when a route is given; otherwise it falls
				// through to the averages lookup.
				if (from != null)
				{
					// The route distance is passed through the units converter before it is
					// written.
					item.Value = _units.ConvertValue(type, from.Distance).ToString(item.Format);
				}
			}
			else if (type==AveragesNames.EcoDriving)
			{
				item.Units = "pts";
				item.Description=VELLATIA.LocalizedResources.Resources.AppResources.CustomFieldDescriptionEcoDriving;
				item.Format = "0.0";
				item.Kind = VELLATIA.LocalizedResources.Resources.AppResources.CustomFieldKindOverall;
				// Both paths write a value, so eco-driving never reaches the lookup and never
				// shows "n/a".
				if (from == null)
				{
					item.Value = _ecoDrivingProvider.OverallScore.ToString(item.Format);
				}
				else
				{
					item.Value = from.RouteEcoDriving.Value.ToString(item.Format);
				}
			}
			else if (type == AveragesNames.TraveledTime)
			{
				item.Units = VELLATIA.LocalizedResources.Resources.AppResources.DriverStatisticsCoolantTraveledTime;
				item.Description=VELLATIA.LocalizedResources.Resources.AppResources.CustomFieldDescriptionTraveledTime;
				// The duration text is built by FormatDuration and not by ToString(Format), so no
				// number format applies here.
				item.Format = "";
				item.Kind = VELLATIA.LocalizedResources.Resources.AppResources.CustomFieldKindOverall;
				if (from != null)
				{
					item.Value=FormatDuration(from.Duration);
				}
			}
			else if (type == AveragesNames.FuelBurnt)
			{
				item.Units = _units.GetVolume();
				item.Description=VELLATIA.LocalizedResources.Resources.AppResources.CustomFieldDescriptionFuelBurnt;
				item.Format = "0.00";
				item.Kind = VELLATIA.LocalizedResources.Resources.AppResources.CustomFieldKindOverall;
				if (from != null)
				{
					// If the route has no fuel figure, the sentinel remains and the value is taken
					// from the route's Averages dictionary instead.
					if (from.FuelBurnt.HasValue)
					{
						item.Value = _units.ConvertValue(type, from.FuelBurnt.Value).ToString(item.Format);
					}
				}
			}

			// A dictionary passed by the caller takes precedence over the route's own Averages.
			if (from != null && dict == null)
			{
				dict = from.Averages;
			}
			if (item.Value == "notSetYet")
			{
				if (dict != null)
				{
					if (dict.ContainsKey(type))
					{
						// A traveled time in the dictionary holds a tick count in Value, so it is
						// cast to long; 36000000000 ticks is one hour.
						if (type == AveragesNames.TraveledTime)
						{
							item.Value = FormatDuration((long)dict[type].Value);
						}
						else
						{							
							item.Value = _units.ConvertValue(type,dict[type].Value).ToString(item.Format);
						}						
					}
					else if (type == AveragesNames.Speed && dict.ContainsKey(AveragesNames.GPSSpeed))
					{
						item.Value=_units.GetSpeed(dict[AveragesNames.GPSSpeed].Value).ToString(item.Format);
					}
					else
					{
						item.Value = "n/a";
					}
				}
				else
				{
					// Reached only when there is neither a dictionary nor a route, so the value
					// comes from the application-wide static averages.
					if (DriverAveragesProvider.OverallAverages.ContainsKey(type))
					{
					    // Duration-like entries here are read from TimeValue instead of Value, and
					    // "RouteSpan" is handled the same way as traveled time.
					    if (type == AveragesNames.TraveledTime || type == "RouteSpan")
						{
							item.Value = FormatDuration(DriverAveragesProvider.OverallAverages[type].TimeValue);
						}
						else
						{
							item.Value = _units.ConvertValue(type, DriverAveragesProvider.OverallAverages[type].Value).ToString(item.Format);
						}						
					}
					else if (type == AveragesNames.Speed && DriverAveragesProvider.OverallAverages.ContainsKey(AveragesNames.GPSSpeed))
					{
					    item.Value = _units.GetSpeed(DriverAveragesProvider.OverallAverages[AveragesNames.GPSSpeed].Value).ToString(item.Format);
					}
					else
					{
						item.Value = "n/a";
					}
				}
			}
			
			return item;
		}
		/// <summary>
		/// Turns a tick count into a TimeSpan and formats it with the ToDHMFormat extension; the
		/// dictionary lookups and the global averages lookup use this overload.
		/// </summary>
		public string FormatDuration(long ticks)
		{
			var values = TimeSpan.FromTicks(ticks);
		    return values.ToDHMFormat();
		}

		/// <summary>
		/// Total hours are floored, so whole days roll into the hour count. For example, 1 day, 2
		/// hours and 5 minutes gives TotalHours of about 26.08, which prints as "26h:05m". Minutes
		/// are padded to two digits and seconds are dropped.
		/// </summary>
		public string FormatDuration(TimeSpan value)
		{
		    return Math.Floor(value.TotalHours).
		               ToString("00") +
		           "h:" +
		           value.Minutes.ToString("00") + "m";
		}

		/// <summary>
		/// Formats with the default one-decimal format and no unit conversion, so 12.34 becomes
		/// "12.3".
		/// </summary>
		public string FormatDistance(double value)
		{
            return value.ToString(_defaultFormat);
		}
	}
}
