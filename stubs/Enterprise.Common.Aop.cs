// Stand-in for the maker's Enterprise.Common.Aop, which no registry serves: plain marker
// attributes, nothing weaves them.
using System;

namespace Enterprise.Common.Aop
{
	[AttributeUsage(AttributeTargets.Parameter)]
	public sealed class NotEmptyAttribute : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.ReturnValue)]
	public sealed class NullIsOkAttribute : Attribute
	{
	}
}
