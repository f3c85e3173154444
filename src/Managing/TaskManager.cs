/*
 * Hands out one TaskDriver per task id, creating it on first request and reusing it afterwards.
 * All drivers share the manager's factory, executer provider, logger and event executer. Each
 * driver's state changes are forwarded through the manager's own event. After Dispose, lookups
 * throw ObjectDisposedException and every existing driver is asked to abort.
 */
using System;
using System.Collections.Generic;
using Enterprise.Common;
using Enterprise.Common.Aop;
using Enterprise.Common.Logging;
using Enterprise.Common.Threading;

namespace Enterprise.Scheduling.Managing
{
	public class TaskManager : ITaskManager, IDisposable
	{
		private readonly object _syncRoot = new object();
		private readonly IDictionary<string, TaskDriver> _taskDrivers = new Dictionary<string, TaskDriver>();

		private bool _isDisposed;

		private readonly ITaskFactory _taskFactory;
		private readonly IJobExecuterProvider _jobExecuterProvider;
		private readonly IComponentLogger<ExecutionState> _taskDriverLogger;
		private readonly IJobExecuter _eventRaiseExecuter;

		public TaskManager(ITaskFactory taskFactory, IJobExecuterProvider jobExecuterProvider, IComponentLogger<ExecutionState> taskDriverLogger, IJobExecuter eventRaiseExecuter)
		{
			_taskFactory = taskFactory;
			_jobExecuterProvider = jobExecuterProvider;
			_taskDriverLogger = taskDriverLogger;
			_eventRaiseExecuter = eventRaiseExecuter;
		}

		public event EventHandler<ExecutionStateChangedEventArgs> ExecutionStateChanged = delegate { };

		public void Dispose()
		{
			lock (_syncRoot)
			{
				_isDisposed = true;
			}

			// The drivers are iterated outside the lock. Once _isDisposed is set, GetTaskDriver
			// throws before adding anything, so the dictionary no longer changes.
			foreach (var item in _taskDrivers)
			{
				item.Value.Abort();
			}
		}

		ITaskOperator ITaskManager.GetTaskOperator([NotEmpty] string taskId)
		{
			return GetTaskDriver(taskId);
		}

		ITaskExecutionMonitor ITaskManager.GetTaskExecutionMonitor([NotEmpty] string taskId)
		{
			return GetTaskDriver(taskId);
		}

		private TaskDriver GetTaskDriver(string taskId)
		{
			lock (_syncRoot)
			{
				if (_isDisposed)
				{
					throw new ObjectDisposedException("TaskManager");
				}
				TaskDriver taskDriver;
				if (_taskDrivers.TryGetValue(taskId, out taskDriver))
				{
					return taskDriver;
				}
				taskDriver = new TaskDriver(taskId, _taskFactory, _jobExecuterProvider, _eventRaiseExecuter, _taskDriverLogger);
				// The forwarding handler reports the manager, not the driver, as the sender.
				taskDriver.ExecutionStateChanged += (sender, args) => ExecutionStateChanged(this, args);
				_taskDrivers.Add(taskId, taskDriver);
				return taskDriver;
			}
		}
	}
}
