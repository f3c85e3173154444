/*
 * Test doubles and wiring for the manager tests. ProbeTask blocks in Execute until a test or
 * TryAbort releases it, and records its start reason, run count, abort and disposal.
 * RecordingLogger keeps the log lines in order. Harness puts one task id on a TaskManager, queues
 * every state-change event, and lets tests wait for a given state of an id or for an executer to
 * finish its queued jobs.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using Enterprise.Common.Logging;
using Enterprise.Common.Scheduling;
using Enterprise.Common.Threading;
using Enterprise.Scheduling.Managing;
using Enterprise.Scheduling.Managing.TaskFactories;
using Enterprise.Scheduling.Remote;
using Xunit;

namespace Enterprise.Scheduling.Tests
{
	/// <summary>
	/// Runs until released or told to abort, and records what it is told.
	/// </summary>
	internal class ProbeTask : ITask, IDisposable
	{
		/// <summary>
		/// Started tells a test that Execute has begun; Release holds Execute until a test or
		/// TryAbort sets it.
		/// </summary>
		public readonly ManualResetEventSlim Started = new ManualResetEventSlim();
		public readonly ManualResetEventSlim Release = new ManualResetEventSlim();
		/// <summary>
		/// When set, it is thrown after the release, so the run fails while it is already Running.
		/// </summary>
		public Exception Failure;
		public TaskStartReason? StartReason;
		public bool AbortRequested;
		public bool Disposed;
		/// <summary>
		/// Stays 0 when a pending run is dropped before it executes.
		/// </summary>
		public int Executions;

		public void Execute(TaskStartReason taskStartReason)
		{
			StartReason = taskStartReason;
			Executions++;
			Started.Set();
			Release.Wait();
			if (Failure != null) throw Failure;
		}

		public void TryAbort()
		{
			AbortRequested = true;
			// Setting Release lets a blocked Execute return at once after an abort.
			Release.Set();
		}

		public void Dispose()
		{
			Disposed = true;
		}
	}

	internal sealed class ReportingProbeTask : ProbeTask, IProgressReporter
	{
		public object ReportProgress()
		{
			return "halfway";
		}
	}

	internal sealed class RecordingLogger : IComponentLogger<ExecutionState>
	{
		/// <summary>
		/// Written from executer threads and read by tests; it enumerates in the order of Enqueue,
		/// which Assert.Equal relies on.
		/// </summary>
		public readonly ConcurrentQueue<string> Lines = new ConcurrentQueue<string>();

		public void Write(string component, ExecutionState value)
		{
			Lines.Enqueue(component + " " + value);
		}

		public void WriteException(Exception exception)
		{
			Lines.Enqueue(exception.Message);
		}
	}

	/// <summary>
	/// Joins one task to a TaskManager as a back end does: a StaticTaskFactory of a
	/// LazyTaskDescription, through an AggregatedTaskFactory, on background executers.
	/// </summary>
	internal sealed class Harness
	{
		public readonly SequentialJobExecuter TaskExecuter = new SequentialJobExecuter();
		public readonly SequentialJobExecuter EventExecuter = new SequentialJobExecuter();
		public readonly RecordingLogger Logger = new RecordingLogger();
		public readonly TaskManager TaskManager;
		/// <summary>
		/// Filled by the manager's event handler and drained by WaitFor; events that WaitFor skips
		/// are lost.
		/// </summary>
		private readonly BlockingCollection<ExecutionStateChangedEventArgs> _changes = new BlockingCollection<ExecutionStateChangedEventArgs>();

		public Harness(string taskId, Func<ITask> createTask)
		{
			var staticTaskFactory = new StaticTaskFactory(new Dictionary<string, TaskDescription> { { taskId, new LazyTaskDescription(createTask, () => TaskExecuter) } });
			TaskManager = new TaskManager(new AggregatedTaskFactory(staticTaskFactory), staticTaskFactory, Logger, EventExecuter);
			Manager.ExecutionStateChanged += (sender, args) => _changes.Add(args);
		}

		public ITaskManager Manager
		{
			get { return TaskManager; }
		}

		/// <summary>
		/// The states raised for the id, up to the given one.
		/// </summary>
		public ExecutionState[] WaitFor(string taskId, ExecutionState state)
		{
			var seen = new List<ExecutionState>();
			ExecutionStateChangedEventArgs change;
			// The 10-second limit applies to each event, not to the whole wait; events for other
			// ids are taken and dropped.
			while (_changes.TryTake(out change, TimeSpan.FromSeconds(10)))
			{
				if (change.TaskId != taskId) continue;
				seen.Add(change.NewState);
				if (change.NewState == state) return seen.ToArray();
			}
			// The message lists the states seen for the id, to show where the run stalled.
			throw new TimeoutException(taskId + " never became " + state + " after " + string.Join(", ", seen));
		}

		/// <summary>
		/// Returns once the executer has run every job added before.
		/// </summary>
		public static void Drain(IJobExecuter executer)
		{
			var drained = new ManualResetEventSlim();
			// This works because the executer runs its jobs in order, so Set runs only after every
			// earlier job; if it does not run within 10 s, the assertion fails.
			executer.Add(drained.Set);
			Assert.True(drained.Wait(TimeSpan.FromSeconds(10)));
		}
	}
}
