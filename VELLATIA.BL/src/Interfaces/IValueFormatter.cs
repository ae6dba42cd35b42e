/*
 * Declares string formatting for kilometre distances, fuel values, time spans and date-times.
 */
using System;

namespace VELLATIA.BL.Interfaces
{
    public interface IValueFormatter
    {
        string Distance(double distanceKilometers);

        /// <summary>
        /// The three fuel formatters take double?, so callers may pass a missing reading as null.
        /// </summary>
        string FuelBurnt(double? fuel);

        string FuelConsumptionDistance(double? fuel);
        
        string FuelConsumptionTime(double? fuel);

        /// <summary>
        /// TimeDHM and TimeHM both take a TimeSpan, while the Time methods take a DateTime.
        /// </summary>
        string TimeDHM(TimeSpan value);

        string TimeHM(TimeSpan value);

        string TimeFullDate(DateTime value);

        string Time(DateTime value);

        string TimeFullDateTime(DateTime value);
    }
}
