/*
 * One position report of a driver in a vehicle: coordinates, heading and time, keyed by the
 * vehicle and driver ids.
 */
using System;

namespace VELLATIA.Models.SignalR
{
	public class ActiveDriverModel
	{
		public ActiveDriverModel()
		{
        }

        public double Latitude { get; set; }

        public double Longitude { get; set; }

        public double Heading { get; set; }

        public DateTime Date { get; set; }

        public Guid VehicleId { get; set; }

        public Guid DriverId { get; set; }
    }
}
