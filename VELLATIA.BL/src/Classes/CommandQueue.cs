/*
 * Runs asynchronous commands one at a time, in call order, either by an id registered with
 * DefineCommand or as a delegate passed in directly. Each overload keeps its own counter and list
 * under one shared lock. The caller that raises a counter to one drains that list. Every other
 * caller polls every 50 ms and returns only once the whole backlog has run.
 */
using VELLATIA.BL.Interfaces;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace VELLATIA.BL.Classes
{ 
	/// <summary>
	/// CommandQueue class.
	/// </summary>
	public class CommandQueue<T> : ICommandQueue<T>
	{
		public event CommandFinishedEventHandler CommandStarted;
		public event CommandFinishedEventHandler CommandFinished;
		public delegate void CommandFinishedEventHandler(object sender, T command, bool success);


		#region Fields
		Dictionary<T, Func<Task>> _actions = new Dictionary<T, Func<Task>>();
		private volatile bool _performing = false;
		private volatile int _count;
		private volatile int _taskCount;
		private volatile bool _taskPerforming = false;
		private volatile List<T> _commandQueue = new List<T>();
		private volatile List<Func<Task>> _taskCommandQueue = new List<Func<Task>>();
		// Lock synchronization object
		private object _lock = new object();
		#endregion

		public int CommandQueueCount { get { return _commandQueue.Count; } }

		public bool IsInQueue(T actionId)
		{
			return _commandQueue.Contains(actionId);
		}


		public void DefineCommand(T id, Func<Task> action)
		{
			// Dictionary.Add throws on a duplicate key, so each id can be defined only once.
			_actions.Add(id, action);
		}


		public async Task Call(T id)
		{
			bool drain;
			lock (_lock)
			{
				_count++;
				_commandQueue.Add(id);
				// Only the caller that finds the count at one becomes the drainer. For example,
				// with three overlapping calls, the first drains while the next two see 2 and 3
				// and wait.
				drain = _count == 1;
				if (drain)
					_performing = true;
			}

			if (drain)
			{
				bool more = true;
				while (more)
				{
					T command;
					lock (_lock)
						command = _commandQueue[0];
					CommandStarted?.Invoke(this, command, true);
					lock (_lock)
						_commandQueue.RemoveAt(0);

					var success = false;
					try
					{
						// An undefined id makes the indexer throw inside the try, so it is
						// reported as a failed command.
						await _actions[command]();
						success = true;
					}
					catch
					{
						success = false;
					}

					CommandFinished?.Invoke(this, command, success);
					lock (_lock)
					{
						// The count drops only after the command finishes, so a new caller cannot
						// start a second drain meanwhile.
						_count--;
						more = _count != 0;
						if (!more)
							_performing = false;
					}
				}
			}
			else
			{
				while (_performing)
					await Task.Delay(50);
			}
		}


		public async Task Call(Func<Task> task)
		{
			bool drain;
			lock (_lock)
			{
				_taskCount++;
				_taskCommandQueue.Add(task);
				drain = _taskCount == 1;
				if (drain)
					_taskPerforming = true;
			}

			// Keeps its own count apart from the id overload, so this loop reads only its own
			// list.
			if (drain)
			{
				bool more = true;
				while (more)
				{
					Func<Task> toExec;
					lock (_lock)
					{
						toExec = _taskCommandQueue[0];
						_taskCommandQueue.RemoveAt(0);
					}
					try
					{
						await toExec();
					}
					catch (Exception)
					{
						System.Diagnostics.Debugger.Break();
					}

					lock (_lock)
					{
						_taskCount--;
						more = _taskCount != 0;
						if (!more)
							_taskPerforming = false;
					}
				}
			}
			else
			{
				while (_taskPerforming)
					await Task.Delay(50);
			}
		}
	}
}
