using System;
using System.Collections.Generic;
namespace ks230A
{
	/// <summary>
	/// <para>Provides methods for merging queries of the FROM clause into the enclosing select statement.
	/// </para>
	/// </summary>
	/// <remarks>
	/// <para>This class is an internal class which does not show to the public domain.
	/// </para>
	/// </remarks>
	internal sealed class Pew : Pwb
	{
		/// <summary>
		/// <para>Creates this instance.
		/// </para>
		/// </summary>
		/// <param name="owner">This value is Pwb type and used to create this instance.
		/// </param>
		/// <param name="errors">This value is Exception list type.It contains the exceptions that occurred during the parsing process
		/// </param>
		public Pew(Pwb owner, IList<Exception> errors) : base(owner, errors)
		{
		}

		/// <summary>
		/// <para>Merges queries of the FROM clause of select statements into the enclosing select statement.
		/// </para>
		/// </summary>
		/// <param name="node">This value is PoS type and indicates the syntax tree node for normalization check.</param>
		/// <param name="schema">This value can specify namespace-information and table-column information.</param>
		public override void rM(PoS node, gy schema)
		{
			if (!(node is PdC))
			{
				return;
			}
			if (node is PdS)
			{
				this.rM(((PdS)node).U(), schema);
				this.rM(((PdS)node).a(), schema);
				return;
			}
			PdC query = (PdC)node;
			Pet visitor = new Pet(this, a, schema);
			query.JB(visitor);
			PdM from = query.Af();
			// Only a FROM without AX() is handled, and a query with no FROM is left unchanged.
			if (null == from || from.AX() != null)
			{
				return;
			}
			// The clauses are captured once and then changed by every merge in turn; they are
			// written back at the end in one step, so a failed merge on a later join leaves the
			// query untouched.
			QueryParts parts = QueryParts.Capture((Pdu)query);
			if (from.Ak())
			{
				CheckMergeable(query, from.b());
				// An inner query without a FROM gets a placeholder table, so MergeDerivedTable can
				// always return a non-null table.
				if (from.b().Af() == null)
				{
					from.b().Ix(new PdM("NO_TABLE_QUERY_TABLE"));
				}
				PdM merged = this.MergeDerivedTable(parts, from.b(), from.g());
				// After the first table is replaced, every join condition is rewritten through the
				// derived table's columns, because those conditions may refer to the alias that no
				// longer exists.
				if (from.Ab())
				{
					Per rewriter = new Per(new PdM(from.b(), from.g()));
					from = Peo.H(merged, from.U().a(), from.U().W(), from.U().X(), from.U().l(), from.U().i());
					PdM current = from;
					while (current.Ab())
					{
						PNl join = current.U();
						PQl condition = (PQl)Peo.t(join.i(), null, rewriter);
						PNl rewritten = new PNl(join.W(), join.a(), condition, join.l(), join.X());
						from = Peo.s(from, join, rewritten);
						current = join.a();
					}
				}
				else
				{
					from = merged;
				}
			}
			PdM table = from;
			while (table.Ab())
			{
				PNl join = table.U();
				table = join.a();
				if (!table.Ak())
				{
					continue;
				}
				// Joined derived tables with AK() set or with a WHERE clause are skipped and stay
				// nested instead of being merged.
				if (join.a().b().AK())
				{
					continue;
				}
				if (join.a().b().AY() != null)
				{
					continue;
				}
				// A joined derived table that cannot be merged is recorded as an error and left
				// nested, while the other joins are still processed.
				try
				{
					CheckMergeable(query, join.a().b());
				}
				catch (Exception ex)
				{
					a.Add(ex);
					continue;
				}
				PdM mergedTable = this.MergeDerivedTable(parts, table.b(), join.a().g());
				PdM replacement = mergedTable;
				// The remainder of the join chain is reattached to the merged table, so the tables
				// that follow it are not lost.
				if (table.Ab())
				{
					replacement = Peo.H(replacement, table.U().a(), table.U().W(), table.U().X(), table.U().l(), table.U().i());
				}
				PQl condition = (PQl)Peo.t(join.i(), null, new Per(new PdM(table.b(), table.g())));
				PNl rewritten = new PNl(join.W(), replacement, condition, join.l(), join.X());
				from = Peo.s(from, join, rewritten);
			}
			query.Ix(from);
			query.IL(parts.Select);
			((Pdu)query).b(parts.Having);
			query.Ic(parts.Where);
			query.IG(parts.OrderBy);
			((Pdu)query).g(parts.GroupBy, query.TT());
			query.y(parts.Limit);
			query.F(parts.Offset);
		}

