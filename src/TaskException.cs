using System;

namespace Enterprise.Scheduling
{
	/// <summary>
	/// A failure of the task with the given id, wrapping the exception that caused it.
	/// </summary>
	public class TaskException : Exception
	{
		public TaskException(string taskId, Exception innerException)
			: base(string.Format("Task '{0}' failed: {1}", taskId, innerException.Message), innerException)
		{
			TaskId = taskId;
		}

		public string TaskId { get; }
	}
}
