/*
 * Feeds an eco-driving display with a snapshot of engine and driving state about once a second.
 * StartUpdates launches a long-running loop that runs while the volatile flag stays set. Each pass
 * builds a new EcoDrivingControlData from the static OBD, averages, vehicle and route providers
 * and the four injected detectors, then publishes it through CurrentData. StopUpdates clears the
 * flag so the loop ends at its next check. Sudden acceleration and braking stay on for a few extra
 * passes after their detectors drop them, using two counters kept across passes, and Unloaded
 * resets the snapshot and shows the initialising indicator again.
 */
using System;
using VELLATIA.BL.Classes;
using VELLATIA.BL.Interfaces;
using VELLATIA.BL.Static;
using static VELLATIA.BL.Static.Resources;
using VELLATIA.Models;
using GalaSoft.MvvmLight;
using VELLATIA.Adapters;
using System.Threading.Tasks;
using GalaSoft.MvvmLight.Command;

namespace VELLATIA.VM
{
    public class EcoDrivingControlViewModel : ViewModelBase
    {
                                
        public EcoDrivingControlViewModel(IThreadAdapter threadAdapter,
			IEngineBrakingDetector engineBrakingDetector, IEngineIdleDetector engineIdleDetector,
			ISuddenBrakingDetector suddenBreakingDetector, ISuddenAccelerationDetector suddenAccelerationDetector)
        {
			_engineBrakingDetector = engineBrakingDetector;
            _engineIdleDetector = engineIdleDetector;
            _suddenBreakingDetector = suddenBreakingDetector;
            _suddenAccelerationDetector = suddenAccelerationDetector;
            _threadAdapter = threadAdapter;
        }
            
        private readonly IEngineBrakingDetector _engineBrakingDetector;
        private readonly IEngineIdleDetector _engineIdleDetector;
        private readonly ISuddenBrakingDetector _suddenBreakingDetector;
        private readonly ISuddenAccelerationDetector _suddenAccelerationDetector;
        private readonly IThreadAdapter _threadAdapter;

        private EcoDrivingControlData _currentData;
        public EcoDrivingControlData CurrentData
        {
            get { return _currentData; }
            set
            {
                _currentData = value;
                RaisePropertyChanged(() => CurrentData);
            }
        }

        private Task _loopTask = null;
		/// <summary>
		/// Volatile because the caller's thread writes it while the loop reads it on another
		/// thread.
		/// </summary>
		private volatile bool _shouldRunUpdates;        
        /// <summary>
        /// Extra passes for which a sudden-acceleration flag is held after its detector clears it
        /// (the next field does the same for braking); both start at 3 and are set to 2 whenever a
        /// hold ends.
        /// </summary>
        private int _suddenAccelDisabledCounter = 3;
        private int _suddenBreakDisabledCounter = 3;
		private bool _initalizingEcoDrivingVisibility = true;

		public bool InitalizingEcoDrivingVisibility
		{
			get{ return _initalizingEcoDrivingVisibility; }
			set 
			{ 
				_initalizingEcoDrivingVisibility = value;
				// The change notice is posted to the UI thread because UpdateStep sets this
				// property from the loop's thread.
				_threadAdapter.RunInUIThread (() => 
				{ 
					RaisePropertyChanged(()=> InitalizingEcoDrivingVisibility); 
				});
			}
		}
		        
        /// <summary>
        /// The full control height stands for five thirds of the optimum, so the optimum sits at
        /// three fifths of the height. Example: optimum 1800, stat 1500, height 200 gives max 3000,
        /// ratio 0.5 and 100. The result is not clamped, so stats above the max give more than
        /// controlHeight.
        /// </summary>
        public int GetStatHeightByControlHeight(int controlHeight, double stat, double statOptimum)
        {
            double maxNum = (statOptimum / 3d) * 5d;
            var heightAdjustment = stat / maxNum;
            var result = (int)(heightAdjustment * controlHeight);
            return result;
        }

        public int GetEngineBarHeightByControlHeight(int controlHeight, double stat, EngineBarAction action)
        {
            // Full scale is 10 for engine braking and 60 for idle. Example: idle, stat 30, height
            // 120 gives 60; stat 90 would give 180 and is clamped to 120.
            int range = 0;
            if (action == EngineBarAction.EngineBraking)
            {
                range = 10;
            }
            if (action == EngineBarAction.EngineIdle)
            {
                range = 60;
            }


            var result = (int)((stat / range) * controlHeight);
            if (result > controlHeight) result = controlHeight;
            return result;
        }

