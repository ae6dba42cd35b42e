/*
 * Vehicle description exchanged as JSON through Newtonsoft, carrying identity, engine and
 * registration data, mileage figures, limits, statistics and OBD trouble code lists. The fuel type
 * is stored once as FuelTypeEnum and exposed again as the FuelType string. The trouble code lists
 * never read as null, and the copy constructor and ToString overloads build on these properties.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace VELLATIA.Models.ApiModels
{
    /// <summary>
    /// This class is a basic model of a vehicle.
    /// </summary>
    public class VehicleModel
    {
        /// <summary>
        /// Both lists start empty; the property getters below recreate them if a caller or a
        /// deserializer assigns null.
        /// </summary>
        private List<OBDTroubleCode> _newTroubleCodes = new List<OBDTroubleCode>();
        private List<OBDTroubleCode> _troubleCodeHistory = new List<OBDTroubleCode>();

        /// <summary>
        /// Computed and excluded from JSON. It is true only when VehicleStatistics exists and holds
        /// at least one entry, so an empty dictionary counts as having no statistics.
        /// </summary>
        [JsonIgnore]
        public bool HasStatistics
        {
            get
            {
                return VehicleStatistics != null && VehicleStatistics.Keys.Count > 0;
            }
        }

        public Guid Id { get; set; }

        public string Model { get; set; }

        public string Engine { get; set; }

        /// <summary>
        /// Text view of FuelTypeEnum; reading it returns the enum name, such as "Diesel".
        /// </summary>
        public string FuelType
        {
            get { return this.FuelTypeEnum.ToString(); }
            // Matches without regard to case, by substring, in the order gasoline, diesel, lpg, so
            // "Turbo DIESEL" gives Diesel. Text that matches none of them leaves FuelTypeEnum
            // unchanged. The value must be non-null, and the other FuelTypes members can be set
            // only through FuelTypeEnum.
            set
            {
                if (value.ToLower().Contains("gasoline"))
                {
                    this.FuelTypeEnum = FuelTypes.Gasoline;
                }
                else if (value.ToLower().Contains("diesel"))
                {
                    this.FuelTypeEnum = FuelTypes.Diesel;
                }
                else if (value.ToLower().Contains("lpg"))
                {
                    this.FuelTypeEnum = FuelTypes.LPG;
                }
            }
        }

        public FuelTypes FuelTypeEnum { get; set; }

        public string Manufacturer { get; set; }

        public string GearBoxType { get; set; }

        public short? GearCount { get; set; }

        public short? EnginePower { get; set; }

        public short? FuelTankCapacity { get; set; }

        public string Label { get; set; }

        public string RegistrationNumber { get; set; }

        public DateTime ProductionDate { get; set; }

        public double RecordedMileage { get; set; }

        public double FuelConsumptionFactor { get; set; }

        public double BaseMileage { get; set; }

        public string VIN { get; set; }

        public Limit Limit { get; set; }

        public Guid DriverProfileId { get; set; }

        public Guid CompanyId { get; set; }

        public string OBDMac { get; set; }

        public bool IsDefault { get; set; }

        public double? BaseEngineLoad { get; set; }
        
        public Dictionary<string, DriverAverageModel> VehicleStatistics { get; set; }

        public Dictionary<string, object> Stats { get; set; }

        /// <summary>
        /// Never returns null: after a null assignment, the next read installs and keeps a new
        /// empty list.
        /// </summary>
        public List<OBDTroubleCode> NewTroubleCodes
        {
            get
            {
                if (_newTroubleCodes == null)
                {
                    _newTroubleCodes = new List<OBDTroubleCode>();
                }
                return _newTroubleCodes;
            }
            set { _newTroubleCodes = value; }
        }

        public List<OBDTroubleCode> TroubleCodeHistory
        {
            get
            {
                if (_troubleCodeHistory == null)
                {
                    _troubleCodeHistory = new List<OBDTroubleCode>();
                }
                return _troubleCodeHistory;
            }
            set { _troubleCodeHistory = value; }
        }

        public VehicleModel()
        {
        }

        /// <summary>
        /// Copies the enum rather than the FuelType string, so no text parsing happens. Limit,
        /// VehicleStatistics and both trouble code lists are assigned by reference, so changes to
        /// them show in both objects.
        /// </summary>
        public VehicleModel(VehicleModel c)
        {
            this.Id = c.Id;
            this.Model = c.Model;
            this.Engine = c.Engine;
            this.FuelTypeEnum = c.FuelTypeEnum;
            this.Manufacturer = c.Manufacturer;
            this.GearBoxType = c.GearBoxType;
            this.GearCount = c.GearCount;
            this.EnginePower = c.EnginePower;
            this.FuelTankCapacity = c.FuelTankCapacity;
            this.Label = c.Label;
            this.RegistrationNumber = c.RegistrationNumber;
            this.ProductionDate = c.ProductionDate;
            this.RecordedMileage = c.RecordedMileage;
            this.FuelConsumptionFactor = c.FuelConsumptionFactor;
            this.BaseMileage = c.BaseMileage;
            this.VIN = c.VIN;
            this.Limit = c.Limit;
            this.DriverProfileId = c.DriverProfileId;
            this.CompanyId = c.CompanyId;
            this.OBDMac = c.OBDMac;
            this.VehicleStatistics = c.VehicleStatistics;
            this.NewTroubleCodes = c.NewTroubleCodes;
            this.TroubleCodeHistory = c.TroubleCodeHistory;
        }

        /// <summary>
        /// Joins Manufacturer and Model with a space and adds the registration in parentheses when
        /// present. For example, Manufacturer "M", Model "X" and registration "AB1" give "M X
        /// (AB1)". A null Manufacturer or Model joins as empty text.
        /// </summary>
        public override string ToString()
        {
            string reg = "";
            if (!string.IsNullOrEmpty(RegistrationNumber))
                reg = " (" +  RegistrationNumber + ')';
            
            return this.Manufacturer + ' ' + this.Model + reg;
        }
        /// <summary>
        /// Gives the same text as ToString() when withReg is true; false drops the registration
        /// part. The &amp; evaluates both sides, which has no side effect here.
        /// </summary>
        public string ToString(bool withReg)
        {
            string reg = "";
            if (!string.IsNullOrEmpty(RegistrationNumber) & withReg)
                reg = " (" + RegistrationNumber + ')';
            
            return this.Manufacturer + ' ' + this.Model + reg;
        }

    }
}