		private PdM MergeDerivedTable(QueryParts parts, PdC inner, string alias)
		{
			// When the inner query aggregates, outer WHERE conditions refer to aggregated inner
			// columns, so they are moved into HAVING before the inner filters are added.
			if (PgS.R(inner.AN()))
			{
				parts.Having = (PQl)Peo.E(parts.Having, parts.Where);
				parts.Where = null;
			}
			int count = parts.Select.y();
			Per columnRewriter = new Per(new PdM(inner, alias));
			for (int index = 0; index < count; index++)
			{
				Por item = parts.Select.v(index);
				if (item is PwX)
				{
					continue;
				}
				if (item.TL() == null || SH.EH(item.TL().g(), alias))
				{
					Por rewritten = (Por)Peo.t(item, null, columnRewriter);
					parts.Select.H(index, rewritten);
				}
			}
			Peg asteriskRewriter = new Peg(new PdM(inner, alias));
			// Outer references are rewritten to the inner expressions first, and only then are the
			// inner filters appended with AND; doing it the other way round would rewrite the
			// inner conditions a second time.
			parts.Where = (PQl)Peo.t(parts.Where, null, columnRewriter);
			parts.Where = (PQl)Peo.E(parts.Where, Peo.t(inner.AY(), null, asteriskRewriter));
			parts.Having = (PQl)Peo.t(parts.Having, null, columnRewriter);
			// The inner HAVING is appended after the same rewrite as the inner filters, because the
			// inner table is renamed to the alias.
			parts.Having = (PQl)Peo.E(parts.Having, Peo.t(((Pdu)inner).s(), null, asteriskRewriter));
			for (int index = 0; index < parts.OrderBy.y(); index++)
			{
				PNt sort = parts.OrderBy.v(index);
				Pot expression = sort.P();
				if (!(expression is PQt))
				{
					continue;
				}
				Por rewritten = (Por)Peo.t(expression, null, columnRewriter);
				if (rewritten == expression)
				{
					continue;
				}
				// Aliases are stripped from ORDER BY and GROUP BY items, because an inlined
				// expression keeps the outer column name as its alias, and that alias is not valid
				// syntax in these clauses.
				if (rewritten.Tr())
				{
					rewritten = (Por)new Pgd().X(rewritten).s(rewritten.k(), false).C();
				}
				sort = new PNt(rewritten, sort.E(), sort.W(), sort.U());
				parts.OrderBy.H(index, sort);
			}
			// The inner sort keys are appended after the outer ones, so the outer ordering takes
			// precedence and the inner ordering only breaks ties.
			for (int index = 0; index < inner.TV().y(); index++)
			{
				PNt sort = inner.TV().v(index);
				Pot expression = Peo.t(sort.P(), null, asteriskRewriter);
				if (expression != sort.P())
				{
					sort = new PNt(expression, sort.E(), sort.W(), sort.U());
				}
				parts.OrderBy.Add(sort);
			}
			for (int index = 0; index < parts.GroupBy.y(); index++)
			{
				Pot original = parts.GroupBy.v(index);
				Pot rewritten = Peo.t(original, null, columnRewriter);
				if (rewritten == original)
				{
					continue;
				}
				if (rewritten is Por && ((Por)rewritten).Tr())
				{
					parts.GroupBy.H(index, new Pgd().X(rewritten).s(((Por)rewritten).k(), false).C());
				}
				else
				{
					parts.GroupBy.H(index, rewritten);
				}
			}
			Pow<Pot> groupItems = inner.TA().F();
			try
			{
				while (groupItems.MoveNext())
				{
					Pot groupItem = groupItems.Current;
					parts.GroupBy.Add(Peo.t(groupItem, null, asteriskRewriter));
				}
			}
			finally
			{
				if (groupItems != null)
				{
					((IDisposable)groupItems).Dispose();
				}
			}
			// The inner LIMIT and OFFSET override the outer ones; CheckMergeable has already
			// refused statements where both levels are limited.
			if (inner.g() != null)
			{
				parts.Limit = inner.g();
			}
			if (inner.l() != null)
			{
				parts.Offset = inner.l();
			}
			PdM result;
			// A joined inner FROM is returned unchanged; otherwise the single inner table is
			// rebuilt under the derived table's alias, so outer references that use that alias
			// still resolve.
			if (inner.TI().y() > 0)
			{
				result = inner.Af();
			}
			else
			{
				result = new PdM(inner.Af().X(), inner.Af().k(), inner.Af().y(), alias, null, inner.Af().E(), inner.Af().b(), inner.Af().d(), inner.Af().z(), inner.Af().AX());
			}
			// Returns a joined inner FROM unchanged; a single inner table is returned under the
			// alias of the derived table.
			return result;
		}

		private static bool IsMergeable(PdC outer, PdC inner, bool outerIsPlain)
		{
			// The cast assumes CheckMergeable has already made sure that the inner query is a Pdu.
			Pdu innerQuery = (Pdu)inner;
			bool hasSubQueryColumn = false;
			Pow<Por> items = innerQuery.AN().F();
			try
			{
				while (items.MoveNext())
				{
					Por item = items.Current;
					if (item is PdH)
					{
						hasSubQueryColumn = true;
						break;
					}
				}
			}
			finally
			{
				if (items != null)
				{
					((IDisposable)items).Dispose();
				}
			}
			// An inner select item that refers to another item's alias cannot be inlined once the
			// outer query groups, because the alias would no longer resolve after the merge.
			bool aliasReferenced = ReferencesAlias(innerQuery.AN()) && outer.TA().y() > 0;
			bool innerIsLimited = innerQuery.g() != null || innerQuery.l() != null;
			// An inner LIMIT or OFFSET must apply before outer aggregation or before the AK() flag
			// takes effect, so merging is refused in those cases.
			bool limitBlocks = innerIsLimited && (outer.AK() || !outerIsPlain);
			// Inner WHERE and HAVING filters can be moved outward only when the inner FROM has no
			// joins.
			bool filtersAllowed = outer.TI().y() == 0 || innerQuery.AY() == null && innerQuery.s() == null;
			bool mergeable = filtersAllowed && !limitBlocks && !hasSubQueryColumn && !aliasReferenced;
			return mergeable;
		}

