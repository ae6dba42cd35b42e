/*
 * Raises vehicle alerts from the shared OBD readings by running each reading through a debounced
 * range check (AlertCondition). UpdateConditions must run first with a non-null limit, since every
 * check is skipped while its condition is null. Each Update call counts as one sample for all four
 * checks. PropertyChanged fires only when an alert flips, not on every sample.
 */
using System.ComponentModel;
using VELLATIA.BL.Interfaces;
using VELLATIA.BL.Static;
using static VELLATIA.BL.Static.Resources;
using VELLATIA.Models.ApiModels;

namespace VELLATIA.BL.Classes
{
	public class AlertsProvider : IAlertsProvider
	{
		AlertCondition _rpmCondition;
		AlertCondition _highRPMStandingCondition;
		AlertCondition _temperatureCondition;
		AlertCondition _fuelConsumptionCondition;

		/// <summary>
		/// Last reported state of each alert, so a notification is raised only on a transition.
		/// </summary>
		bool _lastRPMTooHigh;
		bool _lastRPMStanding;
		bool _lastFuelConsumptionTooHigh;
		bool _lastTemperatureTooHigh;

		Limit _limit;

		public bool RpmTooHigh {
			get;
			private set;
		}

		public bool FuelConsumptionTooHigh {
			get;
			private set;
		}

		public bool TemperatureTooHigh {
			get;
			private set;
		}

		public bool RpmStandingTooHigh {
			get;
			private set;
		}

		public event PropertyChangedEventHandler PropertyChanged;

		public void UpdateConditions(Limit l)
		{
			_limit = l;
			if (l != null)
			{

				// Fuel alert: consumption in [MaxFuelConsumption, 99] while speed is in [30, 255],
				// for 10 samples in a row.
				_fuelConsumptionCondition = new AlertCondition(l.MaxFuelConsumption, 99, 30, 255, 10);
				_rpmCondition = new AlertCondition(l.MaxRPM, 17000, 6);
				_temperatureCondition = new AlertCondition(l.MaxTemp, 255, 6);
				// RPM in [1800, 17000] with speed exactly 0; with a time limit of 5, the sixth
				// consecutive matching sample is the first to return true.
				_highRPMStandingCondition = new AlertCondition(1800, 17000, 0, 0,5);
			}
		}

		/// <summary>
		/// LPG lowers the RPM threshold by 500 and Gasoline by 200, while Ethanol keeps MaxRPM; any
		/// other value leaves the current condition as it is. A new condition starts its sample
		/// counter from zero.
		/// </summary>
		public void UpdateFuelType(Models.FuelTypes value)
		{
			if (_limit != null)
			{
				if ((value == Models.FuelTypes.Ethanol) ||(value == Models.FuelTypes.Ethanol))
					_rpmCondition = new AlertCondition(_limit.MaxRPM, 17000, 6);
				else if (value == Models.FuelTypes.LPG)
					_rpmCondition = new AlertCondition(_limit.MaxRPM - 500, 17000, 6);
				else if (value == Models.FuelTypes.Gasoline)
					_rpmCondition = new AlertCondition(_limit.MaxRPM - 200, 17000, 6);
			}
		}

		public void Update()
		{
				UpdateFuelConsuption();
				UpdateRPM();
				UpdateTemperature();
				UpdateHighRPMStanding();
		}

		void UpdateTemperature()
		{
			if (_temperatureCondition != null)
			{
				TemperatureTooHigh = _temperatureCondition.Validate(OBDManager.ObdData.CoolantTemperature);
				if (TemperatureTooHigh != _lastTemperatureTooHigh)
				{
					_lastTemperatureTooHigh = TemperatureTooHigh;
					NotifyPropertyChanged(PropertyChangedNames.NotificationTemperatureHigh);
				}
			}
		}

