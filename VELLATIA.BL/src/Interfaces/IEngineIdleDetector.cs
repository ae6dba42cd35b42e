/*
 * Declares a synchronous detector with the same Reset, flag, Duration and StartTimestamp shape as
 * IEngineBrakingDetector.
 */
using VELLATIA.Models;
using System;

namespace VELLATIA.BL.Interfaces
{
    public interface IEngineIdleDetector
    {
        void Reset();

        void Run(ObdData obdData);

        bool EngineIdle { get; }

        int Duration { get; }

        DateTime StartTimestamp { get; }
    }
}
