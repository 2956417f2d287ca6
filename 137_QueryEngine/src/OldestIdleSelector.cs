/*
 * Picks the usable scheduler with the smallest non-negative GetLastSeen value, falling back to
 * index 0 if none qualifies. It then records that scheduler's GetCount as its new last-seen value.
 * If the count is negative, it schedules a retry for that scheduler and makes the choice again.
 */
using System;

namespace QueryEngine
{
	internal sealed class OldestIdleSelector : ConnectionSelector
	{
		public override RetryScheduler SelectConnection(RetryScheduler[] i, RetryScheduler j)
		{
			CountUsable(i);
			long num = long.MaxValue;
			int num2 = 0;
			for (int k = 0; k < i.Length; k++)
			{
				if (i[k].IsWaiting() || i[k].IsReady())
				{
					long num3 = i[k].GetLastSeen();
					if (num3 >= 0 && num3 < num)
					{
						num = num3;
						num2 = k;
					}
				}
			}
			RetryScheduler scheduler = i[num2];
			long num4 = scheduler.GetCount();
			if (num4 >= 0)
			{
				scheduler.SetLastSeen(num4);
				return scheduler;
			}
			try
			{
				scheduler.ScheduleNextRetry();
			}
			catch (Exception)
			{
			}
			return SelectConnection(i, null);
		}
	}
}
