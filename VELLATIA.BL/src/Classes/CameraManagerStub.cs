using System;
using System.Linq;
using System.Threading.Tasks;
using System.ComponentModel;
using VELLATIA.Models;
using VELLATIA.BL.Interfaces;
using VELLATIA.Adapters;

#region Custom namespaces

using VELLATIA.Models.ApiModels;
using VELLATIA.BL.Static;
using static VELLATIA.BL.Static.StaticClasses;

#endregion

namespace VELLATIA.BL.Classes
{
    /// <summary>
    /// Basic camera manager for VELLATIA >= 2.0. This manager uses ICameraService to handle all tasks with camera.
    /// </summary>
    public class CameraManagerStub : ICameraManager
    {
        #region private variables

        /// <summary>
        /// All camera calls go through this service; every member here reaches it only from
        /// delegates registered on the command queue.
        /// </summary>
        private ICameraService _camera;

        private ICommandQueue<CameraManagerAction> _commandQueue;

        private volatile bool _isInitalized;

        /// <summary>
        /// Starts as not saving, flag false and counter zero, so CurrentState is never null before
        /// the first command runs.
        /// </summary>
        private volatile CameraManagerState _currentState = new CameraManagerState(CameraManagerSavingState.None, false, 0);

        #endregion

        public event PropertyChangedEventHandler TimerUpdate;

        public CameraManagerStub(ICameraService camera, ICommandQueue<CameraManagerAction> commandQueue)
        {
            _commandQueue = commandQueue;

            _camera = camera;

            // Each action maps to exactly one delegate; PerformAction only enqueues the action, so
            // work runs in whatever order and thread the queue uses.
            _commandQueue.DefineCommand(CameraManagerAction.Initalization, () => PerformInitalization());
            _commandQueue.DefineCommand(CameraManagerAction.Start, () => PerformStart());
            _commandQueue.DefineCommand(CameraManagerAction.Stop, () => PerformStop());
            _commandQueue.DefineCommand(CameraManagerAction.Disposal, () => PerformDisposal());
            _commandQueue.DefineCommand(CameraManagerAction.Swap, () => PerformSwap());
            _commandQueue.DefineCommand(CameraManagerAction.Save, () => PerformSave());
            _commandQueue.DefineCommand(CameraManagerAction.FinishSaving, () => FinishSaving());
            _commandQueue.DefineCommand(CameraManagerAction.CameraReload, () => PerformCameraReload());
        }

        /// <summary>
        /// Indicates, whether camera is turned in headup mode with icar window.
        /// </summary>
        public bool CameraModeOn { get { return true; } }

        public CameraManagerState CurrentState { get { return _currentState; } }

        /// <summary>
        /// Action queue that makes this manager thread safe.
        /// </summary>
        public ICommandQueue<CameraManagerAction> CommandQueueInstance { get { return _commandQueue; } }

        public bool IsInitalized { get { return _isInitalized; } private set { _isInitalized = value; } }

        /// <summary>
        /// Adds command. Use this method to request camera action.
        /// </summary>
        /// <param name="action"></param>
        /// <returns></returns>
        public async Task PerformAction(CameraManagerAction action)
        {
            // Completes when the queue finishes the call, so awaiting this waits for the camera
            // work itself, not just for the enqueue.
            await _commandQueue.Call(action);
        }

        /// <summary>
        /// Every command to CameraService must be called through this command queue delegate.
        /// </summary>
        /// <returns></returns>
        private async Task PerformInitalization()
        {
            Logger.Append("[CameraManager:PerformInitalization] started", LogLevel.Any);

            // A throwing Initalize leaves IsInitalized false instead of propagating, so callers
            // must check the flag rather than catch.
            try
            {
                _camera.Initalize();
                IsInitalized = true;
            }
            catch
            {
                IsInitalized = false;
            }

            Logger.Append("[CameraManager:PerformInitalization] succeeded", LogLevel.Any);
        }

        private async Task PerformCameraReload()
        {

        }

        /// <summary>
        /// Start Recording
        /// </summary>
        /// <returns></returns>
        public async Task PerformStart()
        {
            // Passes no target stream; the cast picks the StartRecording overload that takes
            // IRandomAccessStreamWrapper.
            await _camera.StartRecording((IRandomAccessStreamWrapper)null);
        }

        /// <summary>
        /// Stops recording
        /// </summary>
        /// <returns></returns>
        public async Task PerformStop()
        {
            await _camera.StopRecording();
        }

        public async Task PerformDisposal()
        {
            // Cleared before the awaited dispose so anything reading the flag meanwhile treats the
            // camera as unusable, and again afterwards in case another command set it during the
            // await.
            IsInitalized = false;

            await _camera.Dispose();

            IsInitalized = false;
        }

        public async Task PerformSave()
        {
            try
            {
            }
            catch (Exception e)
            {
            }
        }

        private async Task SaveThumbnailNow(Guid videoId)
        {
        }

        private async Task FinishSaving()
        {

        }

        #region camera operation in centralized queue

        /// <summary>
        /// Only camera service can swap the camera.
        /// </summary>
        /// <returns></returns>
        private async Task PerformSwap()
        {
        }

        #endregion  

        /// <summary>
        /// Always zero here; TimerUpdate is never raised by this class.
        /// </summary>
        public int TimerCounter
        {
            get
            {
                return 0;
            }
        }
    }
}
