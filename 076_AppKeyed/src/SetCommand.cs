/*
 * Parses SET assignments into parallel scope, name and value arrays, one entry per comma-separated
 * item. After parser.A receives "SET", ParseAssignments reads scope keywords, "@@" and "@"
 * prefixes and the CHARACTER SET, NAMES, TRANSACTION and ONE_SHOT forms, filling three lists in
 * lockstep before copying them into arrays. The getters read entry i for any i below GetCount().
 */
using System;

namespace App.Keyed
{
	internal sealed class SetCommand : Statement {
		private string[] scopes;
		private string[] names;
		private string[] values;
		private int count;
		
		private static string[] scopeKeywords = new string[]
		{
			"GLOBAL",
			"SESSION",
			"LOCAL"
		};
		
		public SetCommand(SqlParser parser, IStatementFactory factory) : base(factory) {
			this.count = 0;
			parser.A("SET");
			parser.Y();
			ParseAssignments(parser);
			if (this.GetCount() == 0) {
				ErrorMessages2.CreateException("sqlSyntaxException", "Syntax error.", new Object[0]);
			}
		}
		
		private SetCommand() : base(null) { }

		/// <summary>
		/// A leading OPTION word is replaced by the word after it before any assignment is read.
		/// </summary>
		private void ParseAssignments(SqlParser parser) {
			string word = parser.F();
			
			if (TextComparer.T(word, "OPTION")) {
				word = parser.O();
			}

			ValueList scopeList = new ValueList();
			ValueList nameList = new ValueList();
			ValueList valueList = new ValueList();
			
			while (!parser.On()) {
				string scope = null;
				string name = null;
				string value = null;
				
				// Keywords are tested in array order against a word that advances on each match,
				// so "GLOBAL SESSION x" ends with scope SESSION, while in "SESSION GLOBAL x" the
				// word GLOBAL is left to become the name.
				for (int j = 0; j < SetCommand.scopeKeywords.Length; j++) {
					if (TextComparer.T(word, SetCommand.scopeKeywords[j])) {
						word = parser.O();
						scope = SetCommand.scopeKeywords[j].ToUpper();
					}
				}
				
				bool handled = false;
				
				// A dotted "@@" form that TextComparer.m splits into exactly two parts sets an
				// upper-cased scope and the name; any other split keeps the first part as the
				// name, and an undotted form keeps the scope found so far.
				if (word.StartsWith("@@") && word.Length > 2) {
					word = TextComparer.I(word, 2);
					if (word.Contains(".")) {
						string[] array = TextComparer.m(word, ".");
						if (array.Length == 2) {
							scope = array[0].ToUpper();
							name = array[1];
						} else {
							name = array[0];
						}
					} else {
						name = word;
					}
				} else if (word.StartsWith("@") && word.Length > 1) {
					// Scope "@" overrides any scope keyword read before this word.
					scope = "@";
					name = TextComparer.I(word, 1);
				} else if (TextComparer.T(word, "CHARACTER")) {
					// When CHARACTER is not followed by SET, handled stays false and name stays
					// null, so an operator and value are still read for a nameless entry.
					word = parser.O();
					if (TextComparer.T(word, "SET")) {
						handled = true;
						name = "CHARACTER SET";
						ParserHelper.R(this, parser);
						value = parser.O();
					}
				} else if (TextComparer.T(word, "NAMES")) {
					handled = true;
					name = "NAMES";
					ParserHelper.R(this, parser);
					string charset = parser.O();
					// The word after the charset is consumed only when it is COLLATE, and a
					// collation is stored as "charset.collation".
					ParserHelper.R(this, parser);
					if (!parser.On() && TextComparer.T(parser.u().K, "COLLATE")) {
						parser.Y();
						ParserHelper.R(this, parser);
						string collation = parser.O();
						value = charset + "." + collation;
					} else {
						value = charset;
					}
				} else if (TextComparer.T(word, "TRANSACTION")) {
					handled = true;
					name = "TRANSACTION";
					// An empty string rather than null, so the entry passes the check below; the
					// remaining tokens are not stored.
					value = "";
					while (!parser.On()) {
						parser.Y();
					}
				} else if (TextComparer.T(word, "ONE_SHOT")) {
					// The entry is still added, with a null name and value.
					handled = true;
				} else {
					name = word;
				}
				if (!handled) {
					ParserHelper.R(this, parser);
					string op = parser.O();
					// Apart from a missing operator, the syntax exceptions in this method are built
					// but never thrown, so parsing continues.
					if (op == null) {
						throw ErrorMessages2.CreateException("sqlSyntaxException", "Syntax error.", new Object[0]);
					}
					if (!op.Equals("=")) {
						ErrorMessages2.CreateException("sqlSyntaxException", "Syntax error.", new Object[0]);
					}
					ParserHelper.R(this, parser);
					value = parser.O();
				}
				if (name == null || value == null) {
					ErrorMessages2.CreateException("sqlSyntaxException", "Syntax error.", new Object[0]);
				}
				scopeList.Add(scope);
				nameList.Add(name);
				valueList.Add(value);
				if (parser.On()) {
					break;
				}
				ParserHelper.R(this, parser);
				string separator = parser.u().K;
				// Any other token ends the loop, and this method reads no further.
				if (!separator.Equals(",")) {
					break;
				}
				parser.Y();
				ParserHelper.R(this, parser);
				word = parser.O();
			}
			this.count = nameList.b();
			this.scopes = new string[this.count];
			this.names = new string[this.count];
			this.values = new string[this.count];
			for (int j = 0; j < this.count; j++) {
				this.scopes[j] = (string)scopeList.b(j);
				this.names[j] = (string)nameList.b(j);
				this.values[j] = (string)valueList.b(j);
			}
		}
		
		public override object Clone() {
			SetCommand copy = new SetCommand();
			copy.CopyFrom(this);
			return copy;
		}

		protected override void CopyFrom(Statement source) {
			base.CopyFrom(source);
			SetCommand other = (SetCommand)source;
			// The clone shares the source's arrays instead of copying their elements.
			this.scopes = other.scopes;
			this.names = other.names;
			this.values = other.values;
			this.count = other.count;
		}
		
		public int GetCount() {
			return this.count;
		}
		
		public string GetScope(int index) {
			return this.scopes[index];
		}
		
		public string GetVariableName(int index) {
			return this.names[index];
		}
		
		public string GetValue(int index) {
			return this.values[index];
		}
		
		public override void WriteTo(ResultWriter writer) {}
	}
}
