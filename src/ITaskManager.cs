/*
 * Maps a task id to an operator and a monitor for that task, and reports every state change
 * through one event.
 */
using System;
using Enterprise.Common.Aop;

namespace Enterprise.Scheduling
{
	public interface ITaskManager
	{
		ITaskOperator GetTaskOperator(string taskId);
		ITaskExecutionMonitor GetTaskExecutionMonitor(string taskId);
		event EventHandler<ExecutionStateChangedEventArgs> ExecutionStateChanged;
	}
}