		private static bool HasWindowFunction(PoN<Por> items)
		{
			bool found = false;
			Pow<Por> enumerator = items.F();
			try
			{
				while (enumerator.MoveNext())
				{
					Por item = enumerator.Current;
					// Only PQw items whose k() is not null count as window functions.
					if (item is PQw && ((PQw)item).k() != null)
					{
						found = true;
						break;
					}
				}
			}
			finally
			{
				if (enumerator != null)
				{
					((IDisposable)enumerator).Dispose();
				}
			}
			return found;
		}

		private static void CheckMergeable(PdC outer, PdC inner)
		{
			bool innerIsSelect = inner is Pdu;
			bool outerWhereIsSimple = outer.AY() == null || outer.AY() is PQv;
			bool innerIsSimple = 0 == inner.TI().y();
			bool outerHasSingleTable = !(outer.Af().Ab());
			// An inner query with its own joins can be merged only when the outer FROM holds a
			// single table, because the inner FROM replaces the outer table as a whole.
			bool tablesAllowed = innerIsSimple ? true : outerHasSingleTable;
			bool outerIsPlain = !(PgS.R(outer.AN())) && 0 == outer.TA().y();
			bool innerIsPlain = !(PgS.R(inner.AN())) && 0 == inner.TA().y();
			bool noWindowFunction = !(HasWindowFunction(inner.AN()));
			// An inner asterisk is allowed only when it is the sole select item and AK() is false;
			// otherwise the outer references could not be mapped to inner columns.
			bool asteriskAllowed = !(inner.F()) || inner.F() && !inner.AK() && inner.AN().y() == 1;
			bool aggregationAllowed = false;
			bool groupingAllowed = true;
			bool bothLimited = (outer.l() != null || outer.g() != null) && (inner.l() != null || inner.g() != null);
			bool innerFlag = inner.b();
			// An inner query without a FROM can be merged only into a plain outer query over a
			// single table whose WHERE is empty or a PQv condition.
			bool fromAllowed = inner.Af() != null || (!outerHasSingleTable || !outerIsPlain ? false : outerWhereIsSimple);
			if (inner is Pdu)
			{
				groupingAllowed = ((Pdu)inner).R().y() <= 1;
			}
			// Aggregation is allowed when both levels are plain, when only the inner level
			// aggregates, or when only the outer level aggregates over a single table with a
			// simple WHERE.
			if (outerIsPlain && innerIsPlain)
			{
				aggregationAllowed = true;
			}
			else if (outerIsPlain)
			{
				if (outerHasSingleTable && outerWhereIsSimple)
				{
					aggregationAllowed = true;
				}
			}
			else if (innerIsPlain)
			{
				aggregationAllowed = true;
			}
			bool orderByAllowed = outer.TV() == null || outer.TV().y() == 0 || inner.TV() == null || inner.TV().y() == 0;
			// A derived table is merged only if every check passes: a set operation, a non-select
			// inner query, a multi-table inner query under a joined outer FROM, a disallowed mix
			// of aggregation, limits on both levels, more than one inner group item, an inner
			// asterisk next to other items or with the flag from AK(), an inner query with no
			// FROM, an inner window function or ORDER BY on both levels makes the statement
			// unsupported.
			bool supported = (inner is PdS) || !(IsMergeable(outer, inner, outerIsPlain)) || !(innerIsSelect) || !(tablesAllowed) || !(aggregationAllowed) || bothLimited || !(groupingAllowed) || innerFlag || !(asteriskAllowed) || !(fromAllowed) || !(noWindowFunction) ? false : orderByAllowed;
			if (!supported)
			{
				string name = "Normalization No Support Exception";
				string message = "Normalization is not supported for the SQL statement '{0}'.";
				object[] args = new object[1];
				args[0] = outer.ToString();
				throw PgP.b(name, message, args);
			}
		}

		private static bool ReferencesAlias(PoN<Por> items)
		{
			// Collects the aliases of the select items first, then checks whether any item refers
			// to one of them by an unqualified column name.
			PjN<string> aliases = new PjN<string>();
			Pow<Por> enumerator = items.F();
			try
			{
				while (enumerator.MoveNext())
				{
					Por item = enumerator.Current;
					if (item.Tr())
					{
						aliases.Add(item.k());
					}
				}
			}
			finally
			{
				if (enumerator != null)
				{
					((IDisposable)enumerator).Dispose();
				}
			}
			bool found = false;
			enumerator = items.F();
			try
			{
				while (enumerator.MoveNext())
				{
					Por item = enumerator.Current;
					if (UsesAlias(aliases, item))
					{
						found = true;
						break;
					}
				}
			}
			finally
			{
				if (enumerator != null)
				{
					((IDisposable)enumerator).Dispose();
				}
			}
			return found;
		}

		private static bool UsesAlias(PjN<string> aliases, Pot expression)
		{
			if (expression is PQw)
			{
				PoN<Pot> arguments = ((PQw)expression).X();
				Pow<Pot> argumentItems = arguments.F();
				try
				{
					while (argumentItems.MoveNext())
					{
						Pot argument = argumentItems.Current;
						if (UsesAlias(aliases, argument))
						{
							return true;
						}
					}
				}
				finally
				{
					if (argumentItems != null)
					{
						((IDisposable)argumentItems).Dispose();
					}
				}
			}
			else if (expression is PQC)
			{
				if (UsesAlias(aliases, ((PQC)expression).v()))
				{
					return true;
				}
				if (UsesAlias(aliases, ((PQC)expression).q()))
				{
					return true;
				}
			}
			else if (expression is PQi)
			{
				if (UsesAlias(aliases, ((PQi)expression).X()))
				{
					return true;
				}
				if (UsesAlias(aliases, ((PQi)expression).k()))
				{
					return true;
				}
			}
			else if (expression is PQt)
			{
				PQt column = (PQt)expression;
				// A qualified column refers to a table, not to a select alias, so it never counts
				// as an alias reference.
				if (column.Tr())
				{
					return false;
				}
				lXr<string> names = aliases.n();
				try
				{
					while (names.MoveNext())
					{
						string name = names.Current;
						if (SH.EH(name, column.k()))
						{
							return true;
						}
					}
				}
				finally
				{
					if (names != null)
					{
						((IDisposable)names).Dispose();
					}
				}
			}
			return false;
		}

