/*
 * Parses and holds the parts of a SQL-like statement: column entries in awj, a criteria tree in e,
 * and name lists such as awq. g reads a column list by calling v and x for each column and giving
 * each a unique alias. T reads WHERE criteria into a tree whose leaves are hq conditions and whose
 * inner nodes are hS junctions, using an operand stack and an operator stack. k gathers values for
 * which n() is true from the columns and from that tree. v copies the object into an instance made
 * by GV, and the base GV and yd return null and an empty string, so subclasses supply them.
 */
using System;

namespace cpo160t
{
	internal class hk
	{
		/// <summary>
		/// Passed as the table name to x when parsing columns and criteria, and copied into each
		/// parsed column's U.
		/// </summary>
		private string defaultTable;
		/// <summary>
		/// v rebuilds awh and r key by key into new maps, so a copy does not hold this object's map
		/// instances.
		/// </summary>
		public IcZ<string, string> awh;
		public IcZ<string, string> r;
		public IcZ<string, XG> awi;
		/// <summary>
		/// Column entries in parse order: g appends to it, x(IGh, hu) writes them out, and x() and
		/// k() read from it.
		/// </summary>
		public IGu<hm> awj;
		public XG awk;
		public string h;
		public string j;
		/// <summary>
		/// Root of the criteria tree set by T, or null when T reaches the end of the statement; w
		/// dereferences it without a check.
		/// </summary>
		public hD e;
		public hD awl;
		public IGu<Xu> C;
		public IGu<XG> M;
		public IGu<hP> awm;
		public bool P;
		public bool awn;
		/// <summary>
		/// Set to true by g when any parsed column is an hF.
		/// </summary>
		public bool awo;
		public int awp;
		public int a;
		protected internal int G;
		/// <summary>
		/// Receives the Q of values whose axa is XS.f, added by D and by x.
		/// </summary>
		public IGu<string> awq;
		
		
		protected internal hk()
		{
			this.awh = new IcZ<string, string>();
			this.r = new IcZ<string, string>();
			this.awi = new IcZ<string, XG>();
			this.awj = new IGu<hm>();
			this.awk = XG.x;
			this.h = "";
			this.j = "";
			this.e = null;
			this.awl = null;
			this.C = new IGu<Xu>();
			this.M = new IGu<XG>();
			this.awm = new IGu<hP>();
			this.P = false;
			this.awn = false;
			this.awo = false;
			this.awp = -1;
			this.a = -1;
			this.G = 1;
			this.awq = new IGu<string>();
		}
		
		
		/// <summary>
		/// Returns the P of each column in awj, in column order, in a new list.
		/// </summary>
		public IGu<string> x()
		{
			IGu<string> names  =  new IGu<string>();
			{
				hm column;
				IGk<hm> columns  =  awj.v();
				// The try/finally disposes the enumerator even if the loop body throws; the same
				// pattern wraps each loop over these lists.
				try
				{
					while (columns.MoveNext())
					{
						column = columns.get_Current();
						names.Add(column.P);
					}
				}
				finally
				{
					if (columns != null)
						((IDisposable) columns).Dispose();
				}
			}
			IGu<string> result  =  names;
			return result;
		}
		
		/// <summary>
		/// Collects column J values for which n() is true, in column order, and then adds the
		/// matching values from the criteria tree e after them.
		/// </summary>
		public IGu<XG> k()
		{
			IGu<XG> parameters  =  new IGu<XG>();
			{
				hm column;
				IGk<hm> columns  =  awj.v();
				try
				{
					while (columns.MoveNext())
					{
						column = columns.get_Current();
						if ((column.J != null) && column.J.n())
						{
							parameters.Add(column.J);
						}
					}
				}
				finally
				{
					if (columns != null)
						((IDisposable) columns).Dispose();
				}
			}
			CollectParameters(parameters, e);
			IGu<XG> result  =  parameters;
			return result;
		}
		
