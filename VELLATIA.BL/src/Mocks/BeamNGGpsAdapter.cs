/*
 * Turns separately reported latitude and longitude values into GpsData fixes. The static UpdateLat
 * and UpdateLon store a changed coordinate on Instance and call Update, which acts only once both
 * coordinates have changed. Update measures distance from the previous fix and flags jumps above a
 * configured limit as non-drawable. It also flags a route restart when the fix lands near a fixed
 * start point soon after such a jump. Each fix is published through GpsData, which raises
 * PropertyChanged.
 */
using VELLATIA.Adapters;
using System;
using VELLATIA.Models;
using VELLATIA.BL.Classes;
using VELLATIA.BL.Static;
using static VELLATIA.BL.Static.Resources;
using static VELLATIA.BL.Static.StaticClasses;

namespace VELLATIA.BL.Mocks
{
    public class BeamNGGpsAdapter : IGpsAdapter
    {
        public static bool IsEnabled;
        /// <summary>
        /// The static update methods send every coordinate to this object, so an adapter must be
        /// constructed before UpdateLat or UpdateLon is called.
        /// </summary>
        public static BeamNGGpsAdapter Instance;

        public GpsData GpsData
        {
            get { return _gpsData; }
            // Assigns and notifies only when the stored value is non-null and a different
            // reference; Update always passes a new object.
            set
            {
                if(_gpsData != null && value != _gpsData)
                {
                    _gpsData = value;
                    NotifyPropertyChanged();
                }
            }
        }
        private Random _rand = new Random();
        private IDispacherTimerAdapter _timer;
        private GpsData _gpsData = new GpsData();

        private double _prevLat;
        private double _prevLon;

        private double _lat;
        private double _lon;
        /// <summary>
        /// Both flags must be set before Update emits a fix, pairing one latitude with one
        /// longitude.
        /// </summary>
        private volatile bool _newLat;
        private volatile bool _newLon;
        /// <summary>
        /// Drops by one per emitted fix and is set to 3 after a jump, so a start-point match flags
        /// a restart in that fix or the next three. From its initial 0 it is already -1 at the
        /// first fix.
        /// </summary>
        private volatile int _nonDrawablePointCooldown;

        public BeamNGGpsAdapter()
        {
            IsEnabled = true;
            Instance = this;
        }

        public void Dispose()
        {
        }

        public bool Start()
        {
            Instance = this;
            return true;
        }

        public void Stop()
        {
        }
        public bool IsLocationServiceTurnedOn()
        {
            return true;
        }
		#pragma warning disable 67
        public event EventHandler PropertyChanged;

        /// <summary>
        /// An unchanged value is only logged, so resending the same latitude never completes a fix.
        /// </summary>
        public static void UpdateLat(double val)
        {
            Logger.Append("[BeamNG] LAT?", LogLevel.Any);
            if(Instance._lat != val)
            {
                Logger.Append("[BeamNG] LAT update", LogLevel.Any);
                Instance._lat = val;
                Instance._newLat = true;
                Instance.Update();
            }
        }
        public static void UpdateLon(double val)
        {
            Logger.Append("[BeamNG] LON?", LogLevel.Any);
            if (Instance._lon != val)
            {
                Logger.Append("[BeamNG] LON update", LogLevel.Any);
                Instance._lon = val;
                Instance._newLon = true;
                Instance.Update();
            }
        }

        private void Update()
        {
            if (_newLat && _newLon)
            {
                _nonDrawablePointCooldown--;
                _newLat = false;
                _newLon = false;
                double dist = 0;
                // A previous coordinate of exactly 0 counts as no previous fix, so the first fix
                // reports distance 0.
                if(_prevLat != 0 && _prevLon != 0)
                {
                    dist = PointDistance(_prevLat, _prevLon, _lat, _lon);
                }

                GpsData data = new GpsData
                {
                    Accuracy = 7,
                    Latitude = _lat,
                    Longitude = _lon,
                    LastTraveledMeters = dist
                };
                // The distance is in kilometres and the * 1000 turns it into metres, so a 0.05 km
                // step is compared as 50.
                if (data.LastTraveledMeters * 1000 > Configuration.BeamNGLastTraveledMetersReset)
                {
                    Logger.Append("[BeamNG] Occured non drawable point", LogLevel.Any);
                    data.IsNonDrawableBeamNG = true;
                    _nonDrawablePointCooldown = 3;
                }
                 

                // Each axis is matched separately, within BeamNGStartPointAccuracy degrees.
                if (Math.Abs(data.Latitude - 43.73510181 /*beamNGLat*/) < Configuration.BeamNGStartPointAccuracy)
                {
                    Logger.Append("[BeamNG] caught proper LAT", LogLevel.Any);
                    if (Math.Abs(data.Longitude - 7.4212396886 /*beamNGLon*/) < Configuration.BeamNGStartPointAccuracy)
                    {
                        Logger.Append("[BeamNG] caught proper LON", LogLevel.Any);
                        if (_nonDrawablePointCooldown >= 0)
                        {
                            Logger.Append("[BeamNG] resetting", LogLevel.Any);
                            _nonDrawablePointCooldown = 0;
                            data.IsIndicatingRouteRestart = true;
                        }
                    }
                }

                GpsData = data;

                // These are stored after publishing, so the next distance is measured from this
                // fix.
                _prevLat = _lat;
                _prevLon = _lon;
            }

        }

        /// <summary>
        /// Haversine distance on a sphere of radius 6371 km, returned in kilometres; identical
        /// points give 0.
        /// </summary>
        public double PointDistance(double lat1, double lon1, double lat2, double lon2)
        {
            int R = 6371; // km
            double dLat = ToRad(lat2 - lat1);
            double dLon = ToRad(lon2 - lon1);
            lat1 = ToRad(lat1);
            lat2 = ToRad(lat2);

            double a = Math.Sin(dLat / 2) * Math.Sin(dLat / 2) + Math.Sin(dLon / 2) * Math.Sin(dLon / 2) * Math.Cos(lat1) * Math.Cos(lat2);
            double c = 2 * Math.Atan2(Math.Sqrt(a), Math.Sqrt(1 - a));
            return R * c;
        }

        private double ToRad(double angle)
        {
            return (Math.PI * angle) / 180;
        }

        private void NotifyPropertyChanged()
        {
            // The sender is null, so handlers must read GpsData from an adapter they already hold.
            if (PropertyChanged != null) PropertyChanged(null, EventArgs.Empty);
        }
    }
}
