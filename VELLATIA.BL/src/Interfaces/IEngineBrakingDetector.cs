/*
 * Declares a detector run on ObdData with an optional base engine load; Run is async, and state is
 * exposed as a flag, Duration and StartTimestamp.
 */
using VELLATIA.Models;
using System;
using System.Threading.Tasks;

namespace VELLATIA.BL.Interfaces
{
    public interface IEngineBrakingDetector
    {
        void Reset();

        Task Run(ObdData obdData, double? vehicleBaseEngineLoad);

        bool EngineBraking { get; }

        void UpdateForCurrentVehicle();

        int Duration { get; }

        DateTime StartTimestamp { get; }
    }
}
