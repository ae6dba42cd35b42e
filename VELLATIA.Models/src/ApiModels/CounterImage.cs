/*
 * Describes one stored image tied to a driver profile and a vehicle, located through BlobLink and
 * FileName. The copy constructor lets callers duplicate a record.
 */
using System;

namespace VELLATIA.Models.ApiModels
{
	public class CounterImage
	{
		public CounterImage()
		{
		}

		/// <summary>
		/// Copies all six properties one by one; passing null throws at the first property read.
		/// </summary>
		public CounterImage(CounterImage counterImage)
		{
                this.Id = counterImage.Id;
                this.DriverProfileId = counterImage.DriverProfileId;
                this.VehicleId = counterImage.VehicleId;
                this.DateTime = counterImage.DateTime;
                this.BlobLink = counterImage.BlobLink;
                this.FileName = counterImage.FileName;
            }

        public Guid Id { get; set; }

        public Guid DriverProfileId { get; set; }

        public Guid VehicleId { get; set; }

        public DateTime DateTime { get; set; }

        public string BlobLink { get; set; }

        public string FileName { get; set; }
    }
}
