/*
 * Presents several task factories as one. Each task id goes to the first factory, in constructor
 * order, whose Supports returns true.
 */
using System.Linq;
using Enterprise.Common;
using Enterprise.Common.Aop;
using Enterprise.Common.Scheduling;

namespace Enterprise.Scheduling.Managing
{
	public sealed class AggregatedTaskFactory : IQuerableTaskFactory
	{
		private readonly IQuerableTaskFactory[] _factories;

		public AggregatedTaskFactory(params IQuerableTaskFactory[] factories)
		{
			_factories = factories;
		}

		bool IQuerableTaskFactory.Supports([NotEmpty] string taskId)
		{
			return GetFactoryFor(taskId) != null;
		}

		ITask ITaskFactory.CreateTask([NotEmpty] string taskId)
		{
			// When no factory claims the id, the not-supported exception is thrown instead of a
			// null factory being called.
			var factory = Guard.GetNotNull(GetFactoryFor(taskId), () => TaskIdHelper.CreateNotSupportedException(taskId));
			return factory.CreateTask(taskId);
		}

		private IQuerableTaskFactory GetFactoryFor(string taskId)
		{
			// If two factories support the same id, the earlier one in the array wins.
			return _factories.FirstOrDefault(factory => factory.Supports(taskId));
		}
	}
}