		/// <summary>
		/// Walks the tree depth-first, visiting g before X. An hq adds its Q when n() is true, or,
		/// when Q is an Xo, each element for which n() is true. Any other non-null node is cast to
		/// hS, so a node of another type makes the cast throw InvalidCastException.
		/// </summary>
		private void CollectParameters(IGu<XG> parameters, hD criteria)
		{
			if (criteria == null)
			{
				return;
			}
			if (criteria is hq condition)
			{
				if ((condition.Q != null) && condition.Q.n())
				{
					parameters.Add(condition.Q);
				}
				else if (condition.Q is Xo list)
				{
					int index  =  0;
					while (index < list.J())
					{
						XG item  =  list.m(index);
						if (item.n())
						{
							parameters.Add(item);
						}
						index++;
					}
				}
			}
			else
			{
				hS junction  =  ((hS) criteria);
				CollectParameters(parameters, junction.g);
				CollectParameters(parameters, junction.X);
			}
		}
		
		/// <summary>
		/// Copies columns through GH, the criteria tree through GQ and the C entries as new Xu
		/// objects, while M and awm entries are appended as they are. The instance comes from GV,
		/// so with the base GV copy is null and the first assignment throws.
		/// </summary>
		public hk v()
		{
			hk copy  =  this.GV();
			copy.awj = new IGu<hm>();
			{
				hm column;
				IGk<hm> columns  =  awj.v();
				try
				{
					while (columns.MoveNext())
					{
						column = columns.get_Current();
						copy.awj.Add(column.GH());
					}
				}
				finally
				{
					if (columns != null)
						((IDisposable) columns).Dispose();
				}
			}
			copy.h = this.h;
			if (e != null)
			{
				copy.e = e.GQ();
			}
			// copy.M and copy.awm are not cleared first, so the entries added below follow
			// whatever GV's instance already holds.
			copy.C = new IGu<Xu>();
			{
				Xu item;
				IGk<Xu> items  =  C.v();
				try
				{
					while (items.MoveNext())
					{
						item = items.get_Current();
						copy.C.Add(new Xu(item.X, item.m));
					}
				}
				finally
				{
					if (items != null)
						((IDisposable) items).Dispose();
				}
			}
			{
				XG token;
				IGk<XG> tokens  =  M.v();
				try
				{
					while (tokens.MoveNext())
					{
						token = tokens.get_Current();
						copy.M.Add(token);
					}
				}
				finally
				{
					if (tokens != null)
						((IDisposable) tokens).Dispose();
				}
			}
			{
				hP entry;
				IGk<hP> entries  =  awm.v();
				try
				{
					while (entries.MoveNext())
					{
						entry = entries.get_Current();
						copy.awm.Add(entry);
					}
				}
				finally
				{
					if (entries != null)
						((IDisposable) entries).Dispose();
				}
			}
			if (awh != null)
			{
				copy.awh = new IcZ<string, string>();
				Ich keys  =  awh.s();
				while (keys.LH())
				{
					string key  =  ((string) keys.LW());
					copy.awh.p(key, awh.U(key));
				}
			}
			if (r != null)
			{
				copy.r = new IcZ<string, string>();
				Ich keys  =  r.s();
				while (keys.LH())
				{
					string key  =  ((string) keys.LW());
					copy.r.p(key, r.U(key));
				}
			}
			// Only these four flags and counters are carried over here; the other scalar fields
			// keep the values from GV's instance.
			copy.P = P;
			copy.awn = awn;
			copy.awp = awp;
			copy.a = a;
			hk result  =  copy;
			return result;
		}
		
		
		/// <summary>
		/// Renders with hu.W through yd; the base yd returns an empty string.
		/// </summary>
		public string D()
		{
			string text  =  yd(hu.W);
			return text;
		}
		
		public virtual string yd(hu dialect)
		{
			string text  =  "";
			return text;
		}
		
