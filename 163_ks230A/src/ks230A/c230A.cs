/*
 * Inspects and rewrites parsed query trees. PgS holds static predicates that walk column lists,
 * nested call arguments and join chains, and PgM and Pgj compare column and table names in both
 * directions. Pga, Pgb, Pgo and PgN each pair an IA test with an II rewrite that turns a NULLIF,
 * IIF, COALESCE or IF call into a CASE call, and PgQ turns an @@ literal column into a
 * SYSTEM_VARIABLE call. IA should pass before II is called, because several II methods cast
 * without checking. Pgd builds altered node copies, Pgw caches metadata lookups per
 * catalog/schema/table key until R clears them, and Pge adjusts table name parts before calling
 * its base class.
 */
using System;

namespace ks230A {
	internal sealed class PgS
	{
		/// <summary>
		/// Returns true at the first column that passes s and false for an empty list; the using
		/// block disposes the enumerator even after the early break.
		/// </summary>
		public static bool R(PoN<Por> columns)
		{
			bool found = false;
			using (Pow<Por> enumerator = columns.F())
			{
				while (enumerator.MoveNext())
				{
					if (s(enumerator.Current))
					{
						found = true;
						break;
					}
				}
			}
			return found;
		}
		/// <summary>
		/// A node that is not a PQw gives false. A PQw whose name passes Pde.i gives true;
		/// otherwise the check recurses depth first into its arguments and stops at the first
		/// match, so f(g(x)) is true when only g passes.
		/// </summary>
		public static bool s(Pot node)
		{
			bool found = false;
			if (node is PQw)
			{
				PQw call = (PQw)node;
				PoN<Pot> arguments = call.X();
				if (Pde.i(((Por)call).X()))
				{
					found = true;
				}
				else
				{
					using (Pow<Pot> enumerator = arguments.F())
					{
						while (enumerator.MoveNext())
						{
							if (s(enumerator.Current))
							{
								found = true;
								break;
							}
						}
					}
				}
			}
			return found;
		}
		/// <summary>
		/// Same walk as R, but each column is tested with b.
		/// </summary>
		public static bool j(PoN<Por> columns)
		{
			bool found = false;
			using (Pow<Por> enumerator = columns.F())
			{
				while (enumerator.MoveNext())
				{
					if (b(enumerator.Current))
					{
						found = true;
						break;
					}
				}
			}
			return found;
		}
		/// <summary>
		/// Same shape as s, with Pde.P as the name test.
		/// </summary>
		public static bool b(Pot node)
		{
			bool found = false;
			if (node is PQw)
			{
				PQw call = (PQw)node;
				PoN<Pot> arguments = call.X();
				if (Pde.P(((Por)call).X()))
				{
					found = true;
				}
				else
				{
					using (Pow<Pot> enumerator = arguments.F())
					{
						while (enumerator.MoveNext())
						{
							// The recursion uses b, so nested arguments are checked
							// against the Pde.P rule.
							if (b(enumerator.Current))
							{
								found = true;
								break;
							}
						}
					}
				}
			}
			return found;
		}
		/// <summary>
		/// True only for a Pdu whose R().y() is greater than 1; any other query type gives false.
		/// </summary>
		protected internal static bool H(PdC query)
		{
			bool result = false;
			if (query is Pdu)
			{
				Pdu union = (Pdu)query;
				if (union.R().y() > 1)
				{
					result = true;
				}
			}
			return result;
		}
		/// <summary>
		/// A non-zero TA().y() rejects the query before any column is looked at.
		/// </summary>
		protected internal static bool t(PdC query)
		{
			if (query.TA().y() > 0)
			{
				return false;
			}
			bool supported = false;
			bool unsupported = false;
			using (Pow<Por> enumerator = query.AN().F())
			{
				while (enumerator.MoveNext())
				{
					Por column = enumerator.Current;
					if (column is PQw)
					{
						PQw call = (PQw)column;
						string name = ((Por)call).X();
						// A SUM, COUNT or COUNT_BIG call, with its name passed through SH.Bn
						// first, rejects the whole query at once.
						if (SH.EH("SUM", SH.Bn(name)) || SH.EH("COUNT", SH.Bn(name)) || SH.EH("COUNT_BIG", SH.Bn(name)))
						{
							return false;
						}
						// A Pde.i call counts as supported only when its first argument is a PwF
						// literal; other calls leave both flags unchanged.
						if (Pde.i(name))
						{
							PoN<Pot> arguments = call.X();
							if (arguments.v(0) is PwF)
							{
								supported = true;
							}
							else
							{
								unsupported = true;
							}
						}
					}
					else if (column is PQS)
					{
						// A PQS column counts only when the query has no Af() or a() is
						// NO_TABLE_QUERY_TABLE; otherwise it leaves both flags unchanged.
						if (query.Af() == null || SH.EH("NO_TABLE_QUERY_TABLE", query.a()))
						{
							supported = true;
						}
					}
					else
					{
						unsupported = true;
					}
				}
			}
			// The query needs at least one supported column and no unsupported ones, so a
			// supported PQS column next to a column of any other type gives false.
			return unsupported ? false : supported;
		}
		/// <summary>
		/// Ay() is checked first; without it, a table with a join (Ab()) defers to the join's a()
		/// table, and a table with neither gives false.
		/// </summary>
		protected internal static bool o(PdM table)
		{
			bool result = false;
			if (table.Ay())
			{
				result = true;
			}
			else if (table.Ab())
			{
				PNl join = table.U();
				result = o(join.a());
			}
			return result;
		}
		/// <summary>
		/// When Ay() holds, the E() table must first pass W on its own.
		/// </summary>
		protected internal static bool W(PdM table)
		{
			bool result;
			if (table.Ay())
			{
				result = W(table.E());
			}
			else
			{
				result = true;
			}
			if (result)
			{
				if (table.Ab())
				{
					PNl join = table.U();
					PdM left = table;
					if (table.Ay())
					{
						// With Ay(), the left side is the last table in the join chain of E(),
						// found through z.
						left = z(table.E());
					}
					PdM right = eR(join.a());
					// X runs even when the condition is null; `null is PQi` is false, so X returns
					// false and the null check decides.
					bool conditionMatches = X(join.i(), left, right) || null == join.i();
					// When the right side has its own join, both joins must report the same W()
					// value.
					bool typeMatches = right.Ab() ? join.W() == right.U().W() : true;
					result = conditionMatches && typeMatches;
					if (result)
					{
						result = W(right);
					}
				}
				else
				{
					result = true;
				}
			}
			return result;
		}
		/// <summary>
		/// Accepts only a PQi condition that Peo.t allows, and the casts below assume both of its
		/// sides are PQt columns. It matches when the two columns point to left and right in either
		/// order, by alias (j() against y()) or by g() against the column table's g().
		/// </summary>
		protected internal static bool X(PQl condition, PdM left, PdM right)
		{
			bool result = false;
			if (condition is PQi)
			{
				if (Peo.t(condition))
				{
					PQt first = (PQt)((PQi)condition).X();
					PQt second = (PQt)((PQi)condition).k();
					bool aliasForward = SH.EH(left.j(), first.y()) && SH.EH(right.j(), second.y());
					bool aliasBackward = SH.EH(left.j(), second.y()) && SH.EH(right.j(), first.y());
					bool nameForward = SH.EH(left.g(), first.TL().g()) && SH.EH(right.g(), second.TL().g());
					bool nameBackward = SH.EH(left.g(), second.TL().g()) && SH.EH(right.g(), first.TL().g());
					if (aliasForward || aliasBackward || nameForward || nameBackward)
					{
						result = true;
					}
				}
			}
			return result;
		}
		/// <summary>
		/// A null join counts as valid. Otherwise the condition must pass Peo.t, and the check
		/// continues with the join of join.a(), so every condition in the chain must pass.
		/// </summary>
		protected internal static bool P(PNl join)
		{
			bool result = true;
			if (join != null)
			{
				result = Peo.t(join.i());
				if (result)
				{
					result = P(join.a().U());
				}
			}
			return result;
		}
		/// <summary>
		/// Follows join.a() while Ab() holds and returns the last table; a table without a join
		/// returns itself.
		/// </summary>
		static PdM z(PdM table)
		{
			PdM result = table;
			if (table.Ab())
			{
				PNl join = table.U();
				result = z(join.a());
			}
			return result;
		}
		/// <summary>
		/// Unwraps E() while Ay() holds and returns the innermost table.
		/// </summary>
		static PdM eR(PdM table)
		{
			PdM result = table;
			if (table.Ay())
			{
				result = eR(table.E());
			}
			return result;
		}
	}
	internal sealed class PgM: PgH
	{
		/// <summary>
		/// The tables must first pass matcher.rI; then the columns match if left.X() equals
		/// right.k() or right.X() equals left.k().
		/// </summary>
		public bool rJ(Por left, Por right)
		{
			bool result;
			if (!this.matcher.rI(left.TL(), right.TL()))
			{
				result = false;
			}
			else
			{
				bool forward = SH.EH(left.X(), right.k());
				bool backward = SH.EH(right.X(), left.k());
				result = forward ? true : backward;
			}
			return result;
		}
		Pgj matcher = new Pgj();
	}
	internal sealed class Pgj: Pgk
	{
		/// <summary>
		/// A missing table on either side counts as a match; otherwise left.y() must equal
		/// right.g(), or right.y() must equal left.g().
		/// </summary>
		public bool rI(PdM left, PdM right)
		{
			bool result;
			if (!(left != null && right != null))
			{
				result = true;
			}
			else
			{
				bool forward = SH.EH(left.y(), right.g());
				bool backward = SH.EH(right.y(), left.g());
				result = forward ? true : backward;
			}
			return result;
		}
	}
	internal sealed class Pga : PeS
	{
		/// <summary>
		/// Nodes not named NULLIF come back unchanged. The CASE list starts with null, then holds
		/// condition/result pairs and a final fallback value: here three pairs built from the two
		/// arguments and PwF(Pdz.n()) literals, then PwF(Pdz.n()).
		/// </summary>
		public Pot II(Por node)
		{
			Pot result;
			if (!SH.EH("NULLIF", node.X()))
			{
				result = node;
			}
			else
			{
				PQw call = (PQw)node;
				PoN<Pot> caseArguments = new PoN<Pot>();
				caseArguments.Add(null);
				caseArguments.Add(new PQC((Pot)new PQi(call.X().v(0), (Pbk)8, (Pot)new PwF(Pdz.n())), (PNy)1, (Pot)new PQi(call.X().v(1), (Pbk)8, (Pot)new PwF(Pdz.n()))));
				caseArguments.Add(new PwF(Pdz.n()));
				caseArguments.Add(new PQC((Pot)new PQi(call.X().v(0), (Pbk)8, (Pot)new PwF(Pdz.n())), (PNy)2, (Pot)new PQi(call.X().v(1), (Pbk)8, (Pot)new PwF(Pdz.n()))));
				caseArguments.Add(call.X().v(0));
				caseArguments.Add(new PQi(call.X().v(0), (Pbk)6, call.X().v(1)));
				caseArguments.Add(call.X().v(0));
				caseArguments.Add(new PwF(Pdz.n()));
				// Tr() decides whether the new CASE call keeps the original call's k() value.
				if (node.Tr())
				{
					result = new PQw("CASE", ((Por)call).k(), caseArguments);
				}
				else
				{
					result = new PQw("CASE", caseArguments);
				}
			}
			return result;
		}

