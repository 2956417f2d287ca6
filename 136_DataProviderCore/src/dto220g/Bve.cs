/*
 * Keeps one Bve per connection string in a static registry; each Bve holds its own
 * string-to-string map, which mi reads.
 */
using System;

namespace dto220g
{
	internal sealed class Bve : Xv
	{
		private static Object syncRoot = new Object();
		private static aIq<string, Bve> instances = new aIq<string, Bve>();
		private aIq<string, string> values = new aIq<string, string>();
		public static Bve getInstance(string connStr)
		{
			Bve result;
			if (instances.ContainsKey(connStr))
			{
				result = instances.t(connStr);
			}
			else
			{
				bool lockTaken = false;
				try
				{
					System.Threading.Monitor.Enter(syncRoot, ref lockTaken);
					// The check is repeated under syncRoot because another thread may have added
					// connStr after the unlocked check. Without it, a second Bve could be created
					// for the same string.
					if (instances.ContainsKey(connStr))
					{
						result = instances.t(connStr);
					}
					else
					{
						Bve newInstance = new Bve();
						instances.BT(connStr, newInstance);
						result = newInstance;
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
			return result;
		}

		public bool mu(string key)
		{
			bool result = true;
			return result;
		}

		public string mi(string key)
		{
			string result;
			// An absent key gives null.
			if (this.values.ContainsKey(key))
			{
				result = values.t(key);
			}
			else
			{
				result = null;
			}
			return result;
		}

		public void lK(string key, int value)
		{
		}

		public void lS(string key, string value)
		{
			values.BT(key, value);
		}

		public void my(string key)
		{
		}
	}
}
