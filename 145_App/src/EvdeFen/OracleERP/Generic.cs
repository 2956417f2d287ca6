/*
 * Looks up localized message text. One shared ResourceStrings instance feeds Resources.Create, and
 * GetString swaps in an override only for the default culture.
 */
using System;

namespace EvdeFen.OracleERP {
	internal class ResourceStrings : ResourceBase {
		private JDictionary<string, string> overrides;

		protected internal ResourceStrings() {
			overrides = new JDictionary<string, string>();
		}

		/// <summary>
		/// Falls back to the given text for any other culture, and also when no non-empty override
		/// exists for the text.
		/// </summary>
		public string GetString(string culture, string text) {
			string result = text;
			if (culture.Equals(Resources.DefaultCulture)) {
				string value = overrides.Get(text);
				if (!Util.IsEmpty(value)) {
					result = value;
				}
			}
			return result;
		}

		public static LocalizedMessage Format(string key, string text, params object[] args) {
			return Resources.Create(Instance, key, text, args);
		}

		public static ResourceStrings Instance = new ResourceStrings();
	} // class ResourceStrings

	internal class OracleERPResourceStrings : ResourceStrings {
		public OracleERPResourceStrings() {
		}
	} // class OracleERPResourceStrings
} // namespace EvdeFen.OracleERP
