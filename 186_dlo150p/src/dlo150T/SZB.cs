using System;

namespace dlo150T
{
	/// <summary>
	/// Represents the various ExtendedContactEmail types.
	/// </summary>
	internal sealed class SZB
	{
		public static readonly SZB T = new SZB("work");
		public static readonly SZB cub = new SZB("home");
		public static readonly SZB X = new SZB("other", true);

		public static readonly string w = "http://schemas.google.com/g/2005#";

		private string typeName = "";
		private bool isCustom = false;

		private SZB(string typeName)
		{
			this.typeName = typeName;
		}

		private SZB(string typeName, bool isCustom)
		{
			this.typeName = typeName;
			this.isCustom = isCustom;
		}

		/// <summary>
		/// Returns the type of the email.
		/// </summary>
		/// <returns></returns>
		public string O()
		{
			return w + typeName;
		}

		/// <summary>
		/// Returns true if the email type is a custom type.
		/// </summary>
		/// <returns></returns>
		public bool K()
		{
			return this.isCustom;
		}

		/// <summary>
		/// Returns the custom type name of the email type.
		/// </summary>
		/// <returns></returns>
		public string g()
		{
			return typeName;
		}

		/// <summary>
		/// Converts a string into a ExtendedContactEmail.
		/// </summary>
		/// <param name="type">The email type to convert from.</param>
		/// <returns></returns>
		public static SZB y(string type)
		{
			// Matching ignores case and accepts either the full schema URI or the bare name, so
			// "WORK" and ".../2005#work" both map to the shared work instance.
			string lowerType = type.ToLower();

			if (cub.O().ToLower().Equals(lowerType) || cub.g().ToLower().Equals(lowerType))
			{
				return cub;
			}

			if (T.O().ToLower().Equals(lowerType) || T.g().ToLower().Equals(lowerType))
			{
				return T;
			}

			if (X.O().ToLower().Equals(lowerType) || X.g().ToLower().Equals(lowerType))
			{
				return X;
			}
			else if (lowerType.StartsWith(w))
			{
				return new SZB(SIR.t(type, w.Length), true);
			}
			else
			{
				return new SZB(type, true);
			}
		}
	}
}
