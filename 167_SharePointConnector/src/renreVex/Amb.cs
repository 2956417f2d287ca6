namespace renreVex
{
	using System.Collections;
	using System.Threading;

	internal sealed class Amb
	{
		private Hashtable entries;

		private object syncRoot;

		private int maxEntries;

		public Amb()
		{
			this.entries = new Hashtable();
			this.syncRoot = new object();
			this.maxEntries = 200;
		}

		public void U(AmK a)
		{
			bool flag = false;
			try
			{
				Monitor.Enter(this.syncRoot, ref flag);
				All.e(this.entries, a.G(), a);
				if (All.v(this.entries) > this.maxEntries)
				{
					this.T();
				}
			}
			finally
			{
				if (flag)
				{
					Monitor.Exit(this.syncRoot);
				}
			}
		}

		public AmK h(byte[] a)
		{
			AmK item;
			bool flag = false;
			try
			{
				Monitor.Enter(this.syncRoot, ref flag);
				string str = AmK.b(a);
				item = (AmK)All.T(this.entries, str);
				if (item != null && !item.a())
				{
					All.e(this.entries, str, null);
					item = null;
				}
			}
			finally
			{
				if (flag)
				{
					Monitor.Exit(this.syncRoot);
				}
			}
			return item;
		}

		/// <summary>
		/// One pass records the keys of invalid entries and tracks the entry with the earliest
		/// stamp. After the loop, that oldest entry's key is set to null even if it is still valid,
		/// then each recorded expired key is set to null. So with 201 entries and none expired,
		/// only the oldest is dropped.
		/// </summary>
		private void T()
		{
			string key;
			AmK oldest = null;
			System.Collections.IEnumerator keys = All.T(this.entries);
			AQx expired = new AQx();
			while (keys.MoveNext())
			{
				key = (string)keys.Current;
				AmK amK = (AmK)All.T(this.entries, key);
				if (amK != null)
				{
					if (!amK.a())
					{
						expired.Add(key);
					}
					if (amK.I(oldest))
					{
						oldest = amK;
					}
				}
			}

			if (oldest != null)
			{
				All.e(this.entries, oldest.G(), null);
			}
			for (int i = 0; i < expired.T(); i++)
			{
				All.e(this.entries, (string)expired.J(i), null);
			}
		}
	}
}