		private sealed class QueryParts
		{
			public PoN<Por> Select;
			public PQl Where;
			public PQl Having;
			public PoN<Pot> GroupBy;
			public PoN<PNt> OrderBy;
			public Pot Limit;
			public Pot Offset;
			public static QueryParts Capture(Pdu query)
			{
				QueryParts parts = new QueryParts();
				parts.Select = query.AN();
				parts.GroupBy = query.TA();
				parts.OrderBy = query.TV();
				parts.Where = query.AY();
				parts.Having = query.s();
				parts.Limit = query.g();
				parts.Offset = query.l();
				QueryParts result = parts;
				return result;
			}
		}
	}

	/// <summary>
	/// <para>Provides methods for fixing queries which contain an asterisk.
	/// </para>
	/// </summary>
	/// <remarks>
	/// <para>This class is an internal class which does not show to the public domain.
	/// </para>
	/// </remarks>
	internal sealed class Pee : Pwb
	{
		private readonly bool expandFromSchema;
		/// <summary>
		/// <para>Creates this instance.
		/// </para>
		/// </summary>
		/// <param name="owner">This value is Pwb type and used to create this instance.
		/// </param>
		/// <param name="errors">This value is Exception list type.It contains the exceptions that occurred during the parsing process
		/// </param>
		public Pee(Pwb owner, IList<Exception> errors) : this(owner, errors, false)
		{
		}
		/// <summary>
		/// <para>Creates this instance.
		/// </para>
		/// </summary>
		/// <param name="owner">This value is Pwb type and used to create this instance.
		/// </param>
		/// <param name="errors">This value is Exception list type.It contains the exceptions that occurred during the parsing process
		/// </param>
		/// <param name="expandFromSchema">This value is bool type and indicates whether asterisks are expanded by using schema information.
		/// </param>
		public Pee(Pwb owner, IList<Exception> errors, bool expandFromSchema) : base(owner, errors) => this.expandFromSchema = expandFromSchema;

		private void ExpandAsterisk(PwX asterisk, PoN<Por> target, gy schema, PoN<PdM> tables)
		{
			if (asterisk.TL() == null)
			{
				return;
			}
			// A qualified asterisk over a derived table without its own asterisk expands to the
			// derived table's columns; two columns with the same name would make the expansion
			// ambiguous, so this is an error.
			if (asterisk.TL().Ak() && !asterisk.TL().b().F())
			{
				PoN<Por> columns = asterisk.TL().b().AN();
				PoN<Por> duplicates = new PoN<Por>();
				Pde.W<Por>(columns, duplicates, new Pee.DuplicateNameCheck<Por>());
				if (duplicates.y() > 0)
				{
					string name = "Column Ambiguous Exception";
					string message = "Column '{0}' is ambiguous.";
					object[] args = new object[1];
					args[0] = duplicates.v(0).k();
					throw PgP.b(name, message, args);
				}
				for (int index = 0; index < columns.y(); index++)
				{
					Por column = columns.v(index);
					target.Add(new PQt(asterisk.TL(), column.k()));
				}
			}
			else if (asterisk.TL().AU() && schema != null && expandFromSchema)
			{
				PdM table = asterisk.TL();
				for (int index = 0; tables != null && index < tables.y(); index++)
				{
					PdM candidate = tables.v(index);
					if (SH.EH(table.g(), candidate.g()))
					{
						table = candidate;
						break;
					}
				}
				Pzi[] columns = schema.uf(table.X(), table.k(), table.y());
				for (int index = 0; index < columns.Length; index++)
				{
					if (!SH.EG(columns[index].ID("IsPseudoColumn"), false))
					{
						target.Add(new PQt(asterisk.TL(), columns[index].i()));
					}
				}
			}
			else
			{
				// An asterisk that cannot be expanded is kept as written.
				target.Add(asterisk);
			}
		}

