using System;

namespace dlo150T
{
	/// <summary>
	/// Represents the various ExtendedContactWebsite types.
	/// </summary>
	internal sealed class ExtendedContactWebsiteType
	{
		/// <summary>
		/// Unlike the other type classes, website types have no schema URI prefix; both the type
		/// and the custom name are the bare string.
		/// </summary>
		public static readonly ExtendedContactWebsiteType K = new ExtendedContactWebsiteType("home-page");
		public static readonly ExtendedContactWebsiteType Q = new ExtendedContactWebsiteType("blog");
		public static readonly ExtendedContactWebsiteType g = new ExtendedContactWebsiteType("profile");
		public static readonly ExtendedContactWebsiteType R = new ExtendedContactWebsiteType("home");
		public static readonly ExtendedContactWebsiteType cuh = new ExtendedContactWebsiteType("work");
		public static readonly ExtendedContactWebsiteType F = new ExtendedContactWebsiteType("ftp");

		private string typeName = "";
		private bool isCustom = false;

		private ExtendedContactWebsiteType(string typeName)
		{
			this.typeName = typeName;
		}

		private ExtendedContactWebsiteType(string typeName, bool isCustom)
		{
			this.typeName = typeName;
			this.isCustom = isCustom;
		}

		/// <summary>
		/// Returns the type of the Website.
		/// </summary>
		/// <returns></returns>
		public string l()
		{
			return typeName;
		}

		/// <summary>
		/// Returns true if the website type is of a custom type.
		/// </summary>
		/// <returns></returns>
		public bool P()
		{
			return isCustom;
		}

		/// <summary>
		/// Converts a string to a ExtendedContactWebstie.
		/// </summary>
		/// <param name="type"></param>
		/// <returns></returns>
		public static ExtendedContactWebsiteType e(string type)
		{
			// l() and m() both return the same name, so matching is a case-insensitive comparison
			// against that name alone. The advertised value HOMEPAGE is also accepted for
			// "home-page".
			string lowerType = type.ToLower();

			if (K.l().ToLower().Equals(lowerType) || K.m().ToLower().Equals(lowerType) || "homepage".Equals(lowerType))
			{
				return K;
			}
			else if (Q.l().ToLower().Equals(lowerType) || Q.m().ToLower().Equals(lowerType))
			{
				return Q;
			}
			else if (g.l().ToLower().Equals(lowerType) || g.m().ToLower().Equals(lowerType))
			{
				return g;
			}
			else if (R.l().ToLower().Equals(lowerType) || R.m().ToLower().Equals(lowerType))
			{
				return R;
			}
			else if (cuh.l().ToLower().Equals(lowerType) || cuh.m().ToLower().Equals(lowerType))
			{
				return cuh;
			}
			else if (F.l().ToLower().Equals(lowerType) || F.m().ToLower().Equals(lowerType))
			{
				return F;
			}
			else
			{
				return new ExtendedContactWebsiteType(type, true);
			}
		}

		/// <summary>
		/// Returns the name of the custom type.
		/// </summary>
		/// <returns></returns>
		public string m()
		{
			return typeName;
		}
	}
}
