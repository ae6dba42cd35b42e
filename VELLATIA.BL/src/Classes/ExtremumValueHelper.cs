/*
 * Tracks a running minimum or maximum. Check reports a new extremum only once at least one earlier
 * value has failed to reach the extremum.
 */
using System;
using VELLATIA.BL.Static;
using static VELLATIA.BL.Static.StaticClasses;
using VELLATIA.Models;

namespace VELLATIA.BL.Classes
{
    public class ExtremumValueHelper
    {
        private Double _extremum;
        private bool _hadDistantValue;
        private bool _isMinimum;

        public ExtremumValueHelper(bool isMinimum)
        {
            _isMinimum = isMinimum;
            // Starting from the opposite limit makes the first value always become the extremum.
            _extremum = isMinimum ? Double.MaxValue : Double.MinValue;
        }

        public ExtremumValueHelper(bool isMinimum, double extremum)
        {
            _isMinimum = isMinimum;
            _extremum = extremum;

        }

        /// <summary>
        /// Check if new value is a new minimum/maximum
        /// </summary>
        /// <param name="newValue"></param>
        /// <returns></returns>
        public bool Check(Double newValue)
        {
            // Ties count as new extremums because of the <= and >= tests. For a maximum: 5 returns
            // false (no earlier value missed yet), 3 returns false and sets the flag, 6 returns
            // true.
            bool isExtremum;

            if (_isMinimum)
                isExtremum = CheckMinimum(newValue);
            else
                isExtremum = CheckMaximum(newValue);

            if (isExtremum)
            {
                _extremum = newValue;
            }
            else
            {
                // The flag is never cleared, so after the first missed value every later extremum
                // returns true.
                _hadDistantValue = true;
            }

            return isExtremum && _hadDistantValue;
        }

        private bool CheckMinimum(Double newValue)
        {
            return newValue <= _extremum;
        }

        private bool CheckMaximum(Double newValue)
        {
            return newValue >= _extremum;
        }
    }
}
