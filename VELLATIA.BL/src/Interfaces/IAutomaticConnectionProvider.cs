/*
 * Declares automatic connection to an OBD adapter: a list of devices with matching names, device
 * selection, and a Run step that returns the next action. It also has cancel and uncancel calls,
 * and events for a read vehicle tag and for state changes.
 */
using System.Collections.Generic;
using VELLATIA.Models;
using System.Threading.Tasks;
using System;

namespace VELLATIA.BL.Interfaces
{
    public interface IAutomaticConnectionProvider
    {
        List<BluetoothDeviceInfo> ProperNameDevices { get; set; }
        string AdapterTag { get; }
        string ConnectedDeviceName { get; }
        Task UpdateOBDNames();
        void SelectDevice(BluetoothDeviceInfo device);
        Task<AutomaticConnectionAction> Run();
        void Cancel();
        event EventHandler VehicleTagRead;
        void UnCancel();
        event EventHandler<AutomaticConnectionState> PropertyChanged;
    }
}
