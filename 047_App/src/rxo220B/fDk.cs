/*
 * Matches a value against a text criterion under a relational operator. For the none, = and <>
 * operators, the constructor turns the pattern, lowercased when ignoreCase is set, into a regex.
 * In it, ? matches one character, * matches any run, ~ escapes a following * or ?, and other regex
 * metacharacters are escaped. JJo uses that regex when one exists and otherwise compares the text
 * with CompareTo; UB finds where a match starts.
 */
using System;
using System.Text.RegularExpressions;

namespace rxo220B {
	///
	/// This class defines a string value, matched with wildcards.
	///
	internal sealed class fDk : fDf {

		private RelationalOperator relation;
		private string pattern;
		private Regex regex;
		private bool anchorStart;
		private bool ignoreCase;

		public fDk(RelationalOperator relation, string pattern, bool ignoreCase, bool anchorStart) {
			this.relation = relation;
			this.ignoreCase = ignoreCase;
			if (ignoreCase) {
				pattern = pattern.ToLower();
			}
			this.pattern = pattern;
			this.anchorStart = anchorStart;
			switch (relation.q())
			{
				case 0:
				case 1:
				case 2:
					regex = BuildRegex();
					break;
			}
		}

		private Regex BuildRegex() {
			RRb buffer =  new RRb();
			if (this.anchorStart) {
				buffer.dU("^");
			}
			bool flag = false;
			int len = pattern.Length;
			for (int i = 0; i < len; i++) {
				char c = pattern[i];
				switch (c) {
					case '?' :
						flag = true;
						buffer.dU('.');
						break;
					case '*' :
						flag = true;
						buffer.dU(".*");
						break;
					case '~' :
						if (i + 1 < pattern.Length) {
							char d = pattern[i + 1];
							switch (d) {
								case '*' :
								case '?' :
									flag = true;
									buffer.dU("\\").dU(d);
									i++;
									continue;
							}
						}
						buffer.dU("~");
						break;
					case '$' :
					case '(' :
					case ')' :
					case '+' :
					case '.' :
					case '/' :
					case '[' :
					case '\\' :
					case ']' :
					case '^' :
					case '{' :
					case '|' :
					case '}' :
						buffer.dU("\\").dU(c);
						break;
					default :
						buffer.dU(c);
						break;
				}
			}
			// No regex is built when the pattern has no wildcard, so "a.b" is compared as plain
			// text. No end anchor is added, so with anchorStart "a?" becomes "^a." and also
			// matches "abc".
			if (flag) {
				return new Regex(buffer.ToString(), RegexOptions.Singleline);
			} else {
				return null;
			}
		}

		public bool JJo(object operand) {
			if (operand == null) {
				switch (this.relation.q())
				{
					case 0:
					case 1:
						// A null operand matches only an empty pattern, and only under the none or
						// = operator.
						return pattern.Length == 0;
					default:
						return false;
				}
			}
			if (!(operand is string)) {
				return false;
			}
			string str = (string) operand;
			if (ignoreCase) {
				str = str.ToLower();
			}
			if (str.Length == 0 && pattern.Length == 0) {
				switch (this.relation.q())
				{
					case 0:
						return true;
					case 1:
						return false;
					case 2:
						return true;
					default:
						return false;
				}
			}
			if (regex != null) {
				return this.relation.b(regex.IsMatch(str));
			}
			// The sign of CompareTo goes to the operator, so "<" holds when the text sorts before
			// the pattern.
			return this.relation.k(str.CompareTo(pattern));
		}

		public int UB(string str, int j) {
			if (fDt.z(str) || j < 0 || j >= str.Length) {
				return -1;
			}
			if (ignoreCase) {
				str = str.ToLower();
			}
			if (regex == null) {
				return str.IndexOf(pattern, j);
			}
			MatchCollection c = regex.Matches(str, j);
			if (c.Count <= 0) {
				return -1;
			} else {
				return c[0].Index;
			}
		}
	}
}
