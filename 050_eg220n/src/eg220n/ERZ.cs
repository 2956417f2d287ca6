/*
 * Describes one table source in a FROM clause. It can be a plain or qualified table name with an
 * optional alias, a nested join, a subquery or a table-valued function, plus an optional following
 * join, an option and a modifier. Every constructor ends in the array-based one, which keeps
 * catalog, schema and name both in fields and in nameParts. a() renders the dotted, optionally
 * quoted name, N() picks the name to refer to the table by, and D() follows nested joins and
 * subqueries down to the innermost first table. Only the marker can change after construction, and
 * XS clones the join, the nested join and the subquery.
 */
using System;
using System.Runtime.CompilerServices;

namespace eg220n
{
	internal sealed class ERZ : EnX, Enf
	{
		public ERZ(Eqc function) : this(null, null, function.L(), function.L(), null, null, null, function, null, null)
		{
		}

		public ERZ(string name) : this(null, null, name, name, null, null, null, null, null, null)
		{
		}

		public ERZ(string name, string alias) : this(null, null, name, alias, null, null, null, null, null, null)
		{
		}

		public ERZ(string catalog, string schema, string name) : this(catalog, schema, name, name, null, null, null, null, null, null)
		{
		}

		public ERZ(string catalog, string schema, string name, string alias) : this(catalog, schema, name, alias, null, null, null, null, null, null)
		{
		}

		public ERZ(ERR subquery, string name, string alias) : this(null, null, name, alias, null, null, subquery, null, null, null)
		{
		}

		/// <summary>
		/// A subquery given only an alias gets the fixed name NESTED_QUERY, so x() is never null
		/// for it.
		/// </summary>
		public ERZ(ERR subquery, string alias) : this(null, null, "NESTED_QUERY", alias, null, null, subquery, null, null, null)
		{
		}

		public ERZ(string catalog, string schema, string name, string alias, Eoo join) : this(catalog, schema, name, alias, join, null, null, null, null, null)
		{
		}

		public ERZ(string alias, ERZ nestedJoin) : this(null, null, "NESTED_JOIN", alias, null, nestedJoin, null, null, null, null)
		{
		}

		public ERZ(string catalog, string schema, string name, string alias, ERZ nestedJoin) : this(catalog, schema, name, alias, null, nestedJoin, null, null, null, null)
		{
		}

		public ERZ(string catalog, string schema, string name, string alias, Eoo join, ERZ nestedJoin, ERR subquery, Eqc function) : this(catalog, schema, name, alias, join, nestedJoin, subquery, function, null, null)
		{
		}

		/// <summary>
		/// Packs catalog, schema and name into a three-element array, whose name slot the target
		/// constructor writes again.
		/// </summary>
		public ERZ(string catalog, string schema, string name, string alias, Eoo join, ERZ nestedJoin, ERR subquery, Eqc function, EoE option, ERn modifier) : this(new string[]
		{
			catalog,
			schema,
			name
		}, name, alias, join, nestedJoin, subquery, function, option, modifier)
		{
		}

		/// <summary>
		/// The array is kept as given and its third slot is overwritten with name, so it needs at
		/// least three elements. Catalog and schema are read from slots 0 and 1.
		/// </summary>
		public ERZ(string[] parts, string name, string alias, Eoo join, ERZ nestedJoin, ERR subquery, Eqc function, EoE option, ERn modifier)
		{
			this.nameParts = parts;
			this.nameParts[2] = name;
			this.catalog = parts[0];
			this.schema = parts[1];
			this.name = name;
			this.alias = alias;
			this.join = join;
			this.nestedJoin = nestedJoin;
			this.subquery = subquery;
			this.function = function;
			this.option = option;
			this.modifier = modifier;
		}

		/// <summary>
		/// Builds a table entry with the placeholder name, which Vx recognises later.
		/// </summary>
		public static ERZ a(string alias)
		{
			return new ERZ(ERZ.PlaceholderName, alias);
		}

		public object XS()
		{
			return new ERZ(this.nameParts, this.name, this.alias, (this.join == null) ? null : ((Eoo)this.join.XS()), (this.nestedJoin == null) ? null : ((ERZ)this.nestedJoin.XS()), (this.subquery == null) ? null : ((ERR)this.subquery.XS()), this.function, this.option, this.modifier)
			{
				marker = this.marker
			};
		}

		public string e()
		{
			string result = this.catalog;
			return result;
		}

		public string V()
		{
			string result = this.schema;
			return result;
		}

		public string x()
		{
			string result = this.name;
			return result;
		}

		public string i()
		{
			string result = this.alias;
			return result;
		}

		public Eoo L()
		{
			Eoo result = this.join;
			return result;
		}

		public ERZ j()
		{
			ERZ result = this.nestedJoin;
			return result;
		}

		public ERR t()
		{
			ERR result = this.subquery;
			return result;
		}

		public Eqc O()
		{
			Eqc result = this.function;
			return result;
		}

		/// <summary>
		/// A '\0' quote character means no quote is added, so this gives the bare qualified name.
		/// </summary>
		public string M()
		{
			string result = this.i('\0');
			return result;
		}