		/// <summary>
		/// <para>Fixes table columns and asterisk of select statements.
		/// </para>
		/// </summary>
		/// <param name="node">This value is PoS type and indicates the syntax tree node for normalization check.</param>
		/// <param name="schema">This value can specify namespace-information and table-column information.</param>
		public override void rM(PoS node, gy schema)
		{
			if (node is PdS)
			{
				this.rM(((PdS)node).U(), schema);
				this.rM(((PdS)node).a(), schema);
				return;
			}
			Pet visitor = new Pet(this, a, schema);
			node.JB(visitor);
			Pdu query = (Pdu)node;
			// Only queries whose FROM is missing or has no AX() are expanded.
			if (!(node.Af() == null || node.Af().AX() == null))
			{
				return;
			}
			if (!query.F())
			{
				return;
			}
			PoN<PdM> tables = null;
			if (expandFromSchema)
			{
				tables = Pde.b(node, tableCollector);
			}
			PoN<Por> items = node.AN();
			int count = items.y();
			PoN<Por> expanded = new PoN<Por>();
			int index = 0;
			while (index < count)
			{
				Por item = items.v(index);
				if (!(item is PwX))
				{
					index++;
					expanded.Add(item);
				}
				else if (item.TL() == null)
				{
					// With no FROM tables, a bare asterisk is kept; otherwise it is expanded into
					// a qualified asterisk for each table in FROM order.
					if (null == tables)
					{
						tables = Pde.b(node, tableCollector);
					}
					if (tables.y() == 0)
					{
						expanded.Add(item);
					}
					for (int tableIndex = 0; tableIndex < tables.y(); tableIndex++)
					{
						PdM table = tables.v(tableIndex);
						// The table passed in is already the collected one, so no lookup by alias
						// is needed.
						this.ExpandAsterisk(new PwX(table), expanded, schema, null);
					}
					index++;
				}
				else
				{
					this.ExpandAsterisk((PwX)item, expanded, schema, tables);
					index++;
				}
			}
			query.IL(expanded);
		}

		/// <summary>
		/// Shared by all instances; name filtering is off, so nested tables are always collected.
		/// </summary>
		private static wN tableCollector = new Pez(false);
		/// <summary>
		/// <para>Provides a method which is used for finding duplicated items in a list.
		/// </para>
		/// </summary>
		/// <remarks>
		/// <para>This class is an internal class which does not show to the public domain.
		/// </para>
		/// </remarks>
		internal sealed class DuplicateNameCheck<T> : Pli<T> where T : Por
		{
			/// <summary>
			/// <para>This method checks whether the name of an item has already been seen.
			/// </para>
			/// </summary>
			/// <param name="item">This value indicates an item whose name is checked.</param>
			/// <remarks> This method returns 0 if an item with the same name has already been seen. Otherwise -1.
			/// </remarks>
			public int GZ(T item)
			{
				int result;
				// Returns 0 only for a name that was already seen, so the list gets the second and
				// each later duplicate; items with a null name are never reported.
				if (null == (object)item)
				{
					result = -1;
				}
				else if (null == item.k())
				{
					result = -1;
				}
				else if (seen.ContainsKey(item.k()))
				{
					result = 0;
				}
				else
				{
					seen.C(item.k(), item.k());
					result = -1;
				}
				return result;
			}

			private Xjj<string, string> seen = new Xjj<string, string>();
		}
	}

	/// <summary>
	/// <para>Provides methods for normalizing queries which are nested in a statement.
	/// </para>
	/// </summary>
	/// <remarks>
	/// <para>This class is an internal class which does not show to the public domain.
	/// </para>
	/// </remarks>
	internal sealed class Pet : Pbd
	{
		private readonly Pwa normalizer;
		private readonly IList<Exception> errors;
		private readonly gy schema;
		/// <summary>
		/// <para>Creates this instance.
		/// </para>
		/// </summary>
		/// <param name="normalizer">This value is Pwa type and used to create this instance.
		/// </param>
		/// <param name="errors">This value is Exception list type.It contains the exceptions that occurred during the parsing process
		/// </param>
		/// <param name="schema">This value is surrounding in schemafile information type
		/// </param>
		public Pet(Pwa normalizer, IList<Exception> errors, gy schema)
		{
			this.normalizer = normalizer;
			this.errors = errors;
			this.schema = schema;
		}

		/// <summary>
		/// <para>Normalizes queries which exist in a table reference of a query.
		/// </para>
		/// </summary>
		/// <param name="table">This value is PdM type and indicates a table reference of a query.</param>
		public void JZ(PdM table)
		{
			// Errors from nested queries are collected rather than thrown, so one failing subquery
			// does not stop the others from being normalized.
			if (table.Ak())
			{
				try
				{
					this.normalizer.rM(table.b(), schema);
				}
				catch (Exception ex)
				{
					this.errors.Add(ex);
				}
			}
			if (table.Ay())
			{
				try
				{
					JZ(table.E());
				}
				catch (Exception ex)
				{
					this.errors.Add(ex);
				}
			}
			// Walks the join chain so that every derived table in it is normalized too.
			if (table.Ab())
			{
				PNl join = table.U();
				JZ(join.a());
			}
		}

		/// <summary>
		/// <para>Checks queries which exist in a select clause of a query.
		/// </para>
		/// </summary>
		/// <param name="node">This value is PoS type and indicates a select clause of a query.</param>
		public void JZ(PoS node)
		{
		}

		/// <summary>
		/// <para>Normalizes queries which exist in an item of a select clause.
		/// </para>
		/// </summary>
		/// <param name="item">This value is Por type and indicates an item of a select clause.</param>
		public void JZ(Por item)
		{
			if (item is PdH)
			{
				try
				{
					this.normalizer.rM(((Pdk)item.Tx()).Tw(), schema);
				}
				catch (Exception ex)
				{
					this.errors.Add(ex);
				}
			}
		}

