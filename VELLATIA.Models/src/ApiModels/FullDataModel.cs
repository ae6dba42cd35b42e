using System;
using Newtonsoft.Json;

namespace VELLATIA.Models.ApiModels
{
    /// <summary>
    /// This class is a model for one second of
    /// a trip conducted by a driver.
    /// </summary>
    public class FullDataModel
	{
        public FullDataModel()
		{
        }

        [JsonProperty(PropertyName = "n")]
        public int Number { get; set; }

        [JsonProperty(PropertyName = "r")]
        public Guid RouteId { get; set; }

        [JsonProperty(PropertyName = "d")]
        public DateTime DateTime { get; set; }

        [JsonProperty(PropertyName = "o")]
        public ObdData ObdData { get; set; }

        [JsonProperty(PropertyName = "g")]
        public GpsData GpsData { get; set; }

        /// <summary>
        /// The "er" and "ed" keys are part of the wire format and must stay unchanged.
        /// </summary>
        [JsonProperty(PropertyName = "er")]
        public double EcoDrivingRoute { get; set; }

        [JsonProperty(PropertyName = "ed")]
        public double EcoDrivingDriver { get; set; }
    }
}
