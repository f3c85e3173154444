// Stand-in for the maker's Enterprise.Common library, which no registry serves: only the members
// that Enterprise.Scheduling calls.
using System;

namespace Enterprise.Common
{
	public static class Guard
	{
		public static T GetNotNull<T>(T value, Func<Exception> createException) where T : class
		{
			if (value == null) throw createException();
			return value;
		}

		public static void CheckTrue(bool condition, Func<Exception> createException)
		{
			if (!condition) throw createException();
		}
	}

	public static class Actions
	{
		public static void DoNothing()
		{
		}
	}

	public static class ObjectExtensions
	{
		public static void DisposeIfDisposable(this object value)
		{
			var disposable = value as IDisposable;
			if (disposable != null) disposable.Dispose();
		}
	}

	public class InvalidEnumValueException : Exception
	{
		public InvalidEnumValueException(Enum value)
			: base(string.Format("Invalid {0} value: {1}.", value.GetType().Name, value))
		{
		}
	}
}
