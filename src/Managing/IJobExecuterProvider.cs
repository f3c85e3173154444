/*
 * Supplies the job executer on which work for a given task id is queued.
 */
using Enterprise.Common.Threading;

namespace Enterprise.Scheduling.Managing
{
	public interface IJobExecuterProvider
	{
		IJobExecuter GetJobExecuter(string taskId);
	}
}
