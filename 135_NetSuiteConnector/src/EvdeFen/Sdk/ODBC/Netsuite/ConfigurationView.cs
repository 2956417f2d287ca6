/*
 * Looks up concurrency limit settings and caches one result per key, built from two connection
 * values plus an optional value read from i. On a cache miss, n takes a static lock, checks the
 * cache again, and calls d with this as the callback. GT then fills the shared limits field before
 * it is stored under the key.
 */
using System;
using System.Data.Common;
using EvdeFen.Sdk.ODBC;


namespace EvdeFen.Sdk.ODBC.Netsuite
{
	internal class ConfigurationView : qmf, Aey
	{
		private qmh limits = new qmh();
		private qqX keyBuilder = new qqX();
		private static object syncRoot = new object();
		private static hXJ<string, qmh> cache = new hXJ<string, qmh>();

		public qmh n(hKf h, qeR i)
		{
			N = (uo)h.jU("connection");

			// The builder is an instance field reused across calls, so it is reset before each key
			// is built.
			keyBuilder.l(0);

			string all = qmq.s(N);


			string acid = i.jQ("");

			keyBuilder.yi(N.oG(qyP.T)).yi("|");

			if (!wn.sT(N.oG(qyP.dkt)))
			{
				keyBuilder.yi(N.oG(qyP.dkt));
			}
			else
			{
				keyBuilder.yi("YOUR_APPLICATION_ID");
			}
			keyBuilder.yi("|").yi(all);

			if (!wn.sT(acid))
			{
				keyBuilder.yi("|").yi(acid);
			}

			string cacheKey = keyBuilder.ToString();

			if (!cache.ContainsKey(cacheKey))
			{
				bool lockTaken = false;
				try
				{
					System.Threading.Monitor.Enter(syncRoot, ref lockTaken);
					if (!cache.ContainsKey(cacheKey)) {
						try
						{
							d(new qyh(), h, i, this);
							//cache it
							cache.H(cacheKey, limits);
						}
						catch (Exception e)
						{
							// A role-permission failure is still cached, marked BadRole, so later
							// calls with this key skip the request; any other exception stores
							// nothing.
							if (wn.gC(e).Contains("Your role does not give you permission"))
							{
								limits.M = "BadRole";
								cache.H(cacheKey, limits);

							}
						}
					}
				}
				finally
				{
					if (lockTaken)
					{
						System.Threading.Monitor.Exit(syncRoot);
					}
				}
			}
			return cache.M(cacheKey);

		}
		public void GT(qeR h)
		{
			// -1 is the fallback value handed to wn.s for the concurrency limit.
			limits.X = wn.s(h.jQ("integrationconcurrencylimit"), -1);
			limits.M = h.jQ("limittype");
		}
	}
}
