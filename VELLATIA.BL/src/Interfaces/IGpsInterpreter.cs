/*
 * Declares a GPS source started asynchronously with a bool result and stopped synchronously,
 * keeping both the current and the last accurate GpsData, with NewData and SignalLost events.
 */
using VELLATIA.Models;
using System;
using System.Threading.Tasks;

namespace VELLATIA.BL.Interfaces
{
    public interface IGpsInterpreter
    {
        event EventHandler NewData;

        GpsData LastAccurateData { get; }

        GpsData CurrentData { get; }

        Task <bool> Start();

        void Stop();

        bool IsAccurate { get; }

        event EventHandler SignalLost;

        bool IsLocationServiceTurnedOn();
    }
}
