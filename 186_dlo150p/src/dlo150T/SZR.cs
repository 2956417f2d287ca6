using System;

namespace dlo150T
{
	/// <summary>
	/// Represents the various ExtendedContactIM types.
	/// </summary>
	internal sealed class SZR
	{
		public static readonly SZR cuc = new SZR("GOOGLE_TALK");
		public static readonly SZR cud = new SZR("AIM");
		public static readonly SZR cue = new SZR("YAHOO");
		public static readonly SZR Y = new SZR("SKYPE");
		public static readonly SZR F = new SZR("MSN");
		public static readonly SZR a = new SZR("ICQ");
		public static readonly SZR k = new SZR("JABBER");
		public static readonly SZR v = new SZR("QQ");

		public static readonly string V = "http://schemas.google.com/g/2005#";

		private string typeName = "";
		private bool isCustom = false;

		private SZR(string typeName)
		{
			this.typeName = typeName;
		}

		private SZR(string typeName, bool isCustom)
		{
			this.typeName = typeName;
			this.isCustom = isCustom;
		}

		/// <summary>
		/// Returns the type of the IM.
		/// </summary>
		/// <returns></returns>
		public string U()
		{
			return V + typeName;
		}

		/// <summary>
		/// Returns true if the type of the IM is a custom type.
		/// </summary>
		/// <returns></returns>
		public bool P()
		{
			return this.isCustom;
		}

		/// <summary>
		/// Returns the custom type name of the IM type.
		/// </summary>
		/// <returns></returns>
		public string g()
		{
			return typeName;
		}

		/// <summary>
		/// Converts a string into a ExtendedContactIM.
		/// </summary>
		/// <param name="type"></param>
		/// <returns></returns>
		public static SZR K(string type)
		{
			string lowerType = type.ToLower();
			// "googletalk" with the underscore removed is accepted as well, because that is the
			// spelling the input description advertises.
			string googleTalk = cuc.g().ToLower();

			// Lookup ignores case and accepts the full schema URI, the stored name, or the
			// underscore-free form for Google Talk.
			if (cuc.U().ToLower().Equals(lowerType) || cuc.g().ToLower().Equals(lowerType) || googleTalk.Replace("_", "").Equals(lowerType))
			{
				return cuc;
			}
			else if (cud.U().ToLower().Equals(lowerType) || cud.g().ToLower().Equals(lowerType))
			{
				return cud;
			}
			else if (cue.U().ToLower().Equals(lowerType) || cue.g().ToLower().Equals(lowerType))
			{
				return cue;
			}
			else if (Y.U().ToLower().Equals(lowerType) || Y.g().ToLower().Equals(lowerType))
			{
				return Y;
			}
			else if (F.U().ToLower().Equals(lowerType) || F.g().ToLower().Equals(lowerType))
			{
				return F;
			}
			else if (a.U().ToLower().Equals(lowerType) || a.g().ToLower().Equals(lowerType))
			{
				return a;
			}
			else if (k.U().ToLower().Equals(lowerType) || k.g().ToLower().Equals(lowerType))
			{
				return k;
			}
			else if (v.U().ToLower().Equals(lowerType) || v.g().ToLower().Equals(lowerType))
			{
				return v;
			}

			else if (lowerType.StartsWith(V))
			{
				return new SZR(SIR.t(type, V.Length), true);
			}
			else
			{
				return new SZR(type, true);
			}

		}
	}
}
