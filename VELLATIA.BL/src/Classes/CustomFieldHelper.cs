/*
 * Turns one configurable dashboard field into display text, plus a numeric value for charts, based
 * on the field's data type and aggregation kind. RefreshType or RefreshChartValue first loads the
 * field model from settings into _model. The RefreshValue and RefreshChart overloads then produce
 * text from the fuel, route and eco-driving providers, from the static averages, or from an
 * incoming OBD reading. The last model and text are kept in fields between calls, so later
 * refreshes can return cached text, and "n/a" is the common marker for a value that cannot be
 * shown.
 */
using VELLATIA.BL.Interfaces;
using VELLATIA.BL.Static;
using static VELLATIA.BL.Static.Resources;
using VELLATIA.Models;
using System;
using System.Linq;

namespace VELLATIA.BL.Classes
{
    /// <summary>
    /// Each instance serves one field. Every refresh method checks the incoming type against
    /// _model.Type and returns null when they differ, so a caller can offer each update to many
    /// helpers and keep only the non-null answers.
    /// </summary>
    public class CustomFieldHelper
    {
        private IFuelConsumptionProvider _fuelConsumptionProvider;
        private IRouteManager _routeManager;
        private IEcoDrivingProvider _ecoDrivingProvider;
        private IApplicationUnitsConverter _units;
        /// <summary>
        /// Only changes trip-time formatting: when set, GetCustomFieldTripStringedData appends
        /// seconds to the hours and minutes.
        /// </summary>
        private bool _large;
        /// <summary>
        /// Last numeric value computed for a chart; written only by the two RefreshChart overloads.
        /// </summary>
        private double _doubleValue { get; set; }
        /// <summary>
        /// Last text produced. RefreshType returns it unchanged, and the Average and Overall kinds
        /// return it without recomputing when a refresh is not initiated.
        /// </summary>
        private string _value { get; set; }
        private CustomFieldDataModel _model { get; set; }

        public CustomFieldHelper(IApplicationUnitsConverter units, IFuelConsumptionProvider fuelConsumptionProvider, IRouteManager routeManager, IEcoDrivingProvider ecoDrivingProvider, bool large)
        {
            _units = units;
            _ecoDrivingProvider = ecoDrivingProvider;
            _routeManager = routeManager;
            _fuelConsumptionProvider = fuelConsumptionProvider;
            _large = large;
            // Placeholder model until RefreshType or RefreshChartValue replaces it with an entry
            // from the field list.
            _model = new CustomFieldDataModel();
        }

        /// <summary>
        /// Loads the field's kind and list index from the two settings and makes that list entry
        /// the current model. It does not recompute the text: the returned string is whatever
        /// _value held before.
        /// </summary>
        public Tuple<string, CustomFieldDataModel> RefreshType(Setting typeKey, Setting valueKey)
        {
            var kind = StaticClasses.Settings.Read<CustomFieldKind>(typeKey);
            var list = StaticClasses.UiHelpers.ViewDataCustomFields.GetList(false);
            var value = StaticClasses.Settings.Read<int>(valueKey);
            CustomFieldDataModel model = new CustomFieldDataModel();
            // An index past the end is clamped to the last entry: with 5 fields and a stored 7,
            // entry 4 is used.
            if (value >= list.Count)
            {
                model = list[list.Count - 1];
            }
            else
            {
                model = list[value];
            }


            // The stored kind is applied to the list entry itself before it becomes _model.
            // RefreshValue later replaces the kind if it is not in AllowedKinds.
            model.SetKind(kind);

            _model = model;

            return new Tuple<string, CustomFieldDataModel>(_value, _model);
        }

