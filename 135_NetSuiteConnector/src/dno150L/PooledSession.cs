/*
 * One pooled session's id, lowercased user, account id, expiry in ticks and in-use flag.
 */
namespace dno150L
{
	internal sealed class PooledSession
	{
		public string A;

		public string q;

		public string I;

		public long r;

		public bool d;

		public PooledSession(string sessionId, string user, string accountId, int expires, bool inUse)
		{
			this.A = sessionId;
			q = user.ToLower();
			I = accountId;
			r = expires;
			d = inUse;
		}
	}
}
