using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using VELLATIA.Models.ApiModels;

namespace VELLATIA.Models
{
    /// <summary>
    /// This class provides a subset of a RouteDataModel.
    /// </summary>
    [DataContract]
    public class RouteInfo
    {
        /// <summary>
        /// This constuctor makes RouteIfo wrap around a given RouteDataModel.
        /// </summary>
        /// <param name="copyFrom">The RouteDataModel which is to be wrapped by a new RouteInfo.</param>
        public RouteInfo(RouteDataModel copyFrom)
        {
            this.Duration = copyFrom.Duration;
            this.Distance = copyFrom.Distance;
            this.FuelBurnt = copyFrom.FuelBurnt;
            this.StartingTime = copyFrom.ApiModel.DateTime;

            this.Averages = new Dictionary<string, DriverAverageModel>();

            // Shares the DriverAverageModel instances with the source; only the dictionary itself
            // is new.
            foreach (var entry in copyFrom.Averages)
            {
                this.Averages.Add(entry.Key, entry.Value);
            }
        }

        [DataMember]
        public TimeSpan Duration { get; set; }

        [DataMember]
        public double Distance { get; set; }

        [DataMember]
        public double? FuelBurnt { get; set; }

        [DataMember]
        public DateTime StartingTime { get; set; }

        [DataMember]
        public Dictionary<string, DriverAverageModel> Averages { get; set; }
    }
}
