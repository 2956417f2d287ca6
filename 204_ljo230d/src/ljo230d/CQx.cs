/*
 * Abstract named item with a primary name L(), a secondary name N(), an optional table Xf() and a
 * CQH binding. Subclasses override the virtual hooks.
 */
using System;

namespace ljo230d
{
	public abstract class CQx : CQt, CEr
	{
		private readonly string primaryName = null;

		private readonly string secondaryName = null;

		private CQH binding = null;

		public abstract bool Equals(string stn);

		protected CQx(string b, string c)
		{
			primaryName = b;
			secondaryName = c;
		}

		public virtual string L()
		{
			string result = primaryName;
			return result;
		}

		public virtual string N()
		{
			string result = secondaryName;
			return result;
		}

		public virtual Col Xf()
		{
			Col result = null;
			return result;
		}

		public string U()
		{
			Col col = Xf();
			string result;
			if (col != null)
			{
				result = col.U();
			}
			else
			{
				result = null;
			}

			return result;
		}

		/// <summary>
		/// Writes the table's d() and a dot, then L(), or N() when L() is null. For example, table
		/// "t" with L "a" gives "t.a", and no table with L null and N "x" gives "x". The dot is
		/// added only when the prefix is non-empty.
		/// </summary>
		public string V()
		{
			Imm imm = new Imm();
			Col col = Xf();
			if (col != null)
			{
				imm.OG(col.d());
			}

			if (imm.K() > 0)
			{
				imm.OG(".");
			}

			if (L() != null)
			{
				imm.OG(L());
			}
			else if (N() != null)
			{
				imm.OG(N());
			}

			string result = imm.ToString();
			return result;
		}

		public virtual CQt Xp()
		{
			CQt result = null;
			return result;
		}

		public virtual bool XC()
		{
			bool result = false;
			return result;
		}

		public virtual bool XE()
		{
			bool result = true;
			return result;
		}

		/// <summary>
		/// Falls back to CoH.J() when Xp() gives no expression.
		/// </summary>
		public virtual CoH o()
		{
			CQt cQt = Xp();
			CoH result;
			if (cQt != null)
			{
				result = cQt.Xy();
			}
			else
			{
				result = CoH.J();
			}

			return result;
		}

		public virtual CQt Xt()
		{
			CQt result = null;
			return result;
		}

		/// <summary>
		/// True only when both names are set and differ, for example L "total" with N "t". Equal
		/// names, or either name null, give false.
		/// </summary>
		public virtual bool XR()
		{
			bool flag = false;
			bool result;
			if (!(L() == null || N() == null))
			{
				if (L().Equals(N()))
				{
					flag = false;
				}
				else
				{
					flag = true;
				}
			}

			result = flag;
			return result;
		}

		public CQH B()
		{
			CQH result = binding;
			return result;
		}

		public void d(CQH b)
		{
			binding = b;
		}

		public void kp(CED b)
		{
			b.kC(this);
		}

		/// <summary>
		/// b must be a CQx, or the cast throws. Only the binding is copied.
		/// </summary>
		protected override void kk(CQt b)
		{
			CQx cQx = (CQx) b;
			binding = cQx.binding;
		}
	}
}
