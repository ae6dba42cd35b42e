/*
 * One typed event on a route, placed by coordinates and time and tied to its route through
 * RouteId.
 */
using System;

namespace VELLATIA.Models.ApiModels
{
	public class RouteEvent
	{
		public RouteEvent()
		{
        }

        /// <summary>
        /// Copies all six properties. Type is a free string and is not checked against any enum.
        /// </summary>
        public RouteEvent(RouteEvent routeEvent)
        {
            this.Id = routeEvent.Id;
            this.Date = routeEvent.Date;
            this.Latitude = routeEvent.Latitude;
            this.Longitude = routeEvent.Longitude;
            this.RouteId = routeEvent.RouteId;
            this.Type = routeEvent.Type;
		}
    
        public Guid Id { get; set; }

        public Guid RouteId { get; set; }

        public string Type { get; set; }

        public DateTime Date { get; set; }

        public double Longitude { get; set; }

        public double Latitude { get; set; }
    }
}
