/*
 * Keeps running averages of OBD, fuel-consumption and GPS readings for the current route, keyed by
 * average names, and holds the driver's overall averages fetched from the API. Each Update
 * overload maps a reading to an average name and passes it to ComputeAverage, which changes the
 * entry in the static CurrentRouteAverages dictionary. StartForNewRoute or ContinueForRoute must
 * run first to choose which dictionary receives those updates. CurrentRouteAverages,
 * OverallAverages and CouldReadOverallAverages are static, so every instance reads and writes the
 * same data. DownloadFromApi fills OverallAverages, stores a copy in settings, and falls back to
 * that stored copy when the request fails.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using VELLATIA.BL.Interfaces;
using VELLATIA.BL.Static;
using static VELLATIA.BL.Static.StaticClasses;
using VELLATIA.Models;
using VELLATIA.Models.ApiModels;
using static VELLATIA.BL.Static.Resources;
using VELLATIA.LocalizedResources;

namespace VELLATIA.BL.Classes
{
    public class DriverAveragesProvider : IDriverAveragesProvider
    {
        /// <summary>
        /// Per-instance guard so that only the first DownloadFromApi call on an instance contacts
        /// the API, unless the caller forces it.
        /// </summary>
        private bool DidTryToDownloadOverallAverages = false;
        private readonly ICommonApiConnector _apiConnector;

        /// <summary>
        /// True only after the last download attempt succeeded; false when OverallAverages came
        /// from the settings copy instead.
        /// </summary>
        public static bool CouldReadOverallAverages = false;

        public static Dictionary<string, DriverAverageModel> CurrentRouteAverages = new Dictionary<string, DriverAverageModel>();

        public static Dictionary<string, DriverAverageModel> OverallAverages = new Dictionary<string, DriverAverageModel>();

        /// <summary>
        /// Speed in the same units as OBDManager.ObdData.Speed; per-100 km samples count only
        /// strictly above this, e.g. 21 counts and 20 does not.
        /// </summary>
        private int _speedLimitForFuelComputing = 20;

        /// <summary>
        /// Maps the OBD reading types that get a route average to their average names; any type not
        /// listed here is ignored by Update.
        /// </summary>
        private readonly Dictionary<ObdDataType, string> _averagesObdDataConverter; 

        public DriverAveragesProvider(ICommonApiConnector apiConnector)
        {
            _apiConnector = apiConnector;

            _averagesObdDataConverter = new Dictionary<ObdDataType, string>();

            _averagesObdDataConverter[ObdDataType.RPM] = AveragesNames.RPM;
            _averagesObdDataConverter[ObdDataType.Airflow] = AveragesNames.Airflow;
            _averagesObdDataConverter[ObdDataType.Lambda] = AveragesNames.Lambda;
            _averagesObdDataConverter[ObdDataType.FuelLevel] = AveragesNames.FuelLevel;
            _averagesObdDataConverter[ObdDataType.ThrottlePosition] = AveragesNames.ThrottlePosition;
            _averagesObdDataConverter[ObdDataType.Speed] = AveragesNames.Speed;
            _averagesObdDataConverter[ObdDataType.CoolantTemperature] = AveragesNames.CoolantTemperature;
            _averagesObdDataConverter[ObdDataType.ShortFuelTrim] = AveragesNames.ShortFuelTrim;
            _averagesObdDataConverter[ObdDataType.LongFuelTrim] = AveragesNames.LongFuelTrim;
            _averagesObdDataConverter[ObdDataType.EngineLoad] = AveragesNames.EngineLoad;
            _averagesObdDataConverter[ObdDataType.FuelPressure] = AveragesNames.FuelPressure;
            _averagesObdDataConverter[ObdDataType.FuelRate] = AveragesNames.FuelRate;
            _averagesObdDataConverter[ObdDataType.AcceleratorPedal] = AveragesNames.AcceleratorPedal;
            _averagesObdDataConverter[ObdDataType.AdapterVoltageRead] = AveragesNames.Voltage;
        }

        /// <summary>
        /// Keeps only keys listed in AveragesNames.UsedAverages. TraveledTime must be a string that
        /// TimeSpan.Parse accepts; every other kept value must be a boxed double, or the cast
        /// throws. Keys cannot repeat because the source is itself a dictionary.
        /// </summary>
        public static Dictionary<string, DriverAverageModel> ConvertStatsToModel(Dictionary<string, object> source)
        {
            var result = new Dictionary<string, DriverAverageModel>();

            foreach (KeyValuePair<string, object> pair in source)
            {
                if (AveragesNames.UsedAverages.Contains(pair.Key))
                {
                    var tmp = new DriverAverageModel();
                    tmp.Name = pair.Key;
                    if (pair.Key == AveragesNames.TraveledTime)
                    {
                        tmp.TimeValue = TimeSpan.Parse((String)pair.Value);
                    }
                    else
                    {
                        tmp.Value = (Double)pair.Value;
                    }
                    result.Add(tmp.Name, tmp);
                }
            }
            return result;
        }

        public void StartForNewRoute()
        {
            // Replaces the dictionary rather than clearing it, so a dictionary handed out earlier,
            // such as a route's Averages, keeps its values.
            CurrentRouteAverages = new Dictionary<string, DriverAverageModel>();
        }

        public void ContinueForRoute(RouteDataModel route)
        {
            // Later updates go straight into the route's own dictionary. If route.Averages is
            // null, ComputeAverage ignores every reading.
            CurrentRouteAverages = route.Averages;
        }

        public void Update(OBDInterpretedResponse response)
        {
            if (_averagesObdDataConverter.ContainsKey(response.Type))
            {
                ComputeAverage(_averagesObdDataConverter[response.Type], Convert.ToDouble(response.Value));
            }
        }

        public void Update(FuelConsumptionData response)
        {
            ComputeAverage(AveragesNames.FuelConsumptionPerHour, response.ConsumptionPerHour);
            if (OBDManager.ObdData.Speed.HasValue)
            {
                if (OBDManager.ObdData.Speed.Value > _speedLimitForFuelComputing)
                {
                    ComputeAverage(AveragesNames.FuelConsumptionPer100km, response.ConsumptionPer100km);
                }
            }
        }

        /// <summary>
        /// The GPS speed counts toward the general Speed average only in GPS mode, where it stands
        /// in for the OBD speed. GPSSpeed is averaged in every mode.
        /// </summary>
        public void Update(GpsData response)
        {
            if (GlobalVariables.ApplicationMode == ApplicationMode.GPS)
                ComputeAverage(AveragesNames.Speed, response.Speed);

            ComputeAverage(AveragesNames.GPSSpeed, response.Speed);
        }

        public async Task DownloadFromApi(bool mustGetFromApi)
        {
            // Runs at most once per instance, even when the first attempt failed, unless the caller
            // (a sign-in) must have the signed-in driver's own averages.
            if (DidTryToDownloadOverallAverages && !mustGetFromApi)
                return;

            // Set before the request, so an attempt that throws still counts, and the next call
            // without mustGetFromApi returns at once.
            DidTryToDownloadOverallAverages = true;

            try
            {
                Dictionary<string, DriverAverageModel> statistics = await _apiConnector.GetDriverStatistics();
                OverallAverages = statistics;
                Settings.Write(SettingsKeys.DriverAverages, OverallAverages);
                CouldReadOverallAverages = true;
            }
            catch (Exception)
            {
                // A forced download rethrows and leaves OverallAverages and
                // CouldReadOverallAverages as they were.
                if (mustGetFromApi)
                    throw;
                OverallAverages = Settings.Read<Dictionary<string, DriverAverageModel>>(SettingsKeys.DriverAverages);
                CouldReadOverallAverages = false;
            }
        }

        /// <summary>
        /// Folds one sample into the average for statId. Null, infinite and NaN samples are
        /// dropped. Value averages every sample, while NonZeroValue averages only the non-zero
        /// ones.
        /// </summary>
        private void ComputeAverage(string statId, double? value)
        {
            if (value == null)
                return;

            if (Double.IsInfinity(value.Value))
                return;

            if (Double.IsNaN(value.Value))
                return;

            if(CurrentRouteAverages == null)
                return;

            try
            {
                var observedStat = new DriverAverageModel();

                if (CurrentRouteAverages.TryGetValue(statId,out observedStat))
                {
                    if (value.Value != 0)
                    {
                        // The numerator uses the old Count and the denominator the incremented
                        // one. For example, Value 4 and Count 2 with a new 7 give (4*2+7)/3 = 5
                        // and Count 3. The fetched entry is changed without being stored again.
                        observedStat.Value = (observedStat.Value*observedStat.Count + value.Value)/++observedStat.Count;
                        observedStat.NonZeroValue = (observedStat.NonZeroValue*observedStat.NonZeroCount + value.Value)/++observedStat.NonZeroCount;
                    }
                    else
                    {
                        // A zero sample lowers Value and raises Count but leaves NonZeroValue and
                        // NonZeroCount alone. For example, Value 6 over 2 samples plus a 0 gives
                        // 4.
                        observedStat.Value = (observedStat.Value*observedStat.Count + value.Value)/++observedStat.Count;
                    }

                }
                else
                {
                    // A first sample of zero starts Value at 0 and Count at 1, and leaves the
                    // non-zero fields at their defaults.
                    var newStat = new DriverAverageModel { Name = statId,Value = value.Value,Count = 1};

                    if (value.Value != 0)
                    {
                        newStat.NonZeroCount = 1;
                        newStat.NonZeroValue = value.Value;
                    }

                    CurrentRouteAverages[statId] = newStat;
                }

            }
            catch(Exception ex)
            {
                StaticClasses.Logger.Append("[DriverAveragesProvider.Update]", ex);
            }
        }

    }
}
