/*
 * Flags sudden acceleration from consecutive OBD samples while the engine is on. When speed is
 * present it compares speed jumps; only when speed is missing does it fall back to engine load.
 */
using VELLATIA.BL.Interfaces;
using VELLATIA.BL.Static;
using static VELLATIA.BL.Static.StaticClasses;
using VELLATIA.Models;

namespace VELLATIA.BL.Classes
{
    public class SuddenAccelerationDetector : ISuddenAccelerationDetector
    {
        private const int _cricitalFactorSpeed = 15;

        private const int _cricitalFactorLoad = 70;

        /// <summary>
        /// Last seen speed and load; neither is updated while the engine is off.
        /// </summary>
        private int _previousSpeed,_previousLoad;

        public bool SuddenAcceleration { get; private set; }

        public int StrengthFactor { get; private set; }

        public void Reset()
        {
            SuddenAcceleration = false;
            StrengthFactor = 0;
        }

        public void Run(ObdData obdData)
        {
            var suddenAccelerating = false;
            if (GlobalVariables.EngineTurnedOn)
            {
                if (obdData.Speed.HasValue)
                {
                    // A zero current or previous speed skips the check, so pulling away from
                    // standstill is never flagged; e.g. 40 followed by 60 gives StrengthFactor 20,
                    // above 15. When the check is skipped StrengthFactor keeps its previous value.
                    if (obdData.Speed.Value!=0 && _previousSpeed !=0)
                    {
                        StrengthFactor = obdData.Speed.Value-_previousSpeed;

                        if (StrengthFactor > _cricitalFactorSpeed)
                        {
                            suddenAccelerating = true;
                            Logger.Append("[SuddenAccelerationDetector:Run] Is sudden acceleratingn by speed. value:" + StrengthFactor, LogLevel.Any);
                        }
                    }

                    _previousSpeed = obdData.Speed.Value;
                }
                else if (obdData.EngineLoad.HasValue)
                {
                    // Load must exceed 70 on two consecutive samples that lack speed; the stored
                    // value is truncated to int.
                    if (obdData.EngineLoad.Value > _cricitalFactorLoad && _previousLoad > _cricitalFactorLoad)
                    {
                        suddenAccelerating = true;
                        Logger.Append("[SuddenAccelerationDetector:Run] Is sudden accelerating by load. value:" + obdData.EngineLoad.Value + " and " + _previousLoad , LogLevel.Any);
                    }

                    _previousLoad =(int)obdData.EngineLoad.Value;
                }



            }
            SuddenAcceleration = suddenAccelerating;
        }


    }

}
