/*
 * The lifecycle states a task driver tracks for a single task.
 */
namespace Enterprise.Scheduling
{
	public enum ExecutionState
	{
		Stopped,
		Pending,
		Running,
		Aborting
	}
}
