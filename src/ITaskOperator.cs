/*
 * Starts or aborts one task and reports its current execution state.
 */
using Enterprise.Common.Scheduling;
using Enterprise.Common.Threading;

namespace Enterprise.Scheduling
{
	public interface ITaskOperator
	{
		void Run(TaskStartReason taskStartReason);
		void Abort();
		ExecutionState ExecutionState { get; }
	}
}
