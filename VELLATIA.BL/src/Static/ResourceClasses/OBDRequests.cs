/*
 * Builds the catalogue of requests: text commands for the adapter, service 01 sensor queries, a
 * trouble-code query and two location requests. GetList gathers fourteen polled readings in a
 * fixed order. GetByPID searches that list, and GetByType maps a data type to the same fourteen
 * properties. A few requests live in fields and come back as the same instance on every read. The
 * rest are built anew on each property access, so changes made to one of them are gone on the next
 * read.
 */
using VELLATIA.Models;
using System.Collections.Generic;
using System.Reflection;

namespace VELLATIA.BL.Static.ResourceClasses
{
    public class OBDRequests
    {
        /// <summary>
        /// Uses reflection to return every property declared directly on this class, public or not.
        /// That includes the setup commands and the requests left out of GetList, but not the
        /// backing fields.
        /// </summary>
        public IEnumerable<PropertyInfo> GetPropertyList()
        {

            var type = this.GetType();
            var info = type.GetTypeInfo();

            return info.DeclaredProperties;
        }

        /// <summary>
        /// Builds a new list on each call. Most entries are fresh instances, but AdapterVoltageRead
        /// and RPM are the cached objects, so changes to those two carry across calls.
        /// </summary>
        public List<OBDRequest> GetList()
        {
            var list = new List<OBDRequest>();
            list.Add(AdapterVoltageRead);
            list.Add(RPM);
            list.Add(Speed);
            list.Add(CoolantTemp);
            list.Add(ThrottlePosition);
            list.Add(AirFlow);
            list.Add(FuelRate);
            list.Add(AirPressure);
            list.Add(FuelLevel);
            list.Add(Lambda);
            list.Add(ShortFuelTrim);
            list.Add(LongFuelTrim);
            list.Add(AcceleratorD);
            list.Add(EngineLoad);

            return list;
        }

        public OBDRequest GetByPID(int mode, int pid )
        {
            // Does a linear search over a freshly built list and returns the first request whose
            // mode and PID both match. Returns null when none matches.
            return GetList().Find(p => (p.Mode == mode && p.PID == pid));
        }

        public OBDRequest GetByType(ObdDataType type)
        {
            // Covers the same fourteen readings as GetList. Any other type, such as FuelType,
            // TroubleCodes, or the PID-availability and setup types, falls to default and yields
            // null.
            switch (type)
            {
                case ObdDataType.AdapterVoltageRead: return AdapterVoltageRead;
                case ObdDataType.RPM: return RPM;
                case ObdDataType.Speed: return Speed;
                case ObdDataType.CoolantTemperature: return CoolantTemp;
                case ObdDataType.ThrottlePosition: return ThrottlePosition;
                case ObdDataType.Airflow: return AirFlow;
                case ObdDataType.FuelRate: return FuelRate;
                case ObdDataType.AirPressure: return AirPressure;
                case ObdDataType.FuelLevel: return FuelLevel;
                case ObdDataType.Lambda: return Lambda;
                case ObdDataType.ShortFuelTrim: return ShortFuelTrim;
                case ObdDataType.LongFuelTrim: return LongFuelTrim;
                case ObdDataType.AcceleratorPedal: return AcceleratorD;
                case ObdDataType.EngineLoad: return EngineLoad;
                default: return null;

            }
        }


        private OBDRequest _setProtocolAuto = new OBDRequest(ObdDataType.SetProtocolAuto, "AT SP 0", "OK");
        /// <summary>
        /// ResetToDefaults and ResetEvents build a new request on every read, unlike the
        /// field-backed commands below.
        /// </summary>
        public OBDRequest ResetToDefaults { get { return new OBDRequest(ObdDataType.ResetToDefaults, "AT D", "OK"); } }
        public OBDRequest ResetEvents { get { return new OBDRequest(ObdDataType.ResetEvents, "AT FE", "OK"); } } 
        public OBDRequest SetProtocolAuto { get { return _setProtocolAuto; } }
        public OBDRequest GetProtocol { get { return _getProtocol; } }
        public OBDRequest SoftReset { get { return _softReset; } }
        /// <summary>
        /// Returns protocol number, 7th line in example: http://elmelectronics.com/DSheets/ELM327DS.pdf
        /// </summary>
        private OBDRequest _getProtocol = new OBDRequest(ObdDataType.GetProtocol, "AT DP", "DP");
        /// <summary>
        /// Should be used on start-up to reset the settings
        /// </summary>
        private OBDRequest _softReset = new OBDRequest(ObdDataType.SoftReset, "AT Z", "ELM");
        /// <summary>
        /// Returns a string that can be programmed via the AT @2 command to identify the product, typically the name of 
        /// your company or product
        /// </summary>
        private OBDRequest _adapterTagRead = new OBDRequest(ObdDataType.AdapterTagRead, "AT @2", "@2");
        /// <summary>
        /// Reads the voltage present at pin 16 of the OBDII connector.
        /// </summary>
        private OBDRequest _adapterVoltageRead = new OBDRequest(ObdDataType.AdapterVoltageRead, "AT RV", "RV");
        public OBDRequest AdapterTagRead
        {
            get { return _adapterTagRead; }
        }
        public OBDRequest AdapterVoltageRead
        {
            get { return _adapterVoltageRead; }
        }

       
        /// <summary>
        /// Service 01 PIDs 0x00, 0x20 and 0x40 are the standard supported-PID queries. Each one
        /// reports which of the next 32 PIDs the vehicle answers, so 0x00 covers 0x01 to 0x20,
        /// hence the suffix 20.
        /// </summary>
        public OBDRequest PidAvaliability20 { get { return new OBDRequest(ObdDataType.PidAvaliability20, 0x01, 0x00, 4, 0, 0); } }
        public OBDRequest PidAvaliability40 { get { return new OBDRequest(ObdDataType.PidAvaliability40, 0x01, 0x20, 4, 0, 0); } }
        public OBDRequest PidAvaliability60 { get { return new OBDRequest(ObdDataType.PidAvaliability60, 0x01, 0x40, 4, 0, 0); } }

