using System;

namespace dlo150T
{
	/// <summary>
	/// Represents the various ExtendedContactPhoneNumber types.
	/// </summary>
	internal sealed class SZW
	{
		public static readonly SZW w = new SZW("mobile");
		public static readonly SZW u = new SZW("home");
		public static readonly SZW e = new SZW("work_fax");
		public static readonly SZW J = new SZW("home_fax");
		public static readonly SZW M = new SZW("work");
		public static readonly SZW K = new SZW("pager");
		/// <summary>
		/// Marked as custom even though it is predefined, so callers that check the custom flag
		/// handle it as a label.
		/// </summary>
		public static readonly SZW L = new SZW("grandcentral", true);

		public static readonly string U = "http://schemas.google.com/g/2005#";

		private string typeName = "";
		private bool isCustom = false;

		private SZW(string typeName)
		{
			this.typeName = typeName;
		}

		private SZW(string typeName, bool isCustom)
		{
			this.typeName = typeName;
			this.isCustom = isCustom;
		}

		/// <summary>
		/// Returns the type of the phone number.
		/// </summary>
		/// <returns></returns>
		public string l()
		{
			return U + typeName;
		}

		/// <summary>
		/// Returns true if the phone number is custom.
		/// </summary>
		/// <returns></returns>
		public bool P()
		{
			return this.isCustom;
		}

		/// <summary>
		/// Returns the name for the custom phone number type.
		/// </summary>
		/// <returns></returns>
		public string m()
		{
			return typeName;
		}

		/// <summary>
		/// Converts a string into a ExtendedContactPhoneNumber.
		/// </summary>
		/// <param name="type"></param>
		/// <returns></returns>
		public static SZW l(string type)
		{
			string lowerType = type.ToLower();
			// Names without underscores are accepted as aliases, so the advertised values WORKFAX
			// and HOMEFAX resolve to work_fax and home_fax.
			string workFax = e.m().ToLower();
			string homeFax = J.m().ToLower();

			if (w.l().ToLower().Equals(lowerType) || w.m().ToLower().Equals(lowerType))
			{
				return w;
			}
			else if (u.l().ToLower().Equals(lowerType) || u.m().ToLower().Equals(lowerType))
			{
				return u;
			}
			else if (e.l().ToLower().Equals(lowerType) || e.m().ToLower().Equals(lowerType) || workFax.Replace("_", "").Equals(lowerType))
			{
				return e;
			}
			else if (J.l().ToLower().Equals(lowerType) || J.m().ToLower().Equals(lowerType) || homeFax.Replace("_", "").Equals(lowerType))
			{
				return J;
			}
			else if (M.l().ToLower().Equals(lowerType) || M.m().ToLower().Equals(lowerType))
			{
				return M;
			}
			else if (K.l().ToLower().Equals(lowerType) || K.m().ToLower().Equals(lowerType))
			{
				return K;
			}
			else if (L.l().ToLower().Equals(lowerType) || L.m().ToLower().Equals(lowerType) || lowerType.Equals("googlevoice"))
			{
				return L;
			}
			else if (lowerType.StartsWith(U))
			{
				return new SZW(SIR.t(type, U.Length), true);
			}
			else
			{
				return new SZW(type, true);
			}
		}
	}
}
