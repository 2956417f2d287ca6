/*
 * Base class for strategies that pick one RetryScheduler from a list. CountUsable first resets
 * schedulers whose retry time has passed, then counts those that are waiting or ready, and throws
 * when there are none. FilterUsable returns just those. SetException supplies the error thrown in
 * that case.
 */
using System;

namespace QueryEngine
{
	internal abstract class ConnectionSelector
	{
		protected internal Exception LastException;

		public abstract RetryScheduler SelectConnection(RetryScheduler[] i, RetryScheduler j);

		public void SetException(Exception exception)
		{
			LastException = exception;
		}

		protected internal ItemList<RetryScheduler> FilterUsable(RetryScheduler[] i)
		{
			int num = CountUsable(i);
			ItemList<RetryScheduler> usable = new ItemList<RetryScheduler>(num);
			for (int j = 0; j < i.Length; j++)
			{
				if (i[j].IsWaiting() || i[j].IsReady())
				{
					usable.Add(i[j]);
				}
			}
			return usable;
		}

		protected internal int CountUsable(RetryScheduler[] i)
		{
			int num = 0;
			for (int j = 0; j < i.Length; j++)
			{
				if (i[j].IsRetrying() && RetryScheduler.GetUnixSeconds() > i[j].GetNextRetryTime())
				{
					i[j].Reset();
				}
				if (i[j].IsWaiting() || i[j].IsReady())
				{
					num++;
				}
			}
			if (num == 0)
			{
				if (LastException != null)
				{
					throw LastException;
				}
				// Without a recorded exception, a ServerUnavailableException with no inner cause
				// is thrown.
				throw new ServerUnavailableException((Exception)null);
			}
			return num;
		}
	}
}
