/*
 * Groups a running sequence of entries into GFG runs. Each call to mP or Yf uses the next index,
 * and a new group starts whenever the key differs from the last group's key; the previous group is
 * closed at that index. YY turns the groups into one 0/1 value per index, which Yc and YP read
 * afterwards.
 */
using System;
using System.CodeDom.Compiler;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace owo220a
{
	internal sealed class GFV : YY
	{
		public GFV(dG connection)
		{
			this.connection = connection;
			this.groups = new XEA<GFG>();
		}

		public void Yf(XjI key)
		{
			this.mP(key, null);
		}

		/// <summary>
		/// For keys A, A, B, the first group starts at 0 and is closed at 2 when B arrives. B's
		/// group starts at 2, and count ends at 3.
		/// </summary>
		public void mP(XjI key, XsG item)
		{
			GFG group = null;
			if (this.groups.WQ() > 0)
			{
				group = this.groups.nu(this.groups.WQ() - 1);
			}
			if (group == null)
			{
				group = new GFG(this.count, key, this, this.connection);
				this.groups.Add(group);
			}
			else if (!key.Equals(group.h()))
			{
				group.y(this.count);
				group = new GFG(this.count, key, this, this.connection);
				this.groups.Add(group);
			}
			if (item != null)
			{
				group.C(item);
			}
			this.count++;
		}

		public void Ym()
		{
			this.groups.Clear();
			this.count = 0;
			this.groups = new XEA<GFG>();
		}

		public int[] YY()
		{
			this.results = new int[this.count];
			int i = 0;
			while (i < this.groups.WQ())
			{
				GFG group = this.groups.nu(i);
				// mP never closes the last group, so its end is set to count here.
				if (i + 1 == this.groups.WQ())
				{
					group.y(this.count);
				}
				int succeeded = group.D();
				int[] range = group.a();
				int offset = 0;
				int j = range[0];
				// Within each range, the first D() positions get 1 and the rest get 0.
				while (j < this.count && j < range[1])
				{
					if (offset < succeeded)
					{
						this.results[j] = 1;
					}
					else
					{
						this.results[j] = 0;
					}
					offset++;
					j++;
				}
				i++;
			}
			return this.results;
		}

		public int Yc(int index)
		{
			if (this.results != null)
			{
				return this.results[index];
			}
			return 0;
		}

		public Exception YP(int index)
		{
			int i = 0;
			while (i < this.groups.WQ())
			{
				GFG group = this.groups.nu(i);
				int[] range = group.a();
				if (index >= range[0] && index < range[1])
				{
					return group.e();
				}
				i++;
			}
			return null;
		}

		public int YX()
		{
			return this.count;
		}

		public GTB j()
		{
			return this.tracker;
		}

		public void b(GTB value)
		{
			this.tracker = value;
		}

		private dG connection;

		private int count;

		private XEA<GFG> groups;

		private GTB tracker;

		private int[] results = null;
	}
}
