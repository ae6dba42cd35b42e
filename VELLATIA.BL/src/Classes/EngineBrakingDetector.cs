/*
 * Detects engine braking from consecutive OBD samples: engine load at or below a threshold taken
 * from the vehicle's base engine load, while RPM and speed both fall compared with the previous
 * sample and the coolant is above 25. Run also reports a lower idle engine load, taken while the
 * car stands still with a warm engine, to the vehicle data provider as a new minimum. The
 * detection state is changed under a lock. A RouteEvent is queued on the sample where braking
 * begins, and Duration measures milliseconds since that start.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using VELLATIA.BL.Interfaces;
using VELLATIA.BL.Static;
using static VELLATIA.BL.Static.StaticClasses;
using VELLATIA.Models;
using VELLATIA.Models.ApiModels;

namespace VELLATIA.BL.Classes
{
    public class EngineBrakingDetector : IEngineBrakingDetector
    {
        private DateTime _fromTimestamp;

        private int _previousRPM;
        private int _previousSpeed;
        private double? _currentMinimum;

        /// <summary>
        /// Volatile, so callers on other threads, such as the fuel consumption provider, read the
        /// latest value without taking the lock.
        /// </summary>
        private volatile bool _engineBraking;

        public bool EngineBraking
        {
            get { return _engineBraking; }
            private set { _engineBraking = value; }
        }

        public EngineBrakingDetector(IVehicleDataProvider vehicleDataProvider, IDataSendingController dataSendingController)
        {
            _vehicleDataProvider = vehicleDataProvider;
            _dataSendingController = dataSendingController;
            
        }

        private object _lock = new object();
        private IDataSendingController _dataSendingController;
        private IVehicleDataProvider _vehicleDataProvider;
        
        /// <summary>
        /// Leaves _currentMinimum unchanged when no vehicle is selected.
        /// </summary>
        public void UpdateForCurrentVehicle()
        {
            if (GlobalVariables.Vehicle != null)
                _currentMinimum = GlobalVariables.Vehicle.BaseEngineLoad;

        }

        /// <summary>
        /// Clears the previous RPM and speed to 0, so the next sample cannot count as falling
        /// against the old route's values.
        /// </summary>
        public void Reset()
        {
            _fromTimestamp = DateTime.Now;
            _previousRPM = 0;
            _previousSpeed = 0;
            EngineBraking = false;
            Duration = 0;
        }

        public async Task Run(ObdData obdData,double?vehicleBaseEngineLoad)
        {
            bool stopped = false;
            bool currentEngineBraking = false;

            // A standing, warm, idling engine (speed 0, coolant above 25, RPM below 1000, load
            // above 0) whose load is below the stored base load, or whose vehicle has no base yet,
            // yields a new minimum load.
            if(GlobalVariables.EngineTurnedOn && 
                obdData.EngineLoad != null && 
                obdData.Speed != null && 
                obdData.CoolantTemperature != null && 
                obdData.RPM != null &&
                obdData.EngineLoad.Value > 0 &&
                obdData.Speed.Value == 0 &&
                obdData.CoolantTemperature.Value > 25 &&
                obdData.RPM.Value < 1000 && 
                 (GlobalVariables.Vehicle.BaseEngineLoad == null || 
                  (GlobalVariables.Vehicle.BaseEngineLoad != null && obdData.EngineLoad.Value < GlobalVariables.Vehicle.BaseEngineLoad.Value)))
            {
                // Awaited before the lock, because C# does not allow await inside a lock block.
                await _vehicleDataProvider.UpdateCarMinimumEngineLoad(obdData.EngineLoad.Value);
            }

            lock (_lock)
            {
                if (GlobalVariables.EngineTurnedOn && obdData.EngineLoad != null 
                    && obdData.Speed != null 
                    && obdData.CoolantTemperature != null 
                    && obdData.RPM != null 
                    && vehicleBaseEngineLoad != null)
                {
                    // Bases under 3 are used as they are, and larger ones are cut to 90%. For
                    // example, base 20 gives 18 and base 2 gives 2.
                    var value = vehicleBaseEngineLoad.Value < 3 ? vehicleBaseEngineLoad.Value : vehicleBaseEngineLoad.Value * 0.9;

                    if (obdData.EngineLoad.Value != 0 && 
                        obdData.EngineLoad.Value <= value 
                        && obdData.RPM.Value < _previousRPM 
                        && obdData.Speed.Value < _previousSpeed 
                        && obdData.CoolantTemperature.Value > 25)
                    {
                        if (!EngineBraking)
                        {
                            _fromTimestamp = DateTime.Now;

                            StaticClasses.Logger.Append("[EngineBrakingDetector:Run] engine braking starting timestamp set to " + _fromTimestamp, LogLevel.Any);
                        }
                        else
                        {
                            // Updated only on later braking samples, so the first braking sample
                            // leaves Duration at its earlier value.
                            Duration = (int)DateTime.Now.Subtract(_fromTimestamp).TotalMilliseconds;
                        }
                        currentEngineBraking = true;
                    }
                }


                // Stored on every call, even when the braking test was skipped, so the next
                // comparison uses the latest sample.
                if(obdData.RPM != null)
                    _previousRPM = obdData.RPM.Value;

                if(obdData.Speed != null)
                    _previousSpeed = obdData.Speed.Value;

                // True only on the sample where braking starts, which is the one sample that
                // queues the event.
                stopped = currentEngineBraking && !EngineBraking;

                if (EngineBraking && !currentEngineBraking)
                {
                    StaticClasses.Logger.Append("[EngineBrakingDetector:Run] engine braking stopped", LogLevel.Any);
                }

                EngineBraking = currentEngineBraking;
            }

            if (stopped)
            {
                StaticClasses.Logger.Append("[EngineBrakingDetector:Run] engine braking", LogLevel.Any);
                await _dataSendingController.AddNewEventRequest(new RouteEvent { Type = RouteEvents.EngineBraking.ToString() });
            }

        }


        public int Duration { get;private set; }

        public DateTime StartTimestamp
        {
            get { return _fromTimestamp; }
        }
    }
}
