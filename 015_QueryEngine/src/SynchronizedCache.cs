/*
 * Maps string ids to closeable handles, with every access guarded by one private lock. ClearEvents
 * closes each handle under that lock, logs any close exception at level 4 when a logger exists,
 * and then empties the map even if some closes failed.
 */
using System;

namespace QueryEngine
{
	// 識別子ごとのハンドルを保持するスレッドセーフなレジストリです。
	class SynchronizedCache : IEventRegistry
	{
		public SynchronizedCache(IErrorLogger driver)
		{
			input = new AliasMap<string, ICloseable>();
			this.driver = driver;
		}

		public void RegisterEvent(string id, ICloseable handle)
		{
			lock (crt)
			{
				input.j(id, handle);
			}
		}

		public ICloseable GetEvent(string id)
		{
			ICloseable result;
			lock (crt)
			{
				// An unknown id yields null.
				if (input.ContainsKey(id))
				{
					result = input.U(id);
				}
				else
				{
					result = null;
				}
			}

			return result;
		}

		public void RemoveEvent(string id)
		{
			lock (crt)
			{
				input.k(id);
			}
		}

		public void ClearEvents()
		{
			lock (crt)
			{
				IValueHolder iter = input.q();
				while (iter.YK())
				{
					ICloseable con = input.U((string)iter.Yg());
					try
					{
						con.Close();
					}
					catch (System.Exception e)
					{
						if (driver != null)
						{
							driver.LogText(4, "", CryptoException.e(e));
						}
					}
				}
				input.Clear();
			}
		}

		private AliasMap<string, ICloseable> input;
		private IErrorLogger driver;

		private readonly object crt = new object();
	}

}