		/// <summary>
		/// Only a NULLIF call with exactly two arguments qualifies, which II relies on when it
		/// reads v(0) and v(1).
		/// </summary>
		public bool IA(Por node)
		{
			bool result;
			if (!(node is PQw))
			{
				result = false;
			}
			else
			{
				PQw call = (PQw)node;
				result = SH.EH("NULLIF", ((Por)call).X()) && 2 == call.X().y();
			}
			return result;
		}

	}
	internal sealed class Pgb : PeS
	{
		/// <summary>
		/// Maps IIF(c, a, b) to CASE(null, c, a, b): one condition/result pair plus b as the
		/// fallback value.
		/// </summary>
		public Pot II(Por node)
		{
			Pot result;
			if (!SH.EH("IIF", node.X()))
			{
				result = node;
			}
			else
			{
				PQw call = (PQw)node;
				PoN<Pot> caseArguments = new PoN<Pot>();
				caseArguments.Add(null);
				caseArguments.Add(call.X().v(0));
				caseArguments.Add(call.X().v(1));
				caseArguments.Add(call.X().v(2));
				if (node.Tr())
				{
					result = new PQw("CASE", ((Por)call).k(), caseArguments);
				}
				else
				{
					result = new PQw("CASE", caseArguments);
				}
			}
			return result;
		}

