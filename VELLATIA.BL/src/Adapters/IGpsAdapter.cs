using System;
using VELLATIA.Models;

namespace VELLATIA.Adapters
{
    /// <summary>
    /// The platform location service; PropertyChanged is raised when GpsData changes.
    /// </summary>
    public interface IGpsAdapter
    {
        GpsData GpsData { get; }
        bool Start();
        void Stop();
        bool IsLocationServiceTurnedOn();
        void Dispose();
        event EventHandler PropertyChanged;
    }
}
