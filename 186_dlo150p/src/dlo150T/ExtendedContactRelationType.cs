/*
 * Maps relation names to fourteen shared, predefined instances, and falls back to a fresh custom
 * instance for any other name. The static t parses a name by lowercasing it and testing each
 * predefined instance in turn, returning the first match. Both m and w return the same stored
 * name, so a custom instance and a predefined one differ only in the flag that N reports. The
 * create command in SZh.cs calls t to turn each "relationtype#n" input into a type.
 */
using System;

namespace dlo150T
{
	/// <summary>
	/// Represents the various ExtendedContactRelation types.
	/// </summary>
	internal sealed class ExtendedContactRelationType
	{
		/// <summary>
		/// Every predefined instance uses the one-argument constructor, so its custom flag stays
		/// false and its name is stored in lowercase, exactly as written here.
		/// </summary>
		public static readonly ExtendedContactRelationType U = new ExtendedContactRelationType("assistant");
		public static readonly ExtendedContactRelationType P = new ExtendedContactRelationType("brother");
		public static readonly ExtendedContactRelationType g = new ExtendedContactRelationType("child");
		public static readonly ExtendedContactRelationType Y = new ExtendedContactRelationType("domestic-partner");
		public static readonly ExtendedContactRelationType F = new ExtendedContactRelationType("father");
		public static readonly ExtendedContactRelationType a = new ExtendedContactRelationType("friend");
		public static readonly ExtendedContactRelationType k = new ExtendedContactRelationType("manager");
		public static readonly ExtendedContactRelationType v = new ExtendedContactRelationType("mother");
		public static readonly ExtendedContactRelationType M = new ExtendedContactRelationType("parent");
		public static readonly ExtendedContactRelationType q = new ExtendedContactRelationType("partner");
		public static readonly ExtendedContactRelationType i = new ExtendedContactRelationType("referred-by");
		public static readonly ExtendedContactRelationType c = new ExtendedContactRelationType("relative");
		public static readonly ExtendedContactRelationType W = new ExtendedContactRelationType("sister");
		public static readonly ExtendedContactRelationType R = new ExtendedContactRelationType("spouse");

		/// <summary>
		/// Set once by a private constructor and never changed afterwards; t keeps the caller's
		/// casing for custom names.
		/// </summary>
		private string typeName;
		private bool isCustom = false;

		private ExtendedContactRelationType(string typeName)
		{
			this.typeName = typeName;
		}

		private ExtendedContactRelationType(string typeName, bool isCustom)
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
			// This returns the same field as w, so t's two comparisons per instance always give
			// the same answer.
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
		public static ExtendedContactRelationType t(string type)
		{
			// A null type throws NullReferenceException here. Because matching works on the
			// lowercased form, "SPOUSE", "Spouse" and "spouse" all resolve to R.
			string lowerType = type.ToLower();

			// The checks run in declaration order and stop at the first hit. For example,
			// "Domestic-Partner" lowercases to "domestic-partner" and matches Y, while
			// "domesticpartner" matches nothing and becomes custom.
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
				// Unknown names are not cached, so two calls with "cousin" return two distinct
				// objects. Each keeps the original text, such as "Cousin", and N() returns true
				// for it.
				return new ExtendedContactRelationType(type, true);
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