		public bool IA(Por node)
		{
			bool result;
			if (!(node is PQw))
			{
				result = false;
			}
			else
			{
				PQw call = (PQw)node;
				// Requires exactly three arguments, matching the three reads in II.
				result = SH.EH("IIF", ((Por)call).X()) && 3 == call.X().y();
			}
			return result;
		}

	}
	internal sealed class Pgo: PeS
	{
		/// <summary>
		/// For n arguments, each of the first n-1 becomes a pair (a PQi test of the argument
		/// against PwF(Pdz.n()), then the argument), and the last argument is the fallback.
		/// COALESCE(a, b, c) becomes [null, test(a), a, test(b), b, c].
		/// </summary>
		public Pot II(Por node)
		{
			Pot result;
			if (!SH.EH("COALESCE", node.X()))
			{
				result = node;
			}
			else
			{
				PoN<Pot> caseArguments = new PoN<Pot>();
				caseArguments.Add(null);
				PQw call = (PQw)node;
				for (int index = 0; index < call.X().y() - 1; index++)
				{
					Pot argument = call.X().v(index);
					PQi notNull = new PQi(argument, (Pbk)7, (Pot)new PwF(Pdz.n()));
					caseArguments.Add(notNull);
					caseArguments.Add(argument);
				}
				caseArguments.Add(call.X().v(call.X().y() - 1));
				if (call.Tr())
				{
					result = new PQw("CASE", ((Por)call).k(), caseArguments);
				}
				else
				{
					result = new PQw("CASE", caseArguments);
				}
			}
			return result;
		}

