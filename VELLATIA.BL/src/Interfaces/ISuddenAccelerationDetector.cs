/*
 * Declares a synchronous detector run on ObdData, exposing a flag and an integer StrengthFactor,
 * with Reset.
 */
using VELLATIA.Models;

namespace VELLATIA.BL.Interfaces
{
    public interface ISuddenAccelerationDetector
    {
        void Reset();

        void Run(ObdData obdData);

        bool SuddenAcceleration { get; }

        int StrengthFactor { get; }
    }
}
