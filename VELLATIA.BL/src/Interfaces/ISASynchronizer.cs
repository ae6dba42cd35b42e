/*
 * Declares a synchronizer fed SA frames and package numbers, with an integer Status, a
 * StatusChanged event, SaveStatus, and an async Synchronize returning bool.
 */
using VELLATIA.Models;
using System;
using System.Threading.Tasks;

namespace VELLATIA.BL.Interfaces
{
    public interface ISASynchronizer
    {
        event EventHandler StatusChanged;

        int Status { get; }

        void NotifyNewFrame(SAInterpretedFrame newFrame);

        void NotifySACurrentPackageRead(int package);

        void SaveStatus();
        
        Task<bool> Synchronize();
    }
}
