using System;
using System.Collections.Generic;
using System.Web;

namespace rxo220B
{
	internal class fGf
	{
		private Ron entries = new Ron();

		public void h()
		{
			this.entries.Clear();
		}

		public void q(fbi.rK key)
		{
			this.entries.Remove(key);
		}

		public void I(fbi.rK key, fbk dependency)
		{
			if (key == null)
			{
				return;
			}
			lxi<fbk> list;
			if (!this.entries.ContainsKey(key))
			{
				list = (lxi<fbk>)new List<fbk>();
				this.entries.S(key, list);
			}
			else
			{
				list = (lxi<fbk>)this.entries.D(key);
			}
			// Entries equal by Equals are skipped, so each list holds distinct dependencies.
			for (int i = 0; i < list.get_Count(); i++)
			{
				fbk existing = list.get_Item(i);
				if (existing.Equals(dependency))
				{
					return;
				}
			}
			list.Add(dependency);
		}

		public lxi<fbi.rK> h(int sheetIndex, int row, int column)
		{
			// Returns null when nothing is stored but an empty list when nothing matches. A key is
			// added once for each matching fbk, so it can appear more than once.
			if (this.entries.k() == 0)
			{
				return null;
			}
			lxi<fbi.rK> result = (lxi<fbi.rK>)new List<fbi.rK>();
			Rox enumerator = this.entries.C();
			while (enumerator.Zi())
			{
				fbi.rK key = (fbi.rK)enumerator.dZ();
				lxi<fbk> list = (lxi<fbk>)this.entries.D(key);
				Rou<fbk> items = list.t();
				try
				{
					while (items.MoveNext())
					{
						fbk item = items.get_Current();
						if (item.k(sheetIndex, row, column))
						{
							result.Add(key);
						}
					}
				}
				finally
				{
					if (items != null)
					{
						((IDisposable)items).Dispose();
					}
				}
			}
			return result;
		}

		public Ron v()
		{
			return this.entries;
		}
	}
}
