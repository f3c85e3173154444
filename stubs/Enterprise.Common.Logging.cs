// Stand-in for the maker's Enterprise.Common.Logging, which no registry serves: only the members
// that Enterprise.Scheduling calls.
using System;

namespace Enterprise.Common.Logging
{
	public interface IComponentLogger<T>
	{
		void Write(string component, T value);
		void WriteException(Exception exception);
	}

	public sealed class ConsoleComponentLogger<T> : IComponentLogger<T>
	{
		public void Write(string component, T value)
		{
			Console.WriteLine("[log] {0}: {1}", component, value);
		}

		public void WriteException(Exception exception)
		{
			Console.WriteLine("[log] {0}: {1}", exception.GetType().Name, exception.Message);
		}
	}
}
