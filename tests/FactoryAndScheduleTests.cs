/*
 * Checks that the aggregated factory takes each task from the first factory that supports its id,
 * that a schedule provider keeps its own copy of the schedules before raising Updated, and that
 * each schedule type gives the expected next time. SetClock pins the current time so that each due
 * time is fixed. TestScheduleProvider opens the provider's protected members to the tests.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Enterprise.Common;
using Enterprise.Common.Scheduling;
using Enterprise.Configuration.Subsets.Scheduling;
using Enterprise.Configuration.Subsets.Updates;
using Enterprise.Scheduling.Configuration;
using Enterprise.Scheduling.Managing;
using Enterprise.Scheduling.Managing.TaskFactories;
using Xunit;

namespace Enterprise.Scheduling.Tests
{
	public class FactoryAndScheduleTests
	{
		/// <summary>
		/// A settable clock; the calculators read it on every GetNextTime, so changing it later
		/// moves the result.
		/// </summary>
		private sealed class SetClock : ICurrentTimeProvider
		{
			public DateTime CurrentTime { get; set; }
		}

		/// <summary>
		/// Monthly reaches CreateNextTimeCalculator directly, because no FrequentScheduleType value
		/// selects a monthly schedule.
		/// </summary>
		private sealed class TestScheduleProvider : ScheduleProvider
		{
			public TestScheduleProvider(ICurrentTimeProvider currentTimeProvider)
				: base(currentTimeProvider)
			{
			}

			public void Set(IEnumerable<TaskSchedule> schedules)
			{
				SetSchedules(schedules);
			}

			public IEnumerable<INextTimeCalculator> Calculators(IFrequentScheduleConfiguration schedule)
			{
				return GetNextTimeCalculators(schedule);
			}

			public INextTimeCalculator Monthly(IMonthlySchedule schedule)
			{
				return CreateNextTimeCalculator(schedule);
			}
		}

		[Fact]
		public void TheFirstFactoryThatSupportsAnIdCreatesItsTask()
		{
			// Three distinct instances let Assert.Same tell which factory created the task.
			ITask first = new ProbeTask(), second = new ProbeTask(), other = new ProbeTask();
			var firstFactory = new StaticTaskFactory(new Dictionary<string, TaskDescription> { { "a", new LazyTaskDescription(() => first, null) } });
			var secondFactory = new StaticTaskFactory(new Dictionary<string, TaskDescription> { { "a", new LazyTaskDescription(() => second, null) }, { "b", new LazyTaskDescription(() => other, null) } });
			// "a" is in both factories and must come from the first; "b" is only in the second;
			// "c" is in neither.
			IQuerableTaskFactory factory = new AggregatedTaskFactory(firstFactory, secondFactory);

			Assert.Same(first, factory.CreateTask("a"));
			Assert.Same(other, factory.CreateTask("b"));
			Assert.False(factory.Supports("c"));
			Assert.Throws<NotSupportedException>(() => factory.CreateTask("c"));
		}

		[Fact]
		public void SetSchedulesStoresACopyBeforeRaisingUpdated()
		{
			var provider = new TestScheduleProvider(new SetClock());
			var schedules = new List<TaskSchedule> { new TaskSchedule("report", new INextTimeCalculator[0]) };
			TaskSchedule[] seenByHandler = null;
			// The snapshot taken inside the handler shows that the schedules are already set when
			// Updated is raised.
			provider.Updated += () => seenByHandler = provider.TaskSchedules.ToArray();

			provider.Set(schedules);
			// Clearing the caller's list after Set proves that the provider kept its own copy.
			schedules.Clear();

			Assert.Equal("report", Assert.Single(provider.TaskSchedules).TaskId);
			Assert.Equal("report", Assert.Single(seenByHandler).TaskId);
		}

		[Fact]
		public void EachScheduleTypeGivesItsNextTimeFromTheCurrentTime()
		{
			// A Wednesday, after the times of day below.
			var clock = new SetClock { CurrentTime = new DateTime(2027, 1, 20, 10, 0, 0) };
			var provider = new TestScheduleProvider(clock);
			// Each configuration must give exactly one calculator.
			Func<FrequentScheduleConfiguration, DateTime> next = schedule => Assert.Single(provider.Calculators(schedule)).GetNextTime();
			var everyDay = new FrequentScheduleConfiguration { ScheduleType = FrequentScheduleType.Everyday, EveryDaySchedule = new EveryDaySchedule { TimeOfDay = new TimeSpan(9, 0, 0) } };
			var daysOfWeek = new FrequentScheduleConfiguration { ScheduleType = FrequentScheduleType.DaysOfWeek, DaysOfWeekSchedule = new DaysOfWeekSchedule { DaysOfWeek = new[] { DayOfWeek.Monday, DayOfWeek.Wednesday }, TimeOfDay = new TimeSpan(8, 0, 0) } };
			var periodical = new FrequentScheduleConfiguration { ScheduleType = FrequentScheduleType.Periodical, PeriodicalSchedule = new PeriodicalScheduleSubset { Period = TimeSpan.FromMinutes(15) } };
			var monthly = provider.Monthly(new MonthlySchedule { DayOfMonth = 31, TimeOfDay = new TimeSpan(8, 0, 0) });

			// 09:00 on the 20th has passed at 10:00, so the next time is the 21st. On Monday and
			// Wednesday at 08:00, Wednesday's time has passed, so the answer is Monday the 25th.
			// The periodical time is 10:00 plus 15 minutes.
			Assert.Equal(new DateTime(2027, 1, 21, 9, 0, 0), next(everyDay));
			Assert.Equal(new DateTime(2027, 1, 25, 8, 0, 0), next(daysOfWeek));
			Assert.Equal(new DateTime(2027, 1, 20, 10, 15, 0), next(periodical));
			Assert.Equal(new DateTime(2027, 1, 31, 8, 0, 0), monthly.GetNextTime());
			clock.CurrentTime = new DateTime(2027, 1, 31, 9, 0, 0);
			// At 09:00 on 31 January the 08:00 time has passed, and February has no 31st, so the
			// next time is 31 March.
			Assert.Equal(new DateTime(2027, 3, 31, 8, 0, 0), monthly.GetNextTime());
		}

		[Fact]
		public void ADisabledScheduleGivesNoCalculatorAndAnUnknownTypeThrowsWhenEnumerated()
		{
			var provider = new TestScheduleProvider(new SetClock());

			Assert.Empty(provider.Calculators(new FrequentScheduleConfiguration { ScheduleType = FrequentScheduleType.Disabled }));
			// The calculators are produced lazily, so the unknown type throws only when ToArray
			// enumerates them.
			var unknown = provider.Calculators(new FrequentScheduleConfiguration { ScheduleType = (FrequentScheduleType)99 });
			Assert.Throws<InvalidEnumValueException>(() => unknown.ToArray());
		}
	}
}
