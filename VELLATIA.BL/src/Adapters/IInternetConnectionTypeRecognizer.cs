using System;
using VELLATIA.Models;

namespace VELLATIA.Adapters
{
    /// <summary>
    /// Tells which kind of internet connection the phone has now.
    /// </summary>
    public interface IInternetConnectionTypeRecognizer
    {
        event EventHandler StateUpdated;
        InternetConnectionType ConnectionType { get; }
        void RefreshConnectionTypeManually(bool runOnNewThread);
    }
}