        /// <summary>
        /// RPM is the only sensor reading held in a field, so every read of RPM and every GetByPID
        /// match on it share one object.
        /// </summary>
        private OBDRequest _rpm = new OBDRequest(ObdDataType.RPM, 0x01, 0x0C, 2, 0, 0);
        public OBDRequest RPM { get { return _rpm; } }
        public OBDRequest Speed { get { return new OBDRequest(ObdDataType.Speed, 0x01, 0x0D, 1, 0, 0); } }
        public OBDRequest CoolantTemp { get { return new OBDRequest(ObdDataType.CoolantTemperature, 0x01, 0x05, 1, 60, 0); } }
        /// <summary>
        /// Only this request sets ReadsOnlyWhenSelected. It is rebuilt with the flag on each read.
        /// </summary>
        public OBDRequest ThrottlePosition { get { return new OBDRequest(ObdDataType.ThrottlePosition, 0x01, 0x11, 1, 0, 0){ReadsOnlyWhenSelected = true} ; } }
        public OBDRequest AirFlow { get { return new OBDRequest(ObdDataType.Airflow, 0x01, 0x10, 2, 0, 0); } }
        public OBDRequest FuelRate { get { return new OBDRequest(ObdDataType.FuelRate, 0x01, 0x5E, 2, 0, 0); } }
        /// <summary>
        /// FuelType and FuelPressure appear in neither GetList nor GetByType, so they are reached
        /// only through these properties or GetPropertyList.
        /// </summary>
        public OBDRequest FuelType { get { return new OBDRequest(ObdDataType.FuelType, 0x01, 0x51, 0, 0, 0); } }
        public OBDRequest AirPressure { get { return new OBDRequest(ObdDataType.AirPressure, 0x01, 0x0B, 1, 0, 0); } }
        public OBDRequest FuelLevel { get { return new OBDRequest(ObdDataType.FuelLevel, 0x01, 0x2F, 0, 120, 0); } }
        public OBDRequest Lambda { get { return new OBDRequest(ObdDataType.Lambda, 0x01, 0x24, 4, 0, 0); } }
        public OBDRequest ShortFuelTrim { get { return new OBDRequest(ObdDataType.ShortFuelTrim, 0x01, 0x06, 1, 0, 0); } }
        public OBDRequest LongFuelTrim { get { return new OBDRequest(ObdDataType.LongFuelTrim, 0x01, 0x07, 1, 60, 0); } }
        public OBDRequest AcceleratorD { get { return new OBDRequest(ObdDataType.AcceleratorPedal, 0x01, 0x49, 1, 0, 0); } }
        public OBDRequest EngineLoad { get { return new OBDRequest(ObdDataType.EngineLoad, 0x01, 0x04, 1, 0, 0); } }
        public OBDRequest FuelPressure { get { return new OBDRequest(ObdDataType.FuelPressure, 0x01, 0x0A, 1, 0, 0); } }
        /// <summary>
        /// Built from the text "03" rather than from a mode and PID. The expected reply "43"
        /// follows the standard rule that a response echoes the requested service plus 0x40.
        /// </summary>
        public OBDRequest TroubleCodes { get { return new OBDRequest(ObdDataType.TroubleCodes, "03", "43", -1); } }

        /// <summary>
        /// Lat and Lon expect the same text as the answer that they send.
        /// </summary>
        public OBDRequest Lat { get { return new OBDRequest(ObdDataType.Lat, "LAT", "LAT"); } }
        public OBDRequest Lon { get { return new OBDRequest(ObdDataType.Lon, "LON", "LON"); } }
    }
}
