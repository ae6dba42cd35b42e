/*
 * Declares a handler fed an interpreted OBD response for a vehicle id, exposing new codes, code
 * history and status; the two lists match IVehicleDataProvider.UpdateCarEngineCodes.
 */
using VELLATIA.Models;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace VELLATIA.BL.Interfaces
{
    public interface IErrorCodesHandler
    {
        Task ErrorsRecieved(OBDInterpretedResponse result, Guid vehicleId);

        List<OBDTroubleCode> NewTroubleCodes { get; }

        List<OBDTroubleCode> TroubleCodeHistory { get; }

        OBD2TroubleCodesStatus TroubleCodeStatus { get; }
    }
}
