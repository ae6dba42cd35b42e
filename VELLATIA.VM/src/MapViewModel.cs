/*
 * Keeps the map's GPS fix current: each NewData event from the interpreter copies its
 * LastAccurateData into GpsData. The setter raises the change notification through the thread
 * adapter from the instance factory, so bindings are notified on the UI thread whatever thread the
 * event arrives on.
 */
using System;
using VELLATIA.Adapters;
using VELLATIA.BL.Interfaces;
using VELLATIA.Models;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;

namespace VELLATIA.VM
{
    public class MapViewModel : ViewModelBase
    {
        private IThreadAdapter _threadAdapter;
        private IGpsInterpreter _gpsInterpreter;
        private GpsData _gpsData;

        public MapViewModel(IGpsInterpreter gpsInterpreter, IInstanceFactory instanceFactory)
        {
            _threadAdapter = instanceFactory.GetThread();
            _gpsInterpreter = gpsInterpreter;
            _gpsInterpreter.NewData += GpsInterpreter_NewData;
        }

        private void GpsInterpreter_NewData(object sender, EventArgs e)
        {
            GpsData = _gpsInterpreter.LastAccurateData;
        }

        public GpsData GpsData
        {
            get { return _gpsData; }
            set
            {
                // This is a reference comparison unless GpsData overloads the operator, so
                // repeated events carrying the same instance raise no notification.
                if (_gpsData != value)
                {
                    _gpsData = value;
                    _threadAdapter.RunInUIThread(() => RaisePropertyChanged(() => GpsData));
                }
            }
        }
    }
}
