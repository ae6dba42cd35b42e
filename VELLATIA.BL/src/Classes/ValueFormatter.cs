/*
 * Turns numeric route values into display strings. Values go through the injected units converter,
 * and the converter's unit label is appended. Missing fuel values render as "n/a". Time helpers
 * format TimeSpans as days, hours and minutes, and dates with the current culture's month names
 * and short time pattern.
 */
using VELLATIA.BL.Interfaces;
using VELLATIA.BL.Static;
using static VELLATIA.BL.Static.StaticClasses;
using System;

namespace VELLATIA.BL.Classes
{
    public class ValueFormatter : IValueFormatter
    {
        IApplicationUnitsConverter _units;

        private String _notAvaliableString = "n/a";

        public ValueFormatter(IApplicationUnitsConverter units)
        {
            _units = units;
        }

        public string Distance(double distanceKilometers)
        {
            // The converted value is formatted to two decimals, followed by the unit label from
            // the parameterless overload.
            return _units.GetDistance(distanceKilometers).ToString("0.00") + _units.GetDistance();
        }

        /// <summary>
        /// Days appear only when nonzero, while hours and minutes always appear. For example, 1 day
        /// 2 hours 5 minutes gives "1d 2h 5m", and 45 minutes gives "0h 45m".
        /// </summary>
        public string TimeDHM(TimeSpan value)
        {
            String toReturn = "";
            if (value.Days != 0)
            {
                toReturn += value.Days.ToString("0") + "d ";
            }
            toReturn += value.Hours.ToString("0") + "h ";
            toReturn += value.Minutes.ToString("0") + "m";
            return toReturn;
        }

        public string TimeHM(TimeSpan value)
        {
            // Days are folded into hours; for example, 1 day 2 hours 5 minutes gives "26h 5m".
            return "" + Math.Truncate(value.TotalHours).ToString("0") + "h " + value.Minutes.ToString("0") + "m";
        }

        public string TimeFullDate(DateTime value)
        {
            // Builds the day number, the full month name in the current culture, then the year.
            return value.Day + " " + System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.GetMonthName(value.Month) + " " + value.Year;
        }

        public String Time(DateTime value)
        {
            return value.ToString("t");
        }

        public string TimeFullDateTime(DateTime value)
        {
            return TimeFullDate(value) + " " + Time(value);
        }

        public string FuelBurnt(double? fuel)
        {
            // A null fuel value is shown as "n/a" and is never passed to the converter; other
            // values are converted and shown with one decimal.
            if (fuel.HasValue)
            {
                return _units.GetVolume(fuel.Value).ToString("0.0") + _units.GetVolume();
            }
            else
            {
                return _notAvaliableString;
            }
        }

        public String FuelConsumptionTime(double? fuel)
        {
            if (fuel.HasValue)
            {
                return _units.GetFuelConsumptionPerTime(fuel.Value).ToString("0.0") + _units.GetFuelConsumptionPerTime();
            }
            else
            {
                return _notAvaliableString;
            }
        }

        public String FuelConsumptionDistance(double? fuel)
        {
            if (fuel.HasValue)
            {
                return _units.GetFuelConsumptionPerDistance(fuel.Value).ToString("0.0") + _units.GetFuelConsumptionPerDistance();
            }
            else
            {
                return _notAvaliableString;
            }
        }
    }
}
