/*
 * Scores driving economy on a 0 to 10 scale for each OBD sample and keeps two running averages,
 * one for the current route and one across all routes. The overall average is read from settings
 * in the constructor and written back by SaveStatus, which Update also calls every so many
 * samples. StartForNewRoute or ContinueForRoute must set the route average before Update runs,
 * since Update writes into it directly. The four detectors are only queried for their current
 * flags here, never run.
 */
using System;
using System.Linq;
using VELLATIA.BL.Interfaces;
using VELLATIA.BL.Static;
using static VELLATIA.BL.Static.Resources;
using static VELLATIA.BL.Static.StaticClasses;
using VELLATIA.Models;
using VELLATIA.Models.ApiModels;

namespace VELLATIA.BL.Classes
{
    public class EcoDrivingProvider : IEcoDrivingProvider
    {
        #region private variables

        private int _autosaveCount = 0;

        private double _overallScore = 0;

        private int _overallDataCount = 0;

        private DriverAverageModel _currentRouteStatus;

        private IEngineBrakingDetector _engineBrakingDetector = null;

        private readonly IEngineIdleDetector _engineIdleDetector = null;

        private readonly ISuddenBrakingDetector _suddenBreakingDetector = null;

        private readonly ISuddenAccelerationDetector _suddenAccelerationDetector = null;

        /// <summary>
        /// Target RPM and engine load; the score falls with the product of the sample's distance
        /// from both.
        /// </summary>
        private int _rpmOptimum = 1800;

        private int _loadOptimum = 30;

        #endregion

        public DriverAverageModel CurrentRouteScore { get { return _currentRouteStatus; } }

        public double OverallScore { get { return _overallScore; } }

        public EcoDrivingProvider(IEngineBrakingDetector engineBrakingDetector, IEngineIdleDetector engineIdleDetector, ISuddenBrakingDetector suddenBreakingDetector, ISuddenAccelerationDetector suddenAccelerationDetector)
        {
            _engineBrakingDetector = engineBrakingDetector;
            _engineIdleDetector = engineIdleDetector;
            _suddenBreakingDetector = suddenBreakingDetector;
            _suddenAccelerationDetector = suddenAccelerationDetector;

            LoadStatus(); 
        }

        public void SaveStatus()
        {
            DriverAverageModel overallScore = new DriverAverageModel
            {
                Value = _overallScore,
                Count = _overallDataCount
            };

            Settings.Write(SettingsKeys.OverallEcoDrivingScore, overallScore);
        }

        public void StartForNewRoute()
        {
            _currentRouteStatus = new DriverAverageModel();
        }

        public void ContinueForRoute(RouteDataModel route)
        {
            _currentRouteStatus = route.RouteEcoDriving;
        }

        public void Update(ObdData obdData)
        {
            // While the engine is off or any of RPM, load or speed is missing, the sample is
            // ignored and both averages and the save counter stay unchanged.
            if (GlobalVariables.EngineTurnedOn == false)
            {
                return;
            }

            if (obdData.RPM.HasValue == false)
            {
                return;
            }

            if (obdData.EngineLoad.HasValue == false)
            {
                return;
            }

            if (obdData.Speed.HasValue == false)
            {
                return;
            }

            double score = 0;

            // Engine braking takes priority and scores the maximum even if another detector also
            // fires; otherwise idling, sudden braking or sudden acceleration score zero.
            if (_engineBrakingDetector.EngineBraking)
            {
                score = 10;
            }
            else if (_engineIdleDetector.EngineIdle || _suddenBreakingDetector.SuddenBreaking || _suddenAccelerationDetector.SuddenAcceleration)
            {
                score = 0;
            }
            else
            {
                // Sqrt of a square is the absolute value, so this is 10 minus |1800 - RPM| times
                // |30 - load| divided by 8000, then clamped to 0..10; e.g. RPM 2200 and load 50
                // give 400 * 20 / 8000 = 1 and a score of 9.
                score = (10 - (Math.Sqrt(Math.Pow((_rpmOptimum - obdData.RPM.Value), 2)) * Math.Sqrt(Math.Pow((_loadOptimum - obdData.EngineLoad.Value), 2)) / 8000));

                if(score < 0)
                {
                    score = 0;
                }
                else if(score > 10)
                {
                    score = 10;
                }
            }

            // Incremental mean: the old count is used in the product before the pre-increment,
            // e.g. value 8 over 3 samples plus score 4 gives (24 + 4) / 4 = 7.
            _currentRouteStatus.Value = ((_currentRouteStatus.Value * _currentRouteStatus.Count + score) / ++_currentRouteStatus.Count);

            _overallScore = (_overallScore * _overallDataCount + score) / ++_overallDataCount;

            // Post-increment compares the old value, so a save happens when it reaches 21, that is
            // every 22 qualifying updates.
            if(_autosaveCount++ > 20)
            {
                this.SaveStatus();
                _autosaveCount = 0;
            }
        }

        private void LoadStatus()
        {
            DriverAverageModel overallScore = Settings.Read<DriverAverageModel>(SettingsKeys.OverallEcoDrivingScore);

            _overallDataCount = overallScore.Count;
            _overallScore = overallScore.Value;
        }
    }
}
