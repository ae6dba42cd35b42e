/*
 * Declares the holder of the application state: the current state, a change event, an asynchronous
 * state update, and starting and stopping data collection.
 */
using VELLATIA.Models;
using System;
using System.Threading.Tasks;

namespace VELLATIA.BL.Interfaces
{
    public interface IAppFlowProvider
    {
        event EventHandler<ApplicationState> ApplicationStateChanged;
        ApplicationState ApplicationState { get; }
        Task UpdateApplicationState(ApplicationState state);
        Task StartDataCollection();
        void StopDataCollection();
    }
}
