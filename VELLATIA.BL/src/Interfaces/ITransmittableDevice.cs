/*
 * Declares start, stop and a loss event for a device; IOBDManager extends it and redeclares all
 * three.
 */
using System;
using System.Threading.Tasks;

namespace VELLATIA.BL.Interfaces
{
    public interface ITransmittableDevice
    {
        event EventHandler TransmissionLost;

        Task<bool> StartTransmission();

        void StopTransmission();
    }
}
