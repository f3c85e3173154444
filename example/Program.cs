/*
 * Builds a task manager over three lazily created step tasks that share one sequential executer,
 * runs them through task operators and the remote operator contract, then loads schedule
 * configurations and prints when each task is next due. The manager's state-change handler fills
 * the shared Changes queue, and WaitFor drains that queue on the main thread, so each wait must
 * come after the call that causes the awaited event. WaitFor throws away every event it passes
 * over, so the waits must follow the order in which the events are raised. Main disposes the
 * manager at the end.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Enterprise.Common.Logging;
using Enterprise.Common.Scheduling;
using Enterprise.Common.Threading;
using Enterprise.Configuration.Subsets.Scheduling;
using Enterprise.Configuration.Subsets.Updates;
using Enterprise.Scheduling;
using Enterprise.Scheduling.Configuration;
using Enterprise.Scheduling.Managing;
using Enterprise.Scheduling.Managing.TaskFactories;
using Enterprise.Scheduling.Remote;

namespace Example
{
	/// <summary>
	/// Works in steps of a tenth of a second until it is done or told to abort, and reports the
	/// steps done.
	/// </summary>
	internal sealed class StepTask : IProgressReporter
	{
		private readonly int _steps;
		/// <summary>
		/// Volatile because Execute writes it on the executer's thread while ReportProgress may
		/// read it from another thread.
		/// </summary>
		private volatile int _stepsDone;
		/// <summary>
		/// Set by TryAbort from another thread, so it is volatile for the Execute loop to see it.
		/// </summary>
		private volatile bool _aborted;

		public StepTask(int steps)
		{
			_steps = steps;
		}

		public void Execute(TaskStartReason taskStartReason)
		{
			Console.WriteLine("  executing {0} steps, started by {1}", _steps, taskStartReason);
			// The abort flag is checked before each 100 ms step, so an abort takes effect within
			// about one step; StepTask(3) runs for about 300 ms and StepTask(50) for about 5 s.
			for (; _stepsDone < _steps && !_aborted; _stepsDone++) Thread.Sleep(100);
		}

		public object ReportProgress()
		{
			// For example, after about 700 ms of a 50-step run this gives "7 of 50 steps".
			return string.Format("{0} of {1} steps", _stepsDone, _steps);
		}

		public void TryAbort()
		{
			Console.WriteLine("  told to abort");
			_aborted = true;
		}
	}

	/// <summary>
	/// Makes the task schedules from schedule configurations, as a back end loads them.
	/// </summary>
	internal sealed class ConfiguredScheduleProvider : ScheduleProvider
	{
		public ConfiguredScheduleProvider(ICurrentTimeProvider currentTimeProvider)
			: base(currentTimeProvider)
		{
		}

		public void Load(IDictionary<string, IFrequentScheduleConfiguration> configurations)
		{
			// Each pair becomes one schedule keyed by task id, and SetSchedules then raises
			// Updated; a Disabled configuration gives no calculators.
			SetSchedules(configurations.Select(pair => new TaskSchedule(pair.Key, GetNextTimeCalculators(pair.Value))));
		}
	}

	internal static class Program
	{
		private static readonly BlockingCollection<ExecutionStateChangedEventArgs> Changes = new BlockingCollection<ExecutionStateChangedEventArgs>();

		private static void Main()
		{
			var executer = new SequentialJobExecuter();
			// All three descriptions hand out the same executer through their lambdas, so runs of
			// different tasks go one after another. The "import" creator always throws, so running
			// "import" fails when the task is created.
			var staticTaskFactory = new StaticTaskFactory(new Dictionary<string, TaskDescription>
			{
				{ "report", new LazyTaskDescription(() => new StepTask(3), () => executer) },
				{ "backup", new LazyTaskDescription(() => new StepTask(50), () => executer) },
				{ "import", new LazyTaskDescription(() => { throw new InvalidOperationException("the source is offline"); }, () => executer) }
			});
			// The fourth argument is a second executer, separate from the one that runs the tasks.
			var taskManager = new TaskManager(new AggregatedTaskFactory(staticTaskFactory), staticTaskFactory, new ConsoleComponentLogger<ExecutionState>(), new SequentialJobExecuter());
			ITaskManager manager = taskManager;
			// The handler is attached before any Run, so no state change is missed by WaitFor.
			manager.ExecutionStateChanged += (sender, args) =>
			{
				Console.WriteLine("event: {0} -> {1}", args.TaskId, args.NewState);
				Changes.Add(args);
			};

			Console.WriteLine("Run 'report' to its end:");
			manager.GetTaskOperator("report").Run(TaskStartReason.Manual);
			// WaitFor returns at report's first Stopped event and drops its Pending and Running
			// events on the way.
			WaitFor("report", ExecutionState.Stopped);

			Console.WriteLine("Run 'backup' and abort it while it runs:");
			manager.GetTaskOperator("backup").Run(TaskStartReason.Manual);
			// Waiting for Running matters: aborting a task that is still pending drops it without
			// executing it, so the StepTask would never get TryAbort.
			WaitFor("backup", ExecutionState.Running);
			manager.GetTaskOperator("backup").Abort();
			WaitFor("backup", ExecutionState.Stopped);

			// Creating "import" throws, and "cleanup" has no description in the factory, so Run is
			// expected to throw a TaskException for each.
			foreach (var taskId in new[] { "import", "cleanup" })
			{
				Console.WriteLine("Run '{0}':", taskId);
				try
				{
					manager.GetTaskOperator(taskId).Run(TaskStartReason.Manual);
				}
				catch (TaskException exception)
				{
					// For "import" the inner exception is the creator's InvalidOperationException,
					// whose message is "the source is offline".
					Console.WriteLine("  TaskException for '{0}': {1}", exception.TaskId, exception.InnerException.Message);
				}
				WaitFor(taskId, ExecutionState.Stopped);
			}

			Console.WriteLine("Run 'backup' through the remote contract, watch it and abort it:");
			// The remote contract is answered in process here; each call looks up the operator and
			// monitor by id.
			var remoteOperator = new RemoteTaskOperator("backup", new RemoteTaskManager(manager));
			remoteOperator.Run();
			WaitFor("backup", ExecutionState.Running);
			// Three polls 250 ms apart fall roughly 2 to 8 steps into the 50-step run, and show
			// the StepTask's own progress string.
			for (var poll = 0; poll < 3; poll++)
			{
				Thread.Sleep(250);
				PrintState(remoteOperator.GetState());
			}
			remoteOperator.Abort();
			WaitFor("backup", ExecutionState.Stopped);
			// Once stopped, the monitor holds no task, so the progress is null and prints as
			// "none".
			PrintState(remoteOperator.GetState());

			Console.WriteLine("When each task is next due:");
			// LocalCurrentTimeProvider gives DateTime.Now, so the printed times depend on when the
			// program runs.
			var scheduleProvider = new ConfiguredScheduleProvider(new LocalCurrentTimeProvider());
			scheduleProvider.Updated += () => Console.WriteLine("  schedules updated at {0}", DateTime.Now);
			scheduleProvider.Load(new Dictionary<string, IFrequentScheduleConfiguration>
			{
				{ "report", new FrequentScheduleConfiguration { ScheduleType = FrequentScheduleType.Everyday, EveryDaySchedule = new EveryDaySchedule { TimeOfDay = new TimeSpan(6, 30, 0) } } },
				{ "backup", new FrequentScheduleConfiguration { ScheduleType = FrequentScheduleType.DaysOfWeek, DaysOfWeekSchedule = new DaysOfWeekSchedule { DaysOfWeek = new[] { DayOfWeek.Saturday }, TimeOfDay = new TimeSpan(2, 0, 0) } } },
				{ "import", new FrequentScheduleConfiguration { ScheduleType = FrequentScheduleType.Periodical, PeriodicalSchedule = new PeriodicalScheduleSubset { Period = TimeSpan.FromMinutes(15) } } },
				{ "cleanup", new FrequentScheduleConfiguration { ScheduleType = FrequentScheduleType.Disabled } }
			});
			foreach (var schedule in scheduleProvider.TaskSchedules)
			{
				// Run on a Wednesday at 10:00, this gives report on Thursday at 06:30, backup on
				// Saturday at 02:00 and import at 10:15.
				var nextTimes = schedule.NextTimeCalculators.Select(calculator => calculator.GetNextTime().ToString("ddd yyyy-MM-dd HH:mm")).ToArray();
				Console.WriteLine("  {0}: {1}", schedule.TaskId, nextTimes.Any() ? string.Join(", ", nextTimes) : "disabled");
			}

			taskManager.Dispose();
			Console.WriteLine("Task manager disposed.");
		}

		private static void PrintState(TaskState state)
		{
			Console.WriteLine("  remote state: {0}, progress: {1}", state.ExecutionState, state.Progress ?? "none");
		}

		private static void WaitFor(string taskId, ExecutionState state)
		{
			while (true)
			{
				// Take blocks without a timeout, so an event that never comes hangs the program.
				var change = Changes.Take();
				if (change.TaskId == taskId && change.NewState == state) return;
			}
		}
	}
}
