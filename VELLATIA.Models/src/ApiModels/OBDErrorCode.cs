/*
 * An error-code record with a description, a date and a vehicle id.
 */
using System;

namespace VELLATIA.Models.ApiModels
{
	public class OBDErrorCode
	{
		public OBDErrorCode()
		{
		}

		/// <summary>
		/// Copies each of the four properties; strings, DateTime and Guid cannot be changed in
		/// place, so the copy is independent. A null argument throws NullReferenceException.
		/// </summary>
		public OBDErrorCode(OBDErrorCode errorCode)
		{
            this.Code = errorCode.Code;
            this.Description = errorCode.Description;
            this.Date = errorCode.Date;
            this.VehicleId = errorCode.VehicleId;
        }

        public string Code { get; set; }

        public string Description { get; set; }

        public DateTime Date { get; set; }

        public Guid VehicleId { get; set; }
    }
}
