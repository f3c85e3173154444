// Stand-in for the maker's Enterprise.Configuration.Subsets.Updates, which no registry serves:
// only the members that Enterprise.Scheduling uses.
using System;

namespace Enterprise.Configuration.Subsets.Updates
{
	public interface IPeriodicalScheduleSubset
	{
		TimeSpan Period { get; }
	}

	public class PeriodicalScheduleSubset : IPeriodicalScheduleSubset
	{
		public TimeSpan Period { get; set; }
	}
}
