using System;

namespace dlo150T
{
	/// <summary>
	/// Represents the various ExtendedContactRelation types.
	/// </summary>
	internal sealed class SZa
	{
		public static readonly SZa U = new SZa("assistant");
		public static readonly SZa P = new SZa("brother");
		public static readonly SZa g = new SZa("child");
		public static readonly SZa Y = new SZa("domestic-partner");
		public static readonly SZa F = new SZa("father");
		public static readonly SZa a = new SZa("friend");
		public static readonly SZa k = new SZa("manager");
		public static readonly SZa v = new SZa("mother");
		public static readonly SZa M = new SZa("parent");
		public static readonly SZa q = new SZa("partner");
		public static readonly SZa i = new SZa("referred-by");
		public static readonly SZa c = new SZa("relative");
		public static readonly SZa W = new SZa("sister");
		public static readonly SZa R = new SZa("spouse");

		private string typeName;
		private bool isCustom = false;

		private SZa(string typeName)
		{
			this.typeName = typeName;
		}

		private SZa(string typeName, bool isCustom)
		{
			this.typeName = typeName;
			this.isCustom = isCustom;
		}

		/// <summary>
		/// Returns the type of the relation.
		/// </summary>
		/// <returns></returns>
		public string m()
		{
			return typeName;
		}

		/// <summary>
		/// Returns true if the type of the relation is a custom type.
		/// </summary>
		/// <returns></returns>
		public bool N()
		{
			return this.isCustom;
		}

		/// <summary>
		/// Converts a string into a ExtendedContactRelation.
		/// </summary>
		/// <param name="type"></param>
		/// <returns></returns>
		public static SZa t(string type)
		{
			string lowerType = type.ToLower();

			// m() and w() return the same name here, so each check is a single case-insensitive
			// name comparison.
			if (U.m().ToLower().Equals(lowerType) || U.w().ToLower().Equals(lowerType))
			{
				return U;
			}
			else if (P.m().ToLower().Equals(lowerType) || P.w().ToLower().Equals(lowerType))
			{
				return P;
			}
			else if (g.m().ToLower().Equals(lowerType) || g.w().ToLower().Equals(lowerType))
			{
				return g;
			}
			else if (Y.m().ToLower().Equals(lowerType) || Y.w().ToLower().Equals(lowerType))
			{
				return Y;
			}
			else if (F.m().ToLower().Equals(lowerType) || F.w().ToLower().Equals(lowerType))
			{
				return F;
			}
			else if (a.m().ToLower().Equals(lowerType) || a.w().ToLower().Equals(lowerType))
			{
				return a;
			}
			else if (k.m().ToLower().Equals(lowerType) || k.w().ToLower().Equals(lowerType))
			{
				return k;
			}
			else if (v.m().ToLower().Equals(lowerType) || v.w().ToLower().Equals(lowerType))
			{
				return v;
			}
			else if (M.m().ToLower().Equals(lowerType) || M.w().ToLower().Equals(lowerType))
			{
				return M;
			}
			else if (q.m().ToLower().Equals(lowerType) || q.w().ToLower().Equals(lowerType))
			{
				return q;
			}
			else if (i.m().ToLower().Equals(lowerType) || i.w().ToLower().Equals(lowerType))
			{
				return i;
			}
			else if (c.m().ToLower().Equals(lowerType) || c.w().ToLower().Equals(lowerType))
			{
				return c;
			}
			else if (W.m().ToLower().Equals(lowerType) || W.w().ToLower().Equals(lowerType))
			{
				return W;
			}
			else if (R.m().ToLower().Equals(lowerType) || R.w().ToLower().Equals(lowerType))
			{
				return R;
			}
			else
			{
				return new SZa(type, true);
			}
		}

		/// <summary>
		/// Returns the name of the custom type. 
		/// </summary>
		/// <returns></returns>
		public string w()
		{
			return typeName;
		}
	}
}
