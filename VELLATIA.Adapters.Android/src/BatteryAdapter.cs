/*
 * Exposes battery state for IBatteryAdapter as properties, with a change event.
 */
using System;
using VELLATIA.Models;

namespace VELLATIA.Adapters.Android
{
    public class BatteryAdapter : IBatteryAdapter
    {
        public event EventHandler PropertyChanged;
        /// <summary>
        /// Only this class can set it, and it starts as false.
        /// </summary>
        public bool IsOnBattery { get; private set; }
        public BatteryStatus CurrentRead { get; set; }

        public void StartService()
        {

        }

        public void StopService()
        {

        }

    }
}
