/*
 * Implements IInternetConnectionTypeRecognizer with a fixed answer.
 */
using VELLATIA.Adapters;
using VELLATIA.Models;
using System;

namespace VELLATIA.BL.Mocks
{
    public class InternetConnectionTypeRecognizerMock : IInternetConnectionTypeRecognizer
    {
        public InternetConnectionType ConnectionType
        {
            get
            {
                // Always WiFi, since no state is kept that could change it.
                return InternetConnectionType.WiFi;
            }
        }

        public event EventHandler StateUpdated;

        /// <summary>
        /// Does nothing for either value of runOnNewThread, so ConnectionType stays WiFi.
        /// </summary>
        public void RefreshConnectionTypeManually(bool runOnNewThread)
        {
        }
    }
}
