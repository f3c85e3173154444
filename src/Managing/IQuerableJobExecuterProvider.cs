/*
 * A job executer provider that can also report whether it handles a task id.
 */
namespace Enterprise.Scheduling.Managing
{
	public interface IQuerableJobExecuterProvider : IJobExecuterProvider
	{
		bool Supports(string taskId);
	}
}
