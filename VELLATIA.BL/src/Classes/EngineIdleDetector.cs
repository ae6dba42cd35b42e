/*
 * Tracks whether the engine is idling, meaning engine on, speed 0 and RPM strictly between 300 and
 * 1300, and how long the current idle period has lasted in milliseconds.
 */
using System;
using VELLATIA.BL.Interfaces;
using VELLATIA.BL.Static;
using VELLATIA.Models;

namespace VELLATIA.BL.Classes
{
    public class EngineIdleDetector: IEngineIdleDetector
    {
        private DateTime _fromTimestamp;

        public bool EngineIdle { get; private set; }

        public void Reset()
        {
            _fromTimestamp = DateTime.Now;
            EngineIdle = false;
            Duration = 0;
        }

        public void Run(ObdData obdData)
        {
            var engineIdle = false;

            if (GlobalVariables.EngineTurnedOn && obdData.Speed.HasValue && obdData.RPM.HasValue)
            {
                if (obdData.Speed.Value == 0 && obdData.RPM.Value < 1300 && obdData.RPM.Value > 300)
                {
                    // The first idle sample only records the start time; later consecutive idle
                    // samples measure Duration from it, and Duration keeps its last value after
                    // idling ends until Reset.
                    if (!EngineIdle)
                        _fromTimestamp = DateTime.Now;
                    else
                        Duration = (int)DateTime.Now.Subtract(_fromTimestamp).TotalMilliseconds;

                    engineIdle = true;
                }
            }

            EngineIdle = engineIdle;
        }

        public int Duration { get; private set; }

        public DateTime StartTimestamp
        {
            get { return _fromTimestamp; }
        }
    }
}
