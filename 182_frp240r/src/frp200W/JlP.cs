/*
 * Base for statements that hold command text, parameters, option bits and a tag, and that turn a
 * finished run's status into pseudo columns. JlU.e calls OP with tokens taken from the status text
 * and any error text. OP installs a matching pseudo description and returns a count, which e
 * stores as affectedRows.
 */
using System;
using System.Text.RegularExpressions;
using frp200W;
namespace frp200W  {
	abstract class JlP : JlU, TG {
		private int options;
		private string commandText;
		private UdT parameters;
		private PUT<string, int> columnIndex;
		private string tag;
		private bool pseudoColumnsSet;
		protected internal JlP(JxR connection, string commandText, string tag) : this(connection, commandText, tag, (UdT) null, 0) {
		}
		protected internal JlP(JxR connection, string commandText, string tag, UdT parameters, int options) : base(connection) {
			this.commandText = commandText;
			this.parameters = parameters;
			this.options = options;
			this.tag = tag;
		}
		/// <summary>
		/// Names come from one static counter shared by all instances ("ST1", "ST2", ...), but only
		/// when the connection's bC() is true; otherwise the name is empty.
		/// </summary>
		protected internal string g() {
			bool named = this.u().bC();
			string name;
			if (named) {
				name = "ST" + statementCounter++;
			}  else {
				name = "";
			}
			return name;
		}
		protected internal void V(string text) {
			this.commandText = text;
		}
		protected internal string Q() {
			string text = this.commandText;
			return text;
		}
		protected internal UdT L() {
			UdT result = this.parameters;
			return result;
		}
		protected internal int I() {
			int result = this.options;
			return result;
		}
		protected internal override void Uq(long[] values) {
		}
		protected internal override int[] Ri() {
			int[] result = null;
			return result;
		}
		/// <summary>
		/// Acts only when no description is installed. It makes one column per value, named
		/// firstName, then Tip1, Tip2 and so on, with an all-zero mask. The pseudo flag yields a dp
		/// wrapper, which JlU.x replaces as soon as a real description arrives.
		/// </summary>
		private void SetPseudoColumns(string[] values, string table, string firstName) {
			UdJ[] columns = null;
			bool missing = this.Jl() == null;
			if (missing) {
				columns = new UdJ[values.Length];
				short[] mask = new short[values.Length];
				for (int index = 0; index < values.Length; index++) {
					string name = index == 0 ? firstName : "Tip" + index;
					columns[index] = new UdJ(index, "", "", table, table, name, name, 16, 0, 100, 0, 0, false, false, false, false, false, false, false, "", "", null);
				}
				this.r(JlU.p((UHS[]) columns, true), mask);
			}
		}
		/// <summary>
		/// Tokens win over error. With tokens, real columns already installed before the first
		/// pseudo set give -1. Otherwise the last token is parsed when the unanchored \d+ pattern
		/// finds digits, so {"INSERT","0","3"} returns 3. Any exception, such as int.Parse on "3a",
		/// is swallowed and gives 0.
		/// </summary>
		protected internal override int OP(string[] tokens, string error) {
			try {
				if (tokens != null) {
					bool alreadyDescribed = !this.pseudoColumnsSet && this.Jl() != null;
					if (alreadyDescribed) {
						return -1;
					}
					this.pseudoColumnsSet = true;
					this.SetPseudoColumns(tokens, "pseudo", "Operation");
					if (tokens.Length > 1) {
						string last = tokens[tokens.Length - 1];
						bool numeric = Regex.IsMatch(last, "\\d+");
						if (numeric) {
							return int.Parse(tokens[tokens.Length - 1]);
						}
					}
					return 0;
				}
				if (error != null) {
					string[] values = {error};
					this.SetPseudoColumns(values, "pseudo", "Error");
					return 0;
				}
				// With neither tokens nor error, an empty pseudo description is installed so
				// readers see zero columns.
				if (this.Jl() == null) {
					this.r(JlU.p((UHS[]) (new UdJ[0]), true), new short[0]);
				}
				return 0;
			} catch (Exception) {
			}
			return 0;
		}
		protected internal override int Rq() {
			try {
				int result = this.Jl() != null ? -1 : 0;
				return result;
			} catch (Exception) {
			}
			return 0;
		}
		protected internal override void UZ() {
		}
		public UdH[] JC() {
			UdH[] result = new UdH[0];
			return result;
		}
		public object Ty(string name, int type) {
			bool empty = bV.yb(name);
			if (empty) {
				return null;
			}
			// The lowercase name-to-position map is built on the first call and then reused, so
			// lookups ignore case.
			if (this.columnIndex == null) {
				this.columnIndex = new PUT<string, int>();
				int position = 0;
				UHS[] columns = this.Jl();
				foreach (UHS column in columns) {
					this.columnIndex.Y(column.u().ToLower(), position);
					position++;
				}
			}
			int index = this.columnIndex.p(name.ToLower());
			object result = this.TT(index, type);
			return result;
		}
		public object yv(int type) {
			// Type 13 returns the statement itself; any other type converts column 0 of the
			// current row.
			object result = type == 13 ? this : this.TT(0, type);
			return result;
		}
		protected internal override string RT() {
			string result = this.tag;
			return result;
		}
		protected internal void c(string value) {
			this.tag = value;
		}
		private static int statementCounter = 1;
	}
}
