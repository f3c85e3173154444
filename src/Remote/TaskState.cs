namespace Enterprise.Scheduling.Remote
{
	/// <summary>
	/// A task's execution state and, while a progress-reporting task runs, its progress.
	/// </summary>
	public class TaskState
	{
		public ExecutionState ExecutionState { get; set; }
		public object Progress { get; set; }
	}
}
