/*
 * Simulated GPS source that produces a moving position once per second after Start. A
 * System.Threading.Timer drives LocationChanged, which replaces GpsData with a new object on each
 * tick; the setter then raises PropertyChanged. The first tick sets a fixed starting fix, and each
 * later tick steps latitude and longitude. Start and Stop share the _timer field: Stop disposes it
 * and sets it to null, so a later Start builds a new timer and begins again from the last
 * position.
 */
using System;
using System.Threading;
using VELLATIA.BL.Static;
using VELLATIA.Models;

namespace VELLATIA.Adapters.Android
{
    public class MockGpsAdapter : IGpsAdapter
    {
        private Timer _timer;
        private GpsData _gpsData;
        public GpsData GpsData
        {
            get { return _gpsData; }
            set
            {
                // Raises PropertyChanged only when the new value differs from the stored one under
                // the != operator; assigning the same value again is silent.
                if (value != _gpsData)
                {
                    _gpsData = value;
                    NotifyPropertyChanged();
                }
            }
        }

        public void Dispose()
        {
            _timer?.Dispose();
        }

        public bool Start()
        {
            try
            {
                // A second Start while the timer runs keeps the existing timer and still returns
                // true.
                if (_timer == null)
                {
                    // The callback runs on a thread-pool thread, so GpsData changes and
                    // PropertyChanged handlers run off the UI thread.
                    _timer = new Timer(state => LocationChanged(null, EventArgs.Empty));
                    // A due time of zero fires the first tick at once; later ticks follow every
                    // 1000 ms.
                    _timer.Change(TimeSpan.Zero, TimeSpan.FromMilliseconds(1000));
                }
                return true;
            }
            catch (Exception e)
            {
                StaticClasses.Logger.Append("[GpsAdapter:Start] raised", e);
                throw;
            }
        }

        private void LocationChanged(object sender, EventArgs eventArgs)
        {
            if (GpsData == null)
            {
                GpsData = new GpsData
                {
                    Latitude = 51.748193,
                    Longitude = 19.461394,
                    Heading = .5,
                    IsUnknown = false,
                    Speed = 79.0,
                    Accuracy = 5


                };
            }
            else
            {
                // Each later tick adds 0.0005 to both coordinates, e.g. latitude 51.748193 becomes
                // 51.748693 and then 51.749193. Heading, speed and accuracy stay fixed.
                GpsData = new GpsData
                {
                    Latitude = GpsData.Latitude + 0.0005,
                    Longitude = GpsData.Longitude + 0.0005,
                    Heading = .5,
                    IsUnknown = false,
                    Speed = 79.0,
                    Accuracy = 5

                };
            }

            StaticClasses.Logger.Append($"gps: {GpsData.Latitude}x{GpsData.Longitude} a: {GpsData.Accuracy}");
        }

        /// <summary>
        /// Disposes the timer and clears the reference, so a later Start creates a new one.
        /// </summary>
        public void Stop()
        {
            _timer?.Dispose();
            _timer = null;
        }

        public bool IsLocationServiceTurnedOn()
        {
            try
            {
                // Always reports the location service as on.
                return true;
            }
            catch (Exception e)
            {
                StaticClasses.Logger.Append("[GpsAdapter:IsLocationServiceTurnedOn] exception ", e);
                return false;
            }
        }

        public event EventHandler PropertyChanged;

        private void NotifyPropertyChanged()
        {
            // Listeners get a null sender and empty args, so they must read GpsData to see the new
            // fix.
            PropertyChanged?.Invoke(null, EventArgs.Empty);
        }
    }
}