		protected internal virtual hk GV()
		{
			hk instance  =  null;
			return instance;
		}
		/// <summary>
		/// Writes the column list separated by ", ". An hT.d entry is written by name, with a lone
		/// * left as it is and other names passed through dialect.p. An hT.e entry is rendered as
		/// an hF for the dialect, and an hT.c entry comes from J through Xm.D. An entry with any
		/// other H writes nothing but still sets needComma, so the next entry gets a comma.
		/// </summary>
		protected internal void x(IGh sql, hu dialect)
		{
			bool needComma  =  false;
			{
				hm column;
				IGk<hm> columns  =  awj.v();
				try
				{
					while (columns.MoveNext())
					{
						column = columns.get_Current();
						if (needComma)
						{
							sql.cb(", ");
						}
						if (column.H == hT.d)
						{
							if (column.P.Equals("*"))
							{
								sql.cb(column.P);
							}
							else
							{
								sql.cb(dialect.p(column.P));
							}
							// g gives every column an alias, taken from P when none was written,
							// so this check keeps a plain name from being followed by AS and the
							// same name.
							if ((column.e != null) && (!column.e.Equals("")) && (!column.e.Equals(column.P)))
							{
								sql.cb(" AS ").cb(dialect.p(column.e));
							}
						}
						else if (column.H == hT.e)
						{
							sql.cb(((hF) column).D(dialect));
							if ((column.e != null) && (!column.e.Equals("")))
							{
								sql.cb(" AS ").cb(dialect.p(column.e));
							}
						}
						else if (column.H == hT.c)
						{
							// For entries built by x, e holds the generated Column name, so the
							// alias written here is that name.
							sql.cb(Xm.D(column.J, dialect)).cb(" AS ").cb(dialect.p(column.e));
						}
						needComma = true;
					}
				}
				finally
				{
					if (columns != null)
						((IDisposable) columns).Dispose();
				}
			}
		}
		
		
		/// <summary>
		/// Requires e to be non-null, which T leaves it only after reading WHERE.
		/// </summary>
		protected internal void w(IGh sql, hu dialect)
		{
			e.Ky(sql, dialect);
		}
		
		
		/// <summary>
		/// Adds the Q of the value from parser.l() when its axa is XS.f. It then keeps taking
		/// values with parser.A() and adding them while parser.T() yields XS.f.
		/// </summary>
		protected internal void D(Xm parser)
		{
			XG token  =  parser.l();
			if (token.axa == XS.f)
			{
				awq.Add(token.Q);
			}
			while (parser.T().axa == XS.f)
			{
				XG next  =  parser.A();
				awq.Add(next.Q);
			}
		}
		
