// Stand-in for the maker's Enterprise.Common.Scheduling.NextTimeCalculators, which no registry
// serves: only the members that Enterprise.Scheduling calls.
using System;
using System.Linq;
using Enterprise.Configuration.Subsets.Updates;

namespace Enterprise.Common.Scheduling.NextTimeCalculators
{
	public static class LocalTimedNextTimeCalculatorFactory
	{
		public static INextTimeCalculator CreateNextTimeCalculator(IEveryDaySchedule schedule, ICurrentTimeProvider currentTimeProvider)
		{
			return new NextTimeCalculator(currentTimeProvider, now => NextDay(now, schedule.TimeOfDay, day => true));
		}

		public static INextTimeCalculator CreateNextTimeCalculator(IDaysOfWeekSchedule schedule, ICurrentTimeProvider currentTimeProvider)
		{
			return new NextTimeCalculator(currentTimeProvider, now => NextDay(now, schedule.TimeOfDay, day => schedule.DaysOfWeek.Contains(day.DayOfWeek)));
		}

		public static INextTimeCalculator CreateNextTimeCalculator(IMonthlySchedule schedule, ICurrentTimeProvider currentTimeProvider)
		{
			return new NextTimeCalculator(currentTimeProvider, now => NextDay(now, schedule.TimeOfDay, day => day.Day == schedule.DayOfMonth));
		}

		public static INextTimeCalculator CreateNextTimeCalculator(IPeriodicalScheduleSubset schedule, ICurrentTimeProvider currentTimeProvider)
		{
			return new NextTimeCalculator(currentTimeProvider, now => now + schedule.Period);
		}

		/// <summary>
		/// The first day that fits, at the time of day, after now; 62 days ahead hold every day of
		/// the week and every day of a month, so a schedule that never fits throws.
		/// </summary>
		private static DateTime NextDay(DateTime now, TimeSpan timeOfDay, Func<DateTime, bool> fits)
		{
			for (var day = now.Date; day <= now.Date.AddDays(62); day = day.AddDays(1))
			{
				if (fits(day) && day + timeOfDay > now) return day + timeOfDay;
			}
			throw new InvalidOperationException("The schedule never fits.");
		}

		private sealed class NextTimeCalculator : INextTimeCalculator
		{
			private readonly ICurrentTimeProvider _currentTimeProvider;
			private readonly Func<DateTime, DateTime> _calculate;

			public NextTimeCalculator(ICurrentTimeProvider currentTimeProvider, Func<DateTime, DateTime> calculate)
			{
				_currentTimeProvider = currentTimeProvider;
				_calculate = calculate;
			}

			public DateTime GetNextTime()
			{
				return _calculate(_currentTimeProvider.CurrentTime);
			}
		}
	}
}
