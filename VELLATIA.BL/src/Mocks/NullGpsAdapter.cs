/*
 * Meets IGpsAdapter without producing data: GpsData holds whatever callers set, Start and
 * IsLocationServiceTurnedOn return true, and PropertyChanged is never raised.
 */
using VELLATIA.Adapters;
using VELLATIA.Models;
using System;

namespace VELLATIA.BL.Mocks
{
    public class NullGpsAdapter : IGpsAdapter
    {
        public GpsData GpsData { get; set; }
        public void Dispose()
        {
        }

        public bool Start()
        {
            return true;
        }

        public void Stop()
        {
        }
        public bool IsLocationServiceTurnedOn()
        {
            return true;
        }
		#pragma warning disable 67
        public event EventHandler PropertyChanged;
    }
}
