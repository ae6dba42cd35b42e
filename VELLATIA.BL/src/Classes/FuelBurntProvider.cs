using System;
using VELLATIA.BL.Interfaces;

namespace VELLATIA.BL.Classes
{
    public class FuelBurntProvider : IFuelBurntProvider
    {
        /// <summary>
        /// Accumulates litres per second over the samples in one interval, then converts the sum to
        /// litres using the time elapsed since the last computation.
        /// </summary>
        private double _litresPerSecondSum = 0;

        private int _interval = 0;

        /// <summary>
        /// Starting at -2, the first call resets the timer at -1 and returns null. The second
        /// reaches 0, computes and returns fuel. After that, with _interval 0, every call computes.
        /// </summary>
        private int _counter = -2;
        private DateTime _lastComputionTimestamp;

        public double? GetLastFuelBurnt(double? litresPerHour)
        {
            if (litresPerHour != null)
            {
                //conversia in litri / secunda e necesara ca la fiecare citire, 
                //se pot consuma foarte putine fractiuni de litru
                _litresPerSecondSum += litresPerHour.Value / 3600;
                _counter++;
                if (_counter >= _interval)
                {
                    _counter = 0;

                    //we divide the elapsed time by 1000 to get it in seconds
                    double elapsedTime = DateTime.Now.Subtract(_lastComputionTimestamp).TotalMilliseconds / 1000;
                    _lastComputionTimestamp = DateTime.Now;

                    //we multiply the consumption in liters per second by the elapsed time in seconds
                    double fuelBurnt = _litresPerSecondSum * elapsedTime;

                    //we reset the sum
                    _litresPerSecondSum = 0;

                    // Averages the summed rates over the samples. With _interval 0 the sum already
                    // holds a single sample.
                    if (_interval != 0)
                        fuelBurnt = fuelBurnt / _interval;

                    // Elapsed time measured from the default DateTime on the first pass could be
                    // huge. Only NaN and infinity are filtered out here.
                    if (!Double.IsInfinity(fuelBurnt) && !Double.IsNaN(fuelBurnt))
                        return fuelBurnt;

                }
                else
                {
                    //we had no values in this sequence. We reset the timer
                    if (_counter == -1)
                        _lastComputionTimestamp = DateTime.Now;

                    return null;
                }
                return null;
            }
            else
            {
                return null;
            }
        }
    }
}
