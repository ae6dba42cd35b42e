/*
 * Holds the app's plain data models for vehicle telemetry, display fields, statistics, GPS fixes,
 * Bluetooth devices and dialog results. Most types carry properties with no logic, and several
 * offer copy constructors that take a snapshot of another instance. OBD data flows in two steps:
 * an OBDInterpretedResponse is built from an OBDRequest and gets a parsed Value and a Status, and
 * then ObdData.SetPropertyValue stores that value in the nullable property matching its Type. A
 * second SetPropertyValue overload takes a raw double instead and finds the target property by
 * reflection. ObdData, FuelConsumptionData and GpsData map their properties to short JSON names
 * for Newtonsoft.Json.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using VELLATIA.LocalizedResources.Resources;

namespace VELLATIA.Models
{
    /// <summary>
    /// Snapshot of a battery reading with three independent fields.
    /// </summary>
    public class BatteryStatus
    {
        public BatteryStatus()
        { }

        /// <summary>
        /// Copies the three fields; a null copyFrom throws because it is not checked.
        /// </summary>
        public BatteryStatus(BatteryStatus copyFrom)
        {
            ChargePercent = copyFrom.ChargePercent;
            Time = copyFrom.Time;
            OnBattery = copyFrom.OnBattery;
        }

        /// <summary>
        /// Nothing here bounds the value, so any int is accepted, not only 0 to 100.
        /// </summary>
        public int ChargePercent { get; set; }
        public DateTime Time { get; set; }
        public bool OnBattery { get; set; }
    }

    /// <summary>
    /// With DataContract on the class, both DataContractSerializer and Newtonsoft.Json switch to
    /// opt-in, writing only DataMember properties under the names given.
    /// </summary>
    [DataContract]
    public class BluetoothDeviceInfo
    {
        /// <summary>
        /// Newtonsoft.Json uses this constructor on read, matching JSON fields to parameter names;
        /// BoundedDevice is never serialized, so on read it stays null.
        /// </summary>
        [JsonConstructor]
        public BluetoothDeviceInfo(string displayName, string hostDisplayName, string serviceName, string hostAddress, string port = null, object boundedDevice = null)
        {
            DisplayName = displayName;
            HostName = hostDisplayName;
            ServiceName = serviceName;
            HostAddress = hostAddress;
            Port = port;

            // Skipping null keeps BoundedDevice at its default of null; it has no default
            // initializer, so it ends up null either way.
            if (boundedDevice != null)
                BoundedDevice = boundedDevice;
        }

        /// <summary>
        /// When only an address is known, it is used as every name field as well.
        /// </summary>
        public BluetoothDeviceInfo(string hostAddress, string port)
        {
            // For example, BluetoothDeviceInfo("00:11:22:33:44:55", "1") gets that address as
            // DisplayName, HostName and ServiceName, so IsSameAs then compares address text
            // through those fields.
            DisplayName = hostAddress;
            HostName = hostAddress;
            ServiceName = hostAddress;
            HostAddress = hostAddress;
            Port = port;
        }

        /// <summary>
        /// HostAddress is left out of the comparison, so two devices match on names and port alone.
        /// </summary>
        public bool IsSameAs(BluetoothDeviceInfo what)
        {
            // String == is an ordinal, case-sensitive comparison, and two null fields count as
            // equal. A null what throws NullReferenceException.
            return (DisplayName == what.DisplayName) && (HostName == what.HostName) &&
                   (ServiceName == what.ServiceName) && (Port == what.Port);
        }

        [DataMember(Name = "DisplayName")]
        public string DisplayName { get; set; }

        [DataMember(Name = "HostName")]
        public string HostName { get; set; }

        [DataMember(Name = "ServiceName")]
        public string ServiceName { get; set; }

        [DataMember(Name = "HostAddress")]
        public string HostAddress { get; set; }

        [DataMember(Name = "Port")]
        public string Port { get; set; }

        /// <summary>
        /// Having no DataMember, this holds a platform object only for the app's lifetime and must
        /// be set again after a read.
        /// </summary>
        public object BoundedDevice { get; set; }
    }

    /// <summary>
    /// Plain record of one make, model and year; the constructor is the only way to build one.
    /// </summary>
    public class CarDatabaseItem
    {
        public CarDatabaseItem(string manufacturer, string model, int year)
        {
            Manufacturer = manufacturer;
            Model = model;
            Year = year;
        }

        public string Manufacturer { get; set; }
        public string Model { get; set; }
        public int Year { get; set; }
    }

    public class ChartData
    {
        public ChartData()
        {
            // The parameterless CustomFieldDataModel constructor gives this default model chart
            // permission and the two starting kinds.
            Model = new CustomFieldDataModel();
        }

        /// <summary>
        /// The model is copied so that later edits to the source field do not change this chart
        /// point.
        /// </summary>
        public ChartData(double newValue, string stringValue, CustomFieldDataModel copyFrom)
        {
            // A null copyFrom throws here, because the copy constructor reads its properties
            // without a check. The new model still shares copyFrom's AllowedKinds list.
            Model = new CustomFieldDataModel(copyFrom);
            Value = newValue;
            StringValue = stringValue;
        }

        public double Value { get; set; }
        public string StringValue { get; set; }
        public CustomFieldDataModel Model { get; set; }
    }

    /// <summary>
    /// Settings for one user-configurable display field: its header texts, kind, units, chart range
    /// and visibility flags.
    /// </summary>
    public class CustomFieldDataModel
    {
        private bool _isDisabled;
        /// <summary>
        /// Starts as "", so ShortHeader returns Header until a non-empty value is set; setting it
        /// back to null or "" restores that fallback.
        /// </summary>
        private string _shortHeader = "";

        public CustomFieldDataModel()
        {
            // New fields allow charts and offer only the Current and TripAverage kinds until
            // changed.
            IsChartAllowed = true;
            // Each instance gets its own new list here; only the copy constructor makes two
            // instances share one.
            AllowedKinds = new List<CustomFieldKind> { CustomFieldKind.Current, CustomFieldKind.TripAverage };
        }

        public CustomFieldDataModel(CustomFieldDataModel copyFrom)
        {
            Index = copyFrom.Index;
            Type = copyFrom.Type;
            Header = copyFrom.Header;
            // This reads through the ShortHeader getter, so if the source had no short header the
            // copy stores the source's Header as a fixed short header. Changing Header on the copy
            // later does not change its ShortHeader.
            ShortHeader = copyFrom.ShortHeader;
            KindString = copyFrom.KindString;
            Units = copyFrom.Units;
            NumberFormat = copyFrom.NumberFormat;
            ChartMaxValue = copyFrom.ChartMaxValue;
            ChartMinValue = copyFrom.ChartMinValue;
            Icon = copyFrom.Icon;
            IsChartAllowed = copyFrom.IsChartAllowed;
            FieldType = copyFrom.FieldType;
            KindString = copyFrom.KindString;
            // Kind is assigned directly and not through SetKind, so the copy keeps the source's
            // KindString text as it was.
            Kind = copyFrom.Kind;
            // The AllowedKinds list is shared with the source rather than copied, so changing its
            // items affects both.
            AllowedKinds = copyFrom.AllowedKinds;
            OnlyGasolineEnginesLabelVisible = copyFrom.OnlyGasolineEnginesLabelVisible;
        }

        public int Index { get; set; }
        public CustomFieldType Type { get; set; }
        public string Header { get; set; }

        /// <summary>
        /// Falls back to Header when no short header is set or it is empty.
        /// </summary>
        public string ShortHeader
        {
            get
            {
                if (string.IsNullOrEmpty(_shortHeader))
                    return Header;
                else
                    return _shortHeader;
            }
            set { _shortHeader = value; }
        }

        public FieldType FieldType { get; set; }
        public string KindString { get; set; }
        public CustomFieldKind Kind { get; set; }

        public List<CustomFieldKind> AllowedKinds { get; set; }

        public string Units { get; set; }
        public string NumberFormat { get; set; }

        public double ChartMaxValue { get; set; }
        public double ChartMinValue { get; set; }

        public object Icon { get; set; }

        /// <summary>
        /// When true, IsDisabled reports true whatever value was stored.
        /// </summary>
        public bool IsListGroupHeader { get; set; }



        public bool IsChartAllowed { get; set; }
        /// <summary>
        /// Group headers always report disabled, whatever was stored.
        /// </summary>
        public bool IsDisabled
        {
            get
            {
                if (IsListGroupHeader)
                    return true;

                // The stored flag is kept while the item is a group header, so clearing
                // IsListGroupHeader makes the earlier stored value visible again.
                return _isDisabled;
            }
            set { _isDisabled = value; }
        }

        public bool IsHidden { get; set; }
        public bool IsDisabledInGpsMode { get; set; }
        public bool IsHiddenOnSmallField { get; set; }
        public bool IsDisabledOnDiesels { get; set; }
        public bool OnlyGasolineEnginesLabelVisible { get; set; }

        public override string ToString()
        {
            // Returns Header as it is, so a model with no Header gives a null string.
            return Header;
        }

        /// <summary>
        /// Kinds not listed here keep their previous KindString.
        /// </summary>
        public void SetKind(CustomFieldKind kindNumber)
        {
            // Kind is always updated, even for kinds that have no text below. For example,
            // SetKind(CustomFieldKind.Overall) sets Kind and then KindString to
            // AppResources.CustomFieldKindOverall.
            Kind = kindNumber;

            if (kindNumber == CustomFieldKind.Current)
            {
                // The resource text is read once, when SetKind runs, and stored in KindString;
                // later changes to the resources do not update it.
                KindString = AppResources.CustomFieldKindCurrent;
            }
            else if (kindNumber == CustomFieldKind.TripAverage)
            {
                KindString = AppResources.CustomFieldKindTripAverage;
            }
            else if (kindNumber == CustomFieldKind.Average)
            {
                KindString = AppResources.CustomFieldKindAverage;
            }
            else if (kindNumber == CustomFieldKind.ConsumedPerTrip)
            {
                KindString = AppResources.CustomFieldKindConsumedPerTrip;
            }
            else if (kindNumber == CustomFieldKind.Overall)
            {
                KindString = AppResources.CustomFieldKindOverall;
            }
            else if (kindNumber == CustomFieldKind.CurrentTrip)
            {
                KindString = AppResources.CustomFieldKindCurrentTrip;
            }
        }
    }

    /// <summary>
    /// Display row for one driver statistic; Value holds already formatted text rather than a
    /// number.
    /// </summary>
    public class DriverStatisticsModel
    {
        public int Index { get; set; }
        public string Type { get; set; }
        /// <summary>
        /// Joined with a space; if Kind is null the result ends with a space.
        /// </summary>
        public string Header { get { return Description + " " + Kind; } }
        public string Units { get; set; }

        public string Description { get; set; }
        public string Kind { get; set; }

        public string Value { get; set; }
        public string Format { get; set; }
        public object Icon { get; set; }

        /// <summary>
        /// For example, Description "Speed" and Kind "max" give "Speed max".
        /// </summary>
        public override string ToString()
        {
            return Header;
        }
    }

    /// <summary>
    /// Fuel use figures attached to an ObdData reading and serialized inside it under "fcd".
    /// </summary>
    public class FuelConsumptionData
    {
        public FuelConsumptionData()
        {
        }

        /// <summary>
        /// A null source leaves every field at its default.
        /// </summary>
        public FuelConsumptionData(FuelConsumptionData copyFrom)
        {
            // Checking for null lets callers copy an optional member without testing it first.
            if (copyFrom == null)
                return;

            ConsumptionPerHour = copyFrom.ConsumptionPerHour;
            ConsumptionPer100km = copyFrom.ConsumptionPer100km;

            Method = copyFrom.Method;
            Units = copyFrom.Units;

            LastFuelBurnt = copyFrom.LastFuelBurnt;
        }

        /// <summary>
        /// The consumption values are nullable, so an unknown figure is written as JSON null rather
        /// than as 0.
        /// </summary>
        [JsonProperty(PropertyName = "ch")]
        public double? ConsumptionPerHour { get; set; }
        [JsonProperty(PropertyName = "c100")]
        public double? ConsumptionPer100km { get; set; }
        [JsonProperty(PropertyName = "m")]
        public FuelConsumptionComputingMethod Method { get; set; }
        [JsonProperty(PropertyName = "u")]
        public FuelConsumptionUnits Units { get; set; }
        [JsonProperty(PropertyName = "fb")]
        public double? LastFuelBurnt { get; set; }
    }

    /// <summary>
    /// Derives from EventArgs so a fix can be passed directly as event data.
    /// </summary>
    public class GpsData : EventArgs
    {
        public GpsData()
        {
        }

        /// <summary>
        /// Each key must be present in saData, or KeyNotFoundException is thrown.
        /// </summary>
        public GpsData(Dictionary<ObdDataType, double> saData)
        {
            // Only these five values come from the dictionary. Speed, IsUnknown, IsOld and the two
            // route flags keep their defaults, false and 0.
            Longitude = saData[ObdDataType.SAGPSLongitude];
            Latitude = saData[ObdDataType.SAGPSLatitude];
            Heading = saData[ObdDataType.SAGPSHeading];
            Accuracy = saData[ObdDataType.SAGPSAccuracy];
            LastTraveledMeters = saData[ObdDataType.SAGPSLastTraveledMeters];
        }

        [JsonProperty(PropertyName = "lon")]
        public double Longitude { get; set; }
        [JsonProperty(PropertyName = "lat")]
        public double Latitude { get; set; }
        [JsonProperty(PropertyName = "ltm")]
        public double LastTraveledMeters { get; set; }
        [JsonProperty(PropertyName = "iu")]
        public bool IsUnknown { get; set; }
        [JsonProperty(PropertyName = "h")]
        public double Heading { get; set; }
        [JsonProperty(PropertyName = "s")]
        public double Speed { get; set; }
        [JsonProperty(PropertyName = "a")]
        public double Accuracy { get; set; }
        [JsonProperty(PropertyName = "old")]
        public bool IsOld { get; set; }
        /// <summary>
        /// These two flags have no JsonProperty, so Newtonsoft.Json writes them under their full
        /// property names.
        /// </summary>
        public bool IsIndicatingRouteRestart { get; set; }
        public bool IsNonDrawableBeamNG { get; set; }

        /// <summary>
        /// Swaps a comma decimal separator for a dot, so scripts get "52.1" even when the culture
        /// writes "52,1".
        /// </summary>
        public string GetLatitudeJS()
        {
            return Latitude.ToString().Replace(',', '.');
        }

        /// <summary>
        /// Uses the same culture-independent conversion as GetLatitudeJS, for longitude.
        /// </summary>
        public string GetLongitudeJS()
        {
            return Longitude.ToString().Replace(',', '.');
        }
    }

    public class GlobalMessageBoxResult
    {
        public int Button { get; set; }
        public bool CheckBox { get; set; }

        public GlobalMessageBoxResult(int button, bool checkbox)
        {
            Button = button;
            CheckBox = checkbox;
        }

        /// <summary>
        /// The enum is passed on as its underlying int, so Button holds a number whichever
        /// constructor is used.
        /// </summary>
        public GlobalMessageBoxResult(MessageBoxResultEnum button, bool checkbox) : this((int)button, checkbox)
        {
        }
    }

    /// <summary>
    /// One set of engine readings. A null property means the value was never read or the last reply
    /// for it was unusable.
    /// </summary>
    public class ObdData
    {
        public ObdData()
        {
        }

        /// <summary>
        /// FuelConsumptionData is always replaced by a new object, never shared with the source.
        /// </summary>
        public ObdData(ObdData copyFrom)
        {
            // With a null source every property stays at its default, and FuelConsumptionData
            // stays null here. Only a non-null source makes the copy get a new
            // FuelConsumptionData.
            if (copyFrom == null)
                return;

            RPM = copyFrom.RPM;
            Airflow = copyFrom.Airflow;
            Lambda = copyFrom.Lambda;
            FuelLevel = copyFrom.FuelLevel;
            ThrottlePosition = copyFrom.ThrottlePosition;
            Speed = copyFrom.Speed;
            CoolantTemperature = copyFrom.CoolantTemperature;
            FuelType = copyFrom.FuelType;
            ShortFuelTrim = copyFrom.ShortFuelTrim;
            LongFuelTrim = copyFrom.LongFuelTrim;
            EngineLoad = copyFrom.EngineLoad;
            FuelPressure = copyFrom.FuelPressure;
            FuelRate = copyFrom.FuelRate;
            AcceleratorPedal = copyFrom.AcceleratorPedal;
            AdapterVoltageRead = copyFrom.AdapterVoltageRead;
            AirPressure = copyFrom.AirPressure;
            LastTraveledDistance = copyFrom.LastTraveledDistance;

            if (copyFrom.FuelConsumptionData == null)
                FuelConsumptionData = new FuelConsumptionData();
            else
                FuelConsumptionData = new FuelConsumptionData(copyFrom.FuelConsumptionData);
        }

        /// <summary>
        /// Sets one field from a parsed reply; unavailable or incorrect replies clear it to null,
        /// and FuelType falls back to Unknown.
        /// </summary>
        public void SetPropertyValue(OBDInterpretedResponse interpretedResponse)
        {
            try
            {
                // Value is an object, so each direct (double) cast requires the boxed type to be
                // exactly double; any other boxed type throws InvalidCastException.
                var val = interpretedResponse.Value;

                // Avaliable is checked apart from Status because it can be set after Status to a
                // different value. GetEmpty's responses (Status Error, Value false) go down this
                // branch, so their boolean Value is never cast. Types not listed here, in either
                // branch, change nothing.
                if (!interpretedResponse.Avaliable || interpretedResponse.Status != OBDInterpretedStatus.Correct)
                {
                    if (interpretedResponse.Type == ObdDataType.RPM)
                        RPM = null;
                    else if (interpretedResponse.Type == ObdDataType.Airflow)
                        Airflow = null;
                    else if (interpretedResponse.Type == ObdDataType.AirPressure)
                        AirPressure = null;
                    else if (interpretedResponse.Type == ObdDataType.Lambda)
                        Lambda = null;
                    else if (interpretedResponse.Type == ObdDataType.FuelLevel)
                        FuelLevel = null;
                    else if (interpretedResponse.Type == ObdDataType.ThrottlePosition)
                        ThrottlePosition = null;
                    else if (interpretedResponse.Type == ObdDataType.Speed)
                        Speed = null;
                    else if (interpretedResponse.Type == ObdDataType.CoolantTemperature)
                        CoolantTemperature = null;
                    else if (interpretedResponse.Type == ObdDataType.FuelType)
                        FuelType = FuelTypes.Unknown;
                    else if (interpretedResponse.Type == ObdDataType.ShortFuelTrim)
                        ShortFuelTrim = null;
                    else if (interpretedResponse.Type == ObdDataType.LongFuelTrim)
                        LongFuelTrim = null;
                    else if (interpretedResponse.Type == ObdDataType.EngineLoad)
                        EngineLoad = null;
                    else if (interpretedResponse.Type == ObdDataType.FuelPressure)
                        FuelPressure = null;
                    else if (interpretedResponse.Type == ObdDataType.FuelRate)
                        FuelRate = null;
                    else if (interpretedResponse.Type == ObdDataType.AcceleratorPedal)
                        AcceleratorPedal = null;
                    else if (interpretedResponse.Type == ObdDataType.AdapterVoltageRead)
                        AdapterVoltageRead = null;
                }
                else
                {
                    // Integer fields go through Convert.ToInt32, which rounds to the nearest even
                    // number, e.g. 2.5 becomes 2.
                    if (interpretedResponse.Type == ObdDataType.RPM)
                        RPM = Convert.ToInt32(val);
                    else if (interpretedResponse.Type == ObdDataType.Airflow)
                        Airflow = (double)val;
                    else if (interpretedResponse.Type == ObdDataType.AirPressure)
                        AirPressure = (double)val;
                    else if (interpretedResponse.Type == ObdDataType.Lambda)
                        Lambda = (double)val;
                    else if (interpretedResponse.Type == ObdDataType.FuelLevel)
                        FuelLevel = (double)val;
                    else if (interpretedResponse.Type == ObdDataType.ThrottlePosition)
                        ThrottlePosition = Convert.ToInt32(val);
                    else if (interpretedResponse.Type == ObdDataType.Speed)
                        Speed = Convert.ToInt32(val);
                    else if (interpretedResponse.Type == ObdDataType.CoolantTemperature)
                        CoolantTemperature = (double)val;
                    else if (interpretedResponse.Type == ObdDataType.FuelType)
                        FuelType = (FuelTypes)val;
                    else if (interpretedResponse.Type == ObdDataType.ShortFuelTrim)
                        ShortFuelTrim = (double)val;
                    else if (interpretedResponse.Type == ObdDataType.LongFuelTrim)
                        LongFuelTrim = (double)val;
                    else if (interpretedResponse.Type == ObdDataType.EngineLoad)
                        EngineLoad = (double)val;
                    else if (interpretedResponse.Type == ObdDataType.FuelPressure)
                    {
                        // Infinite or NaN pressure is stored as null, so it is never kept as a
                        // number.
                        if (!double.IsInfinity((double)val) && !double.IsNaN((double)val))
                            FuelPressure = (double)val;
                        else
                            FuelPressure = null;
                    }
                    else if (interpretedResponse.Type == ObdDataType.FuelRate)
                        FuelRate = (double)val;
                    else if (interpretedResponse.Type == ObdDataType.AcceleratorPedal)
                        AcceleratorPedal = Convert.ToInt32(val);
                    else if (interpretedResponse.Type == ObdDataType.AdapterVoltageRead)
                        AdapterVoltageRead = (double)val;
                }
            }
            catch (InvalidCastException)
            {
                // The bare throw keeps the original stack trace. Other exceptions, such as
                // OverflowException or a NullReferenceException from a null argument, pass to the
                // caller the same way without being caught.
                throw;
            }
        }

        /// <summary>
        /// Finds the property by the enum member's name, so the two names must match; types with no
        /// property of that name are ignored.
        /// </summary>
        public void SetPropertyValue(ObdDataType type, double value, bool avaliable = true)
        {
            // GetRuntimeProperty matches the public property name exactly and is case-sensitive.
            // For example, ObdDataType.RPM becomes "RPM" and finds the RPM property, while
            // SAGPSLatitude finds nothing and returns without a change.
            var prop = GetType().GetRuntimeProperty(type.ToString());

            if (prop == null)
                return;

            if (avaliable)
            {
                // Matching is on the exact property type, so only the int? properties (RPM,
                // ThrottlePosition, Speed, AcceleratorPedal) take this truncating path.
                if (prop.PropertyType == typeof(int?))
                {
                    // The cast drops the fraction toward zero, e.g. 2.9 becomes 2.
                    var valInt = (int)value;
                    prop.SetValue(this, valInt);
                }
                else if (prop.PropertyType == typeof(FuelTypes))
                    prop.SetValue(this, Enum.ToObject(typeof(FuelTypes), (int)value));
                else
                    prop.SetValue(this, value);
            }
            else
                prop.SetValue(this, null);
        }

        // Кодируем в json минимальные имена полей, чтобы не расходовать трафик
        [JsonProperty(PropertyName = "r")]
        public int? RPM { get; set; }
        [JsonProperty(PropertyName = "a")]
        public double? Airflow { get; set; }
        [JsonProperty(PropertyName = "map")]
        public double? AirPressure { get; set; }
        [JsonProperty(PropertyName = "l")]
        public double? Lambda { get; set; }
        [JsonProperty(PropertyName = "fl")]
        public double? FuelLevel { get; set; }
        [JsonProperty(PropertyName = "t")]
        public int? ThrottlePosition { get; set; }
        [JsonProperty(PropertyName = "s")]
        public int? Speed { get; set; }
        [JsonProperty(PropertyName = "c")]
        public double? CoolantTemperature { get; set; }
        [JsonProperty(PropertyName = "ft")]
        public FuelTypes FuelType { get; set; }
        [JsonProperty(PropertyName = "sft")]
        public double? ShortFuelTrim { get; set; }
        [JsonProperty(PropertyName = "lft")]
        public double? LongFuelTrim { get; set; }
        [JsonProperty(PropertyName = "el")]
        public double? EngineLoad { get; set; }
        [JsonProperty(PropertyName = "fp")]
        public double? FuelPressure { get; set; }
        [JsonProperty(PropertyName = "fr")]
        public double? FuelRate { get; set; }
        [JsonProperty(PropertyName = "acc")]
        public int? AcceleratorPedal { get; set; }
        [JsonProperty(PropertyName = "v")]
        public double? AdapterVoltageRead { get; set; }
        [JsonProperty(PropertyName = "fcd")]
        public FuelConsumptionData FuelConsumptionData { get; set; }

        /// <summary>
        /// Has no JsonProperty, so it is written under its full name, and ToString leaves it out.
        /// </summary>
        public double LastTraveledDistance { get; set; }

        public override string ToString()
        {
            // Null readings concatenate as empty text, so a missing RPM prints as "RPM
            // :" with nothing after the colon. Numbers use the current culture's formatting. The
            // result starts with a line break and ends with a blank line, for log output.
            string str = "\r\n";
            str += "RPM                :" + RPM + "\r\n";
            str += "Airflow            :" + Airflow + "\r\n";
            str += "AirPressure        :" + AirPressure + "\r\n";
            str += "Lambda             :" + Lambda + "\r\n";
            str += "FuelLevel          :" + FuelLevel + "\r\n";
            str += "ThrottlePosition   :" + ThrottlePosition + "\r\n";
            str += "Speed              :" + Speed + "\r\n";
            str += "CoolantTemperature :" + CoolantTemperature + "\r\n";
            str += "FuelType           :" + FuelType + "\r\n";
            str += "ShortFuelTrim      :" + ShortFuelTrim + "\r\n";
            str += "LongFuelTrim       :" + LongFuelTrim + "\r\n";
            str += "EngineLoad         :" + EngineLoad + "\r\n";
            str += "FuelPressure       :" + FuelPressure + "\r\n";
            str += "FuelRate           :" + FuelRate + "\r\n";
            str += "AcceleratorPedal   :" + AcceleratorPedal + "\r\n";
            str += "AdapterVoltageRead :" + AdapterVoltageRead + "\r\n\r\n";
            return str;
        }
    }

    /// <summary>
    /// Result of interpreting one OBD reply: the request's PID and data type, the raw reply text
    /// and the parsed Value.
    /// </summary>
    public class OBDInterpretedResponse
    {
        private OBDInterpretedStatus _status;

        public string PID { get; set; }
        /// <summary>
        /// Held as object. ObdData.SetPropertyValue needs a boxed double for most types, any
        /// int-convertible value for the int? ones, and a FuelTypes for FuelType.
        /// </summary>
        public object Value { get; set; }
        public ObdDataType Type { get; set; }
        public string OriginalResponse { get; set; }

        public OBDInterpretedStatus Status
        {
            get { return _status; }
            set
            {
                // Setting Status also sets Avaliable, so set Avaliable after Status to override
                // it.
                Avaliable = value == OBDInterpretedStatus.Correct;
                // Avaliable is written before _status, so a getter sees the new availability even
                // if it runs before the status is stored.
                _status = value;
            }
        }

        public bool Avaliable { get; set; }

        public OBDInterpretedResponse()
        {
        }

        /// <summary>
        /// Status and Value are not set here. Since _status is assigned only through the setter,
        /// Avaliable stays false until Status is set, even if the default status equals Correct.
        /// </summary>
        public OBDInterpretedResponse(OBDRequest request)
        {
            PID = request.Message;
            Type = request.OBDType;
        }

        /// <summary>
        /// A placeholder for a request with no usable reply; Value is false rather than a number.
        /// </summary>
        public static OBDInterpretedResponse GetEmpty(OBDRequest request)
        {
            // In this initializer Avaliable = false is set first and then set to false again by
            // the Status setter, so the result is unavailable whatever the order.
            return new OBDInterpretedResponse
            {
                Avaliable = false,
                OriginalResponse = "",
                Status = OBDInterpretedStatus.Error,
                Value = false,
                PID = request.Message,
                Type = request.OBDType,
            };
        }
    }
}