        /// <summary>
        /// Full refresh of the current field. It goes through the typed overload with initiative
        /// set, so Average and Overall values are recomputed and cached in _value.
        /// </summary>
        public Tuple<string, CustomFieldDataModel> RefreshValue()
        {
            // Fields flagged IsDisabledOnDiesels show "n/a" when the current fuel type is Diesel.
            // This check runs before any data source is read.
            if (_model.IsDisabledOnDiesels && VehicleDataProvider.CurrentFuelType == FuelTypes.Diesel)
            {
                return new Tuple<string, CustomFieldDataModel>("n/a", _model);
            }
            // Passing the model's own type means the type check inside the typed overload matches,
            // so it computes and caches _value as a side effect even when the route check below
            // then returns "n/a".
            var typedResult = RefreshValue(_model.Type, true);
            // Distance and trip time mean nothing before a route has started, so they show "n/a"
            // however the typed overload formatted them.
            if ((_model.Type == CustomFieldType.TraveledDistance || _model.Type == CustomFieldType.TripTime) && !RouteManager.NewRouteStarted)
            {
                return new Tuple<string, CustomFieldDataModel>("n/a", _model);
            }
            if (typedResult == null)
            {
                // The field type is mapped to an OBD data type, and a synthetic reading is routed
                // through the OBD overload. In OBD mode the reading is 0.0 and marked available;
                // otherwise it is marked unavailable, so that overload yields "n/a" for the
                // Current kind.
                ObdDataType obdDataType = ObdDataType.EngineLoad;
                obdDataType = StaticClasses.UiHelpers.ViewDataConverter.CustomFieldTypeToObdDataType(_model.Type);

                if (GlobalVariables.ApplicationMode.IsOBD())
                {
                    return RefreshValue(new OBDInterpretedResponse() { Type = obdDataType, Value = 0.0, Avaliable = true });
                }
                else
                {
                    return RefreshValue(new OBDInterpretedResponse() { Type = obdDataType, Value = null, Avaliable = false });
                }
            }
            else
            {
                return typedResult;
            }
        }