		void UpdateFuelConsuption()
		{
			if (_fuelConsumptionCondition != null)
			{
				// Readings in other units are never checked, so the alert stays off for them.
				if (OBDManager.ObdData.FuelConsumptionData.Units == Models.FuelConsumptionUnits.LPer100km)
					FuelConsumptionTooHigh = _fuelConsumptionCondition.Validate(OBDManager.ObdData.FuelConsumptionData.ConsumptionPer100km, OBDManager.ObdData.Speed);
				else
					FuelConsumptionTooHigh = false;
				if (_lastFuelConsumptionTooHigh != FuelConsumptionTooHigh)
				{
					_lastFuelConsumptionTooHigh = FuelConsumptionTooHigh;
					NotifyPropertyChanged(PropertyChangedNames.NotificationFuelConsumptionHigh);
				}
			}
		}

		void UpdateRPM()
		{
			if (_rpmCondition != null)
			{
				RpmTooHigh = _rpmCondition.Validate(OBDManager.ObdData.RPM);
				if (_lastRPMTooHigh != RpmTooHigh)
				{
					_lastRPMTooHigh = RpmTooHigh;
					NotifyPropertyChanged(PropertyChangedNames.NotificationRPMHigh);
				}
			}
		}

		void UpdateHighRPMStanding()
		{
			if (_highRPMStandingCondition != null)
			{
				RpmStandingTooHigh = _highRPMStandingCondition.Validate(OBDManager.ObdData.RPM, OBDManager.ObdData.Speed);
				if (_lastRPMStanding != RpmStandingTooHigh)
				{
					_lastRPMStanding = RpmStandingTooHigh;
					NotifyPropertyChanged(PropertyChangedNames.NotificationHighRPMStanding);
				}
			}
		}

		void NotifyPropertyChanged(string propertyName)
		{
			// The event is raised with a null sender; handlers tell the alerts apart only by the
			// property name.
			if (PropertyChanged != null)
				PropertyChanged(null, new PropertyChangedEventArgs(propertyName));
		}
	}

	/// <summary>
	/// Turns a stream of readings into an alert that is true only once the reading has stayed in
	/// range for more than the time limit's number of calls in a row.
	/// </summary>
	class AlertCondition
	{
		double _lowValue;
		double _highValue;

		double _lowValue2;
		double _highValue2;

		/// <summary>
		/// Set to 2 by the five-argument constructor, which also requires the second value to be
		/// within its own range.
		/// </summary>
		int _parameterCount = 1;
		int _timeLimit;
		int _timeCounter;

		public AlertCondition(double lowValue, double hiValue, int time)
		{
			_lowValue = lowValue;
			_highValue = hiValue;
			_timeLimit = time;
		}

		public AlertCondition(double lowValue, double hiValue, double lowValue2, double hiValue2, int time)
		{
			_lowValue = lowValue;
			_highValue = hiValue;
			_lowValue2 = lowValue2;
			_highValue2 = hiValue2;
			_parameterCount = 2;
			_timeLimit = time;
		}

		public bool Validate(double? value, double? value2 = null)
		{
			// A null reading returns false without resetting the counter, so a gap doesn't break a
			// streak.
			if (value == null)
				return false;
			else if (((double)value >= _lowValue) && ((double)value <= _highValue) && _parameterCount == 1)
			{
				// With a limit of 6, the first six in-range calls raise the counter to 6 and
				// return false, and the seventh returns true.
				if (_timeCounter >= _timeLimit)
					return true;
				else
					++_timeCounter;
			}
			else if ((_parameterCount == 2) && (value2 != null))
			{
				if (((double)value >= _lowValue) && ((double)value <= _highValue) && ((double)value2 >= _lowValue2) && ((double)value2 <= _highValue2))
				{
					if (_timeCounter >= _timeLimit)
						return true;
					else
						++_timeCounter;
				}
				else
					_timeCounter = 0;
			}
			else
				_timeCounter = 0;
			// Any out-of-range reading, or a missing second value for a two-range condition, lands
			// in a reset branch above.
			return false;
		}


	}

}
