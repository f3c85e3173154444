namespace Enterprise.Scheduling.Remote
{
	/// <summary>
	/// Used for notification while a task is running.
	/// </summary>
	public interface IProgressReporter : ITask
	{
		/// <summary>
		/// Called to ask the task for its progress.
		/// </summary>
		/// <returns>An object indicating the progress of the running task.</returns>
		object ReportProgress();
	}
}
