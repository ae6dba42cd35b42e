/*
 * A video record linked to a route by RouteId, with an id, a name and coordinates.
 */
using System;

namespace VELLATIA.Models.ApiModels
{
	public class RouteVideo
	{
		public RouteVideo()
		{
		}

        public Guid Id { get; set; }

        public Guid RouteId { get; set; }

        public string Name { get; set; }

        public double Latitude { get; set; }

        public double Longitude { get; set; }
    }
}
