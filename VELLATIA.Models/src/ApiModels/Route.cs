/*
 * Trip header recording which vehicle, mobile device and driver profile a trip belongs to, when it
 * started and which data sources it has. Every property is a DataMember, and the copy constructor
 * lets RouteDataModel hold its own instance.
 */
using System;
using System.Runtime.Serialization;

namespace VELLATIA.Models.ApiModels
{
    [DataContract]
    public class Route
    {
        public Route()
        {
        }

        /// <summary>
        /// Copies all eight properties. Each is a value type, so the copy shares nothing with the
        /// source.
        /// </summary>
        public Route(Route route)
        {
            this.Id = route.Id;
            this.DriverProfileId = route.DriverProfileId;
            this.MobileDeviceId = route.MobileDeviceId;
            this.VehicleId = route.VehicleId;
            this.DateTime = route.DateTime;
            this.HasGpsData = route.HasGpsData;
            this.HasObdData = route.HasObdData;
            this.IsFromSmartAdapter = route.IsFromSmartAdapter;

        }

        [DataMember]
        public Guid Id { get; set; }

        [DataMember]
        public Guid VehicleId { get; set; }

        [DataMember]
        public Guid MobileDeviceId { get; set; }

        [DataMember]
        public Guid DriverProfileId { get; set; }

        [DataMember]
        public DateTime DateTime { get; set; }

        [DataMember]
        public bool HasGpsData { get; set; }

        [DataMember]
        public bool HasObdData { get; set; }

        [DataMember]
        public bool IsFromSmartAdapter { get; set; }

    }
}
