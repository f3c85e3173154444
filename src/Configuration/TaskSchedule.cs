using System.Collections.Generic;
using Enterprise.Common.Scheduling;

namespace Enterprise.Scheduling.Configuration
{
	/// <summary>
	/// A task id with the calculators of the times it is due.
	/// </summary>
	public class TaskSchedule
	{
		public TaskSchedule(string taskId, IEnumerable<INextTimeCalculator> nextTimeCalculators)
		{
			TaskId = taskId;
			NextTimeCalculators = nextTimeCalculators;
		}

		public string TaskId { get; }
		public IEnumerable<INextTimeCalculator> NextTimeCalculators { get; }
	}
}
