/*
 * Checks the remote contract against a real manager: a remote operator runs, watches and aborts a
 * progress-reporting task, and the progress is null both for a task that has never run and for a
 * live task that reports none.
 */
using System;
using Enterprise.Scheduling.Remote;
using Xunit;
using static Enterprise.Scheduling.ExecutionState;

namespace Enterprise.Scheduling.Tests
{
	public class RemoteTests
	{
		[Fact]
		public void ARemoteOperatorRunsWatchesAndAbortsATask()
		{
			var task = new ReportingProbeTask();
			var harness = new Harness("backup", () => task);
			var remoteOperator = new RemoteTaskOperator("backup", new RemoteTaskManager(harness.Manager));

			remoteOperator.Run();
			Assert.True(task.Started.Wait(TimeSpan.FromSeconds(10)));
			// Read while Execute blocks on Release, so the state is Running and the live task
			// reports "halfway".
			var running = remoteOperator.GetState();
			remoteOperator.Abort();

			Assert.Equal(Running, running.ExecutionState);
			Assert.Equal("halfway", running.Progress);
			Assert.Equal(new[] { Pending, Running, Aborting, Stopped }, harness.WaitFor("backup", Stopped));
			Assert.True(task.AbortRequested);
			Assert.Equal(Stopped, remoteOperator.GetState().ExecutionState);
		}

		[Fact]
		public void TheProgressIsNullWithoutALiveProgressReporter()
		{
			var reportingHarness = new Harness("backup", () => new ReportingProbeTask());
			var plainTask = new ProbeTask();
			var plainHarness = new Harness("report", () => plainTask);
			plainHarness.Manager.GetTaskOperator("report").Run(Common.Scheduling.TaskStartReason.Manual);
			Assert.True(plainTask.Started.Wait(TimeSpan.FromSeconds(10)));

			// The reporting harness never ran, so its monitor holds no task; the plain task is
			// live but is not a progress reporter.
			Assert.Null(new RemoteTaskManager(reportingHarness.Manager).GetTaskState("backup").Progress);
			Assert.Null(new RemoteTaskManager(plainHarness.Manager).GetTaskState("report").Progress);
			// Lets Execute return so that the background executer is not left blocked.
			plainTask.Release.Set();
		}
	}
}
