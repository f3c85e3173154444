/*
 * A task factory that can also report whether it can create a given task id.
 */
using Enterprise.Common.Scheduling;

namespace Enterprise.Scheduling.Managing
{
	public interface IQuerableTaskFactory : ITaskFactory
	{
		bool Supports(string taskId);
	}
}
