// Stand-in for the maker's Enterprise.Common.Threading, which no registry serves: only the
// members that Enterprise.Scheduling calls.
using System;
using System.Collections.Concurrent;
using System.Threading;

namespace Enterprise.Common.Threading
{
	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface)]
	public sealed class ConcurrentAttribute : Attribute
	{
	}

	public interface IJobExecuter
	{
		void Add(Action job);
	}

	/// <summary>
	/// Runs the jobs added one at a time, in order, on a background thread of its own; a job that
	/// throws does not stop the jobs after it.
	/// </summary>
	public sealed class SequentialJobExecuter : IJobExecuter
	{
		private readonly BlockingCollection<Action> _jobs = new BlockingCollection<Action>();

		public SequentialJobExecuter()
		{
			new Thread(RunJobs) { IsBackground = true }.Start();
		}

		public void Add(Action job)
		{
			_jobs.Add(job);
		}

		private void RunJobs()
		{
			foreach (var job in _jobs.GetConsumingEnumerable())
			{
				try
				{
					job();
				}
				catch (Exception)
				{
					// The job's owner has logged its failure already.
				}
			}
		}
	}

	/// <summary>
	/// Lets one thread at a time in until the IDisposable that Guard returns is disposed.
	/// </summary>
	public sealed class ConcurrenceGuard
	{
		private readonly SemaphoreSlim _semaphore = new SemaphoreSlim(1, 1);

		public IDisposable Guard()
		{
			_semaphore.Wait();
			return new Releaser(_semaphore);
		}

		private sealed class Releaser : IDisposable
		{
			private readonly SemaphoreSlim _semaphore;

			public Releaser(SemaphoreSlim semaphore)
			{
				_semaphore = semaphore;
			}

			public void Dispose()
			{
				_semaphore.Release();
			}
		}
	}
}
