/*
 * COUNT aggregate; typed results carry code 11, not the argument's.
 */
using System;

namespace Aggregates
{
	internal sealed class CountFunction : AggregateFunction
	{
		public CountFunction() : base(AggregateFunction.Count, 11)
		{
		}
	}
}
