/*
 * SELECT statement with a settable schema in K. When a table is named and the select list has
 * exactly one Uy item, that item's a is kept in l; N() reports whether l is non-empty.
 */
using System;

namespace djo160V
{
	internal sealed class jsL : sQ, jsF
	{
		public string K;

		public string l;

		public jsL(sV parser) : base(parser)
		{
			this.K = null;
			if (this.bbs != null)
			{
				if (this.bbr.c() == 1 && (object)this.bbr.l(0) is Uy)
				{
					this.l = ((Uy)this.bbr.l(0)).a;
				}
			}
		}

		public string Xf()
		{
			return this.K;
		}

		public void XX(string schema)
		{
			this.K = schema;
		}

		public bool XX()
		{
			bool flag;
			if (jZC.d(this.bbs))
			{
				flag = false;
			}
			else
			{
				flag = true;
			}
			return flag;
		}

		public bool N()
		{
			bool flag;
			if (this.l == null || this.l.Equals(""))
			{
				flag = false;
			}
			else
			{
				flag = true;
			}
			return flag;
		}
	}
}
