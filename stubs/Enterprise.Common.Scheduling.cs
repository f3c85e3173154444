// Stand-in for the maker's Enterprise.Common.Scheduling, which no registry serves: only the
// members that Enterprise.Scheduling and its callers use.
using System;
using System.Collections.Generic;

namespace Enterprise.Common.Scheduling
{
	public enum TaskStartReason
	{
		Manual
	}

	public static class TaskIdHelper
	{
		public static NotSupportedException CreateNotSupportedException(string taskId)
		{
			return new NotSupportedException(string.Format("Task '{0}' is not supported.", taskId));
		}
	}

	public interface ICurrentTimeProvider
	{
		DateTime CurrentTime { get; }
	}

	public sealed class LocalCurrentTimeProvider : ICurrentTimeProvider
	{
		public DateTime CurrentTime
		{
			get { return DateTime.Now; }
		}
	}

	public interface INextTimeCalculator
	{
		/// <summary>
		/// The next due time after the current time of the calculator's time provider.
		/// </summary>
		DateTime GetNextTime();
	}

	public interface IEveryDaySchedule
	{
		TimeSpan TimeOfDay { get; }
	}

	public interface IDaysOfWeekSchedule
	{
		IEnumerable<DayOfWeek> DaysOfWeek { get; }
		TimeSpan TimeOfDay { get; }
	}

	public interface IMonthlySchedule
	{
		int DayOfMonth { get; }
		TimeSpan TimeOfDay { get; }
	}
}