		/// <summary>
		/// The first parser.A() result is dropped. Each pass parses one column with v, gives it a
		/// unique alias, flags awo for an hF and appends the column. After a column, a value equal
		/// to terminator or an end stops the loop, a comma continues it, and anything else throws.
		/// The aliases set is local, so names are unique only within one call.
		/// </summary>
		protected internal void g(Xm parser, string terminator)
		{
			IcP aliases  =  new IcP();
			hm column  =  null;
			XG token  =  parser.A();
			while (true)
			{
				column = v(parser);
				this.AssignUniqueAlias(aliases, column);
				if (column is hF)
				{
					awo = true;
				}
				awj.Add(column);
				token = parser.l();
				if (token.Equals(terminator) || token.m())
				{
					break;
				}
				if (token.Equals(","))
				{
					parser.A();
				}
				else
				{
					throw parser.f(Nk.h("Expected column name, ',', or '{0}'. Found '{1}'.", new Object[] {terminator, token}));
				}
			}
		}
		/// <summary>
		/// An alias that was written is passed through XB.O in MakeUniqueName. Without one the
		/// alias comes from P and is kept as is when awu.w is true.
		/// </summary>
		private void AssignUniqueAlias(IcP aliases, hm column)
		{
			if ((column.e != null) && !column.e.Equals(""))
			{
				column.e = MakeUniqueName(aliases, column.e, false);
			}
			else
			{
				column.e = MakeUniqueName(aliases, column.P, column.awu.w);
			}
		}
		/// <summary>
		/// Appends an increasing number to the base name until NameExists finds no match, then
		/// records the result. Example: with Name and Name1 already present, Name and Name1 are
		/// tried, then Name2 is stored and returned.
		/// </summary>
		private string MakeUniqueName(IcP aliases, string name, bool keepAsIs)
		{
			string normalized  =  keepAsIs ? name : XB.O(name);
			name = normalized;
			string baseName  =  normalized;
			int suffix  =  1;
			while (true == NameExists(aliases, name))
			{
				name = baseName + suffix;
				suffix++;
			}
			aliases.T(name, name);
			string result  =  name;
			return result;
		}
		/// <summary>
		/// Scans every key from aliases.i() in order and compares it through EqualsIgnoreCase; a
		/// null key is compared as an empty string.
		/// </summary>
		private bool NameExists(IcP aliases, string name)
		{
			bool found  =  false;
			Ich keys  =  aliases.i();
			while (keys.LH())
			{
				object key  =  keys.LW();
				if (EqualsIgnoreCase(key == null ? "" : key.ToString(), name))
				{
					found = true;
					break;
				}
			}
			bool result  =  found;
			return result;
		}
		
		
		/// <summary>
		/// Parses one column with x, sets U to defaultTable, and reads the value after it. A comma,
		/// FROM, an end, or a value whose axa is not XS.a leaves the column without an alias.
		/// Otherwise an optional as is skipped, the next value becomes e, and one more value is
		/// read past it.
		/// </summary>
		protected internal hm v(Xm parser)
		{
			hm[] columns  =  new hm[1];
			XG name  =  x(parser, true, defaultTable, columns);
			hm column  =  columns[0];
			column.U = defaultTable;
			XG token  =  parser.A();
			if ((token.Equals(",") || token.Equals("FROM")) || (token.m() || token.axa != XS.a))
			{
				hm result  =  column;
				return result;
			}
			if (token.Equals("as"))
			{
				token = parser.A();
			}
			column.e = token.Q;
			parser.A();
			hm aliased  =  column;
			return aliased;
		}
		
		
		/// <summary>
		/// result is a one-element array that serves as an out slot for the built column, and the
		/// method returns the last name value read. A leading XS.f value goes to awq first. If the
		/// value after the name is ".", the name after the dot replaces the first one. If it is
		/// "(", the column becomes an hF from ParseFunction.
		/// </summary>
		protected internal XG x(Xm parser, bool peekFirst, string tableName, hm[] result)
		{
			result[0] = new hm("");
			XG token  =  peekFirst ? parser.l() : parser.A();
			if (token.axa == XS.f)
			{
				awq.Add(token.Q);
				token = parser.A();
			}
			if (token.m())
			{
				throw parser.f(Nk.h("Unexpected end of statement while parsing column name.", new Object[0]));
			}
			XG next  =  parser.T();
			if (next.Equals("."))
			{
				parser.A();
				token = parser.A();
				if (token.m())
				{
					throw parser.f(Nk.h("Expected column name after table name, but statement ended prematurely.", new Object[0]));
				}
			}
			else if (next.Equals("("))
			{
				hF function = this.ParseFunction(parser, tableName, result);
				result[0] = function;
			}
			hm column  =  result[0];
			if (column is hF)
			{
				if ((column.e == null) || (column.e.Length <= 0))
				{
					column.e = hF.v((hF) column);
				}
			}
			else if (token.axa != XS.a)
			{
				column.awu = new XG("Column" + awj.Y(), XS.a);
				column.P = column.e = column.awu.Q;
				column.J = token;
				column.H = hT.c;
			}
			else
			{
				column.awu = token;
				column.P = token.Q;
			}
			XG last  =  token;
			return last;
		}
		
		/// <summary>
		/// Same as T with allowUnmatchedParen false.
		/// </summary>
		public void v(Xm parser, bool whereRequired)
		{
			this.T(parser, whereRequired, false);
		}
		
		/// <summary>
		/// At the end of the statement e becomes null. A first value other than WHERE throws only
		/// when whereRequired is true, leaving e unchanged otherwise. After WHERE, the criteria are
		/// parsed with n and one more value is read past them.
		/// </summary>
		public void T(Xm parser, bool whereRequired, bool allowUnmatchedParen)
		{
			XG token  =  parser.A();
			if (token.m())
			{
				e = null;
				return;
			}
			if (!token.Equals("WHERE"))
			{
				if (whereRequired)
				{
					throw parser.f(Nk.h("Expected WHERE. Found {0}", new Object[] {parser.l()}));
				}
			}
			else
			{
				e = n(parser, allowUnmatchedParen);
				parser.A();
			}
		}
		
		protected internal hD i(Xm parser)
		{
			hD criteria  =  n(parser, false);
			return criteria;
		}
		
