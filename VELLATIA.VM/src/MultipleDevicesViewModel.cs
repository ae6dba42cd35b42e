/*
 * Lists the Bluetooth devices paired with the OBD adapter and lets the user pick one. NavigatedTo
 * copies PairedDevices into Devices and sets EmptyStateVisibility when there are none. Connect
 * hands the chosen device to the automatic connection provider, then navigates back with a
 * parameter asking the start page to connect to a device.
 */
using System.Collections.ObjectModel;
using VELLATIA.BL.Interfaces;
using VELLATIA.BL.Static;
using static VELLATIA.BL.Static.Resources;
using VELLATIA.LocalizedResources.Resources;
using VELLATIA.Models;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using OxyPlot.Axes;
using VELLATIA.Adapters;

namespace VELLATIA.VM
{
    public class MultipleDevicesViewModel : ViewModelBase
    {
        private readonly IAutomaticConnectionProvider _automaticConnectionProvider;
        private readonly IInstanceApiConnector _apiConnector;
        private readonly IBluetoothConnection _bluetoothConnection;
        private readonly IDispatcherAdapter _dispatcherAdapter;
        private readonly IOBDAdapterManager _obdAdapter;

        private ObservableCollection<BluetoothDeviceInfo> _devices;
        private bool _emptyStateVisibility;

        public MultipleDevicesViewModel(IAutomaticConnectionProvider automaticConnectionProvider,
            IInstanceApiConnector apiConnector, IBluetoothConnection bluetoothConnection,
            IDispatcherAdapter dispatcherAdapter, IOBDAdapterManager obdAdapter)
        {
            _obdAdapter = obdAdapter;
            _bluetoothConnection = bluetoothConnection;
            _apiConnector = apiConnector;
            _automaticConnectionProvider = automaticConnectionProvider;
            _dispatcherAdapter = dispatcherAdapter;
        }

        public void NavigatedTo()
        {
            // A fresh collection is copied from PairedDevices on each navigation, so pairings that
            // change later appear only on the next visit.
            Devices = new ObservableCollection<BluetoothDeviceInfo>(_obdAdapter.GetInstance().PairedDevices);
            // True means no paired devices, so the view shows its empty state; this has to run
            // after Devices is assigned.
            EmptyStateVisibility = Devices.Count == 0;
        }


        public ObservableCollection<BluetoothDeviceInfo> Devices
        {
            get { return _devices; }
            set
            {
                // The notification is raised on every assignment, even when the same collection is
                // set again.
                _devices = value;
                RaisePropertyChanged(() => Devices);
            }
        }

        public bool EmptyStateVisibility
        {
            get { return _emptyStateVisibility; }
            set
            {
                _emptyStateVisibility = value;
                RaisePropertyChanged(() => EmptyStateVisibility);
            }
        }

        public async void Connect(BluetoothDeviceInfo device)
        {
            // A null selection does nothing: no device is selected and no navigation happens.
            if (device != null)
            {
                _automaticConnectionProvider.SelectDevice(device);
                // SelectDevice runs before GoBack, so the provider already holds the choice when
                // the start page receives the parameter.
                StaticClasses.Navigation.GoBack(NavigationParameters.StartPageShouldConnectToDevice);
            }
        }

        public RelayCommand GoBackCommand
        {
            // Each read creates a new command with no CanExecute condition, so it is always
            // enabled.
            get { return new RelayCommand(() => StaticClasses.Navigation.GoBack()); }
        }
    }
}