		public bool IA(Por node)
		{
			bool result;
			if (!(node is PQw))
			{
				result = false;
			}
			else
			{
				PQw call = (PQw)node;
				// More than one argument is required, so the loop in II always builds at least one
				// pair.
				result = SH.EH("COALESCE", ((Por)call).X()) && call.X().y() > 1;
			}
			return result;
		}

	}
	internal sealed class PgQ : PeS
	{
		/// <summary>
		/// Wraps the column's literal text in a new PwF built with (PwP)2 and passes it as the only
		/// argument of a SYSTEM_VARIABLE call.
		/// </summary>
		public Pot II(Por node)
		{
			PwF literal = (PwF)node.Tx();
			PoN<Pot> arguments = new PoN<Pot>();
			arguments.Add(new PwF((PwP)2, literal.i()));
			Pot result;
			if (node.Tr())
			{
				result = new PQw("SYSTEM_VARIABLE", node.k(), arguments);
			}
			else
			{
				result = new PQw("SYSTEM_VARIABLE", arguments);
			}
			return result;
		}
		public bool IA(Por node)
		{
			bool result;
			if (!(node is PQS))
			{
				result = false;
			}
			else
			{
				PQS column = (PQS)node;
				// Only a PQS column whose Tx() passes PtX.y and whose literal text starts with @@
				// qualifies; null text gives false.
				if (!PtX.y(column.Tx()))
				{
					result = false;
				}
				else
				{
					PwF literal = (PwF)(object)column.Tx();
					string text = literal.i();
					result = text != null && text.StartsWith("@@");
				}
			}
			return result;
		}
	}
	internal sealed class PgN : PeS
	{
		/// <summary>
		/// Copies every argument after a leading null, so IF(c, a, b) becomes CASE(null, c, a, b);
		/// unlike the other rewriters it passes k() whether or not Tr() holds.
		/// </summary>
		public Pot II(Por node)
		{
			PQw call = (PQw)node;
			PoN<Pot> caseArguments = new PoN<Pot>();
			caseArguments.Add(null);
			using (Pow<Pot> enumerator = call.X().F())
			{
				while (enumerator.MoveNext())
				{
					caseArguments.Add(enumerator.Current);
				}
			}

			PQw result = new PQw("CASE", ((Por)call).k(), caseArguments);
			return result;
		}