		/// <summary>
		/// A shunting-yard parse. Operands built by the three-argument n go on operands, and NOT,
		/// AND, OR and parentheses go on operators. Reading stops at the end of the statement or
		/// when an operand follows an operand. Example: for NOT a = 1, NOT is pushed, then a = 1;
		/// the final loop pops NOT, and U negates that condition in place to a != 1.
		/// </summary>
		protected internal hD n(Xm parser, bool allowUnmatchedParen)
		{
			XG first  =  parser.T();
			if (first.m())
			{
				throw parser.f(Nk.h("Expected criteria after 'WHERE', but statement ended prematurely.", new Object[0]));
			}
			IGT<hD> operands  =  new IGT<hD>();
			IGT<Xw> operators  =  new IGT<Xw>();
			bool lastWasOperand  =  false;
			// A one-element array, so the three-argument n can lower the count when it consumes a
			// ")" that closes its own operand.
			int[] depth  =  {0};
			Xw top;
			while (true)
			{
				XG token  =  parser.T();
				if (token.m())
				{
					break;
				}
				Xw op  =  J(token.Q);
				if (op == Xw.d)
				{
					if (lastWasOperand)
					{
						break;
					}
					operands.f(n(parser, operators, depth));
					lastWasOperand = true;
				}
				else
				{
					lastWasOperand = false;
					parser.A();
					if (op == Xw.f)
					{
						depth[0]++;
						operators.f(op);
					}
					else if (op == Xw.a)
					{
						operators.f(op);
					}
					else if (op == Xw.g)
					{
						depth[0]--;
						bool matched  =  false;
						while (operators.B() > 0)
						{
							top = operators.T();
							if (top == Xw.f)
							{
								matched = true;
								break;
							}
							U(operands, top);
						}
						// A ")" with no "(" on the stack ends these criteria when parser.axe is
						// positive or allowUnmatchedParen is true, calling parser.C() first;
						// otherwise it throws.
						if (!matched)
						{
							if ((parser.axe > 0) || allowUnmatchedParen)
							{
								parser.C();
								break;
							}
							else
							{
								throw parser.f(Nk.h("Found ')' with no matching '('.", new Object[0]));
							}
						}
						// When the outermost group closes, a pending NOT is applied to the group's
						// result. Parsing then stops unless the next value is AND, OR, or a value
						// with axa XS.g.
						if (depth[0] == 0)
						{
							if ((operators.B() > 0) && (operators.w() == Xw.a))
							{
								operators.T();
								l(operands.w());
							}
							token = parser.T();
							if ((!token.Equals("AND")) && ((!token.Equals("OR")) && token.axa != XS.g))
							{
								break;
							}
						}
					}
					else
					{
						// Stacked operators that op is not <= to are applied before op is pushed,
						// so which operator binds tighter follows the Xw ordering.
						while (operators.B() > 0)
						{
							top = operators.w();
							if (op <= top)
							{
								break;
							}
							operators.T();
							U(operands, top);
						}
						operators.f(op);
					}
				}
			}
			// Applies the remaining operators; a leftover parenthesis means a "(" was never
			// closed.
			while (operators.B() > 0)
			{
				top = operators.T();
				if ((top == Xw.g) || (top == Xw.f))
				{
					throw parser.f(Nk.h("Found '(' with no matching ')'.", new Object[0]));
				}
				U(operands, top);
			}
			hD result  =  operands.T();
			return result;
		}
		/// <summary>
		/// Negates a tree in place by De Morgan's rules. An hS swaps Xw.b (and) with Xw.c (or) and
		/// negates both children, and an hq flips its comparison. Example: NOT (a = 1 AND b &lt; 2)
		/// becomes a != 1 OR b &gt;= 2. Any other comparison text, including the empty one built
		/// for a bare function, throws.
		/// </summary>
		protected internal void l(hD criteria)
		{
			if (criteria is hS junction)
			{
				switch (junction.K)
				{
					case Xw.b: 
						junction.K = Xw.c;
						l(junction.g);
						l(junction.X);
						break;
					case Xw.c: 
						junction.K = Xw.b;
						l(junction.g);
						l(junction.X);
						break;
				}
			}
			else
			{
				hq condition  =  ((hq) criteria);
				if (condition.c.Equals("="))
				{
					condition.c = "!=";
				}
				else if (condition.c.Equals("!="))
				{
					condition.c = "=";
				}
				else if (condition.c.Equals("<"))
				{
					condition.c = ">=";
				}
				else if (condition.c.Equals(">"))
				{
					condition.c = "<=";
				}
				else if (condition.c.Equals(">="))
				{
					condition.c = "<";
				}
				else if (condition.c.Equals("<="))
				{
					condition.c = ">";
				}
				else if (condition.c.Equals("IS"))
				{
					condition.c = "IS NOT";
				}
				else if (condition.c.Equals("IS NOT"))
				{
					condition.c = "IS";
				}
				else if (condition.c.Equals("LIKE"))
				{
					condition.c = "NOT LIKE";
				}
				else if (condition.c.Equals("NOT LIKE"))
				{
					condition.c = "LIKE";
				}
				else if (condition.c.Equals("IN"))
				{
					condition.c = "NOT IN";
				}
				else if (condition.c.Equals("NOT IN"))
				{
					condition.c = "IN";
				}
				else
				{
					throw Nk.f("SqlException", "Unable to negate the operator {0}", new Object[] {condition.c});
				}
			}
		}
		
