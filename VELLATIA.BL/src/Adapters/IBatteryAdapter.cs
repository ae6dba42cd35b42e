using System;
using VELLATIA.Models;

namespace VELLATIA.Adapters
{
    /// <summary>
    /// The phone's power state; PropertyChanged is raised when it changes.
    /// </summary>
    public interface IBatteryAdapter
    {
        event EventHandler PropertyChanged;
        bool IsOnBattery { get; }
        BatteryStatus CurrentRead { get; set; }
        void StartService();
        void StopService();
    }
}
