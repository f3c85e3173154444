/*
 * A unit of work that is run with a start reason and can be asked to stop early.
 */
using Enterprise.Common.Scheduling;
using Enterprise.Common.Threading;

namespace Enterprise.Scheduling
{
	[Concurrent]
	public interface ITask
	{
		void Execute(TaskStartReason taskStartReason);
		void TryAbort();
	}
}
