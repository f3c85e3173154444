/*
 * Creates a task instance for a task id.
 */
namespace Enterprise.Scheduling.Managing
{
	public interface ITaskFactory
	{
		ITask CreateTask(string taskId);
	}
}
