/*
 * Full trip record that wraps a Route as ApiModel together with duration, distance, fuel figures,
 * named averages and an eco-driving average. RouteId and HasGpsData store nothing themselves and
 * forward to ApiModel, so ApiModel must be non-null whenever they are used. Both constructors
 * assign it.
 */
using System;
using System.Collections.Generic;
using VELLATIA.Models.ApiModels;
using System.Runtime.Serialization;

namespace VELLATIA.Models
{
    /// <summary>
    /// This class is a complete model that contains
    /// all of the information about a single trip
    /// conducted by a Driver.
    /// </summary>
    [DataContract]
    public class RouteDataModel
	{
        /// <summary>
        /// Starts with an empty Averages map, an empty eco-driving model and a new Route, so
        /// RouteId and HasGpsData work at once.
        /// </summary>
        public RouteDataModel()
		{
            this.Averages = new Dictionary<string, DriverAverageModel>();
            this.RouteEcoDriving = new DriverAverageModel();
            this.ApiModel = new Route();
        }

        /// <summary>
        /// ApiModel is copied through Route's copy constructor, so header edits stay separate.
        /// RouteEcoDriving and each DriverAverageModel in Averages remain shared with the source.
        /// </summary>
        public RouteDataModel(RouteDataModel copyFrom)
        {
            if (copyFrom.ApiModel != null)
            {
                this.ApiModel = new Route(copyFrom.ApiModel);
            }
            else
            {
                this.ApiModel = new Route();
            }

            this.Duration = copyFrom.Duration;
            this.Distance = copyFrom.Distance;
            this.FuelBurnt = copyFrom.FuelBurnt;
            this.RouteId = copyFrom.RouteId;
            this.IncognitoRoute = copyFrom.IncognitoRoute;
            this.RouteEcoDriving = copyFrom.RouteEcoDriving;

            this.Averages = new Dictionary<string, DriverAverageModel>();
            if (copyFrom.Averages != null)
            {
                foreach (var entry in copyFrom.Averages)
                {
                    // Entries whose value is null are dropped, so the copy can hold fewer entries
                    // than the source.
                    if (entry.Key != null && entry.Value != null)
                    {
                        this.Averages.Add(entry.Key, entry.Value);
                    }
                }
            }
        }

        [DataMember]
        public TimeSpan Duration { get; set; }

        [DataMember]
        public bool IncognitoRoute { get; set; }

        [DataMember]
        public double Distance { get; set; }

        [DataMember]
        public double? FuelBurnt { get; set; }

        [DataMember]
        public double? RouteAverageFuelConsumption { get; set; }

        /// <summary>
        /// Not a DataMember itself; it is serialized only as ApiModel.Id.
        /// </summary>
        public Guid RouteId
        {
            get { return this.ApiModel.Id; }
            set { this.ApiModel.Id = value; }
        }

        public bool HasGpsData
        {
            get { return this.ApiModel.HasGpsData; }
            set { this.ApiModel.HasGpsData = value; }
        }

        [DataMember]
        public Dictionary<string, DriverAverageModel> Averages { get; set; }

        [DataMember]
        public DriverAverageModel RouteEcoDriving { get; set; }

        /// <summary>
        /// The setter is private, so callers change the header through the Route's own properties
        /// rather than replacing it.
        /// </summary>
        [DataMember]
        public Route ApiModel { get; private set; }

        /// <summary>
        /// Formats the start time as day, full month name, year and 24-hour time in parentheses,
        /// using the current culture's month names. ToListString returns the same text.
        /// </summary>
        public override string ToString()
        {
            return this.ApiModel.DateTime.ToString("d MMMM yyyy (HH:mm)");
        }

        public string ToListString()
        {
            return this.ApiModel.DateTime.ToString("d MMMM yyyy (HH:mm)");
        }

        /// <summary>
        /// The Id followed by the start time with seconds, which tells routes with the same minute
        /// apart.
        /// </summary>
        public string ToDebugString()
        {
            return this.ApiModel.Id + " " + this.ApiModel.DateTime.ToString("d MMMM yyyy HH:mm:ss");
        }
    }
}
