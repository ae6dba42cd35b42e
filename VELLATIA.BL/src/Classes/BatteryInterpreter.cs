/*
 * Watches battery readings from the adapter and warns once when the charge keeps falling while
 * external power is connected. The constructor subscribes to the adapter's change event, and
 * StartCollecting and StopCollecting start and stop the adapter's service. Each change event
 * compares the new reading with the previous one. Three falls in charge while plugged in raise a
 * message through the dispatcher. Running on battery clears the warning state.
 */
using System;
using VELLATIA.Adapters;
using VELLATIA.BL.Interfaces;
using static VELLATIA.BL.Static.StaticClasses;
using VELLATIA.LocalizedResources.Resources;
using VELLATIA.Models;

namespace VELLATIA.BL.Classes
{
    public class BatteryInterpreter : IBatteryInterpreter
    {
        private readonly IBatteryAdapter _batteryAdapter;
        private readonly IDispatcherAdapter _dispatcherAdapter;
        private bool _isDischargingOnExtPower;
        /// <summary>
        /// Counts falls in charge seen while plugged in; an unchanged charge leaves it as is, so
        /// the falls need not be consecutive.
        /// </summary>
        private int _isDischargingOnExtPowerCounter;
        /// <summary>
        /// Stays set once the warning has been shown, until a reading on battery clears it.
        /// </summary>
        private bool _alreadyShowedDischargingMessage;
        private BatteryStatus _currentRead;
        private BatteryStatus _lastRead;

        public bool IsDischargingOnExtPower => _isDischargingOnExtPower;

        public bool AlreadyShowedDischargingMessage => _alreadyShowedDischargingMessage;

        public BatteryInterpreter(IBatteryAdapter batteryAdapter, IDispatcherAdapter dispatcherAdapter)
        {
            _batteryAdapter = batteryAdapter;
            _dispatcherAdapter = dispatcherAdapter;
            _batteryAdapter.PropertyChanged += _batteryAdapter_PropertyChanged;
        }

        public void StartCollecting()
        {
            _batteryAdapter.StartService();
        }

        public void StopCollecting()
        {
            _batteryAdapter.StopService();
        }

        private void _batteryAdapter_PropertyChanged(object sender, EventArgs e)
        {
            var tmp = _batteryAdapter.CurrentRead;
            // On the first event both reads take the same values, so the first comparison sees no
            // change and nothing is counted.
            if (_currentRead != null)
            {
                _lastRead = new BatteryStatus(_currentRead);
            }
            else
            {
                _lastRead = _currentRead = tmp;
            }
            _currentRead = new BatteryStatus(tmp);            

            //If we are on battery reset everything and...
            if (_currentRead.OnBattery)
            {
				_alreadyShowedDischargingMessage = false;
                _isDischargingOnExtPower = false;
                _isDischargingOnExtPowerCounter = 0;
            }

            // Once the warning has been shown, no more falls are counted until the device runs on
            // battery.
            if (_alreadyShowedDischargingMessage)
                return;

			//... search for a sudden discharge while external power is connected
            if (!_currentRead.OnBattery && !_lastRead.OnBattery && _currentRead.ChargePercent < _lastRead.ChargePercent)
            {
                // Plugged in at 80, 79, 79, 78 and 77 gives falls at 79, 78 and 77, so the warning
                // shows on the 77 reading.
                if (++_isDischargingOnExtPowerCounter == 3)
                {
                    _isDischargingOnExtPower = true;
                    _alreadyShowedDischargingMessage = true;
                    _dispatcherAdapter.Invoke(() => MessageBox.Show(AppResources.MessageBoxBatteryDrainTitle, AppResources.MessageBoxBatteryDrain, AppResources.ButtonOkLabel, ""));
                }
            }
            else if (!_currentRead.OnBattery && !_lastRead.OnBattery && _currentRead.ChargePercent > _lastRead.ChargePercent)
            {
                _isDischargingOnExtPower = false;
                _isDischargingOnExtPowerCounter = 0;
            }
        }        
    }
}
