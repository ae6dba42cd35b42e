/*
 * Declares an interpreter that turns raw response strings into interpreted OBD responses, raises
 * NewFrame, and exposes the current frame and sensor readings.
 */
using VELLATIA.Models;
using System;

namespace VELLATIA.BL.Interfaces
{
    public interface IDataInterpreter
    {
        OBDInterpretedResponse Run(string data, OBDRequest responseFor = null);
        event EventHandler NewFrame;

        SAInterpretedFrame CurrentFrame { get; }
        GpsData CurrentGpsData { get; }
        AccelerometerData CurrentAccelerometerData { get; }
        GyroscopeData CurrentGyroscopeData { get; }

    }
}
