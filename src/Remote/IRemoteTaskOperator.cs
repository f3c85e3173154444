namespace Enterprise.Scheduling.Remote
{
	/// <summary>
	/// Provides methods to run/cancel a task remotely
	/// </summary>
	public interface IRemoteTaskOperator
	{
		/// <summary>
		/// Runs the task specified by the task id
		/// </summary>
		void Run();

		/// <summary>
		/// Aborts the task specified by the task id
		/// </summary>
		void Abort();

		/// <summary>
		/// Returns the current state of the task.
		/// </summary>
		TaskState GetState();
	}
}
