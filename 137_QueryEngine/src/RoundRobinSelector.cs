/*
 * Starts just after j in the array, or at index 0 when j is null or absent, and steps cyclically
 * to the next waiting or ready scheduler. Because CountUsable requires at least one usable
 * scheduler, the loop always ends.
 */
namespace QueryEngine
{
	internal sealed class RoundRobinSelector : ConnectionSelector
	{
		public override RetryScheduler SelectConnection(RetryScheduler[] i, RetryScheduler j)
		{
			CountUsable(i);
			int num = -1;
			for (int k = 0; k < i.Length; k++)
			{
				if (i[k] == j)
				{
					num = k;
				}
			}
			RetryScheduler candidate;
			do
			{
				num = ++num % i.Length;
				candidate = i[num];
			}
			while (!candidate.IsWaiting() && !candidate.IsReady());
			return candidate;
		}
	}
}
