/*
 * Describes, for one task id, how to get the task and the executer it runs on.
 */
using Enterprise.Common.Threading;

namespace Enterprise.Scheduling.Managing.TaskFactories
{
	public abstract class TaskDescription
	{
		public abstract ITask GetTask();
		public abstract IJobExecuter GetJobExecutor();
	}
}