		public bool IA(Por node)
		{
			// Any PQw named IF qualifies, with no check on the argument count.
			bool result = (node is PQw) && SH.EH("IF", node.X());
			return result;
		}

	}
	internal sealed class Pgd
	{
		/// <summary>
		/// Sets the alias with the flag forced to true; like the other setters it returns this so
		/// calls can be chained before C.
		/// </summary>
		public Pgd H(string aliasName)
		{
			alias = aliasName;
			aliasFlag = true;
			return this;
		}
		public Pgd s(string aliasName, bool flag)
		{
			alias = aliasName;
			aliasFlag = flag;
			return this;
		}
		public Pgd X(Pot value)
		{
			this.node = value;
			return this;
		}
		public Pgd W(PdM value)
		{
			this.table = value;
			return this;
		}
		/// <summary>
		/// With an alias, a PQw is rebuilt with its name, alias, arguments, flag and k(). Without
		/// one, a call whose Tr() is false is returned as it is, and any other call is rebuilt
		/// without an alias.
		/// </summary>
		public Pot C()
		{
			Pot result;
			if (this.node is PQw)
			{
				PQw call = (PQw)this.node;
				if (alias != null)
				{
					result = new PQw(((Por)call).X(), alias, call.X(), aliasFlag, call.k());
				}
				else if (!call.Tr())
				{
					result = this.node;
				}
				else
				{
					result = new PQw(((Por)call).X(), call.X(), call.k());
				}
			}
			else if (this.node is PwX)
			{
				// PwX and PQt copies use the table from W when it was set, otherwise their own
				// TL().
				result = new PwX(table != null ? table : ((PwX)this.node).TL());
			}
			else if (this.node is PQt)
			{
				PQt column = (PQt)this.node;
				if (alias != null)
				{
					result = new PQt(table != null ? table : column.TL(), column.X(), alias, (Pot)null, aliasFlag);
				}
				else
				{
					result = new PQt(table != null ? table : column.TL(), column.X());
				}
			}
			else if (this.node is PQS)
			{
				// A PQS copy always takes the current alias, which may still be null.
				result = new PQS(alias, (PwF)(object)((PQS)this.node).Tx());
			}
			else
			{
				// Any other node type, and a node that was never set, is returned unchanged.
				result = this.node;
			}
			return result;
		}
		string alias = null;
		bool aliasFlag = false;
		Pot node = null;
		PdM table = null;
	}
	internal sealed class Pgw : gy
	{
		public Pgw(bX metadataSource)
		{
			this.source = metadataSource;
		}
		/// <summary>
		/// The first call for a key fetches the table from uM and caches it; later calls read a()
		/// from the cached gl.
		/// </summary>
		public Pzi[] uf(string catalog, string schema, string tableName)
		{
			string key = Pii.X(catalog, schema, tableName);
			if (!this.tableCache.ContainsKey((object)key))
			{
				this.tableCache.C(key, new gl(this.source.uM(catalog, schema, tableName)));
			}

			return this.tableCache.s(key).a();
		}
		public XFM[] uN(string catalog, string schema, string tableName)
		{
			string key = Pii.X(catalog, schema, tableName);
			// Reads keys through j(...).U() when the source is a du and through ux otherwise. Any
			// exception is swallowed and leaves the empty array.
			if (!keyCache.ContainsKey((object)key))
			{
				XFM[] keys = new XFM[0];
				try
				{
					if ((object)this.source is du)
					{
						keys = ((du)(object)this.source).j(catalog, schema, tableName).U();
					}
					else
					{
						keys = this.source.ux(catalog, schema, tableName);
					}
				}
				catch (Exception)
				{
				}

				// Null and empty results are returned without being cached, so the next call asks
				// the source again; only non-empty arrays go into keyCache.
				if (keys == null)
				{
					return new XFM[0];
				}
				if (keys.Length == 0)
				{
					return keys;
				}

				keyCache.C(key, new Pjr(keys));
			}

			return keyCache.s(key).U();
		}
		public XFM[] uY(string catalog, string schema, string tableName)
		{
			string key = Pii.X(catalog, schema, tableName);
			// Same flow as uN, using s or ur and reverseKeyCache.
			if (!reverseKeyCache.ContainsKey((object)key))
			{
				XFM[] keys = new XFM[0];
				try
				{
					if ((object)this.source is du)
					{
						keys = ((du)(object)this.source).s(catalog, schema, tableName).U();
					}
					else
					{
						keys = this.source.ur(catalog, schema, tableName);
					}
				}
				catch (Exception)
				{
				}

				if (keys == null)
				{
					return new XFM[0];
				}
				if (keys.Length == 0)
				{
					return keys;
				}

				reverseKeyCache.C(key, new Pjr(keys));
			}

			return reverseKeyCache.s(key).U();
		}
		/// <summary>
		/// Returns a new empty array and never consults the source.
		/// </summary>
		public XFS[] uK(string catalog, string schema, string tableName)
		{
			XFS[] result = new XFS[0];
			return result;
		}
		public string GN()
		{
			// The value is fetched once from xe() and kept until R; a null result is not
			// remembered, so it is fetched again on the next call.
			if (firstCachedValue == null)
			{
				firstCachedValue = this.source.xe();
			}

			return firstCachedValue;
		}
		public string GY()
		{
			if (secondCachedValue == null)
			{
				secondCachedValue = this.source.xQ();
			}

			return secondCachedValue;
		}
		/// <summary>
		/// Clears all three caches and both cached strings, so the next lookups go back to the
		/// source.
		/// </summary>
		public void R()
		{
			keyCache.Clear();
			reverseKeyCache.Clear();
			this.tableCache.Clear();
			firstCachedValue = null;
			secondCachedValue = null;
		}
		readonly bX source;
		string firstCachedValue;
		string secondCachedValue;
		Xjj<string, gl> tableCache = new Xjj<string, gl>();
		Xjj<string, Pjr> keyCache = new Xjj<string, Pjr>();
		Xjj<string, Pjr> reverseKeyCache = new Xjj<string, Pjr>();
	}
	internal sealed class Pge : ky
	{
		/// <summary>
		/// With a limit of -1, SZ never truncates table names. The value 7 sets the 4 and 2 bits,
		/// so SZ keeps both catalog and schema by default.
		/// </summary>
		public Pge()
		{
			maxTableNameLength = -1;
			partOptions = 7;
			defaultCatalog = null;
			defaultSchema = null;
		}
		public void X(int options)
		{
			partOptions = options;
		}
		public void k(string catalog)
		{
			defaultCatalog = catalog;
		}
		public void y(string schema)
		{
			defaultSchema = schema;
		}
		protected override PdM SZ(PdM table)
		{
			// Table parts are rewritten only when ayp equals (PbH)2; other tables go straight to
			// the base.
			if (ayp == (PbH)2)
			{
				string catalog = null;
				string originalCatalog = table.X();
				// Bit 4 keeps the catalog and fills a null one from defaultCatalog; when the bit
				// is clear the catalog becomes null. Bit 2 works the same way for the schema: with
				// options 2, catalog "c" and a null schema with default "s", the result is catalog
				// null and schema "s".
				if ((partOptions & 4) > 0)
				{
					catalog = originalCatalog;
					if (catalog == null)
					{
						catalog = defaultCatalog;
					}
				}

				string schema = null;
				string originalSchema = table.k();
				if ((partOptions & 2) > 0)
				{
					schema = originalSchema;
					if (schema == null)
					{
						schema = defaultSchema;
					}
				}

				string originalName = table.y();
				string name = originalName;
				// Names are cut only for a positive limit, through llC.P starting at index 0.
				if (maxTableNameLength > 0)
				{
					if (name != null && name.Length > maxTableNameLength)
					{
						name = llC.P(name, 0, maxTableNameLength);
					}
				}

				// A new PdM is made only when some part changed; otherwise the same instance goes
				// to the base. When AW() is false, the pre-truncation name fills the g() slot.
				bool changed = !(SH.EH(originalCatalog, catalog) && SH.EH(originalSchema, schema) && SH.EH(originalName, name));
				if (changed)
				{
					table = new PdM(catalog, schema, name, table.AW() ? table.g() : originalName, table.U(), table.E(), table.b(), table.d(), table.z(), table.AX());
				}
			}

			return base.SZ(table);
		}
		protected override Por SZ(Por node)
		{
			if (node is PdH)
			{
				// The nested query of a PdH is taken through Tw().AD(). When xL accepts it, the
				// node is rebuilt around that query with the same k() before the base handles it.
				PdC query = (PdC)((Pdk)node.Tx()).Tw().AD();
				if (xL(new PNz((PoS)query)))
				{
					node = new PdH(node.k(), new Pdk(query));
				}
			}

			return base.SZ(node);
		}
		int maxTableNameLength;
		int partOptions;
		string defaultCatalog;
		string defaultSchema;
	}
}
