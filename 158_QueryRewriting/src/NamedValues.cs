/*
 * Holds a name and an optional list of setting strings, and answers value and key lookups by
 * passing that list to PairListHelper. Equality compares names only, through NamesEqual, so
 * instances with different settings but equal names are equal.
 */
using System.Collections.Generic;

namespace QueryRewriting {
	using System.Collections.Generic;
	
	
	public sealed class NamedValues : INameValueSource {
		private readonly string name;

		private readonly System.Collections.Generic.IList<string> settings;

		public NamedValues(string name, System.Collections.Generic.IList<string> settings) {
			this.name = name;
			this.settings = settings;
		}
		
		/// <summary>
		/// Returns null for a null array. Otherwise it builds one instance per name, each with null
		/// settings, so GetValue and GetValues on them pass null to PairListHelper.
		/// </summary>
		public static NamedValues[] FromNames(string[] a) {
			if ((a != null)) {
				NamedValues[] result = (new NamedValues[a.Length]);
				for (int index = 0; (index < a.Length); index = (index + 1)) {
					result[index] = (new NamedValues(a[index], null));
				}
				return result;
			}
			return null;
		}
		
		public string Name() {
			return this.name;
		}
		
		public string GetValue(string name) {
			return PairListHelper.FindValue(this.settings, name);
		}
		
		public string[] GetValues() {
			return PairListHelper.KeysOf(this.settings);
		}
		
		public override bool Equals(object obj) {
			if ((obj is NamedValues)) {
				NamedValues other = ((NamedValues)(obj));
				return this.NamesEqual(this.Name(), other.Name());
			}
			return false;
		}

		private bool NamesEqual(string v, string y)
		{
			// A null name on this side equals only a null name; otherwise StringSlice.F decides.
			if ((v == null)) {
				return (y == null);
			}
			return (StringSlice.F(v, y));
		}
		
		/// <summary>
		/// Uses the hash of the name, ignoring case, matching Equals, which compares names.
		/// </summary>
		public override int GetHashCode() {
			int hash = ((this.name == null) ? 0 : System.StringComparer.OrdinalIgnoreCase.GetHashCode(this.name));
			return hash;
		}
	}
}
