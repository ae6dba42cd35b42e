/*
 * Registers itself as an Android location listener on the GPS provider, turns each received
 * Location into a GpsData and raises PropertyChanged so subscribers can read the new GpsData
 * property. The volatile _running flag is set by Start and cleared by Stop or Dispose, and
 * OnLocationChanged drops any update that arrives while it is false. Provider status callbacks are
 * ignored, so GPS being switched off is only detected when Start calls IsLocationServiceTurnedOn.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Locations;
using Android.OS;
using Android.Runtime;

using static VELLATIA.BL.Static.StaticClasses;
using Java.Lang;
using VELLATIA.Models;
using System;
using VELLATIA.BL.Classes;

namespace VELLATIA.Adapters.Android
{
    public class GpsAdapter : Java.Lang.Object, ILocationListener, IGpsAdapter
    {
        LocationManager _locationManager;
        /// <summary>
        /// Volatile so that a write from Start or Stop is seen by OnLocationChanged on whichever
        /// thread delivers the callbacks.
        /// </summary>
        private volatile bool _running;


        /// <summary>
        /// A minimum distance of 0 metres, together with the 0 ms minimum time below, asks for
        /// every fix the provider produces.
        /// </summary>
        const float _gpsMovementTreshold = 0;

        public GpsData GpsData
        {
            get { return _gpsData; }
            set
            {
                // Assigning a value that differs from the current one stores it and raises
                // PropertyChanged. Assigning null stores null, after which this guard rejects
                // every later assignment.
                if (_gpsData != null && value != _gpsData)
                {
                    _gpsData = value;
                    // Raise PropertyChanged event
                    NotifyPropertyChanged();
                }
            }
        }
        GpsData _gpsData = new GpsData();

        public GpsAdapter()
        {
            _locationManager = (LocationManager)Application.Context.GetSystemService(Context.LocationService);
        }

        public void Dispose()
        {
            _running = false;
            if (_locationManager != null)
            {
                _locationManager.Dispose();
            }
        }

        public bool Start()
        {
            try
            {
                // Returns false without registering for updates when the GPS provider is disabled.
                if (!IsLocationServiceTurnedOn())
                {
                    return false;
                }

                if (_locationManager.AllProviders.Contains(LocationManager.GpsProvider))
                {
                    _locationManager.RequestLocationUpdates(LocationManager.GpsProvider, 0, _gpsMovementTreshold, this);
                }

                var lastKnownLocation = _locationManager.GetLastKnownLocation(LocationManager.GpsProvider);

                _running = true;
                return true;
            }
            catch (System.Exception ex)
            {
                // The exception is logged and rethrown, so callers still see it.
                Logger.Append("[GpsAdapter:Start] raised", ex);
                throw;
            }
        }

        public void Stop()
        {
            _running = false;
            if (_locationManager != null)
            {
                _locationManager.RemoveUpdates(this);
            }
        }


        public bool IsLocationServiceTurnedOn()
        {
            try
            {
                return _locationManager.IsProviderEnabled(LocationManager.GpsProvider);
            }
            catch (System.Exception ex)
            {
                Logger.Append("[GpsAdapter:IsLocationServiceTurnedOn] exception ", ex);
                return false;
            }
        }

        // Event and event broadcasting for PropertyChanged
        public event EventHandler PropertyChanged;
        public void OnLocationChanged(Location location)
        {
            // Drops fixes that arrive after Stop or Dispose, or before Start has set _running.
            if (!_running)
            {
                Logger.Append("[GpsAdapter:OnLocationChanged] Recieved update although updates were disabled, returning");
                return;
            }
            if (location != null)
            {
                GpsData = new GpsData
                {
                    Latitude = location.Latitude,
                    Longitude = location.Longitude,
                    Heading = location.Bearing,
                    IsUnknown = false,
                    Speed = location.Speed,
                    Accuracy = location.Accuracy
                };
            }
            else
            {
                // A null location still replaces GpsData, marked IsUnknown with no coordinates
                // set, and still raises PropertyChanged.
                GpsData = new GpsData { IsUnknown = true };
            }

            Logger.Append("gps: " + GpsData.Latitude + "x" + GpsData.Longitude + " a: " + GpsData.Accuracy);      //debug logging

        }

        void NotifyPropertyChanged()
        {
            // The sender is null and the args are empty, so subscribers must read GpsData to get
            // the fix.
            if (PropertyChanged != null) PropertyChanged(null, System.EventArgs.Empty);
        }

        public void OnProviderDisabled(string provider)
        {

        }

        public void OnProviderEnabled(string provider)
        {

        }

        public void OnStatusChanged(string provider, [GeneratedEnum] Availability status, Bundle extras)
        {

        }

    }
}
