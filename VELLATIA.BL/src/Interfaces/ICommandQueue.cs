#region

using System;
using System.Threading.Tasks;
using VELLATIA.BL.Classes;

#endregion

namespace VELLATIA.BL.Interfaces
{
	/// <summary>
	/// A classic command qeue - commands are processed after the current command is finished.
	/// </summary>
	/// <typeparam name="T">Type used for identification of functions.</typeparam>
	public interface ICommandQueue<T>
	{
		/// <summary>
		/// Occurs when a command is started.
		/// </summary>
		event CommandQueue<T>.CommandFinishedEventHandler CommandStarted;

		/// <summary>
		/// Occurs when a command is finished.
		/// </summary>
		event CommandQueue<T>.CommandFinishedEventHandler CommandFinished;

		/// <summary>
		/// Calls the function via given identificator.
		/// </summary>
		/// <param name="id">The function identification.</param>
		/// <returns>Awaitable Task.</returns>
		Task Call(T id);

		/// <summary>
		/// Defines the command with specified id.
		/// </summary>
		/// <param name="id">The id of function.</param>
		/// <param name="action">The action to be executed, given as task.</param>
		void DefineCommand(T id, Func<Task> action);

		/// <summary>
		/// Indication of if the action is currently in queue
		/// </summary>
		/// <param name="actionId">The id of the action.</param>
		/// <returns>True if the action is queued.</returns>
		bool IsInQueue(T actionId);

        /// <summary>
        /// Calls the given function.
        /// </summary>
        /// <param name="task">Function to be run </param>
        /// <returns>Awaitable Task.</returns>
        Task Call(Func<Task> task);

		/// <summary>
		/// Gets the number of tasks waiting to be executed in command queue.
		/// </summary>
		int CommandQueueCount { get; }
	}
}