		/// <summary>
		/// <para>Normalizes queries which exist in a condition.
		/// </para>
		/// </summary>
		/// <param name="condition">This value is PQl type and indicates either a condition search or an SQL expression.</param>
		public void JZ(PQl condition)
		{
			if (condition is PQv)
			{
				try
				{
					this.normalizer.rM(((PQv)condition).E(), schema);
				}
				catch (Exception ex)
				{
					this.errors.Add(ex);
				}
			}
			else if (condition is PQu)
			{
				try
				{
					this.normalizer.rM(((PQu)condition).t(), schema);
				}
				catch (Exception ex)
				{
					this.errors.Add(ex);
				}
			}
			else if (condition is PQi)
			{
				PQi comparison = (PQi)condition;
				if (comparison.X() is Pdk)
				{
					try
					{
						this.normalizer.rM(((Pdk)comparison.X()).Tw(), schema);
					}
					catch (Exception ex)
					{
						this.errors.Add(ex);
					}
				}
				if (comparison.k() is Pdk)
				{
					try
					{
						this.normalizer.rM(((Pdk)comparison.k()).Tw(), schema);
					}
					catch (Exception ex)
					{
						this.errors.Add(ex);
					}
				}
			}
		}

		/// <summary>
		/// <para>Normalizes queries which exist in an operand.
		/// </para>
		/// </summary>
		/// <param name="operand">This value is PQX type and indicates the left-hand side operand or the right-hand side operand.</param>
		public void JZ(PQX operand)
		{
			JZ(new PdM(operand.R(), operand.l()));
		}
	}
	/// <summary>
	/// <para>Provides a method which is used for adding/modifying namespace-information of table column.
	/// </para>
	/// </summary>
	/// <remarks>
	/// <para>This class is an internal class which does not show to the public domain.
	/// </para>
	/// </remarks>
	internal sealed class Per : Pwg
	{
		private readonly PdM derivedTable;
		/// <summary>
		/// <para>Creates this instance.
		/// </para>
		/// </summary>
		/// <param name="derivedTable">This value is PdM type and used to create this instance.
		/// </param>
		public Per(PdM derivedTable) => this.derivedTable = derivedTable;

		/// <summary>
		/// <para>Judges whether current PQt instance should be added/modified namespace-information of table column.
		/// </para>
		/// </summary>
		/// <param name="expression">This value is Pot that is supposed to be added/modified namespace-information type.
		/// </param>
		/// <param name="parent">This value is Pot type and indicates the parent node of argument "expression".
		/// </param>
		/// <remarks>
		/// <para>This method returns true if a expression, which represents current PQt instance should be added/modified namespace-information of table column. Otherwise false.
		/// </para>
		/// </remarks>
		public bool rG(Pot expression, Pot parent)
		{
			bool result;
			if (!(expression is PQt))
			{
				result = false;
			}
			else
			{
				PQt column = (PQt)expression;
				// Only unqualified columns, or columns qualified with this derived table's alias,
				// are rewritten, and only when the inner select list has an item with that name.
				if (!(column.TL() == null || SH.EH(column.TL().g(), derivedTable.g())))
				{
					result = false;
				}
				else
				{
					result = false;
					Pow<Por> items = derivedTable.b().AN().F();
					try
					{
						while (items.MoveNext())
						{
							Por item = items.Current;
							if (SH.EH(column.X(), item.k()))
							{
								result = true;
								break;
							}
						}
					}
					finally
					{
						if (items != null)
						{
							((IDisposable)items).Dispose();
						}
					}
				}
			}
			return result;
		}

		/// <summary>
		/// <para>Adds/modifies namespace-information of table column.
		/// </para>
		/// </summary>
		/// <param name="expression">This value is Pot that is supposed to be added/modified namespace-information type.
		/// </param>
		/// <param name="parent">This value is Pot type and indicates the parent node of argument "expression". If it is not null, the name of the column is not kept as alias.
		/// </param>
		/// <remarks>
		/// <para>This method returns a expression which namespace-information of table column(probably asterisk etc) has been added/modified. If argument "expression" don't need to be added/modified, argument "expression" is returned.
		/// </para>
		/// </remarks>
		public Pot rV(Pot expression, Pot parent)
		{
			Pot result;
			if (!(expression is PQt))
			{
				result = expression;
			}
			else
			{
				PQt column = (PQt)expression;
				Por source = null;
				PdC inner = derivedTable.b();
				Pow<Por> items = inner.AN().F();
				try
				{
					while (items.MoveNext())
					{
						Por item = items.Current;
						if (SH.EH(column.X(), item.k()))
						{
							source = item;
							break;
						}
					}
				}
				finally
				{
					if (items != null)
					{
						((IDisposable)items).Dispose();
					}
				}
				if (null == source)
				{
					result = expression;
				}
				else
				{
					Por rewritten = (Por)Peo.t(source, null, new Peg(derivedTable));
					PdM table;
					// With a joined inner FROM, the inlined expression keeps its own table;
					// otherwise the qualifier is moved to the inner table's catalog, schema and
					// name.
					if (inner.TI().y() > 0)
					{
						table = source.TL();
					}
					else
					{
						table = ((PQt)expression).TL();
						if (table != null)
						{
							PdM from = inner.Af();
							table = new PdM(from.X(), from.k(), from.y(), table.g());
						}
					}
					// A top-level column keeps its outer name as an alias, so the result column is
					// named as before; a nested column takes no alias.
					string alias = parent != null ? null : column.k();
					result = new Pgd().X(rewritten).W(table).H(alias).C();
				}
			}
			return result;
		}
	}
	/// <summary>
	/// <para>Provides a method which is used for adding/modifying namespace-information of asterisk.
	/// </para>
	/// </summary>
	/// <remarks>
	/// <para>This class is an internal class which does not show to the public domain.
	/// </para>
	/// </remarks>
	internal sealed class Peg : Pwg
	{
		private readonly PdM derivedTable;
		private Per columnRewriter;
		/// <summary>
		/// <para>Creates this instance.
		/// </para>
		/// </summary>
		/// <param name="derivedTable">This value is PdM type and used to create this instance.
		/// </param>
		public Peg(PdM derivedTable) => this.derivedTable = derivedTable;