        /// <summary>
        /// Refreshes the field when an update of newDataType arrives. Each kind picks its own data
        /// source. initative distinguishes an explicit refresh from a routine data push, which
        /// matters only for Average and Overall. A kind that matches none of the branches leaves
        /// _value as it was.
        /// </summary>
        public Tuple<string, CustomFieldDataModel> RefreshValue(CustomFieldType newDataType, bool initative = false)
        {
            if (_model.IsDisabledOnDiesels && VehicleDataProvider.CurrentFuelType == FuelTypes.Diesel)
            {
                return new Tuple<string, CustomFieldDataModel>("n/a", _model);
            }
            if (_model.Type == newDataType)
            {
                if ((_model.Type == CustomFieldType.TraveledDistance || _model.Type == CustomFieldType.TripTime) && !RouteManager.NewRouteStarted)
                {
                    return new Tuple<string, CustomFieldDataModel>("n/a", _model);
                }
                // A kind outside AllowedKinds is replaced by the first allowed kind, and the
                // method runs again. The second pass succeeds, because that kind is in the list.
                if (_model.AllowedKinds.Contains(_model.Kind))
                {
                    if (_model.Kind == CustomFieldKind.Current)
                    {
                        _value = GetCustomFieldStringedData(_model);
                    }
                    else if (_model.Kind == CustomFieldKind.TripAverage)
                    {
                        // Trip averages try the fuel-specific lookup first. For any other type,
                        // that lookup returns "n/a", and the generic route average for the type's
                        // key is used, formatted with one decimal.
                        var fuelAverage = GetCustomFieldTripAverageStringedData(_model);
                        if (fuelAverage == "n/a")
                        {
                            var key = StaticClasses.UiHelpers.ViewDataConverter.CustomFieldTypeToAverageKey(_model.Type);
                            if (DriverAveragesProvider.CurrentRouteAverages != null && DriverAveragesProvider.CurrentRouteAverages.ContainsKey(key))
                            {
                                _value = DriverAveragesProvider.CurrentRouteAverages[key].Value.ToString("0.0");
                            }
                            else
                            {
                                _value = "n/a";
                            }
                        }
                        else
                        {
                            _value = fuelAverage;
                        }
                    }
                    else if (_model.Kind == CustomFieldKind.Average)
                    {
                        // Overall averages change slowly, so routine updates return the cached
                        // text, and only an initiated refresh reads them again.
                        if (!initative)
                        {
                            return new Tuple<string, CustomFieldDataModel>(_value, _model);
                        }
                        // For fuel, GetCustomFieldAverageStringedData can return an empty string
                        // when the fuel units are neither per hour nor per 100 km. That is not
                        // "n/a", so the empty string is shown instead of falling back to the
                        // generic average.
                        var fuelAverage = GetCustomFieldAverageStringedData(_model);
                        if (fuelAverage == "n/a")
                        {
                            var key = StaticClasses.UiHelpers.ViewDataConverter.CustomFieldTypeToAverageKey(_model.Type);
                            try
                            {
                                // A key missing from OverallAverages makes the indexer throw, and
                                // the catch turns that into "n/a".
                                _value = DriverAveragesProvider.OverallAverages[key].Value.ToString("0.0");
                            }
                            catch
                            {
                                _value = "n/a";
                            }
                        }
                        else
                        {
                            _value = fuelAverage;
                        }
                    }
                    else if (_model.Kind == CustomFieldKind.ConsumedPerTrip)
                    {
                        _value = GetCustomFieldConsumedForTripStringedData(_model);
                    }
                    else if (_model.Kind == CustomFieldKind.Overall)
                    {
                        if (!initative)
                        {
                            return new Tuple<string, CustomFieldDataModel>(_value, _model);
                        }
                        _value = GetCustomFieldOverallStringedData(_model);
                    }
                    else if (_model.Kind == CustomFieldKind.CurrentTrip)
                    {
                        _value = GetCustomFieldTripStringedData(_model);
                    }
                    // Fuel burnt per trip is a volume, while the other fuel kinds are a rate. The
                    // model's unit label is set to match, and _model is then replaced by a new
                    // instance built from the updated one, which the returned tuple carries.
                    if (newDataType == CustomFieldType.FuelBurnt)
                    {
                        _model.Units = GetFuelConsumptionUnits(_fuelConsumptionProvider.Data.Units, _model.Kind == CustomFieldKind.ConsumedPerTrip);
                        _model = new CustomFieldDataModel(_model);
                    }
                    return new Tuple<string, CustomFieldDataModel>(_value, _model);
                }
                else
                {
                    // The corrected kind is stored on the model, so later refreshes take the
                    // allowed branch directly.
                    _model.Kind = _model.AllowedKinds[0];
                    return RefreshValue(newDataType, initative);
                }
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Handles a reading from the vehicle's OBD interface. It only acts when the reading's OBD
        /// type corresponds to this field's type, and only for the Current and TripAverage kinds;
        /// any other kind returns null, just as a mismatched type does.
        /// </summary>
        public Tuple<string, CustomFieldDataModel> RefreshValue(OBDInterpretedResponse newData)
        {
            if (_model.IsDisabledOnDiesels && VehicleDataProvider.CurrentFuelType == FuelTypes.Diesel)
            {
                return new Tuple<string, CustomFieldDataModel>("n/a", _model);
            }
            bool check = StaticClasses.UiHelpers.ViewDataConverter.CustomFieldTypeToObdDataTypeCheck(_model.Type, newData.Type);
            if (check)
            {
                if (_model.Kind == CustomFieldKind.Current)
                {
                    // A value the helper can compute itself, such as fuel consumption or GPS
                    // speed, takes priority over the raw reading. The reading is used only when
                    // that computation returns "n/a".
                    var currentS = GetCustomFieldStringedData(_model);
                    if (currentS != "n/a")
                    {
                        _value = currentS;
                    }
                    else if (!newData.Avaliable)
                    {
                        _value = "n/a";
                    }
                    else
                    {
                        double value = Convert.ToDouble(newData.Value);
                        // The raw reading is converted into the user's units for its OBD type,
                        // then formatted with the model's number format.
                        _value = _units.ConvertValue(newData.Type, value).ToString(_model.NumberFormat);
                    }
                    return new Tuple<string, CustomFieldDataModel>(_value, _model);
                }
                else if (_model.Kind == CustomFieldKind.TripAverage)
                {
                    // Before a route starts there is no trip average, so the reading is ignored
                    // and "n/a" is shown.
                    if (!RouteManager.NewRouteStarted)
                    {
                        _value = "n/a";
                    }
                    else
                    {
                        var key = StaticClasses.UiHelpers.ViewDataConverter.CustomFieldTypeToAverageKey(_model.Type);
                        try
                        {
                            if (DriverAveragesProvider.CurrentRouteAverages != null)
                            {
                                // A key missing from the current route averages throws in the
                                // indexer and is caught below as "n/a".
                                _value = DriverAveragesProvider.CurrentRouteAverages[key].Value.ToString("0.0");
                            }
                            else
                            {
                                _value = "n/a";
                            }
                        }
                        catch
                        {
                            _value = "n/a";
                        }
                    }
                    return new Tuple<string, CustomFieldDataModel>(_value, _model);
                }
            }
            return null;
        }

        /// <summary>
        /// Chart setup: takes the field list index from the setting for the current application
        /// mode, OBD or GPS, and makes that entry the current model. The returned ChartData carries
        /// only the model, with no value yet.
        /// </summary>
        public ChartData RefreshChartValue()
        {
            int index = 0;
            if (GlobalVariables.ApplicationMode.IsOBD())
            {
                index = StaticClasses.Settings.Read<int>(SettingsKeys.ChartSelectedValueObdMode);
            }
            else
            {
                index = StaticClasses.Settings.Read<int>(SettingsKeys.ChartSelectedValueGpsMode);

            }
            _model = StaticClasses.UiHelpers.ViewDataCustomFields.GetList(false)[index];
            return new ChartData() { Model = _model };
        }

        /// <summary>
        /// Chart update from a typed data push. It fills both the numeric and the text value for
        /// the matching type. Fuel burnt always gets a rate unit here, never a volume.
        /// </summary>
        public ChartData RefreshChart(CustomFieldType newDataType)
        {
            if (_model.Type == newDataType)
            {
                _doubleValue = GetCustomFieldDoubleData(_model);
                _value = GetCustomFieldStringedData(_model);
                if (_model.Type == CustomFieldType.FuelBurnt)
                {
                    _model.Units = GetFuelConsumptionUnits(_fuelConsumptionProvider.Data.Units, false);
                }
                return new ChartData() { Value = _doubleValue, StringValue = _value, Model = _model };
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Chart update from an OBD reading. Unlike RefreshValue, an unavailable reading gives
        /// empty text rather than "n/a".
        /// </summary>
        public ChartData RefreshChart(OBDInterpretedResponse newData)
        {
            bool check = StaticClasses.UiHelpers.ViewDataConverter.CustomFieldTypeToObdDataTypeCheck(_model.Type, newData.Type);
            if (check)
            {
                string v = "";
                var currentS = GetCustomFieldStringedData(_model);
                if (currentS != "n/a")
                {
                    v = currentS;
                }
                else if (!newData.Avaliable)
                {
                    v = "";
                }
                else
                {
                    v = _units.ConvertValue(newData.Type, Convert.ToDouble(newData.Value)).ToString(_model.NumberFormat);
                }
                _doubleValue = _units.ConvertValue(newData.Type, Convert.ToDouble(newData.Value));
                _value = v;
                return new ChartData() { Value = _doubleValue, StringValue = _value, Model = _model };
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Numeric counterpart of GetCustomFieldStringedData, used for chart points. Fuel burnt
        /// yields the current rate for the selected units, and speed yields the GPS speed in GPS
        /// mode. A null rate, other fuel units and every other type give 0.
        /// </summary>
        private double GetCustomFieldDoubleData(CustomFieldDataModel t)
        {
            if (t.Type == CustomFieldType.FuelBurnt)
            {
                if (_fuelConsumptionProvider.Data.Units == FuelConsumptionUnits.LPer100km)
                {
                    if (_fuelConsumptionProvider.Data.ConsumptionPer100km != null)
                    {
                        return _units.GetFuelConsumptionPerDistance(_fuelConsumptionProvider.Data.ConsumptionPer100km.Value);
                    }
                    else
                    {
                        return 0;
                    }
                }
                else if (_fuelConsumptionProvider.Data.Units == FuelConsumptionUnits.LPerHour)
                {
                    if (_fuelConsumptionProvider.Data.ConsumptionPerHour != null)
                    {
                        return _units.GetFuelConsumptionPerTime(_fuelConsumptionProvider.Data.ConsumptionPerHour.Value);
                    }
                    else
                    {
                        return 0;
                    }
                }
                else return 0;
            }
            else if (t.Type == CustomFieldType.Speed && GlobalVariables.ApplicationMode == ApplicationMode.GPS)
            {
                return _units.GetSpeed(_routeManager.CurrentGpsSpeed);
            }
            return 0;
        }

        /// <summary>
        /// The flag is true for the ConsumedPerTrip kind, which shows a volume. Otherwise the rate
        /// unit follows the fuel units, and an empty label is returned for units that are neither
        /// per 100 km nor per hour.
        /// </summary>
        private string GetFuelConsumptionUnits(FuelConsumptionUnits units, bool isFuelBurnt)
        {
            if (isFuelBurnt)
            {
                return _units.GetVolume();
            }
            else
            {
                if (units == FuelConsumptionUnits.LPer100km)
                {
                    return _units.GetFuelConsumptionPerDistance();
                }
                else if (units == FuelConsumptionUnits.LPerHour)
                {
                    return _units.GetFuelConsumptionPerTime(); ;
                }
                else return "";
            }
        }

        /// <summary>
        /// Current-value text for types the helper can compute on its own. Any other type, and
        /// speed outside GPS mode, gives "n/a", which lets the OBD overloads supply the value.
        /// </summary>
        private string GetCustomFieldStringedData(CustomFieldDataModel t)
        {
            if (t.Type == CustomFieldType.FuelBurnt)
            {
                string j = "";
                string format = t.NumberFormat;
                // GPS-estimated consumption is marked with "~" and shown without decimals. If the
                // converted rate is 7.46, the text becomes "~7".
                if (_fuelConsumptionProvider.Data.Method == FuelConsumptionComputingMethod.CalculatedByGps)
                {
                    j += "~";
                    format = "0";
                }
                // These unit branches assign rather than append, so DoNotShow, Unavaliable and a
                // missing hourly rate also drop the "~" prefix.
                if (_fuelConsumptionProvider.Data.Units == FuelConsumptionUnits.DoNotShow)
                {
                    j = "";
                }
                else if (_fuelConsumptionProvider.Data.Units == FuelConsumptionUnits.Unavaliable)
                {
                    j = "--";
                }
                else if (_fuelConsumptionProvider.Data.Units == FuelConsumptionUnits.LPerHour)
                {
                    if (_fuelConsumptionProvider.Data.ConsumptionPerHour != null)
                    {
                        j += _units.GetFuelConsumptionPerTime(_fuelConsumptionProvider.Data.ConsumptionPerHour.Value).ToString(format);
                    }
                    else
                    {
                        j = "";
                    }
                }
                else if (_fuelConsumptionProvider.Data.Units == FuelConsumptionUnits.LPer100km)
                {
                    if (_fuelConsumptionProvider.Data.ConsumptionPer100km != null)
                    {
                        // In Imperial units, a zero or missing per-distance consumption is shown
                        // as "∞"; in other units a missing value is "--".
                        if (_fuelConsumptionProvider.Data.ConsumptionPer100km.Value == 0 && GlobalVariables.Units == ApplicationUnits.Imperial)
                        {
                            j += "∞";
                        }
                        else
                        {
                            j += _units.GetFuelConsumptionPerDistance(_fuelConsumptionProvider.Data.ConsumptionPer100km.Value).ToString(format);
                        }
                    }
                    else if (GlobalVariables.Units == ApplicationUnits.Imperial)
                    {
                        j += "∞";
                    }
                    else
                    {
                        j += "--";
                    }
                }
                return j;
            }
            else if (t.Type == CustomFieldType.TraveledDistance)
            {
                return _units.GetDistance(_routeManager.CurrentRouteData.Distance).ToString("0.0");
            }
            else if (t.Type == CustomFieldType.TripTime)
            {
                // Hours are the floored total hours, so durations over a day keep counting. 27
                // hours 5 minutes is shown as "27:05", and 1 hour 5 minutes as "01:05".
                return Math.Floor(_routeManager.CurrentRouteData.Duration.TotalHours).ToString("00") + ":" + _routeManager.CurrentRouteData.Duration.Minutes.ToString("00");
            }
            else if (t.Type == CustomFieldType.Speed && GlobalVariables.ApplicationMode == ApplicationMode.GPS)
            {
                return _units.GetSpeed(_routeManager.CurrentGpsSpeed).ToString("0");
            }
            else
            {
                return "n/a";
            }
        }

        /// <summary>
        /// Overall fuel average text. Incognito mode hides all overall data. For fuel units other
        /// than per hour or per 100 km, the result is an empty string rather than "n/a".
        /// </summary>
        private string GetCustomFieldAverageStringedData(CustomFieldDataModel t)
        {
            if (GlobalVariables.IncognitoMode)
            {
                return "n/a";
            }
            if (t.Type == CustomFieldType.FuelBurnt)
            {
                string j = "";
                string format = t.NumberFormat;
                if (_fuelConsumptionProvider.Data.Units == FuelConsumptionUnits.LPerHour)
                {
                    try
                    {
                        // The indexer throws for a missing key, and the catch turns that into
                        // "n/a".
                        j = DriverAveragesProvider.OverallAverages[AveragesNames.FuelConsumptionPerHour].Value.ToString(format);
                    }
                    catch
                    {
                        j = "n/a";
                    }
                }
                else if (_fuelConsumptionProvider.Data.Units == FuelConsumptionUnits.LPer100km)
                {
                    try
                    {
                        j = DriverAveragesProvider.OverallAverages[AveragesNames.FuelConsumptionPer100km].Value.ToString(format);
                    }
                    catch
                    {
                        j = "n/a";
                    }
                }
                return j;
            }
            else
            {
                return "n/a";
            }
        }

        /// <summary>
        /// Current-route fuel average text. It stays "n/a" when there are no route averages, when
        /// the needed key is missing, or when the fuel units are neither per hour nor per 100 km.
        /// Exceptions are logged, and "n/a" is returned.
        /// </summary>
        private string GetCustomFieldTripAverageStringedData(CustomFieldDataModel t)
        {
            string j = "n/a";
            if (t.Type == CustomFieldType.FuelBurnt)
            {
                try
                {
                    string format = t.NumberFormat;
                    if (DriverAveragesProvider.CurrentRouteAverages != null)
                    {
                        if (_fuelConsumptionProvider.Data.Units == FuelConsumptionUnits.LPerHour)
                        {
                            if (DriverAveragesProvider.CurrentRouteAverages.ContainsKey(AveragesNames.FuelConsumptionPerHour))
                            {
                                j = DriverAveragesProvider.CurrentRouteAverages[AveragesNames.FuelConsumptionPerHour].Value.ToString(format);
                            }
                        }
                        else if (_fuelConsumptionProvider.Data.Units == FuelConsumptionUnits.LPer100km)
                        {
                            if (DriverAveragesProvider.CurrentRouteAverages.ContainsKey(AveragesNames.FuelConsumptionPer100km))
                            {
                                j = DriverAveragesProvider.CurrentRouteAverages[AveragesNames.FuelConsumptionPer100km].Value.ToString(format);
                            }
                        }
                    }

                }
                catch (Exception e)
                {
                    StaticClasses.Logger.Append("[CustomField:GetCustomFieldTripAverageStringedData] thrown exception, so returning n/a", e);
                    return j;
                }
                return j;
            }
            else
            {
                return j;
            }

        }

        /// <summary>
        /// Fuel burned on the current route, in the user's units with one decimal. It is "n/a" until the route
        /// records a burned amount.
        /// </summary>
        private string GetCustomFieldConsumedForTripStringedData(CustomFieldDataModel t)
        {
            // Applies to the fuel consumption type as well as fuel burnt.
            if (t.Type == CustomFieldType.FuelBurnt || t.Type == CustomFieldType.FuelConsumption)
            {
                if (_routeManager.CurrentRouteData.FuelBurnt != null)
                {
                    return _units.GetVolume(_routeManager.CurrentRouteData.FuelBurnt.Value).ToString("0.0");
                }
                else
                {
                    return "n/a";
                }
            }
            else
            {
                return "n/a";
            }
        }

        /// <summary>
        /// Current-trip text for distance, trip time, clock and eco-driving score. Unlike
        /// GetCustomFieldStringedData, trip hours here are not zero-padded.
        /// </summary>
        private string GetCustomFieldTripStringedData(CustomFieldDataModel t)
        {
            if (t.Type == CustomFieldType.TraveledDistance)
            {
                // The route distance is converted into the user's units, as in
                // GetCustomFieldStringedData.
                return _units.GetDistance(_routeManager.CurrentRouteData.Distance).ToString("0.0");
            }
            else if (t.Type == CustomFieldType.TripTime)
            {
                // For 1 hour 5 minutes 9 seconds, the large layout shows "1:05.09" and the small
                // one shows "1:05".
                if (_large)
                {
                    return Math.Floor(_routeManager.CurrentRouteData.Duration.TotalHours).ToString("0") + ":" + _routeManager.CurrentRouteData.Duration.Minutes.ToString("00") + "." + _routeManager.CurrentRouteData.Duration.Seconds.ToString("00");
                }
                else
                {
                    return Math.Floor(_routeManager.CurrentRouteData.Duration.TotalHours).ToString("0") + ":" + _routeManager.CurrentRouteData.Duration.Minutes.ToString("00");
                }
            }
            else if (t.Type == CustomFieldType.Clock)
            {
                // The clock uses local time as two-digit hours and minutes on a 24-hour scale.
                var now = DateTime.Now;
                return now.Hour.ToString("00") + ":" + now.Minute.ToString("00");
            }
            else if (t.Type == CustomFieldType.EcoDriving)
            {
                return _ecoDrivingProvider.CurrentRouteScore.Value.ToString("0.0");
            }
            else
            {
                return "n/a";
            }
        }

        /// <summary>
        /// Lifetime totals from OverallAverages, hidden in incognito mode. A missing key throws in
        /// the indexer and is caught as "n/a".
        /// </summary>
        private string GetCustomFieldOverallStringedData(CustomFieldDataModel t)
        {
            if (GlobalVariables.IncognitoMode)
            {
                return "n/a";
            }
            if (t.Type == CustomFieldType.TraveledDistance)
            {
                try
                {
                    double value = DriverAveragesProvider.OverallAverages[AveragesNames.TraveledDistance].Value;

                    return value.ToString("0.0");
                }
                catch
                {
                    return "n/a";
                }
            }
            else if (t.Type == CustomFieldType.TripTime)
            {
                try
                {
                    // The traveled time is stored as a tick count in a double. 36,000,000,000
                    // ticks make one hour, which is shown as "01:00".
                    TimeSpan span = TimeSpan.FromTicks((long)DriverAveragesProvider.OverallAverages[AveragesNames.TraveledTime].Value);
                    var d = Math.Floor(span.TotalHours);
                    return d.ToString("00") + ":" + span.Minutes.ToString("00");
                }
                catch
                {
                    return "n/a";
                }
            }
            return "n/a";
        }
    }
}
