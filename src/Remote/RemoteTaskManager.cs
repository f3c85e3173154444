using Enterprise.Common.Scheduling;

namespace Enterprise.Scheduling.Remote
{
	/// <summary>
	/// Answers the remote contract from a task manager; a service host set up by the caller
	/// exposes it.
	/// </summary>
	public class RemoteTaskManager : IRemoteTaskManager
	{
		private readonly ITaskManager _taskManager;

		public RemoteTaskManager(ITaskManager taskManager)
		{
			_taskManager = taskManager;
		}

		public void RunTask(string taskId)
		{
			_taskManager.GetTaskOperator(taskId).Run(TaskStartReason.Manual);
		}

		public void AbortTask(string taskId)
		{
			_taskManager.GetTaskOperator(taskId).Abort();
		}

		public TaskState GetTaskState(string taskId)
		{
			// The progress is asked of the live task only when it reports one.
			var progressReporter = _taskManager.GetTaskExecutionMonitor(taskId).Task as IProgressReporter;
			return new TaskState
			{
				ExecutionState = _taskManager.GetTaskOperator(taskId).ExecutionState,
				Progress = progressReporter == null ? null : progressReporter.ReportProgress()
			};
		}
	}
}
