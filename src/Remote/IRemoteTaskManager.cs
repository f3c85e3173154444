using System.ServiceModel;

namespace Enterprise.Scheduling.Remote
{
	[ServiceContract(ConfigurationName = "dummyForSpring", Name = "dummyForSpring")]
	public interface IRemoteTaskManager
	{
		/// <summary>
		/// Asynchronously run the task.
		/// </summary>
		[OperationContract]
		void RunTask(string taskId);

		/// <summary>
		/// Aborts the task if it is running.
		/// </summary>
		[OperationContract]
		void AbortTask(string taskId);

		/// <summary>
		/// Returns the current state of the task with the given id.
		/// </summary>
		[OperationContract]
		TaskState GetTaskState(string taskId);
	}
}
