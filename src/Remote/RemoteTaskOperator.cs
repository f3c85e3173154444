namespace Enterprise.Scheduling.Remote
{
	/// <summary>
	/// Runs, aborts and reads the state of one task through a remote task manager.
	/// </summary>
	public class RemoteTaskOperator : IRemoteTaskOperator
	{
		private readonly string _taskId;
		private readonly IRemoteTaskManager _remoteTaskManager;

		public RemoteTaskOperator(string taskId, IRemoteTaskManager remoteTaskManager)
		{
			_taskId = taskId;
			_remoteTaskManager = remoteTaskManager;
		}

		public void Run()
		{
			_remoteTaskManager.RunTask(_taskId);
		}

		public void Abort()
		{
			_remoteTaskManager.AbortTask(_taskId);
		}

		public TaskState GetState()
		{
			return _remoteTaskManager.GetTaskState(_taskId);
		}
	}
}
