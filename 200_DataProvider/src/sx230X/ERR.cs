/*
 * Describes one table reference in a statement. It can be a plain table named by catalog, schema
 * and name with an alias, or it can carry a nested statement, a nested ERR, an Ega result, an ERQ,
 * an EvQ source or an ERU hint. Every constructor ends in the nine-argument one, and the
 * ten-argument form packs catalog, schema and name into a new three-element parts array. d(open,
 * close) renders the quoted, dotted name, z() descends through nested joins and queries, and the
 * boolean checks classify the reference. lG clones the result, the nested join and the nested
 * query but shares the remaining fields.
 */
using System;
using EvdeFen.ODBCm.B.amazonS3;
using sx1653;
using sx230X;
using sx101u;

namespace sx230X
{
	//
	// Summary:
	//     A compound class used to represent complicated external table references. For
	//     example, Car.Engine.Valve
	public sealed class ERR : EJK, EJs
	{
		private readonly string catalog;

		private readonly string schema;

		private readonly string name;

		private readonly string alias;

		private readonly Ega selectResult;

		private readonly ERR nestedJoin;

		private readonly ERh nestedQuery;

		private readonly ERQ virtualTable;

		private readonly EvQ tableSource;

		private readonly ERU tableHint;

		private readonly string[] parts;

		private ERp state;

		public ERR(ERQ table)
			: this((string)null, null, table.Y(), table.Y(), (Ega)null, (ERR)null, (ERh)null, table, (EvQ)null, (ERU)null)
		{
		}

		public ERR(string tableName)
			: this((string)null, null, tableName, tableName, (Ega)null, (ERR)null, (ERh)null, (ERQ)null, (EvQ)null, (ERU)null)
		{
		}

		public ERR(string tableName, string tableAlias)
			: this((string)null, null, tableName, tableAlias, (Ega)null, (ERR)null, (ERh)null, (ERQ)null, (EvQ)null, (ERU)null)
		{
		}

		public ERR(string tableCatalog, string tableSchema, string tableName)
			: this(tableCatalog, tableSchema, tableName, tableName, (Ega)null, (ERR)null, (ERh)null, (ERQ)null, (EvQ)null, (ERU)null)
		{
		}

		public ERR(string tableCatalog, string tableSchema, string tableName, string tableAlias)
			: this(tableCatalog, tableSchema, tableName, tableAlias, (Ega)null, (ERR)null, (ERh)null, (ERQ)null, (EvQ)null, (ERU)null)
		{
		}

		public ERR(ERh query, string tableName, string tableAlias)
			: this((string)null, null, tableName, tableAlias, (Ega)null, (ERR)null, query, (ERQ)null, (EvQ)null, (ERU)null)
		{
		}

		public ERR(ERh query, string tableAlias)
			: this((string)null, null, "NESTED_QUERY", tableAlias, (Ega)null, (ERR)null, query, (ERQ)null, (EvQ)null, (ERU)null)
		{
		}

		public ERR(string tableCatalog, string tableSchema, string tableName, string tableAlias, Ega result)
			: this(tableCatalog, tableSchema, tableName, tableAlias, result, (ERR)null, (ERh)null, (ERQ)null, (EvQ)null, (ERU)null)
		{
		}

		/// <summary>
		/// As in the nested-query form, a fixed name ("NESTED_JOIN") is used in place of a table
		/// name.
		/// </summary>
		public ERR(string tableAlias, ERR join)
			: this((string)null, null, "NESTED_JOIN", tableAlias, (Ega)null, join, (ERh)null, (ERQ)null, (EvQ)null, (ERU)null)
		{
		}

		public ERR(string tableCatalog, string tableSchema, string tableName, string tableAlias, ERR join)
			: this(tableCatalog, tableSchema, tableName, tableAlias, (Ega)null, join, (ERh)null, (ERQ)null, (EvQ)null, (ERU)null)
		{
		}

		public ERR(string tableCatalog, string tableSchema, string tableName, string tableAlias, Ega result, ERR join, ERh query, ERQ table)
			: this(tableCatalog, tableSchema, tableName, tableAlias, result, join, query, table, (EvQ)null, (ERU)null)
		{
		}

		/// <summary>
		/// Catalog, schema and name go into a new three-element array, so on this path parts always
		/// has exactly three entries.
		/// </summary>
		public ERR(string tableCatalog, string tableSchema, string tableName, string tableAlias, Ega result, ERR join, ERh query, ERQ table, EvQ source, ERU hint)
			: this(new string[3] { tableCatalog, tableSchema, tableName }, tableName, tableAlias, result, join, query, table, source, hint)
		{
		}

		/// <summary>
		/// The array needs at least three elements. Element 2 is overwritten with tableName in the
		/// caller's own array, and catalog and schema are read from elements 0 and 1.
		/// </summary>
		public ERR(string[] nameParts, string tableName, string tableAlias, Ega result, ERR join, ERh query, ERQ table, EvQ source, ERU hint)
		{
			parts = nameParts;
			parts[2] = tableName;
			catalog = nameParts[0];
			schema = nameParts[1];
			name = tableName;
			alias = tableAlias;
			selectResult = result;
			nestedJoin = join;
			nestedQuery = query;
			virtualTable = table;
			tableSource = source;
			tableHint = hint;
		}

		public static ERR h(string tableAlias)
		{
			// The name is Placeholder, which Ac() later recognises; only the alias comes from the
			// caller.
			ERR c = new ERR(Placeholder, tableAlias);
			return c;
		}

