/*
 * Declares selection of the adapter kind by ApplicationMode, listing the permitted kinds in
 * AllowedAdapterTypes and handing out an IBluetoothAdapter through GetInstance.
 */
using VELLATIA.Adapters;
using VELLATIA.Models;
using System.Collections.Generic;

namespace VELLATIA.BL.Interfaces
{
    public interface IOBDAdapterManager
    {
        ApplicationMode CurrentType { get; }

        List<ApplicationMode> AllowedAdapterTypes { get; }

        IBluetoothAdapter GetInstance();

        void SetAdapterType(ApplicationMode type);
    }
}
