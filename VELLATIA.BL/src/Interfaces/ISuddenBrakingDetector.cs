/*
 * Same shape as the sudden acceleration detector, with the flag named SuddenBreaking.
 */
using VELLATIA.Models;

namespace VELLATIA.BL.Interfaces
{
    public interface ISuddenBrakingDetector
    {
        void Reset();

        void Run(ObdData obdData);

        bool SuddenBreaking { get; }

        int StrengthFactor { get; }
    }
}
