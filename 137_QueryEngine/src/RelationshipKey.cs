using System;

using CS;

namespace QueryEngine {
	/// <summary>
    /// Represents a relationship definition like *A(B.C), A(B.C), @A(B.C).
	/// </summary>
	internal sealed class RelationshipKey {

		// 0 if the definition starts with an asterisk, otherwise 1
		public int wildcardFlag = 0;

		// True if the name is prefixed with the at sign
		public bool isAnchored = false;

		// The relationship name like A
		public string functionName = "";

		public string label = "";

		// The relationship target table name like B
		public string tableName = "";
		
		// The relationship target table column name like C
		public string columnName = "";

		// Constructor
		public RelationshipKey() {
		}

		/// <summary>
		/// Composes a string representation of the relationship definition.
		/// </summary>
        /// <returns>A string representation of the relationship definition.</returns>
        public override string ToString() {

			SqlBuilder a = new SqlBuilder();
			// The flag value 0 is written back as the leading asterisk, the reverse of Parse.
			if (wildcardFlag == 0)
				a.Py("*");
			if (isAnchored)
				a.Py("@");
			a.Py(functionName).Py("(");
			a.Py(tableName).Py(".").Py(columnName);
			a.Py(")");
			string b = a.ToString();
			return b;

		}

        /// <summary>
        /// Parses a relationship definition.
        /// </summary>
        /// <param name="a">The relationship definition string.</param>
        /// <returns>A parsed definition list.</returns>
        public static JsonColumnList<RelationshipKey> Parse(string a) {

			// An empty definition is an error, unlike a list with no valid entries.
			if (StringUtil.wF(a)) {
				throw new CdcException("Parse", "The relationship can not be empty");
			}

			// Split by separator first
			string[] b = StringUtil.Tp(a, true, "|");
			// Entries are separated by a vertical bar.
			if (b == null || b.Length <= 0) {
				return null;
			}

			// Parse each entry
			JsonColumnList<RelationshipKey> d = new JsonColumnList<RelationshipKey>();
			foreach (string f in b) {
				string h = f;
				int i = h.IndexOf("(");
				int k = h.IndexOf(")");
				// An entry needs a name before the parentheses and a closing one after; others are
				// skipped silently.
				if (i > 0 && k > i) {
					RelationshipKey m = new RelationshipKey();

					// Get the relationship name
					string o = "";
					int n = 0;
					// A leading asterisk sets the flag to 0 and is left out of the name.
					if (h.StartsWith("*")) {
						n = 0;
						o = LikeMatcher.R(h, 1, i);
					}
					else {
						n = 1;
						o = LikeMatcher.R(h, 0, i);
					}

					// Decorate with at sign
					if (o.StartsWith("@")) {
						m.isAnchored = true;
						o = LikeMatcher.F(o, 1);
					}
					m.functionName = o;
					m.wildcardFlag = n;

					// Extract the relationship source and target
					h = LikeMatcher.R(h, i + 1, k);
					if (!StringUtil.wF(h)) {
						string[] p = StringUtil.Tp(h, true, ".");
						// Table and column are set only when the text inside is exactly two parts
						// split by a dot; otherwise they stay empty.
						if (p.Length == 2) {
							m.tableName = p[0];
							m.columnName = p[1];
						}
					}
					d.Add(m);
				}
			}
			return d;

		}

	}

}