		public string i(char quote)
		{
			string result = this.a(quote, quote);
			return result;
		}

		/// <summary>
		/// When catalog and schema are both null, only the name is quoted. Otherwise each part for
		/// which cwn.sH is false is wrapped in the quotes, and the results are joined with '.'. For
		/// example, catalog c, schema s and name t with '[' and ']' give [c].[s].[t].
		/// </summary>
		public string a(char openQuote, char closeQuote)
		{
			string result;
			if (this.catalog == null && this.schema == null)
			{
				result = this.Quote(openQuote, closeQuote);
			}
			else
			{
				EDh<string> parts = new EDh<string>();
				for (int index = 0; index < this.nameParts.Length; index++)
				{
					bool flag = cwn.sH(this.nameParts[index]);
					if (!flag)
					{
						aKa builder = new aKa();
						bool flag2 = openQuote != '\0';
						if (flag2)
						{
							builder.Ey(openQuote);
						}
						builder.Ey(this.nameParts[index]);
						bool flag3 = closeQuote != '\0';
						if (flag3)
						{
							builder.Ey(closeQuote);
						}
						bool flag4 = index < 3;
						if (flag4)
						{
							parts.Add(builder.ToString());
						}
						else
						{
							parts.H(index - 3, builder.ToString());
						}
					}
				}
				result = cwn.bT(".", parts);
			}
			return result;
		}

		/// <summary>
		/// Adds both quotes whenever openQuote is nonzero; closeQuote is not tested on its own.
		/// </summary>
		private string Quote(char openQuote, char closeQuote)
		{
			string result;
			if (openQuote != '\0')
			{
				result = string.Concat(new object[]
				{
					openQuote,
					this.name,
					closeQuote
				});
			}
			else
			{
				result = this.name;
			}
			return result;
		}

		/// <summary>
		/// Starts from the table name and switches to the alias only when Emw.B rejects the name
		/// and an alias is set.
		/// </summary>
		public string N()
		{
			string text = this.x();
			bool flag = !Emw.B(text);
			if (flag)
			{
				bool flag2 = this.alias != null;
				if (flag2)
				{
					text = this.alias;
				}
			}
			return text;
		}

		public string[] c()
		{
			string[] result = this.nameParts;
			return result;
		}

		/// <summary>
		/// Checks a nested join first, then the subquery's first table, and recurses on whichever
		/// it finds. A subquery with no first table, or a plain entry, yields this instance.
		/// </summary>
		public ERZ D()
		{
			ERZ result;
			if (this.nestedJoin != null)
			{
				result = this.nestedJoin.D();
			}
			else
			{
				bool flag = this.subquery != null;
				if (flag)
				{
					ERZ first = this.subquery.XG();
					bool flag2 = first != null;
					if (flag2)
					{
						result = first.D();
						return result;
					}
				}
				result = this;
			}
			return result;
		}

		public EoE f()
		{
			return this.option;
		}

		public ERn Y()
		{
			return this.modifier;
		}

		public void vn(Enw visitor)
		{
			visitor.vu(this);
		}

		public bool a()
		{
			bool result = this.subquery != null;
			return result;
		}

		public bool Z()
		{
			bool result = this.nestedJoin != null;
			return result;
		}

		public bool Ve()
		{
			bool result = this.function != null;
			return result;
		}

		/// <summary>
		/// True for a plain table entry: no subquery, no nested join and no following join.
		/// </summary>
		public bool VV()
		{
			bool result = !this.a() && !this.Z() && !this.VG();
			return result;
		}

		public bool Vx()
		{
			return cwn.iM(this.name, ERZ.PlaceholderName);
		}

		public bool VG()
		{
			bool result = this.L() != null;
			return result;
		}

		public bool Vi()
		{
			return this.option != null;
		}

		/// <summary>
		/// True when an alias is set and differs from the name, including when there is no name; a
		/// null alias always gives false. For example, name "T" with alias "t" gives true, since
		/// string.Equals here is case-sensitive.
		/// </summary>
		public bool VL()
		{
			bool result = (this.x() == null && this.i() != null) || (this.x() != null && this.i() != null && !this.x().Equals(this.i()));
			return result;
		}

		private readonly string catalog;

		private readonly string schema;

		private readonly string name;

		private readonly string alias;

		private readonly Eoo join;

		private readonly ERZ nestedJoin;

		private readonly ERR subquery;

		private readonly Eqc function;

		private readonly EoE option;

		private readonly ERn modifier;

		/// <summary>
		/// Holds catalog, schema and name in slots 0 to 2, and a() walks the whole array.
		/// </summary>
		private readonly string[] nameParts;

		/// <summary>
		/// Within this class the marker is only copied across by XS.
		/// </summary>
		private EqK marker;

		/// <summary>
		/// This name marks placeholder entries that exist only to carry an alias; a(string) creates
		/// them and Vx tests for them.
		/// </summary>
		private static readonly string PlaceholderName = "____";
	}
}
