using VELLATIA.Models;
using System;
using System.Threading.Tasks;

namespace VELLATIA.BL.Interfaces
{
    /// <summary>
    /// The transmission for attached device - broadcasts the received results and provides interface for sending data to device.
    /// </summary>
    public interface IAttachedDeviceTransmission
    {
        /// <summary>
        /// Raised when the connection is lost or transmission is stopped.
        /// </summary>
        event EventHandler TransmissionLost;

        /// <summary>
        /// Initalizes the device instance.
        /// </summary>
        /// <param name="instance">The instance of used device.</param>
        void Initalize(ITransmittableDevice instance);

        /// <summary>
        /// Starts the transmission.
        /// </summary>
        /// <returns>The future of boolean representing success of start.</returns>
        Task<bool> Start();

        /// <summary>
        /// Stops the transmission.
        /// </summary>
        void Stop();
    }
}
