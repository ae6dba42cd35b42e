namespace VELLATIA.Models {
    /// <summary>
    /// This is a configuration class for vehicles.
    /// </summary>
    public class VehicleObdPair
    {
        /// <summary>
        /// Links a vehicle to the Bluetooth device used to read it; either may be null.
        /// </summary>
        public ApiModels.VehicleModel Vehicle { get; set; }

        public BluetoothDeviceInfo Device { get; set; }
    }
}