		/// <summary>
		/// NOT negates the operand returned by operands.w() in place and leaves the stack
		/// unchanged. AND and OR pop right and then left, and push an hS that joins them in source
		/// order.
		/// </summary>
		protected internal void U(IGT<hD> operands, Xw op)
		{
			if (op == Xw.a)
			{
				l(operands.w());
			}
			else
			{
				hD right  =  operands.T();
				hD left  =  operands.T();
				hS junction  =  new hS(op, left, right);
				operands.f(junction);
			}
		}
		/// <summary>
		/// Text that matches and, not or or through IGE.s maps to an operator, and parentheses
		/// match exactly. Anything else maps to Xw.d, which n treats as the start of an operand.
		/// </summary>
		protected internal Xw J(string token)
		{
			Xw op;
			if (IGE.s(token, "and"))
			{
				op = Xw.b;
			}
			else if (IGE.s(token, "not"))
			{
				op = Xw.a;
			}
			else if (IGE.s(token, "or"))
			{
				op = Xw.c;
			}
			else if (token.Equals("("))
			{
				op = Xw.f;
			}
			else if (token.Equals(")"))
			{
				op = Xw.g;
			}
			else
			{
				op = Xw.d;
			}
			return op;
		}
		/// <summary>
		/// Parses one comparison: a column or function through x, an operator, and a right side. A
		/// ")" right after the left side closes a "(" that sits on top of the stack. A function
		/// followed by AND or OR becomes a condition with an empty operator.
		/// </summary>
		protected internal hD n(Xm parser, IGT<Xw> operators, int[] depth)
		{
			hm[] columns  =  new hm[1];
			XG left  =  x(parser, false, defaultTable, columns);
			XG op  =  parser.T();
			bool isFunction  =  columns[0] is hF;
			if (op.Equals(")") && (depth[0] > 0) && (operators.B() > 0) && operators.w() == Xw.f)
			{
				operators.T();
				depth[0]--;
				parser.A();
				op = parser.T();
			}
			if ((op.Equals("AND") || op.Equals("OR")) && isFunction)
			{
				hD functionOnly  =  new hq((hF) columns[0], "", new XG("", XS.c));
				return functionOnly;
			}
			parser.A();
			// IS NOT, NOT LIKE and NOT IN are merged into single operators, and <> is rewritten to
			// !=.
			if (EqualsIgnoreCase("IS", op.Q))
			{
				XG next  =  parser.T();
				if (EqualsIgnoreCase("NOT", next.Q))
				{
					next = parser.A();
					op = new XG("IS NOT", XS.g);
				}
			}
			if (EqualsIgnoreCase("<>", op.Q))
			{
				op = new XG("!=", XS.g);
			}
			if (EqualsIgnoreCase("NOT", op.Q))
			{
				XG next  =  parser.T();
				if (EqualsIgnoreCase("LIKE", next.Q))
				{
					next = parser.A();
					op = new XG("NOT LIKE", XS.g);
				}
				else if (EqualsIgnoreCase("IN", next.Q))
				{
					next = parser.A();
					op = new XG("NOT IN", XS.g);
				}
			}
			XG right  =  parser.A();
			// The right side of IN must start with "(". A SELECT inside is joined back with
			// spaces, quoting values whose w is set and counting nested parentheses so that only
			// the matching ")" ends it. Otherwise non-comma values go into an Xo, and with G at 1
			// a list of an XG.W value and 5 yields @1 and 5.
			if (EqualsIgnoreCase("IN", op.Q) || EqualsIgnoreCase("NOT IN", op.Q))
			{
				if (right.Equals("("))
				{
					right = parser.A();
					IGh subquery  =  null;
					Xo items  =  null;
					int depth  =  0;
					if (right.Equals("SELECT"))
					{
						subquery = new IGh();
					}
					else
					{
						items = new Xo();
					}
					while (!right.m() && !(right.Equals(")") && depth == 0))
					{
						if (items != null)
						{
							if (right.Equals(XG.W))
							{
								items.T(new XG("@" + G++, XS.a));
							}
							else if (!right.Equals(","))
							{
								items.T(right);
							}
						}
						else
						{
							if (subquery.T() > 0)
							{
								subquery.cb(" ");
							}
							if (right.w)
							{
								subquery.cb("'").cb(right.Q).cb("'");
							}
							else
							{
								subquery.cb(right.Q);
								if (right.Equals("("))
								{
									depth++;
								}
								else if (right.Equals(")"))
								{
									depth--;
								}
							}
						}
						right = parser.A();
					}
					if (items != null)
					{
						right = items;
						right.Q = items.ToString();
					}
					else
					{
						right = new XG("(" + subquery.ToString() + ")", XS.c);
					}
				}
				else
				{
					throw Nk.f("SqlException", "The [{0}] must be followed by a list of items enclosed in a parenthesis.", new Object[] {op.Q});
				}
			}
			// A missing part throws unless the left side is a function.
			if ((left.m() || op.m() || right.m()) && !isFunction)
			{
				throw parser.f(Nk.h("Unexpected end of statement while parsing criteria.", new Object[0]));
			}
			// A placeholder is renamed @G and G is incremented. An XS.g "(" takes the value inside
			// and requires a closing ")".
			if (right.Equals(XG.W))
			{
				right = new XG("@" + G++, XS.a);
			}
			else if ((right.axa == XS.g) && right.Equals("("))
			{
				right = parser.A();
				parser.D(")");
			}
			XG after  =  parser.T();
			hF function  =  null;
			// When "(" follows the right side, ParseFunction builds an hF that replaces right in
			// the condition.
			if (after.Equals("("))
			{
				function = this.ParseFunction(parser, null, new hm[1]);
			}
			string escape  =  null;
			// Only LIKE and NOT LIKE take an ESCAPE, and the value after it becomes the escape
			// text.
			if (EqualsIgnoreCase("LIKE", op.Q) || EqualsIgnoreCase("NOT LIKE", op.Q))
			{
				if (EqualsIgnoreCase("ESCAPE", after.Q))
				{
					parser.A();
					escape = parser.A().Q;
				}
			}
			hD criteria;
			if (isFunction)
			{
				if (function != null)
				{
					criteria = new hq((hF) columns[0], op.Q, function);
				}
				else
				{
					criteria = new hq((hF) columns[0], op.Q, right);
				}
			}
			else if (function != null)
			{
				criteria = new hq(left, op.Q, function);
			}
			else if (escape != null)
			{
				criteria = new hq(left, op.Q, right, escape);
			}
			else
			{
				criteria = new hq(left, op.Q, right);
			}
			return criteria;
		}
		private static bool EqualsIgnoreCase(string first, string second)
		{
			bool equal  =  IGE.s(first, second);
			return equal;
		}
		
		
		/// <summary>
		/// Builds an hF from a name and its arguments in parentheses. A dotted name keeps only the
		/// part after the last dot, and the prefix is inserted at the end as the first argument.
		/// DISTINCT appends _DISTINCT, so COUNT(DISTINCT x) gets the name COUNT_DISTINCT.
		/// </summary>
		private hF ParseFunction(Xm parser, string tableName, hm[] argument)
		{
			hF function  =  new hF("");
			XG token  =  parser.l();
			hm owner  =  null;
			if ((token.axa == XS.a) && !token.w)
			{
				string name  =  token.Q;
				int dot  =  name.LastIndexOf('.');
				if (dot > -1)
				{
					string prefix  =  IGE.O(name, 0, dot);
					owner = new hm(prefix, prefix, new XG(prefix, XS.a));
					token = new XG(IGE.O(name, dot + 1, name.Length), XS.a);
				}
			}
			function.awu = token;
			function.P = function.awu.Q;
			bool expectArgument  =  false;
			parser.A();
			XG arg  =  parser.A();
			bool distinctParen  =  false;
			if ((function.P != null) && !arg.w && arg.Equals("DISTINCT"))
			{
				function.P += "_DISTINCT";
				if (parser.T().Equals("("))
				{
					distinctParen = true;
					parser.A();
					arg = parser.A();
				}
				else
				{
					arg = parser.A();
				}
			}
			while (!arg.Equals(")"))
			{
				if (arg.m())
				{
					if (expectArgument)
					{
						throw parser.f(Nk.h("Unexpected end of statement. Expected a parameter.", new Object[0]));
					}
					throw parser.f(Nk.h("Unexpected end of statement. Expected end parenthesis.", new Object[0]));
				}
				if (arg.q("FROM"))
				{
					throw parser.f(Nk.h("Expected end parenthesis. Found {0}.", new Object[] {arg.Q}));
				}
				// XS.a values, and XS.e values whose w is false, are parsed as columns through x
				// when n() is false. Other values are stored as they are, and after an XS.g value
				// another argument is expected.
				if (((arg.axa == XS.a) || ((arg.axa == XS.e) && !arg.w)) && !arg.n())
				{
					x(parser, true, tableName, argument);
					if (distinctParen)
					{
						parser.A();
					}
					function.A.Add(argument[0]);
					expectArgument = false;
					// After the argument, CAST adds the data type, length and scale, with -1 for a
					// length or scale that is absent. Example: CAST(p AS T(10, 2)) gives the
					// arguments p, T, 10 and 2.
					if (function.P.ToUpper().Equals("CAST"))
					{
						parser.D("AS");
						XG dataType  =  parser.A();
						if (dataType.axa != XS.a)
						{
							throw parser.f(Nk.h("Syntax error near [{0}]. Expected datatype.", new Object[] {dataType}));
						}
						XG length  =  new XG("-1", XS.d);
						XG scale  =  new XG("-1", XS.d);
						if (parser.T().Equals("("))
						{
							parser.A();
							length = parser.A();
							if (length.axa != XS.d)
							{
								throw parser.f(Nk.h("Syntax error near [{0}]. Expected length.", new Object[] {length}));
							}
							if (parser.T().Equals(","))
							{
								parser.A();
								scale = parser.A();
								if (scale.axa != XS.d)
								{
									throw parser.f(Nk.h("Syntax error near [{0}]. Expected scale.", new Object[] {scale}));
								}
							}
							parser.D(")");
						}
						function.A.Add(dataType);
						function.A.Add(length);
						function.A.Add(scale);
					}
				}
				else if (arg.r(","))
				{
					// A comma is rejected before the first argument or directly after another
					// comma.
					if ((function.A.A() == 0) || expectArgument)
					{
						throw parser.f(Nk.h("Unexpected delimiter '{0}'.", new Object[] {arg.Q}));
					}
					expectArgument = true;
				}
				else if ((function.A.A() > 0) && (!expectArgument))
				{
					throw parser.f(Nk.h("Expected ',', found '{0}'", new Object[] {arg.Q}));
				}
				else
				{
					function.A.Add(arg);
					expectArgument = arg.axa == XS.g;
				}
				arg = parser.A();
			}
			if (owner != null)
			{
				function.A.C(0, owner);
			}
			hF result  =  function;
			return result;
		}
	}
}
