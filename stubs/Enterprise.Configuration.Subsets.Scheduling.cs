// Stand-in for the maker's Enterprise.Configuration.Subsets.Scheduling, which no registry serves:
// the schedule configuration as the configuration library would hand it in.
using System;
using System.Collections.Generic;
using Enterprise.Common.Scheduling;
using Enterprise.Configuration.Subsets.Updates;

namespace Enterprise.Configuration.Subsets.Scheduling
{
	public enum FrequentScheduleType
	{
		Disabled,
		Everyday,
		Periodical,
		DaysOfWeek
	}

	public interface IFrequentScheduleConfiguration
	{
		FrequentScheduleType ScheduleType { get; }
		IEveryDaySchedule EveryDaySchedule { get; }
		IPeriodicalScheduleSubset PeriodicalSchedule { get; }
		IDaysOfWeekSchedule DaysOfWeekSchedule { get; }
	}

	public class FrequentScheduleConfiguration : IFrequentScheduleConfiguration
	{
		public FrequentScheduleType ScheduleType { get; set; }
		public IEveryDaySchedule EveryDaySchedule { get; set; }
		public IPeriodicalScheduleSubset PeriodicalSchedule { get; set; }
		public IDaysOfWeekSchedule DaysOfWeekSchedule { get; set; }
	}

	public class EveryDaySchedule : IEveryDaySchedule
	{
		public TimeSpan TimeOfDay { get; set; }
	}

	public class DaysOfWeekSchedule : IDaysOfWeekSchedule
	{
		public IEnumerable<DayOfWeek> DaysOfWeek { get; set; }
		public TimeSpan TimeOfDay { get; set; }
	}

	public class MonthlySchedule : IMonthlySchedule
	{
		public int DayOfMonth { get; set; }
		public TimeSpan TimeOfDay { get; set; }
	}
}
