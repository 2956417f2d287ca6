/*
 * Turns the first row after FW into a column map and sets that map on every row. Each header value
 * becomes a column name, numbered from 1 because ordinal 0 holds rows@next. List values add one
 * column per item, and empty ones take their name from j. BH and BI report whether the current row
 * was the header. FH pushes a dummy row while pushDummy is still set.
 */
using System;
using rxo220u;

namespace rxo220u
{
	internal class SXp : SXA
	{
		public override void FW(cef context)
		{
			this.hasHeader = pO.QH(context.kc("header"), false);
			this.pushDummy = pO.QH(context.kc("transform:pushdummy"), false);
			this.columns = new cut();
			this.nameCounts = new cut();
			this.s = false;
			this.respectCase = pO.QH(context.kc("transform:respectcase"), false);
		}

		public override void FI(cOA row)
		{
			bool flag = this.columns.G() == 0;
			if (flag)
			{
				this.isHeaderRow = true;
				int i = 0;
				this.columns.E("rows@next", i++);
				foreach (object obj in row.FN())
				{
					object obj2 = obj;
					bool flag2 = obj2 is string;
					if (flag2)
					{
						// String header values pass through pO.FB and then pO.Fq before the empty
						// check.
						obj2 = pO.Fq(pO.FB((string)obj2));
					}
					bool flag3 = obj2 == null || (obj2 is string && ((string)obj2).Length == 0);
					if (flag3)
					{
						this.AddColumn(this.j(i), i++);
					}
					else
					{
						bool flag4 = obj2 is cup;
						if (flag4)
						{
							foreach (object item in ((cup)obj2))
							{
								this.AddColumn((string)item, i++);
							}
						}
						else
						{
							this.AddColumn((string)obj2, i++);
						}
					}
				}
			}
			else
			{
				this.isHeaderRow = false;
				// Any row after the header clears pushDummy, so FH pushes its dummy row only while
				// FI has seen nothing but the header.
				this.pushDummy = false;
			}
			bool flag5 = this.columns.G() <= row.FN().Count && this.s;
			if (flag5)
			{
				// The loop runs through the row's value count inclusive and names each extra
				// ordinal by Y.
				for (int i = this.columns.G(); i <= row.FN().Count; i++)
				{
					this.AddColumn(this.Y(i), i);
				}
			}
			row.Mr(this.columns);
		}

		protected internal virtual string Y(int index)
		{
			string result = null;
			return result;
		}

		private void AddColumn(string name, int ordinal)
		{
			bool flag = !this.respectCase;
			if (flag)
			{
				name = name.ToLower();
			}
			// Repeats are counted without regard to case, and generated names are counted too.
			// Headers id, id, id become id, id1, id2, and a later header id1 then becomes id12.
			bool flag2 = this.nameCounts.ContainsKey(name.ToLower());
			if (flag2)
			{
				int num = (int)this.nameCounts.U(name.ToLower());
				string text = this.NumberedName(name, num);
				this.columns.E(text, ordinal);
				this.nameCounts.E(name.ToLower(), num + 1);
				this.nameCounts.E(text.ToLower(), num + 1);
			}
			else
			{
				this.columns.E(name, ordinal);
				this.nameCounts.E(name.ToLower(), 1);
			}
		}

		private string NumberedName(string name, int number)
		{
			string result = name + number;
			return result;
		}

		protected internal virtual string j(int index)
		{
			// With this default, empty header cells become "", 1, 2 and so on through AddColumn.
			string result = "";
			return result;
		}

		public override bool BD()
		{
			bool result = this.hasHeader;
			return result;
		}

		public override bool BH()
		{
			bool result = this.isHeaderRow;
			return result;
		}

		public override bool BI()
		{
			bool result = this.isHeaderRow;
			return result;
		}

		public override void FH(cef context)
		{
			bool flag = this.pushDummy;
			if (flag)
			{
				cup cup = new cup();
				for (int i = 0; i < this.columns.Count; i++)
				{
					cup.Add("a");
				}
				context.Jg().Mv(cup);
			}
		}

		protected internal bool s;

		private bool hasHeader;

		private bool pushDummy;

		private bool isHeaderRow;

		private cut columns;

		private cut nameCounts;

		private bool respectCase;
	}
}
