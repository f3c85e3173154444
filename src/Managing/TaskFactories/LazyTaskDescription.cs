/*
 * Builds the task and its job executer by calling the supplied delegates on each request, so every
 * call returns whatever the delegate produces then.
 */
using System;
using Enterprise.Common.Threading;

namespace Enterprise.Scheduling.Managing.TaskFactories
{
	public class LazyTaskDescription : TaskDescription
	{
		private readonly Func<ITask> _taskConstructor;
		private readonly Func<IJobExecuter> _executerConstructor;

		public LazyTaskDescription(Func<ITask> taskConstructor, Func<IJobExecuter> executerConstructor)
		{
			_taskConstructor = taskConstructor;
			_executerConstructor = executerConstructor;
		}

		public override ITask GetTask()
		{
			return _taskConstructor();
		}

		public override IJobExecuter GetJobExecutor()
		{
			return _executerConstructor();
		}
	}
}
