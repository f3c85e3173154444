/*
 * Exposes the task instance being driven, which may be null.
 */
namespace Enterprise.Scheduling
{
	public interface ITaskExecutionMonitor
	{
		object Task { get; }
	}
}
