/*
 * Takes position fixes from the phone GPS adapter and, when the OBD device is a SmartAdapter, from
 * the data interpreter's frames, filters them by accuracy and enriches each accepted fix. Start
 * subscribes to the sources and Stop unsubscribes. Every incoming fix goes through HandleNewData,
 * which stores it as CurrentData, sets the distance since the previous point, converts speed,
 * feeds the driver averages provider and raises NewData. Phone fixes that fail the accuracy test
 * raise SignalLost instead. Accepted fixes from the two sources are kept apart, and
 * LastAccurateData prefers the SmartAdapter copy.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using VELLATIA.Adapters;
using VELLATIA.Models;
using VELLATIA.BL.Static;
using GalaSoft.MvvmLight.Ioc;

namespace VELLATIA.BL.Classes
{
    public class GpsInterpreter : Interfaces.IGpsInterpreter
    {
        private Interfaces.IDataInterpreter _dataInterpreter;
        private readonly IGpsAdapter _gpsAdapter;
        private readonly Interfaces.IDriverAveragesProvider _driverAveragesProvider;
        /// <summary>
        /// Reference point for the next phone-GPS distance; a zero here means no point yet.
        /// </summary>
        private double _previousLatitude;
        private double _previousLongitude;
        /// <summary>
        /// Last accepted fix from each source; both start as empty GpsData objects.
        /// </summary>
        private GpsData _saGpsData = new GpsData();
        private GpsData _gpsData = new GpsData();
        private bool _gpsAccurate;

        /// <summary>
        /// A zero latitude is taken as no SmartAdapter fix yet, so the phone-GPS copy is returned
        /// until an accurate SmartAdapter frame arrives.
        /// </summary>
        public GpsData LastAccurateData
        {
            get
            {
                // take from SA

                if (_saGpsData.Latitude != 0) 
                    return _saGpsData;

                // else from gpsAdapter
                return _gpsData;
            }
        }
        public GpsData CurrentData { get; private set; }

        public bool IsAccurate
        {
            get { return _gpsAccurate; }
            private set { _gpsAccurate = this.IsAccurate; }
        }

        public GpsInterpreter(IGpsAdapter gpsAdapter, Interfaces.IDriverAveragesProvider driverAveragesProvider)
        {
            _driverAveragesProvider = driverAveragesProvider;
            _gpsAdapter = gpsAdapter;
        }

        /// <summary>
        /// Returns false without subscribing anything when the adapter fails to start, after
        /// offering the user the location settings page. The data interpreter is resolved from the
        /// IoC container only for a SmartAdapter device, so otherwise _dataInterpreter stays null,
        /// which Stop checks for.
        /// </summary>
        public async Task<bool> Start()
        {
            Static.StaticClasses.Logger.Append("[GpsInterpreter:Start] called");

            if (!_gpsAdapter.Start())
            {
                bool result = await Static.StaticClasses.MessageBox.ShowOkCancel(LocalizedResources.Resources.AppResources.MessageBoxLocationTurnedOffExceptionMsg, LocalizedResources.Resources.AppResources.MessageBoxLocationTurnedOffExceptionCaption);

                if (result) // user selected ok
                    StaticClasses.Navigation.NavigateToSettings(SystemPages.LocationSettigs);   
                
                return false;
            }

            if (OBDManager.DeviceType == OBDDeviceType.SmartAdapter)
            {
                _dataInterpreter = SimpleIoc.Default.GetInstance<Interfaces.IDataInterpreter>();
                _dataInterpreter.NewFrame += _dataInterpreter_NewFrame;
            }
            
            _gpsAdapter.PropertyChanged += _gpsAdapter_PropertyChanged;

            return true;
        }

        public void Stop()
        {
            Static.StaticClasses.Logger.Append("[GpsInterpreter:Stop] called");

            _gpsAdapter.PropertyChanged -= _gpsAdapter_PropertyChanged;

            if(_dataInterpreter != null)
                _dataInterpreter.NewFrame -= _dataInterpreter_NewFrame;
            
            _gpsAdapter.Stop();
        }

        public bool IsLocationServiceTurnedOn()
        {
            return _gpsAdapter.IsLocationServiceTurnedOn();
        }

        public event EventHandler NewData;
        public event EventHandler SignalLost;

        private void _gpsAdapter_PropertyChanged(object sender, EventArgs e)
        {
            HandleNewData(_gpsAdapter.GpsData, false);
        }

        private void _dataInterpreter_NewFrame(object sender, EventArgs e)
        {
            HandleNewData(_dataInterpreter.CurrentGpsData, true);
        }

        private void HandleNewData(GpsData data, bool readFromSmartAdapter)
        {
            CurrentData = data;

            // A fix is accepted only when 0 < Accuracy <= GpsAccuracyLimitInclusive; a zero or
            // negative accuracy counts as failing.
            if (CurrentData.Accuracy > Static.Resources.Configuration.GpsAccuracyLimitInclusive || CurrentData.Accuracy <= 0)
            {
                // A rejected SmartAdapter frame only replaces CurrentData: it raises no SignalLost
                // and leaves the accuracy flag at its last value.
                if (!readFromSmartAdapter){
                    Static.StaticClasses.Logger.Append("gps accuracy failed");
                    CurrentData = data;

                    NotifySignalLost();
                    _gpsAccurate = false;
                }
            }
            else
            {
                Static.StaticClasses.Logger.Append("new gps");
                _gpsAccurate = true;

                // If either coordinate is zero, the current fix becomes its own reference point,
                // so a first phone fix gets a distance of 0.
                if (_previousLatitude == 0 || _previousLongitude == 0)
                {
                    _previousLatitude = CurrentData.Latitude;
                    _previousLongitude = CurrentData.Longitude;
                }

                // SmartAdapter frames keep the distance they carry. For phone fixes it is 0 when
                // the current full data model's GPS data is marked old, and otherwise it is
                // PointDistance's result, which is in kilometres.
                if (readFromSmartAdapter)
                {
                    CurrentData.LastTraveledMeters = data.LastTraveledMeters;
                }
                else
                {
                    // if gps data is too old
                    if (DataSendingController.CurrentFullDataModelAccesor.GpsData != null && DataSendingController.CurrentFullDataModelAccesor.GpsData.IsOld)
                        CurrentData.LastTraveledMeters = 0;
                    else
                        CurrentData.LastTraveledMeters = PointDistance(_previousLatitude, _previousLongitude, CurrentData.Latitude, CurrentData.Longitude);
                }

                // Multiplies by 3.6, the m/s to km/h factor; e.g. 10 becomes 36.
                CurrentData.Speed = data.Speed * 3.6;

                _driverAveragesProvider.Update(CurrentData);

                // Only the snapshot of the source that delivered this fix is replaced.
                if (readFromSmartAdapter)
                    _saGpsData = CurrentData;
                else
                    _gpsData = CurrentData;

                NotifyNewData();

                // The next phone distance is measured from the fix held in _gpsData, so a
                // SmartAdapter frame does not move this reference point.
                _previousLatitude = _gpsData.Latitude;
                _previousLongitude = _gpsData.Longitude;
            }
        }

        /// <summary>
        /// Great-circle distance by the haversine formula with a 6371 km radius, returned in
        /// kilometres. E.g. (0,0) to (1,0) gives dLat ≈ 0.017453 rad, a ≈ 7.615e-5, c ≈ 0.017453
        /// and about 111.19 km.
        /// </summary>
        public double PointDistance(double lat1, double lon1, double lat2, double lon2)
        {
            int R = 6371; // Radius of the earth in km
            double dLat = ToRad(lat2 - lat1);  // deg2rad below
            double dLon = ToRad(lon2 - lon1);
            lat1 = ToRad(lat1);
            lat2 = ToRad(lat2);

            double a = Math.Sin(dLat / 2) * Math.Sin(dLat / 2) + Math.Sin(dLon / 2) * Math.Sin(dLon / 2) * Math.Cos(lat1) * Math.Cos(lat2);
            double c = 2 * Math.Atan2(Math.Sqrt(a), Math.Sqrt(1 - a));
            return R * c; // Distance in km
        }

        private double ToRad(double angle)
        {
            return Math.PI * angle / 180.0;
        }

        /// <summary>
        /// Both events are raised with a null sender and empty args, so handlers read the fix from
        /// CurrentData or LastAccurateData.
        /// </summary>
        private void NotifyNewData()
        {
            if (NewData != null)
                NewData(null, EventArgs.Empty);
        }

        private void NotifySignalLost()
        {
            if (SignalLost != null)
                SignalLost(null, EventArgs.Empty);
        }
    }
}
