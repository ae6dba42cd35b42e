/*
 * Flags sudden braking when the speed drop per second between consecutive samples exceeds 15,
 * using the wall-clock time between Run calls.
 */
using System;
using VELLATIA.BL.Interfaces;
using VELLATIA.BL.Static;
using static VELLATIA.BL.Static.StaticClasses;
using VELLATIA.Models;

namespace VELLATIA.BL.Classes
{
    public class SuddenBrakingDetector : ISuddenBrakingDetector
    {
        private const int CricitalFactor = 15;

        private int _previousSpeed;

        private DateTime _previousTimestamp = DateTime.Now;

        

        public bool SuddenBreaking { get; private set; }

        public int StrengthFactor { get; private set; }

        public void Reset()
        {
            SuddenBreaking = false;
            StrengthFactor = 0;
        }

        public void Run(ObdData obdData)
        {
            bool suddenBreaking = false;
            var currentTimestamp = DateTime.Now;

            if (GlobalVariables.EngineTurnedOn)
            {
                if (obdData.Speed.HasValue)
                {
                    // A zero current or previous speed skips the check, so braking to a full stop
                    // is not flagged.
                    if (obdData.Speed.Value != 0 && _previousSpeed != 0)
                    {
                        // E.g. 60 then 40 one second apart gives 20 per second and sets the flag;
                        // the same drop over two seconds gives 10 and does not. The quotient is
                        // truncated toward zero.
                        var diff = _previousSpeed - obdData.Speed.Value;

                        StrengthFactor = (int)(diff / currentTimestamp.Subtract(_previousTimestamp).TotalSeconds);

                        if (StrengthFactor > CricitalFactor)
                        {
                            suddenBreaking = true;
                            Logger.Append("[SuddenAccelerationDetector:Run] Is sudden accelerating. Factor value:" + StrengthFactor, LogLevel.Any);
                        }
                    }
                }
            }

            // The previous speed and time advance on every sample that has speed, even with the
            // engine off, so the baseline stays current for the next rate.
            if (obdData.Speed.HasValue)
            {
                _previousSpeed = obdData.Speed.Value;
                _previousTimestamp = currentTimestamp;
            }

            SuddenBreaking = suddenBreaking;
        }


    }
}
