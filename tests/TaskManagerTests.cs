/*
 * Checks the manager's run life cycle through Harness. A normal run raises Pending, Running and
 * Stopped and passes the start reason on. Abort drops a pending run and asks a running task to
 * stop. The monitor exposes the task only while it runs, and the task is disposed afterwards. A
 * failed creation throws a TaskException at once and leaves the task ready for a later run, while
 * a failing task ends Stopped and is logged. An unknown id is not supported, and Dispose aborts
 * what runs and then refuses operators. Each test drives one ProbeTask and reads the ordered
 * events with WaitFor.
 */
using System;
using Enterprise.Common.Scheduling;
using Xunit;
using static Enterprise.Scheduling.ExecutionState;

namespace Enterprise.Scheduling.Tests
{
	public class TaskManagerTests
	{
		[Fact]
		public void RunRaisesAndLogsPendingRunningStoppedAndPassesTheStartReason()
		{
			var task = new ProbeTask();
			// Releasing in advance makes Execute return as soon as it starts.
			task.Release.Set();
			var harness = new Harness("report", () => task);
			var taskOperator = harness.Manager.GetTaskOperator("report");

			taskOperator.Run(TaskStartReason.Manual);

			Assert.Equal(new[] { Pending, Running, Stopped }, harness.WaitFor("report", Stopped));
			// Draining ensures that every log job has run before the lines are compared.
			Harness.Drain(harness.EventExecuter);
			Assert.Equal(new[] { "report Pending", "report Running", "report Stopped" }, harness.Logger.Lines);
			Assert.Equal(TaskStartReason.Manual, task.StartReason);
			// The manager gives the same operator object for an id each time.
			Assert.Same(taskOperator, harness.Manager.GetTaskOperator("report"));
		}

		[Fact]
		public void AbortDropsAPendingTaskAndAsksARunningOneToStop()
		{
			var task = new ProbeTask();
			var harness = new Harness("backup", () => task);
			var taskOperator = harness.Manager.GetTaskOperator("backup");
			var busy = new System.Threading.ManualResetEventSlim();
			// This job occupies the task executer, so the run is still Pending when Abort is
			// called.
			harness.TaskExecuter.Add(() => busy.Wait());

			taskOperator.Run(TaskStartReason.Manual);
			taskOperator.Abort();
			busy.Set();
			Harness.Drain(harness.TaskExecuter);

			Assert.Equal(new[] { Pending, Stopped }, harness.WaitFor("backup", Stopped));
			Assert.Equal(0, task.Executions);
			Assert.Null(harness.Manager.GetTaskExecutionMonitor("backup").Task);
			// The task is disposed even though it never executed.
			Assert.True(task.Disposed);

			// A second run on the same operator works after the dropped one; this time Abort
			// arrives while the task is Running.
			taskOperator.Run(TaskStartReason.Manual);
			Assert.True(task.Started.Wait(TimeSpan.FromSeconds(10)));
			taskOperator.Abort();

			Assert.Equal(new[] { Pending, Running, Aborting, Stopped }, harness.WaitFor("backup", Stopped));
			Assert.True(task.AbortRequested);
		}

		[Fact]
		public void TheMonitorShowsTheLiveTaskOnlyDuringARunAndTheTaskIsDisposedAfterIt()
		{
			var task = new ProbeTask();
			var harness = new Harness("report", () => task);
			var monitor = harness.Manager.GetTaskExecutionMonitor("report");

			harness.Manager.GetTaskOperator("report").Run(TaskStartReason.Manual);
			Assert.True(task.Started.Wait(TimeSpan.FromSeconds(10)));
			Assert.Same(task, monitor.Task);
			task.Release.Set();
			harness.WaitFor("report", Stopped);

			Assert.Null(monitor.Task);
			Assert.True(task.Disposed);
		}

		[Fact]
		public void AFailedCreationIsThrownWithTheIdAndLeavesTheTaskStoppedForALaterRun()
		{
			var task = new ProbeTask();
			task.Release.Set();
			// The creator reads this captured flag on each run, so clearing it lets the second
			// creation succeed.
			var creationFails = true;
			var harness = new Harness("import", () =>
			{
				if (creationFails) throw new InvalidOperationException("offline");
				return task;
			});
			var taskOperator = harness.Manager.GetTaskOperator("import");

			// The creation failure reaches the caller from Run itself, wrapped with the task id.
			var exception = Assert.Throws<TaskException>(() => taskOperator.Run(TaskStartReason.Manual));

			Assert.Equal("import", exception.TaskId);
			Assert.IsType<InvalidOperationException>(exception.InnerException);
			Assert.Equal(Stopped, taskOperator.ExecutionState);
			Assert.Equal(new[] { Pending, Stopped }, harness.WaitFor("import", Stopped));
			creationFails = false;
			taskOperator.Run(TaskStartReason.Manual);
			Assert.Equal(new[] { Pending, Running, Stopped }, harness.WaitFor("import", Stopped));
			Assert.Equal(1, task.Executions);
		}

		[Fact]
		public void AFailingTaskEndsStoppedAndIsLogged()
		{
			var task = new ProbeTask { Failure = new InvalidOperationException("disk full") };
			task.Release.Set();
			var harness = new Harness("backup", () => task);

			harness.Manager.GetTaskOperator("backup").Run(TaskStartReason.Manual);

			Assert.Equal(new[] { Pending, Running, Stopped }, harness.WaitFor("backup", Stopped));
			// RecordingLogger stores only the exception's message.
			Assert.Contains("disk full", harness.Logger.Lines);
		}

		[Fact]
		public void AnIdThatNoFactorySupportsIsNotSupported()
		{
			var harness = new Harness("report", () => new ProbeTask());

			// "cleanup" is in no factory, so the wrapped cause is a NotSupportedException.
			var exception = Assert.Throws<TaskException>(() => harness.Manager.GetTaskOperator("cleanup").Run(TaskStartReason.Manual));

			Assert.IsType<NotSupportedException>(exception.InnerException);
		}

		[Fact]
		public void DisposeAbortsWhatRunsAndThenRefusesOperators()
		{
			var task = new ProbeTask();
			var harness = new Harness("backup", () => task);
			harness.Manager.GetTaskOperator("backup").Run(TaskStartReason.Manual);
			Assert.True(task.Started.Wait(TimeSpan.FromSeconds(10)));

			// Disposing while the task runs raises Aborting and calls TryAbort; afterwards, asking
			// for an operator throws ObjectDisposedException.
			harness.TaskManager.Dispose();

			Assert.Equal(new[] { Pending, Running, Aborting, Stopped }, harness.WaitFor("backup", Stopped));
			Assert.True(task.AbortRequested);
			Assert.Throws<ObjectDisposedException>(() => harness.Manager.GetTaskOperator("backup"));
		}
	}
}
