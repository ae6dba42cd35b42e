#region

using System.ComponentModel;
using System.Threading.Tasks;
using VELLATIA.BL.Classes;

#endregion

namespace VELLATIA.BL.Interfaces
{
	/// <summary>
	/// Interface for the manager of cameras.
	/// </summary>
	public interface ICameraManager
	{
		/// <summary>
		/// True if the camera is in camera mode, false if the pre-first and rear cameras are working as they should all the time.
		/// </summary>
		bool CameraModeOn { get; }

		/// <summary>
		/// Event which notify subscribers about the timer update. It is each time the first camera skips between the play and pause states. 
		/// Attach here if You want to be notified about the last seconds when video is going to be reset. Warning: This event is raised from a timer thread - refresh UI with use of Dispatcher only.
		/// </summary>
		event PropertyChangedEventHandler TimerUpdate;

		/// <summary>
		/// The counter of timer.
		/// </summary>
		int TimerCounter { get; }

		/// <summary>
		/// The current state of camera manager.
		/// </summary>
		CameraManagerState CurrentState { get; }

		/// <summary>
		/// The instance of CommandQueue.
		/// </summary>
		ICommandQueue<CameraManagerAction> CommandQueueInstance { get; }

		/// <summary>
		/// Are the cameras initalized?
		/// </summary>
		bool IsInitalized { get; }

		/// <summary>
		/// Adds the camera manager action to the queue.
		/// </summary>
		/// <param name="action">The action to be perfomed.</param>
		/// <returns>The void task.</returns>
		Task PerformAction(CameraManagerAction action);
	}
}