		/// <summary>
		/// <para>Judges whether current PQt instance should be added/modified namespace-information of asterisk.
		/// </para>
		/// </summary>
		/// <param name="expression">This value is Pot that is supposed to be added/modified namespace-information type.
		/// </param>
		/// <param name="parent">This value is Pot type and indicates the parent node of argument "expression".
		/// </param>
		/// <remarks>
		/// <para>This method returns true if a expression, which represents current PQt instance should be added/modified namespace-information of asterisk. Otherwise false.
		/// </para>
		/// </remarks>
		public bool rG(Pot expression, Pot parent)
		{
			bool result;
			// The asterisk inside COUNT(*) is never rewritten, since COUNT(*) has no columns to
			// expand.
			bool notCountAsterisk = !(expression is PwX) || !(parent is PQw) || !(SH.EH("COUNT", ((Por)parent).X()));
			if (!notCountAsterisk)
			{
				result = false;
			}
			else
			{
				result = (expression is PQt);
			}
			return result;
		}

		/// <summary>
		/// <para>Adds/modifies namespace-information of asterisk.
		/// </para>
		/// </summary>
		/// <param name="expression">This value is Pot that is supposed to be added/modified namespace-information type.
		/// </param>
		/// <param name="parent">If current PQt instance is asterisk of count function, argument "parent" is PQw/PdW of count function. Otherwise, argument "parent" is always null
		/// </param>
		/// <remarks> This method returns a expression which namespace-information of asterisk has been added/modified. If argument "expression" don't need to be added/modified, argument "expression" is returned.
		/// </remarks>
		public Pot rV(Pot expression, Pot parent)
		{
			Pot result;
			// With a joined inner FROM, references are left as written.
			if (derivedTable.b().TI().y() > 0)
			{
				result = expression;
			}
			else
			{
				PQt column = (PQt)expression;
				if (parent != null)
				{
					result = new Pgd().X(expression).W(new PdM(derivedTable.g())).C();
				}
				else
				{
					result = null;
					bool found = false;
					Pow<Por> items = derivedTable.b().AN().F();
					try
					{
						while (items.MoveNext())
						{
							Por item = items.Current;
							if (SH.EH(column.k(), item.k()))
							{
								// A function item is inlined through Per, which is created once
								// and reused for the later references.
								if (item is PQw)
								{
									if (this.columnRewriter == null)
									{
										this.columnRewriter = new Per(derivedTable);
									}
									result = Peo.t(expression, parent, this.columnRewriter);
								}
								else
								{
									result = new Pgd().X(item).W(new PdM(derivedTable.g())).C();
								}
								found = true;
								break;
							}
						}
					}
					finally
					{
						if (items != null)
						{
							((IDisposable)items).Dispose();
						}
					}
					if (!found)
					{
						result = new Pgd().X(expression).W(new PdM(derivedTable.g())).C();
					}
				}
			}
			return result;
		}
	}

	/// <summary>
	/// <para>Provides methods for adding syntax tree node.
	/// </para>
	/// </summary>
	/// <remarks>
	/// <para>This class is an internal class which does not show to the public domain.
	/// </para>
	/// </remarks>
	internal sealed class Pez : wN
	{
		private bool filterNames = false;
		/// <summary>
		/// <para>Creates this instance.
		/// </para>
		/// </summary>
		/// <param name="filterNames">This value is bool type and used to create this instance
		/// </param>
		public Pez(bool filterNames) => this.filterNames = filterNames;

		/// <summary>
		/// <para>Provides a method which is used for adding syntax tree node of table column.
		/// </para>
		/// </summary>
		/// <param name="table">This value is PdM type and indicates a syntax tree node candidate which is need to be added.</param>
		/// <param name="kind">This value is Pwu type and indicates a syntax tree node which is added in a normal node.</param>
		/// <remarks> This method returns a syntax tree node after modifying a syntax tree node candidate.
		/// </remarks>
		public PdM ST(PdM table, Pwu kind)
		{
			PdM result;
			if (Pwu.Table == kind)
			{
				result = new PdM(table.X(), table.k(), table.y(), table.g());
			}
			else if (Pwu.Nested == kind)
			{
				result = new PdM(table.g(), table.E());
			}
			else if (Pwu.SubQuery == kind)
			{
				result = new PdM(table.b(), table.g());
			}
			else if (Pwu.View == kind)
			{
				result = new PdM(table.X(), table.k(), table.y(), table.g());
			}
			else
			{
				result = new PdM(table.y(), table.g());
			}
			return result;
		}
		/// <summary>
		/// <para>Provides a method which judges whether to add syntax tree node of table column when a asterisk expression exists.
		/// </para>
		/// </summary>
		/// <param name="table">This value is PdM type and indicates a syntax tree node candidate which is need to be added.</param>
		/// <param name="kind">This value is Pwu type and indicates a syntax tree node which is added in a normal node.</param>
		/// <remarks> This method returns true if add syntax tree node of table column. Otherwise false.
		/// </remarks>
		public bool Sw(PdM table, Pwu kind)
		{
			bool result;
			if (kind == Pwu.Nested && this.filterNames && IsOrdinaryName(table.g()))
			{
				result = false;
			}
			else if (kind == Pwu.Function)
			{
				result = false;
			}
			else if (table.Ag() && !table.AW())
			{
				result = false;
			}
			else
			{
				result = true;
			}
			return result;
		}