        public bool Running { get
            {
                return _shouldRunUpdates;
            }
        }
        public void StartUpdates()
        {
            _shouldRunUpdates = true;
			RaisePropertyChanged (() => InitalizingEcoDrivingVisibility);

            // LongRunning asks for a dedicated thread; the stored task is the outer one, which
            // completes when ThreadLoop first awaits, not when the loop ends.
            _loopTask = Task.Factory.StartNew(() => ThreadLoop(), TaskCreationOptions.LongRunning);
        }

        public void StopUpdates()
        {
            _shouldRunUpdates = false;
        }

        private async Task ThreadLoop()
        {
            // StopUpdates takes effect at this check, up to a second later, and no further step
            // runs after it.
            while (_shouldRunUpdates)
            {
                UpdateStep();
                await Task.Delay(1000);
            }
        }


        public void Unloaded()
        {
			InitalizingEcoDrivingVisibility = true;
            CurrentData = new EcoDrivingControlData()
            {
                IsEngineBraking = false,
                EngineBrakingTimer = 0d,
                IsEngineIdle = false,
                EngineIdleTimer = 0d,
                RPM = 0,
                AverageRPM = 0,
                IsSuddenAccelerating = false,
                IsSuddenBraking= false
            };

        }

        /// <summary>
        /// Reads the previous snapshot, so CurrentData has to hold a value before the loop's first
        /// step.
        /// </summary>
        private void UpdateStep()
        {
            var result = new EcoDrivingControlData();

            if (OBDManager.ObdData.RPM.HasValue)
            {
                result.RPM = OBDManager.ObdData.RPM.Value;                                    
                result.StringedRPM = result.RPM + "r";
            }

            if(DriverAveragesProvider.CurrentRouteAverages != null && DriverAveragesProvider.CurrentRouteAverages.ContainsKey(AveragesNames.RPM))
            {
				// The initialising indicator is hidden once route RPM averages exist and the route
				// manager reports a new route started.
				if (InitalizingEcoDrivingVisibility && RouteManager.NewRouteStarted) {
					InitalizingEcoDrivingVisibility = false;
				}
                result.AverageRPM = (int)DriverAveragesProvider.CurrentRouteAverages[AveragesNames.RPM].NonZeroValue;
            }

            // Optimum RPM is 1800 for diesel and 2300 for any other fuel type.
            if (VehicleDataProvider.CurrentFuelType == FuelTypes.Diesel)
            {
                result.OptimumRPM = 1800;
            }
            else
            {
                result.OptimumRPM = 2300;
            }


            result.IsEngineBraking = _engineBrakingDetector.EngineBraking;
            // Both timers are seconds since the detector's start timestamp and are computed
            // whether or not that state is active.
            result.EngineBrakingTimer = DateTime.Now.Subtract(_engineBrakingDetector.StartTimestamp).TotalSeconds;

            result.IsEngineIdle = _engineIdleDetector.EngineIdle;
            result.EngineIdleTimer = DateTime.Now.Subtract(_engineIdleDetector.StartTimestamp).TotalSeconds;
						
            // When the previous snapshot showed sudden acceleration and the detector has now
            // cleared it, the flag is kept on while the counter is above zero and the engine is
            // neither braking nor idling. Once either condition fails, the flag drops and the
            // counter goes back to 2. Starting from 3, the first hold lasts up to three passes and
            // later holds up to two.
            if (_currentData.IsSuddenAccelerating && !_suddenAccelerationDetector.SuddenAcceleration)
            {
                if (_suddenAccelDisabledCounter > 0 && !result.IsEngineBraking && !result.IsEngineIdle)
                {
                    result.IsSuddenAccelerating = true;
                    _suddenAccelDisabledCounter--;
                }
                else
                {
                    result.IsSuddenAccelerating = false;
                    _suddenAccelDisabledCounter = 2;
                }
            }
            else
            {
                result.IsSuddenAccelerating = _suddenAccelerationDetector.SuddenAcceleration;
            }

            // Same hold logic for sudden braking, with its own counter.
            if (_currentData.IsSuddenBraking && !_suddenBreakingDetector.SuddenBreaking)
            {
                if (_suddenBreakDisabledCounter > 0 && !result.IsEngineBraking && !result.IsEngineIdle)
                {
                    result.IsSuddenBraking = true;
                    _suddenBreakDisabledCounter--;
                }
                else
                {
                    result.IsSuddenBraking = false;
                    _suddenBreakDisabledCounter = 2;
                }
            }
            else
            {
                result.IsSuddenBraking = _suddenBreakingDetector.SuddenBreaking;
            }

            // Engine braking overrides sudden braking in the published snapshot.
            if(result.IsEngineBraking)
            {
                result.IsSuddenBraking = false;
            }

            // This change notice is raised on the loop's thread, unlike the one for
            // InitalizingEcoDrivingVisibility.
            CurrentData = result;
        }
    }
}
