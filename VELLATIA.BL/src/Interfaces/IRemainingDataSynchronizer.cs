/*
 * Declares a synchronizer started asynchronously, optionally marked as coming from a background
 * task, exposing Status, an integer percentage, and events for status changes and unexpected
 * errors.
 */
using System;
using System.Threading.Tasks;
using VELLATIA.Models;

namespace VELLATIA.BL.Interfaces
{
    public interface IRemainingDataSynchronizer
    {
        event EventHandler SynchronizationStasusChanged;

        event EventHandler UnexpectedErrorWhileSynchronizingOccurred;

        Task Start(bool fromBackgroundTask = false);

        /// <summary>
        /// Declared directly rather than through IDisposable, so a using statement cannot call it.
        /// </summary>
        void Dispose();

        SynchronizationStatus Status { get; }

        int PercentageProgress { get; }

    }
}
