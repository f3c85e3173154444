/*
 * Drives one task id through its execution states. Run creates a task and queues it on that id's
 * job executer, the queued call executes it, and Abort either drops it while it is still queued or
 * asks it to stop. Every state move goes through TryChangeExecutionState, a compare-and-set under
 * one lock, so a call that finds an unexpected state just returns. Each successful move queues a
 * change notification on the event executer, so handlers never run inside the lock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Enterprise.Common;
using Enterprise.Common.Aop;
using Enterprise.Common.Logging;
using Enterprise.Common.Scheduling;
using Enterprise.Common.Threading;

namespace Enterprise.Scheduling.Managing
{
	[Concurrent]
	internal sealed class TaskDriver : ITaskOperator, ITaskExecutionMonitor
	{
		private readonly object _syncRoot = new object();
		private readonly ConcurrenceGuard _eventsConcurrenceGuard = new ConcurrenceGuard();

		private ITask _task;
		private readonly string _taskId;
		private readonly ITaskFactory _taskFactory;
		private readonly IJobExecuterProvider _jobExecuterProvider;
		private readonly IJobExecuter _taskEventExecuter;
		private readonly IComponentLogger<ExecutionState> _logger;

		public TaskDriver(string taskId, ITaskFactory taskFactory, IJobExecuterProvider jobExecuterProvider, IJobExecuter taskEventExecuter, IComponentLogger<ExecutionState> logger)
		{
			_taskId = taskId;
			_taskFactory = taskFactory;
			_jobExecuterProvider = jobExecuterProvider;
			_taskEventExecuter = taskEventExecuter;
			_logger = logger;
			ExecutionState = ExecutionState.Stopped;
		}

		public ExecutionState ExecutionState { get; private set; }

		public event EventHandler<ExecutionStateChangedEventArgs> ExecutionStateChanged = delegate { };

		public object Task
		{
			[return: NullIsOk]
			get { return _task; }
		}

		public void Run(TaskStartReason taskStartReason)
		{
			// If getting the executer, creating the task or queuing it fails, the Pending state
			// set by RunCore goes back to Stopped, so the driver can be run again. The error is
			// still rethrown as TaskException.
			CriticalExceptionSafeHandle(
				code: () => RunCore(taskStartReason),
				onExceptionOccured: () => TryChangeExecutionState(ExecutionState.Pending, ExecutionState.Stopped),
				finalAction: Actions.DoNothing
				);
		}

		public void Abort()
		{
			// A task still pending is dropped straight to Stopped and disposed and cleared under
			// the lock, so no new Run can start before; ExecuteTask then finds the state is not
			// Pending and never starts it.
			lock (_syncRoot)
			{
				if (TryChangeExecutionState(ExecutionState.Pending, ExecutionState.Stopped))
				{
					ClearTask();
					return;
				}
			}
			// Only a Running task is asked to stop, and it stays Aborting until ExecuteTask's
			// final step returns it to Stopped. Copying _task to a local keeps a concurrent
			// ClearTask from nulling it between the check and the call.
			if (!TryChangeExecutionState(ExecutionState.Running, ExecutionState.Aborting)) return;
			var task = _task;
			if (task != null)
			{
				task.TryAbort();
			}
		}

		private void RunCore(TaskStartReason taskStartReason)
		{
			// A Run call made while the task is pending, running or aborting is ignored.
			if (!TryChangeExecutionState(ExecutionState.Stopped, ExecutionState.Pending)) return;

			var jobExecuter = Guard.GetNotNull(_jobExecuterProvider.GetJobExecuter(_taskId),
				() => new ApplicationException(string.Format("JobExecuterProvider {0} is invalid.", _jobExecuterProvider)));

			_task = Guard.GetNotNull(_taskFactory.CreateTask(_taskId),
				() => new ApplicationException(string.Format("TaskFactory {0} is invalid.", _taskFactory)));

			jobExecuter.Add(() => ExecuteTask(taskStartReason));
		}

		private void ExecuteTask(TaskStartReason taskStartReason)
		{
			if (!TryChangeExecutionState(ExecutionState.Pending, ExecutionState.Running)) return;

			CriticalExceptionSafeHandle(
				code: () => _task.Execute(taskStartReason),
				onExceptionOccured: Actions.DoNothing,
				finalAction: () =>
				{
					// Whether Execute returns or throws, the task is disposed and the state
					// returns to Stopped from either Running or Aborting.
					ClearTask();
					TryChangeExecutionState(new[] { ExecutionState.Running, ExecutionState.Aborting }, ExecutionState.Stopped);
				}
				);
		}

		/// <summary>
		/// finalAction runs in every case, even after a rethrow. AccessViolationException and
		/// OutOfMemoryException pass through unlogged and unwrapped, and onExceptionOccured is
		/// skipped for them.
		/// </summary>
		private void CriticalExceptionSafeHandle(Action code, Action onExceptionOccured, Action finalAction)
		{
			try
			{
				code();
			}
			catch (AccessViolationException)
			{
				throw;
			}
			catch (OutOfMemoryException)
			{
				throw;
			}
			catch (Exception exception)
			{
				_logger.WriteException(exception);
				onExceptionOccured();
				throw new TaskException(_taskId, exception);
			}
			finally
			{
				finalAction();
			}
		}

		private void ClearTask()
		{
			_task.DisposeIfDisposable();
			_task = null;
		}

		private bool TryChangeExecutionState(ExecutionState expectedState, ExecutionState newState)
		{
			return TryChangeExecutionState(new[] { expectedState }, newState);
		}

		/// <summary>
		/// The state changes only if the current one is among expectedStates. For example, from
		/// Pending, Abort's move to Stopped and ExecuteTask's move to Running cannot both succeed.
		/// Notifications are queued inside the lock, in the same order as the changes.
		/// </summary>
		private bool TryChangeExecutionState(IEnumerable<ExecutionState> expectedStates, ExecutionState newState)
		{
			lock (_syncRoot)
			{
				if (!expectedStates.Contains(ExecutionState)) return false;
				ExecutionState = newState;
				_taskEventExecuter.Add(() => StateChangedCallback(new ExecutionStateChangedEventArgs(_taskId, newState)));
			}
			return true;
		}

		private void StateChangedCallback(ExecutionStateChangedEventArgs eventArgs)
		{
			using (_eventsConcurrenceGuard.Guard())
			{
				ExecutionStateChanged(this, eventArgs);
				_logger.Write(eventArgs.TaskId, eventArgs.NewState);
			}
		}
	}
}