		public object lG()
		{
			// The result, the nested join and the nested query are cloned, while the parts array,
			// the ERQ, the source and the hint are shared with the original.
			ERR b = new ERR(parts, name, alias, (selectResult != null) ? ((Ega)selectResult.lG()) : null, (nestedJoin != null) ? ((ERR)nestedJoin.lG()) : null, (nestedQuery != null) ? ((ERh)nestedQuery.lG()) : null, virtualTable, tableSource, tableHint);
			// The clone gets the same ERp instance, not a copy.
			b.state = state;
			object c = b;
			return c;
		}

		public string m()
		{
			string b = catalog;
			return b;
		}

		public string r()
		{
			string b = schema;
			return b;
		}

		public string s()
		{
			string b = name;
			return b;
		}

		public string E()
		{
			string b = alias;
			return b;
		}

		public Ega L()
		{
			Ega b = selectResult;
			return b;
		}

		public ERR o()
		{
			ERR b = nestedJoin;
			return b;
		}

		public ERh Q()
		{
			ERh b = nestedQuery;
			return b;
		}

		public ERQ P()
		{
			ERQ b = virtualTable;
			return b;
		}

		public string v()
		{
			// A '\0' quote means no quoting, because d and QuoteName add a quote character only
			// when it is not zero.
			string b = a('\0');
			return b;
		}

		public string a(char quote)
		{
			string c = d(quote, quote);
			return c;
		}

		public string d(char open, char close)
		{
			// With neither catalog nor schema set, only the name is returned, quoted by QuoteName.
			// Otherwise each part that Ba.ik does not reject is quoted, and Ba.Jc gets the pieces
			// with ".". ERZ uses the same Ba.ik test to reject a missing table name.
			if (catalog == null && schema == null)
			{
				return QuoteName(open, close);
			}
			EoZ<string> list = new EoZ<string>();
			for (int index = 0; index < parts.Length; index++)
			{
				if (!Ba.ik(parts[index]))
				{
					TTJ builder = new TTJ();
					if (open != 0)
					{
						builder.MG(open);
					}
					builder.MG(parts[index]);
					if (close != 0)
					{
						builder.MG(close);
					}
					// Entries past the third can only come from the nine-argument constructor.
					// They go through list.n at position index - 3 instead of being appended.
					if (index < 3)
					{
						list.Add(builder.ToString());
					}
					else
					{
						list.n(index - 3, builder.ToString());
					}
				}
			}
			return Ba.Jc(".", list);
		}

		private string QuoteName(char open, char close)
		{
			// When open is '\0', close is ignored and the bare name is returned. Open '[' and
			// close ']' with the name Car give "[Car]".
			string text = ((open == '\0') ? name : (open + name + close));
			return text;
		}

		public string i()
		{
			string text = s();
			bool flag = EmB.m(text);
			// The alias is returned only when it is non-null and EmB.m(name) is false; in every
			// other case the name is returned.
			if (!flag && alias != null)
			{
				text = alias;
			}
			string text2 = text;
			return text2;
		}

		public string[] d()
		{
			string[] b = parts;
			return b;
		}

		public ERR z()
		{
			ERR b;
			// Follows a nested join first, then the nested query's lF() reference, recursively. A
			// query with no such reference, or a plain table, returns this. For example, a
			// reference wrapping a nested join to plain table B returns B.
			if (nestedJoin != null)
			{
				b = nestedJoin.z();
			}
			else if (nestedQuery != null)
			{
				ERR table = nestedQuery.lF();
				b = ((table == null) ? this : table.z());
			}
			else
			{
				b = this;
			}
			return b;
		}

		public EvQ Ax()
		{
			EvQ b = tableSource;
			return b;
		}

		public ERU AA()
		{
			ERU b = tableHint;
			return b;
		}

		public void BZ(EIx visitor)
		{
			// Only this reference is reported to the visitor; nested joins and queries are not
			// walked here, unlike ERI.BZ.
			visitor.SA(this);
		}

		public bool Am()
		{
			bool b = nestedQuery != null;
			return b;
		}

		public bool Ar()
		{
			bool b;
			if (nestedJoin != null)
			{
				bool flag = true;
				b = flag;
			}
			else
			{
				bool flag = false;
				b = flag;
			}
			return b;
		}

		public bool AH()
		{
			bool b;
			if (virtualTable != null)
			{
				bool flag = true;
				b = flag;
			}
			else
			{
				bool flag = false;
				b = flag;
			}
			return b;
		}

		public bool As()
		{
			bool b;
			// True only when there is no nested query, no nested join and no select result; the
			// ERQ, the source and the hint are not checked.
			if (!Am() && !Ar())
			{
				bool flag = !AE();
				b = flag;
			}
			else
			{
				bool flag = false;
				b = flag;
			}
			return b;
		}

		public bool Ac()
		{
			bool b = Ba.ne(name, Placeholder);
			return b;
		}

		public bool AE()
		{
			bool b;
			if (L() == null)
			{
				bool flag = false;
				b = flag;
			}
			else
			{
				bool flag = true;
				b = flag;
			}
			return b;
		}

		public bool AL()
		{
			bool b;
			if (tableSource == null)
			{
				bool flag = false;
				b = flag;
			}
			else
			{
				bool flag = true;
				b = flag;
			}
			return b;
		}

		public bool Ao()
		{
			// True when an alias is set and differs from the name under case-sensitive
			// string.Equals. Name "Orders" with alias "o" gives true and alias "Orders" gives
			// false. The one-name constructors set the alias to the name, so they give false.
			bool flag = (s() == null && E() != null) || (s() != null && E() != null && !s().Equals(E()));
			bool flag2 = flag;
			return flag2;
		}

		/// <summary>
		/// The name that h() assigns and Ac() tests for.
		/// </summary>
		private static readonly string Placeholder = "____";
	}
}
