/*
 * Supplies display metadata for the dashboard's custom fields and for the rows of the driver
 * statistics view. It also maps custom field types to OBD data types and to average keys. The
 * constructor fills an ordered list of thirteen field descriptions and a table linking ten of them
 * to OBD data types; the Check methods and GetCorrespondingAverageKey answer lookups against these
 * fixed rules. GetDataForDriverStats builds one statistics row per average name through
 * GetDriverStatModel. It reads values from a given route or, when none is given, from the overall
 * averages held by DriverAveragesProvider, and formats them with the units converter.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using VELLATIA.BL.Interfaces;
using VELLATIA.BL.Static;
using VELLATIA.Models;
using System;
using VELLATIA.LocalizedResources.Resources;
using static VELLATIA.BL.Static.Resources;

namespace VELLATIA.BL.Classes
{
    public class ViewDataProvider : IViewDataProvider
    {
        /// <summary>
        /// Ordered list of field descriptions; each entry's Index equals its position, because the
        /// entries are added in sequence while i counts from 0 to 12.
        /// </summary>
        ObservableCollection<CustomFieldDataModel> _customFieldsData = new ObservableCollection<CustomFieldDataModel>();
        /// <summary>
        /// Returns the stored collection itself, so changes made through this property are seen by
        /// every other holder of it.
        /// </summary>
        public ObservableCollection<CustomFieldDataModel> CustomFieldsData { get { return _customFieldsData; } }
        /// <summary>
        /// Supplies unit labels and value conversions; labels are read from it when fields and rows
        /// are built, so they reflect the units in force at that moment.
        /// </summary>
        IApplicationUnitsConverter _units;

        /// <summary>
        /// Despite its name, this table is keyed by custom field type, with the OBD data type as
        /// the value; fuel consumption, traveled distance and trip time have no entry.
        /// </summary>
        Dictionary<CustomFieldType, ObdDataType> _obdToCustomFields = new Dictionary<CustomFieldType, ObdDataType>();

        public ViewDataProvider(IApplicationUnitsConverter units)
        {
            _units = units;
            // Running position counter; each Add below takes the next value through i++, so
            // reordering the Adds changes the indexes.
            int i = 0;

            // Speed's unit label is read from the converter here, at construction, and stored as a
            // plain string.
            _customFieldsData.Add(new CustomFieldDataModel()
                {
                    Type = CustomFieldType.Speed,
                    Header =  AppResources.CustomFieldHeaderSpeed,
                    Units = _units.GetSpeed(),
                    NumberFormat = "0",
                    Index = i++,
                    ChartMaxValue = 200,
                    KindString = AppResources.CustomFieldKindCurrent,
                    FieldType = FieldType.MeasuredWithGraph
                });

            _customFieldsData.Add(new CustomFieldDataModel()
                {
                    Type = CustomFieldType.RPM,
                    Header = AppResources.CustomFieldHeaderRPM,
                    Units = "r/min",
                    NumberFormat = "0",
                    Index = i++,
                    ChartMaxValue = 9000,
                    KindString = AppResources.CustomFieldKindCurrent,
                    FieldType = FieldType.MeasuredWithGraph
                });

            // Fuel consumption uses a percent bar instead of a graph and has no entry in the OBD
            // table, so CheckCustomFieldToObdDataCorrespondence returns false for it.
            _customFieldsData.Add(new CustomFieldDataModel()
                {
                    Type = CustomFieldType.FuelConsumption,
                    Header =  AppResources.CustomFieldHeaderFuelConsumption,
                    Units = _units.GetFuelConsumptionPerDistance(),
                    NumberFormat = "0.00",
                    Index = i++,
                    ChartMaxValue = 30,
                    KindString = AppResources.CustomFieldKindCurrent,
                    FieldType = FieldType.MeasuredWithProcentBar
                });


            _customFieldsData.Add(new CustomFieldDataModel() 
                { 
                    Type = CustomFieldType.MAF, 
                    Header = AppResources.CustomFieldHeaderMassAirflow, 
                    Units = "g/s", 
                    NumberFormat = "0.00", 
                    Index = i++,
                    ChartMaxValue = 30,
                    KindString = AppResources.CustomFieldKindCurrent,
                    FieldType = FieldType.MeasuredWithGraph
                });

            _customFieldsData.Add(new CustomFieldDataModel() 
                { 
                    Type = CustomFieldType.Coolant, 
                    Header = AppResources.CustomFieldHeaderCoolantTemperature, 
                    Units = _units.GetTemperature(),    
                    NumberFormat = "0.0", 
                    Index = i++,
                    ChartMaxValue = 120,
                    KindString = AppResources.CustomFieldKindCurrent,
                    FieldType = FieldType.MeasuredWithGraph
                });

            _customFieldsData.Add(new CustomFieldDataModel() 
                { 
                    Type = CustomFieldType.Throttle, 
                    Header = AppResources.CustomFieldHeaderThrootle, 
                    Units = "%", 
                    NumberFormat = "0", 
                    Index = i++,
                    ChartMaxValue = 100,
                    KindString = AppResources.CustomFieldKindCurrent,
                    FieldType = FieldType.MeasuredWithGraph
                });

            _customFieldsData.Add(new CustomFieldDataModel() 
                { 
                    Type = CustomFieldType.Voltage, 
                    Header = AppResources.CustomFieldHeaderVoltage, 
                    Units = "V", 
                    NumberFormat = "0.00", 
                    Index = i++,
                    ChartMaxValue = 20,
                    KindString = AppResources.CustomFieldKindCurrent,
                    FieldType = FieldType.MeasuredWithGraph
                });


            // Fuel trims can be negative, so both trim fields set a chart range of -30 to 30
            // rather than only a maximum.
            _customFieldsData.Add(new CustomFieldDataModel() 
                { 
                    Type = CustomFieldType.ShortTrim, 
                    Header = AppResources.CustomFieldHeaderShortTrim, 
                    Units = "%", 
                    NumberFormat = "0.00", 
                    Index = i++,

                    ChartMaxValue = 30,
                    ChartMinValue = -30,
                    KindString = AppResources.CustomFieldKindCurrent,
                    FieldType = FieldType.MeasuredWithGraph
                });

            _customFieldsData.Add(new CustomFieldDataModel() 
                { 
                    Type = CustomFieldType.LongTrim, 
                    Header = AppResources.CustomFieldHeaderLongTrim, 
                    Units = "%", 
                    NumberFormat = "0.00", 
                    Index = i++,

                    ChartMaxValue = 30,
                    ChartMinValue = -30,
                    KindString = AppResources.CustomFieldKindCurrent,
                    FieldType = FieldType.MeasuredWithGraph
                });

            _customFieldsData.Add(new CustomFieldDataModel() 
                { 
                    Type = CustomFieldType.Accelerator, 
                    Header = AppResources.CustomFieldHeaderAccelerator, 
                    Units = "%",
                    NumberFormat = "0", 
                    Index = i++,
                    ChartMaxValue = 100,
                    KindString = AppResources.CustomFieldKindCurrent,
                    FieldType = FieldType.MeasuredWithGraph
                });


            _customFieldsData.Add(new CustomFieldDataModel() 
                { 
                    Type = CustomFieldType.Load, 
                    Header = AppResources.CustomFieldHeaderLoad, 
                    Units = "%", 
                    NumberFormat = "0", 
                    Index = i++,
                    ChartMaxValue = 100,
                    KindString = AppResources.CustomFieldKindCurrent,
                    FieldType = FieldType.MeasuredWithGraph
                });

            // Traveled distance and trip time are plain measured fields with charts turned off;
            // they are the only types CheckCustomFieldTypeToFieldKindCorrespondence accepts for
            // kinds 4 and 5.
            _customFieldsData.Add(new CustomFieldDataModel()
                {
                    Type = CustomFieldType.TraveledDistance,
                    Header = AppResources.CustomFieldHeaderTraveledDistance,
                    Units = _units.GetDistance(),
                    NumberFormat = "0.0",
                    Index = i++,
                    IsChartAllowed = false,
                    KindString = AppResources.CustomFieldKindCurrent,
                    FieldType = FieldType.Measured
                });

            _customFieldsData.Add(new CustomFieldDataModel()
                {
                    Type = CustomFieldType.TripTime,
                    Header = AppResources.CustomFieldHeaderTripTime,
                    Units = "time",
                    NumberFormat = "0.00",
                    Index = i++,
                    IsChartAllowed = false,
                    KindString = AppResources.CustomFieldKindCurrent,
                    FieldType = FieldType.Measured
                });


            // Dictionary.Add throws when a key is added twice, so each custom field type may
            // appear only once in this table.
            _obdToCustomFields.Add(CustomFieldType.Speed, ObdDataType.Speed);
            _obdToCustomFields.Add(CustomFieldType.RPM, ObdDataType.RPM);
            _obdToCustomFields.Add(CustomFieldType.MAF, ObdDataType.Airflow);
            _obdToCustomFields.Add(CustomFieldType.Coolant, ObdDataType.CoolantTemperature);
            _obdToCustomFields.Add(CustomFieldType.Throttle, ObdDataType.ThrottlePosition);
            _obdToCustomFields.Add(CustomFieldType.Voltage, ObdDataType.AdapterVoltageRead);
            _obdToCustomFields.Add(CustomFieldType.ShortTrim, ObdDataType.ShortFuelTrim);
            _obdToCustomFields.Add(CustomFieldType.LongTrim, ObdDataType.LongFuelTrim);
            _obdToCustomFields.Add(CustomFieldType.Accelerator, ObdDataType.AcceleratorPedal);
            _obdToCustomFields.Add(CustomFieldType.Load, ObdDataType.EngineLoad);
        }
        /// <summary>
        /// Returns true only when the field has an entry and that entry equals obdData. For
        /// example, Speed with ObdDataType.Speed gives true, Speed with RPM gives false, and an
        /// unmapped field such as FuelConsumption gives false for any OBD type.
        /// </summary>
        public bool CheckCustomFieldToObdDataCorrespondence(CustomFieldType customField, ObdDataType obdData)
        {
            if(_obdToCustomFields.ContainsKey(customField))
            {
                if (_obdToCustomFields[customField] == obdData)
                    return true;
            }
            return false;
        }
        
        /// <summary>
        /// Builds thirteen rows in a fixed display order, with the three overall totals first and
        /// then the averages; passing a route reads its values, passing null reads the driver's
        /// overall averages.
        /// </summary>
        public ObservableCollection<DriverStatisticsModel> GetDataForDriverStats(RouteDataModel from = null)
        {
            var result = new ObservableCollection<DriverStatisticsModel>();

            result.Add(GetDriverStatModel(AveragesNames.TraveledDistance, from));
            result.Add(GetDriverStatModel(AveragesNames.TraveledTime, from));
            result.Add(GetDriverStatModel(AveragesNames.FuelBurnt, from));

            result.Add(GetDriverStatModel(AveragesNames.FuelConsumptionPer100km, from));
            result.Add(GetDriverStatModel(AveragesNames.FuelConsumptionPerHour, from));
            result.Add(GetDriverStatModel(AveragesNames.Speed, from));
            result.Add(GetDriverStatModel(AveragesNames.RPM, from));
            result.Add(GetDriverStatModel(AveragesNames.AcceleratorPedal, from));
            result.Add(GetDriverStatModel(AveragesNames.ThrottlePosition, from));
            result.Add(GetDriverStatModel(AveragesNames.CoolantTemperature, from));
            result.Add(GetDriverStatModel(AveragesNames.Airflow, from));
            result.Add(GetDriverStatModel(AveragesNames.ShortFuelTrim, from));
            result.Add(GetDriverStatModel(AveragesNames.LongFuelTrim, from));
            
            return result;
        }

        /// <summary>
        /// Builds one statistics row for an average name. The defaults are the average kind, format
        /// 0.0 and the sentinel value notSetYet. The branch for the type then sets units,
        /// description and, where needed, format and kind. The three overall types take their value
        /// straight from the route when one is given; any row still holding the sentinel afterwards
        /// is filled by the fallback below.
        /// </summary>
        DriverStatisticsModel GetDriverStatModel(string type, RouteDataModel from = null)
        {
            var ds = new DriverStatisticsModel();
            ds.Type = type;
            ds.Kind = AppResources.CustomFieldKindAverage;
            ds.Format = "0.0";
            // Sentinel checked after the branches; it marks that no branch supplied a value.
            ds.Value = "notSetYet";

            if (type == AveragesNames.Speed)
            {
                ds.Units = _units.GetSpeed();
                ds.Description = AppResources.CustomFieldDescriptionSpeedCounter;
            }
            else if (type == AveragesNames.RPM)
            {
                ds.Units = "r/min";
                ds.Description = AppResources.CustomFieldDescriptionRPMCounter;
            }
            else if (type == AveragesNames.ThrottlePosition)
            {
                ds.Units = AppResources.DriverStatisticsPercentUnit;
                ds.Description = AppResources.CustomFieldDescriptionThroothlePosition;
            }
            else if (type == AveragesNames.AcceleratorPedal)
            {
                ds.Units = AppResources.DriverStatisticsPercentUnit;
                ds.Description = AppResources.CustomFieldDescriptionAcceleratorPedal;
            }
            else if (type == AveragesNames.CoolantTemperature)
            {
                ds.Units = _units.GetTemperature();
                ds.Description = AppResources.CustomFieldDescriptionCoolantTemperature;
            }
            else if (type == AveragesNames.Airflow)
            {
                ds.Units = "g/s";
                ds.Description = AppResources.CustomFieldDescriptionMassAirflow;
                ds.Format = "0.00";
            }
            else if (type == AveragesNames.FuelConsumptionPer100km)
            {
                ds.Units = _units.GetFuelConsumptionPerDistance();
                ds.Description = AppResources.CustomFieldDescriptionFuelConsumption;
                ds.Format = "0.00";
            }
            else if (type == AveragesNames.FuelConsumptionPerHour)
            {
                ds.Units = _units.GetFuelConsumptionPerTime();
                ds.Description = AppResources.CustomFieldDescriptionFuelConsumption;
                ds.Format = "0.00";
            }
            else if (type == AveragesNames.ShortFuelTrim)
            {
                ds.Units = AppResources.DriverStatisticsPercentUnit;
                ds.Description = AppResources.CustomFieldDescriptionShortFuelTrim;
                ds.Format = "0.00";
            }
            else if (type == AveragesNames.LongFuelTrim)
            {
                ds.Units = AppResources.DriverStatisticsPercentUnit;
                ds.Description = AppResources.CustomFieldDescriptionLongFuelTrim;
                ds.Format = "0.00";
            }
            else if (type == AveragesNames.TraveledDistance)
            {
                ds.Units = AppResources.DriverStatisticsCoolantDistanceTraveled;
                ds.Description = AppResources.CustomFieldDescriptionTraveledDistance;
                ds.Kind = AppResources.CustomFieldKindOverall;

                // The route distance is formatted as stored, without passing through the units
                // converter, unlike values taken from the averages.
                if (from != null)
                    ds.Value = from.Distance.ToString(ds.Format);
            }
            else if (type == AveragesNames.TraveledTime)
            {
                ds.Units = AppResources.DriverStatisticsCoolantTraveledTime;
                ds.Description = AppResources.CustomFieldDescriptionTraveledTime;
                // Empty format because the time is built by hand as hours:minutes.
                ds.Format = "";
                ds.Kind = AppResources.CustomFieldKindOverall;

                // Uses whole total hours rather than the Hours component, so spans over a day keep
                // counting: a duration of 1 day 2 h 5 min gives 26 and 5, shown as 26:05.
                if (from != null)
                    ds.Value = Math.Floor(from.Duration.TotalHours).ToString("00") + ":" + from.Duration.Minutes.ToString("00");
            }
            else if (type == AveragesNames.FuelBurnt)
            {
                ds.Units = _units.GetVolume();
                ds.Description = AppResources.CustomFieldDescriptionFuelBurnt;
                ds.Format = "0.00";
                ds.Kind = AppResources.CustomFieldKindOverall;
                if (from != null)
                {
                    // A route without fuel data leaves the sentinel in place, so the fallback then
                    // looks FuelBurnt up in the route's averages and shows n/a if it is absent.
                    if (from.FuelBurnt.HasValue)
                        ds.Value = from.FuelBurnt.Value.ToString(ds.Format);
                }
            }

            // Fallback for every row the branches did not fill. With a route, the value comes from
            // its Averages dictionary, converted to the current units, or is n/a when the key is
            // missing. Without a route, it comes from the overall averages, or is n/a when the key
            // is missing there.
            if (ds.Value == "notSetYet")
            {
                if (from != null)
                {
                    if (from.Averages.ContainsKey(type))
                        ds.Value = _units.ConvertValue(type, from.Averages[type].Value).ToString(ds.Format);
                    else
                        ds.Value = "n/a";
                }
                else if (DriverAveragesProvider.OverallAverages.ContainsKey(type))
                {
                    // These time-based overall averages are stored as tick counts, so they are
                    // turned back into a TimeSpan and shown as hours:minutes instead of going
                    // through the converter.
                    if (type == AveragesNames.TraveledTime || type == "RouteSpan")
                    {
                        // The double is cast to long ticks, dropping any fraction; for example,
                        // 36,000,000,000 ticks is one hour and is displayed as 01:00.
                        var av = TimeSpan.FromTicks((long)DriverAveragesProvider.OverallAverages[type].Value);
                        ds.Value = Math.Floor(av.TotalHours).ToString("00") + ":" + av.Minutes.ToString("00");
                    }
                    else
                        ds.Value = _units.ConvertValue(type, DriverAveragesProvider.OverallAverages[type].Value).ToString(ds.Format);
                }
                else
                    ds.Value = "n/a";

            }

            return ds;
        }

        /// <summary>
        /// Tells whether a custom field type may be shown with a given kind number. Fuel
        /// consumption allows kinds 0 to 3, trip estimate time only 3, and traveled distance and
        /// trip time only 4 or 5; every other type allows none, so Speed with 0 returns false.
        /// </summary>
        public bool CheckCustomFieldTypeToFieldKindCorrespondence(CustomFieldType fieldType, int kindNumber)
        {
            if (fieldType == CustomFieldType.FuelConsumption)
                return kindNumber == 0 || kindNumber == 1 || kindNumber == 2 || kindNumber == 3;
            if (fieldType == CustomFieldType.TripEstimateTime)
                return kindNumber == 3;
            else if(fieldType == CustomFieldType.TraveledDistance || fieldType == CustomFieldType.TripTime)
                return kindNumber == 4 || kindNumber == 5;

            return false;
        }

        /// <summary>
        /// Maps a custom field type to its key in the averages dictionaries. Load maps to
        /// EngineLoad, an average that GetDataForDriverStats does not list. Fuel consumption,
        /// traveled distance, trip time and any other unlisted type give the string n/a.
        /// </summary>
        public string GetCorrespondingAverageKey(CustomFieldType type)
        {
            if (type == CustomFieldType.Accelerator)
                return AveragesNames.AcceleratorPedal;
            if (type == CustomFieldType.Coolant)
                return AveragesNames.CoolantTemperature;
            if (type == CustomFieldType.Load)
                return AveragesNames.EngineLoad;
            if (type == CustomFieldType.LongTrim)
                return AveragesNames.LongFuelTrim;
            if (type == CustomFieldType.MAF)
                return AveragesNames.Airflow;
            if (type == CustomFieldType.RPM)
                return AveragesNames.RPM;
            if (type == CustomFieldType.ShortTrim)
                return AveragesNames.ShortFuelTrim;
            if (type == CustomFieldType.Speed)
                return AveragesNames.Speed;
            if (type == CustomFieldType.Throttle)
                return AveragesNames.ThrottlePosition;
            if (type == CustomFieldType.Voltage)
                return AveragesNames.Voltage;


            return "n/a";
        }
    }
}