		/// <summary>
		/// <para>Provides a method which judges whether to add syntax tree node of table column for select clause.
		/// </para>
		/// </summary>
		/// <param name="table">This value is PdM type and indicates a syntax tree node candidate which is need to be added.</param>
		/// <param name="kind">This value is Pwu type and indicates a syntax tree node which is added in a normal node.</param>
		/// <remarks> This method returns true if add syntax tree node of table column. Otherwise false.
		/// </remarks>
		public bool Se(PdM table, Pwu kind)
		{
			bool result;
			if (kind == Pwu.Nested && this.filterNames && IsOrdinaryName(table.g()))
			{
				result = true;
			}
			else
			{
				result = false;
			}
			return result;
		}
		private static bool IsOrdinaryName(string name)
		{
			bool result = !PtX.m(name);
			return result;
		}
	}
	/// <summary>
	/// <para>Provides methods for resolving table references against schema information.
	/// </para>
	/// </summary>
	/// <remarks>
	/// <para>This class is an internal class which does not show to the public domain.
	/// </para>
	/// </remarks>
	internal sealed class PtF : Pwb
	{
		/// <summary>
		/// <para>Creates this instance.
		/// </para>
		/// </summary>
		/// <param name="owner">Pwb value of used when this instance is creating.
		/// </param>
		/// <param name="errors">Exceptionlist value of used when this instance is creating.It contain the exceptions that occurred during the parsing process
		/// </param>
		public PtF(Pwb owner, IList<Exception> errors) : base(owner, errors)
		{
		}

		/// <summary>
		/// <para>Completes the table references of a statement with catalog and schema names.
		/// </para>
		/// </summary>
		/// <param name="node">syntax tree node whose table references are resolved. Value is  PoS
		/// </param>
		/// <param name="schema">schema information value.
		/// </param>
		public override void rM(PoS node, gy schema)
		{
			if (node is PdC)
			{
				if (node is PdS)
				{
					this.rM(((PdS)node).U(), schema);
					this.rM(((PdS)node).a(), schema);
					return;
				}
				Pdu query = (Pdu)node;
				Pet visitor = new Pet(this, base.a, schema);
				node.JB(visitor);
				if (schema == null)
				{
					return;
				}
				PdM from = query.Af();
				if (from == null)
				{
					return;
				}
				// A FROM for which Ag() is true is left unresolved.
				if (from.Ag())
				{
					return;
				}
				from = this.ResolveTable(from, schema);
				PNl join = from.U();
				while (join != null)
				{
					PdM resolved = this.ResolveTable(join.a(), schema);
					if (resolved != join.a())
					{
						// A join entry is replaced only when its table was resolved, so an
						// unchanged chain keeps the same nodes.
						from = Peo.s(from, join, new PNl(join.W(), resolved, join.i(), join.l(), join.X()));
					}
					join = resolved.U();
				}
				query.Ix(from);
			}
			else if (node is PQg || node is PdN || node is PQb)
			{
				if (schema != null)
				{
					node.Ix(this.ResolveTable(node.Af(), schema));
				}
				PdC query;
				if (node is PQg)
				{
					query = ((PQg)node).g();
				}
				else if (node is PdN)
				{
					query = ((PdN)node).U();
				}
				else
				{
					query = ((PQb)node).t();
				}
				if (query != null)
				{
					this.rM(query, schema);
				}
			}
		}

		private PdM ResolveTable(PdM table, gy schema)
		{
			PdM result;
			if (table.Ay())
			{
				// A nested table reference is resolved by wrapping it in a temporary select, so
				// the same join walk applies; the node is rebuilt only if something changed.
				Pdu wrapper = new Pdu(null);
				wrapper.Ix(table.E());
				wrapper.IL(new PoN<Por>());
				this.rM(wrapper, schema);
				if (table.E() != wrapper.Af())
				{
					table = new PdM(null, null, null, table.g(), table.U(), wrapper.Af(), null, null);
				}
				result = table;
			}
			else if (table.Ak())
			{
				result = table;
			}
			else if (table.X() != null && table.k() != null)
			{
				result = table;
			}
			else
			{
				XFM found = FindTable(table, schema);
				if (found != null)
				{
					table = new PdM(found.C(), found.m(), table.y(), table.g(), table.U());
				}
				result = table;
			}
			return result;
		}

		private static XFM FindTable(PdM table, gy schema)
		{
			XFM[] tables = schema.uN(table.X(), table.k(), table.y());
			XFM found = SingleTable(table, tables);
			// Tables are searched before views, and views are searched only when no table matches.
			if (null == found)
			{
				XFM[] views = schema.uY(table.X(), table.k(), table.y());
				found = SingleTable(table, views);
			}
			return found;
		}

		private static XFM SingleTable(PdM table, XFM[] candidates)
		{
			// More than one match is an error rather than a guess; no match leaves the reference
			// as written.
			if (candidates != null && candidates.Length > 1)
			{
				string name = "Table Ambiguous Exception";
				string message = "Table '{0}' is ambiguous.";
				object[] args = new object[1];
				args[0] = table.W();
				throw PgP.b(name, message, args);
			}
			XFM result;
			if (candidates != null && candidates.Length == 1)
			{
				result = candidates[0];
			}
			else
			{
				result = null;
			}
			return result;
		}
	}
}
