/*
 * Serves tasks and job executers from a fixed map of task id to TaskDescription that is filled at
 * construction. Both lookups check Supports first and throw the not-supported exception for
 * unknown ids.
 */
using System.Collections.Generic;
using Enterprise.Common;
using Enterprise.Common.Scheduling;
using Enterprise.Common.Threading;

namespace Enterprise.Scheduling.Managing.TaskFactories
{
	public class StaticTaskFactory : IQuerableJobExecuterProvider, IQuerableTaskFactory
	{
		private readonly IDictionary<string, TaskDescription> _tasks = new Dictionary<string, TaskDescription>();

		public StaticTaskFactory()
		{
		}

		public StaticTaskFactory(IEnumerable<KeyValuePair<string, TaskDescription>> tasks)
		{
			foreach (var pair in tasks)
			{
				// Dictionary.Add throws on a repeated task id, so the input must not contain
				// duplicate keys.
				_tasks.Add(pair);
			}
		}

		public ITask CreateTask(string taskId)
		{
			Guard.CheckTrue(Supports(taskId), () => TaskIdHelper.CreateNotSupportedException(taskId));
			return _tasks[taskId].GetTask();
		}

		public bool Supports(string taskId)
		{
			// Ids match exactly and case-sensitively, using the dictionary's default string
			// comparer.
			return _tasks.ContainsKey(taskId);
		}

		public IJobExecuter GetJobExecuter(string taskId)
		{
			Guard.CheckTrue(Supports(taskId), () => TaskIdHelper.CreateNotSupportedException(taskId));
			return _tasks[taskId].GetJobExecutor();
		}
	}
}
