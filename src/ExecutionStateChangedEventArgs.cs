using System;

namespace Enterprise.Scheduling
{
	/// <summary>
	/// Tells which task moved to which execution state.
	/// </summary>
	public class ExecutionStateChangedEventArgs : EventArgs
	{
		public ExecutionStateChangedEventArgs(string taskId, ExecutionState newState)
		{
			TaskId = taskId;
			NewState = newState;
		}

		public string TaskId { get; }
		public ExecutionState NewState { get; }
	}
}
