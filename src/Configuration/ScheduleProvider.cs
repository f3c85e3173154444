/*
 * Keeps the current set of task schedules and turns frequent-schedule configuration into next-time
 * calculators built by LocalTimedNextTimeCalculatorFactory. Every calculator is bound to the
 * current-time provider given at construction. Derived classes call SetSchedules to publish a new
 * set, which raises Updated. They call GetNextTimeCalculators to map one configuration onto zero
 * or one calculator.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Enterprise.Common;
using Enterprise.Common.Scheduling;
using Enterprise.Common.Scheduling.NextTimeCalculators;
using Enterprise.Configuration.Subsets.Scheduling;
using Enterprise.Configuration.Subsets.Updates;

namespace Enterprise.Scheduling.Configuration
{
	public class ScheduleProvider : IScheduleProvider
	{
		/// <summary>
		/// The empty delegate lets SetSchedules raise the event without a null check, even when no
		/// handler is attached.
		/// </summary>
		public event Action Updated = delegate { };

		public ScheduleProvider(ICurrentTimeProvider currentTimeProvider, params TaskSchedule[] initialSchedules)
		{
			TaskSchedules = initialSchedules;
			CurrentTimeProvider = currentTimeProvider;
		}

		public IEnumerable<TaskSchedule> TaskSchedules { get; private set; }
		protected ICurrentTimeProvider CurrentTimeProvider { get; }

		protected void SetSchedules(IEnumerable<TaskSchedule> newSchedules)
		{
			// ToArray reads the incoming sequence once, so later readers of TaskSchedules see a
			// fixed snapshot instead of re-running a lazy query. Updated is raised only after the
			// new set is in place.
			TaskSchedules = newSchedules.ToArray();
			Updated();
		}

		protected IEnumerable<INextTimeCalculator> GetNextTimeCalculators(IFrequentScheduleConfiguration schedule)
		{
			// Because this is an iterator, Disabled gives an empty sequence and each supported
			// type gives exactly one calculator. An unknown type throws only when the result is
			// enumerated, not when the method is called.
			if (schedule.ScheduleType == FrequentScheduleType.Disabled) yield break;

			switch (schedule.ScheduleType)
			{
				case FrequentScheduleType.Everyday:
					yield return CreateNextTimeCalculator(schedule.EveryDaySchedule);
					break;
				case FrequentScheduleType.Periodical:
					yield return CreateNextTimeCalculator(schedule.PeriodicalSchedule);
					break;
				case FrequentScheduleType.DaysOfWeek:
					yield return CreateNextTimeCalculator(schedule.DaysOfWeekSchedule);
					break;
				default:
					throw new InvalidEnumValueException(schedule.ScheduleType);
			}
		}

		protected INextTimeCalculator CreateNextTimeCalculator(IEveryDaySchedule everyDaySchedule)
		{
			return LocalTimedNextTimeCalculatorFactory.CreateNextTimeCalculator(everyDaySchedule, CurrentTimeProvider);
		}

		protected INextTimeCalculator CreateNextTimeCalculator(IDaysOfWeekSchedule daysOfWeekSchedule)
		{
			return LocalTimedNextTimeCalculatorFactory.CreateNextTimeCalculator(daysOfWeekSchedule, CurrentTimeProvider);
		}

		protected INextTimeCalculator CreateNextTimeCalculator(IMonthlySchedule monthlySchedule)
		{
			return LocalTimedNextTimeCalculatorFactory.CreateNextTimeCalculator(monthlySchedule, CurrentTimeProvider);
		}

		private INextTimeCalculator CreateNextTimeCalculator(IPeriodicalScheduleSubset periodicalScheduleSubset)
		{
			return LocalTimedNextTimeCalculatorFactory.CreateNextTimeCalculator(periodicalScheduleSubset, CurrentTimeProvider);
		}
	}
}
