using System;
using System.Collections.Generic;

namespace Enterprise.Scheduling.Configuration
{
	public interface IScheduleProvider
	{
		/// <summary>
		/// Raised after TaskSchedules has been replaced.
		/// </summary>
		event Action Updated;
		IEnumerable<TaskSchedule> TaskSchedules { get; }
	}
}
