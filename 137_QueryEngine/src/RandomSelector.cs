/*
 * Chooses uniformly among the waiting or ready schedulers. FilterUsable throws when there are
 * none, so Next never receives zero.
 */
using System;

namespace QueryEngine
{
	internal sealed class RandomSelector : ConnectionSelector
	{
		private static Random random = new Random();

		public override RetryScheduler SelectConnection(RetryScheduler[] i, RetryScheduler j)
		{
			ItemList<RetryScheduler> usable = FilterUsable(i);
			int index = random.Next(usable.CountItems());
			return usable.GetAt(index);
		}
	}
}
