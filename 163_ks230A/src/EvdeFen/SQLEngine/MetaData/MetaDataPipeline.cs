/*
 * Rewrites a single-source query statement into an outer query that reads from a derived inner
 * query built from the original, and holds the per-command state the query engine uses. Each
 * pipeline class overrides Gx and returns null when the statement does not fit its pattern. In
 * some cases it defers to the base class instead. RewriteClause and RewriteGroups are static
 * helpers shared across the classes: each collects the columns an expression references, builds
 * one column map with XNH.P, and substitutes through it. QueryContext keeps the settings, caches,
 * lazily created handles, parameters and a chain of cursors advanced in insertion order.
 */
using System;
using System.Collections.Generic;

using EvdeFen.SQLEngine.Core;

namespace EvdeFen.SQLEngine.MetaData
{
	class MetaDataPipeline : XNj
	{
		/// <summary>
		/// Pairs each aggregate name with the one applied again at the outer level. COUNT pairs
		/// with SUM because counts computed inside combine by adding: inner counts of 3 and 4 give
		/// 7 outside. SUM, MIN and MAX keep their own names.
		/// </summary>
		private static Xjj<string, string> AggregateMap;

		static MetaDataPipeline()
		{
			AggregateMap = new Xjj<string, string>();
			AggregateMap.C("COUNT", "SUM");
			AggregateMap.C("SUM", "SUM");
			AggregateMap.C("MIN", "MIN");
			AggregateMap.C("MAX", "MAX");
		}

		public MetaDataPipeline(XNy pipeline) : base(pipeline)
		{
		}

		public override bool fD()
		{
			return false;
		}

		/// <summary>
		/// Builds outer and inner from the same statement, with outer reading from inner through a
		/// new source that keeps the statement's alias and name. keepInline picks XdQ.lr.Default
		/// instead of Subquery for the inner query. Returns null when XNH.F rejects the column
		/// split, and callers pass that null on.
		/// </summary>
		private static XdQ RewriteQuery(XNy pipeline, Pdu statement, bool mapAggregates, bool keepInline)
		{
			PQl clause = statement.s();
			XdQ outer = new XdQ(statement, false, XdQ.lr.Subquery);
			XdQ inner = new XdQ(statement, false, keepInline ? XdQ.lr.Default : XdQ.lr.Subquery);
			inner.y(null);
			inner.F((Pot)null);
			inner.b(null);
			outer.Ic(null);
			outer.b(null);

			string alias = statement.a();
			string name = statement.Af().g();
			PdM from = new PdM(inner, alias, name);
			outer.Ix(from);

			PoN<Por> innerColumns = inner.AN();
			PoN<Por> outerColumns = new PoN<Por>();
			outer.IL(outerColumns);
			PoN<Por> innerSelect = new PoN<Por>();
			inner.IL(innerSelect);

			// XNH.F gets the empty outerColumns and innerSelect lists that were already passed to
			// IL on both queries, so entries it adds show up in the queries. The aggregate map is
			// passed only when mapAggregates is set.
			if (!XNH.F(pipeline, innerColumns, from, outerColumns, innerSelect, mapAggregates ? AggregateMap : null, outer.F()))
				return null;

			PoN<PNt> groups = GroupingPipeline.RewriteGroups(pipeline, inner.TV(), from, outerColumns, innerSelect, mapAggregates ? AggregateMap : null, outer.F());
			outer.IG(groups);

			// Each Por field from inner.TA() is checked against innerSelect. If a select entry's
			// k() matches the field's X(), the field is kept unchanged. Otherwise it becomes a PQt
			// on the field's k(), and a copy is also added to innerSelect unless that list has a
			// "*" entry. For example, field "price" with no matching entry and no "*" is added to
			// innerSelect and referenced by name outside.
			if (mapAggregates)
			{
				PoN<Pot> fields = inner.TA();
				PoN<Pot> newFields = new PoN<Pot>();

				using (Pow<Pot> items = fields.F())
				{
					while (items.MoveNext())
					{
						Pot field = items.Current;
						Por column = field as Por;
						if (column == null)
						{
							newFields.Add(field);
							continue;
						}

						bool nameFound = false, starFound = false;
						using (Pow<Por> selected = innerSelect.F())
						{
							while (selected.MoveNext())
							{
								Por existing = selected.Current;
								if (!nameFound && XwH.l(existing.k(), column.X()))
									nameFound = true;

								if (!starFound && XwH.l(existing.X(), "*"))
									starFound = true;
							}
						}

						if (!nameFound)
						{
							if (!starFound)
								innerSelect.Add((Por)column.AD());

							newFields.Add(new PQt(column.k()));
						}
						else
						{
							newFields.Add(column);
						}
					}
				}

				outer.g(newFields, inner.TT());
			}
			else
				outer.g(new PoN<Pot>(), false);

			// With no clause from s() there is nothing left to remap. The outer query is returned
			// with the null clause set earlier.
			if (clause == null)
				return outer;

			PQl rewritten = SubqueryPipeline.RewriteClause(pipeline, clause, from, outerColumns, innerSelect, mapAggregates ? AggregateMap : null, outer.F());
			// The rewritten clause goes through b on the aggregate-mapping pass and through Ic on
			// the plain pass. This mirrors which of the two was cleared on outer.
			if (mapAggregates)
				outer.b(rewritten);
			else
				outer.Ic(rewritten);

			return outer;
		}

		protected override PdC Gx(XNy pipeline, Xbt command)
		{
			PoS statement = pipeline.F();
			Pdu query = statement as Pdu;
			// XdQ instances are what RewriteQuery produces, so rejecting them stops a statement
			// that was already rewritten from being rewritten again.
			if (query == null || statement is XdQ)
				return null;

			PjN<object> options = pipeline.j(Pzg.PassthroughFunctions);
			// The rewrite goes ahead only when the PassthroughFunctions option has at least one
			// entry and every entry equals Plg.bpy. An absent or empty option, or any other entry,
			// hands the command to the base class.
			if (options == null || options.AT() == 0)
				return base.Gx(pipeline, command);

			using (lXr<object> items = options.n())
			{
				while (items.MoveNext())
				{
					if (items.Current != Plg.bpy)
						return base.Gx(pipeline, command);
				}
			}

			PoN<PdM> sources = query.R();
			PdM first = sources.y() > 0 ? sources.v(0) : null;
			// Only a single source that fails Ab() is accepted; zero or several sources give null.
			if (sources.y() > 1 || first == null || first.Ab())
				return null;

			XdQ rewritten = RewriteQuery(pipeline, query, true, true);
			if (rewritten == null)
				return null;

			// The second pass, without aggregate mapping and with a subquery inner, runs only when
			// the original query had a clause or grouping.
			if (query.s() != null || query.TV().y() > 0)
			{
				rewritten = RewriteQuery(pipeline, rewritten, false, false);
				if (rewritten == null)
					return null;
			}

			// Of the entries in rewritten.F(), only those whose k() starts with the given prefix
			// survive. The list is cleared and refilled with them.
			PoN<Por> kept = new PoN<Por>();
			using (Pow<Por> parameters = rewritten.F().F())
			{
				while (parameters.MoveNext())
				{
					Por parameter = parameters.Current;
					if (parameter.k() != null && parameter.k().StartsWith("HPC0123456789"))
						kept.Add(parameter);
				}
			}

			rewritten.F().Clear();
			rewritten.F().i((ICollection<Por>)kept);
			return rewritten;
		}
	}

	class SubqueryPipeline : MetaDataPipeline
	{
		public SubqueryPipeline(XNy pipeline) : base(pipeline)
		{
		}

		/// <summary>
		/// XNH.y returns a Pot, so the result is cast back to the clause type it was given.
		/// </summary>
		private static PQl ReplaceColumns(PQl expression, Xjj<Por, Por> map)
		{
			return (PQl)XNH.y((Pot)expression, map);
		}

		/// <summary>
		/// Returns null for a null clause. Columns referenced by the clause are gathered under the
		/// OrderByColumns option, so the map built from them covers exactly what the clause uses.
		/// </summary>
		public static PQl RewriteClause(XNy pipeline, PQl clause, PdM from, PoN<Por> outerColumns, PoN<Por> innerColumns, Xjj<string, string> aggregates, PoN<Por> parameters)
		{
			if (clause == null)
				return null;

			PjN<object> options = pipeline.j(Pzg.OrderByColumns);
			PoN<Por> referenced = new PoN<Por>();
			XNS.P(clause, options, referenced, pipeline, true);
			Xjj<Por, Por> map = XNH.P(pipeline, referenced, from, outerColumns, innerColumns, aggregates, parameters);
			return ReplaceColumns(clause, map);
		}

		protected override PdC Gx(XNy pipeline, Xbt command)
		{
			PoS statement = pipeline.F();
			if (!(statement is Pdu))
				return null;

			PoN<PdM> sources = ((Pdu)statement).R();
			// Accepts exactly one source whose Ab() is false; a null list, zero or several sources
			// give null.
			if (sources == null || sources.y() == 0 || sources.y() > 1 || sources.v(0).Ab())
				return null;

			Pdu subquery = (Pdu)statement.AD();
			Pdu wrapper = (Pdu)subquery.AD();
			wrapper.Ic(null);
			wrapper.Ix(null);
			wrapper.g(new PoN<Pot>(), subquery.TT());
			wrapper.k(new PoN<PdM>());
			subquery.y(null);
			subquery.F((Pot)null);
			subquery.IG(new PoN<PNt>());
			subquery.b(null);

			PoN<Por> subqueryColumns = subquery.AN();
			PoN<Por> wrapperColumns = new PoN<Por>();
			using (Pow<Por> items = subqueryColumns.F())
			{
				while (items.MoveNext())
				{
					Por column = items.Current;
					// Each wrapper column is a PQt built with the subquery column's k() as both
					// arguments, so the wrapper exposes the subquery's columns under the same
					// names.
					wrapperColumns.Add(new PQt(column.k(), column.k()));
				}
			}
			wrapper.IL(wrapperColumns);

			PQl clause = wrapper.s();
			PjN<object> options = pipeline.j(Pzg.OrderByColumns);
			PoN<Por> referenced = new PoN<Por>();
			XNS.P(clause, options, referenced, pipeline, true);

			string name = sources.v(0).g();
			string alias = sources.v(0).y();
			PdM from = new PdM(subquery, alias, name);
			wrapper.Ix(from);

			// No aggregate map and an empty parameter list are passed here. IL is called with
			// subqueryColumns only after XNH.P has run, so whatever XNH.P added to that list is
			// included.
			Xjj<Por, Por> map = XNH.P(pipeline, referenced, from, wrapperColumns, subqueryColumns, null, new PoN<Por>());
			subquery.IL(subqueryColumns);
			PQl rewritten = ReplaceColumns(clause, map);
			wrapper.Ic(rewritten);
			wrapper.b(null);
			return wrapper;
		}
	}

	class GroupingPipeline : SubqueryPipeline
	{
		public GroupingPipeline(XNy pipeline) : base(pipeline)
		{
		}

		public override bool fD()
		{
			return false;
		}

		/// <summary>
		/// Runs two passes over the groups. The first gathers referenced columns under the
		/// GroupByColumns option from all groups, so one map covers every item. The second rebuilds
		/// each PNt around its mapped expression and keeps the other three values. A null or empty
		/// input yields a new empty list.
		/// </summary>
		public static PoN<PNt> RewriteGroups(XNy pipeline, PoN<PNt> groups, PdM from, PoN<Por> outerColumns, PoN<Por> innerColumns, Xjj<string, string> aggregates, PoN<Por> parameters)
		{
			PoN<PNt> result = new PoN<PNt>();
			if (groups == null || groups.y() == 0)
				return result;

			PjN<object> options = pipeline.j(Pzg.GroupByColumns);
			PoN<Por> referenced = new PoN<Por>();
			using (Pow<PNt> items = groups.F())
			{
				while (items.MoveNext())
					XNS.P(items.Current.P(), options, referenced, pipeline, true);
			}

			Xjj<Por, Por> map = XNH.P(pipeline, referenced, from, outerColumns, innerColumns, aggregates, parameters);
			using (Pow<PNt> items = groups.F())
			{
				while (items.MoveNext())
				{
					PNt group = items.Current;
					Pot expression = XNH.y(group.P(), map);
					result.Add(new PNt(expression, group.E(), group.W(), group.U()));
				}
			}

			// The input list is emptied, so the inner query the caller took it from no longer
			// carries those groups.
			groups.Clear();
			return result;
		}

		protected override PdC Gx(XNy pipeline, Xbt command)
		{
			PoS statement = pipeline.F();
			Pdu query = statement as Pdu;
			if (query == null)
				return null;

			PoN<PdM> sources = query.R();
			PdM first = sources.y() > 0 ? sources.v(0) : null;
			if (sources.y() > 1 || first == null || first.Ab())
				return null;

			PdM table = statement.Af();
			object info = pipeline.H((Pbo)table);
			XdQ outer = new XdQ(query);
			// The inner query is built as a subquery only when the table information is an Xdb
			// whose q() is true. Otherwise it uses the plain XdQ constructor like the outer query.
			XdQ inner = info is Xdb && ((Xdb)info).q() ? new XdQ(query, true, XdQ.lr.Subquery) : new XdQ(query);
			inner.y(null);
			inner.F((Pot)null);
			outer.Ic(null);
			outer.b(null);
			outer.g(new PoN<Pot>(), inner.TT());

			string alias = statement.a();
			string name = statement.Af().g();
			PdM from = new PdM(inner, alias, name);
			outer.Ix(from);

			PoN<Por> innerColumns = inner.AN();
			PoN<Por> outerColumns = new PoN<Por>();
			outer.IL(outerColumns);
			PoN<Por> innerSelect = new PoN<Por>();
			inner.IL(innerSelect);

			// No aggregate map is passed, so columns move into the inner select without aggregate
			// renaming. A false result gives null.
			if (!XNH.F(pipeline, innerColumns, from, outerColumns, innerSelect, null, outer.F()))
				return null;

			PoN<PNt> groups = RewriteGroups(pipeline, inner.TV(), from, outerColumns, innerSelect, null, outer.F());
			outer.IG(groups);
			return outer;
		}
	}

	class WrappingPipeline : GroupingPipeline
	{
		public WrappingPipeline(XNy pipeline) : base(pipeline)
		{
		}

		/// <summary>
		/// Returns true when Xdj.C accepts the function's own value. Otherwise it recurses into
		/// every argument that is itself a PQw, so a match at any nesting depth makes the result
		/// true.
		/// </summary>
		private static bool ContainsAggregate(PQw function)
		{
			if (Xdj.C(((Por)function).X()))
				return true;

			using (Pow<Pot> arguments = function.X().F())
			{
				while (arguments.MoveNext())
				{
					PQw nested = arguments.Current as PQw;
					if (nested != null && ContainsAggregate(nested))
						return true;
				}
			}

			return false;
		}

		/// <summary>
		/// True for an empty list; false as soon as any PQw column contains an aggregate by
		/// ContainsAggregate.
		/// </summary>
		private static bool HasNoAggregates(PoN<Por> columns)
		{
			using (Pow<Por> items = columns.F())
			{
				while (items.MoveNext())
				{
					PQw function = items.Current as PQw;
					if (function != null && ContainsAggregate(function))
						return false;
				}
			}

			return true;
		}

		public override bool fD()
		{
			return false;
		}

		protected override PdC Gx(XNy pipeline, Xbt command)
		{
			PoS statement = pipeline.F();
			if (!(statement is Pdu))
				return null;

			Pdu query = (Pdu)pipeline.F().AD();
			Pot innerClause = query.l();
			Pot limitClause = query.g();
			// The inner clause stays inside the wrapped query only when it exists and the pipeline
			// has no LimitSupport option. Otherwise it is taken off the query and set on the
			// wrapper afterwards.
			bool keepInside = innerClause != null && pipeline.j(Pzg.LimitSupport) == null;
			query.y(null);

			if (!keepInside)
			{
				query.F((Pot)null);
				PdM table = statement.Af();
				object info = pipeline.H((Pbo)table);
				if (info is Xdb && ((Xdb)info).q())
				{
					// A query counts as simple only when all of these hold: AK() is false, there
					// is no inner clause, TA and TV are null or empty, AY() and s() are null, and
					// no column contains an aggregate. Only such a query on an Xdb table whose q()
					// is true is turned into a subquery XdQ.
					bool simple = !query.AK() && innerClause == null
						&& (query.TA() == null || query.TA().y() == 0)
						&& (query.TV() == null || query.TV().y() == 0)
						&& query.AY() == null && query.s() == null
						&& HasNoAggregates(query.AN());
					if (simple)
					{
						query = new XdQ(query, true, XdQ.lr.Subquery);
						if (limitClause != null)
							command.MO(query.Af(), (Pot)limitClause.AD());
					}
				}
			}

			string alias = XNS.t("mq1234567890");
			Pdu wrapped = XNS.a(query, alias, limitClause);
			// When keepInside is false the clause removed from query is put back on the wrapper.
			if (!keepInside)
				wrapped.F(innerClause);

			return wrapped;
		}
	}

	sealed class LimitPushdownPipeline : WrappingPipeline
	{
		public LimitPushdownPipeline(XNy pipeline) : base(pipeline)
		{
		}

		protected override PdC Gx(XNy pipeline, Xbt command)
		{
			Pdu wrapped = (Pdu)base.Gx(pipeline, command);
			if (wrapped == null)
				return null;

			Pot limitClause = wrapped.g();
			// Runs only when the wrapper's limit is a PwF and the pipeline has no OffsetSupport
			// option. If count is not negative and offset is positive, the inner query gets a
			// limit of count plus offset. For example, offset 20 and count 10 give an inner limit
			// of 30, leaving enough rows for the outer level to skip 20 and keep 10.
			if (limitClause is PwF && pipeline.j(Pzg.OffsetSupport) == null)
			{
				int offset = wrapped.P();
				int count = wrapped.d();
				if (count > -1 && offset > 0)
				{
					count += offset;
					PwF limit = new PwF(new Pdz(11, (object)count, (XFu)null));
					Pdu inner = (Pdu)wrapped.Af().b();
					inner.y(limit);
				}
			}

			return wrapped;
		}
	}

	sealed class PassThroughPipelineA : XNH
	{
		public PassThroughPipelineA(XNy pipeline) : base(pipeline)
		{
		}
	}

	sealed class PassThroughPipelineB : XNH
	{
		public PassThroughPipelineB(XNy pipeline) : base(pipeline)
		{
		}
	}

	sealed class PassThroughPipelineC : XNH
	{
		public PassThroughPipelineC(XNy pipeline) : base(pipeline)
		{
		}
	}

	sealed class PassThroughPipelineD : XNH
	{
		public PassThroughPipelineD(XNy pipeline) : base(pipeline)
		{
		}
	}

	class QueryContext : Xoe
	{
		/// <summary>
		/// State for one command. The two caches are built in the constructor, while the two
		/// handles are created on first request by GetHandle.
		/// </summary>
		private Xbt command;
		private XFC parameters;
		private XNy pipeline;
		private int mode;
		private HashSet<PdM> tableSet;
		private Xjy catalog;
		private PdM table;
		private bool queryPassthrough;
		private bool processed;
		private XQQ resolver;
		private XQd evaluator;
		private bC settings;
		private Pze primaryCache;
		private Pze secondaryCache;
		private bool caseSensitive;
		private CursorChain cursors;
		private zu primaryHandle;
		private zu secondaryHandle;

		public static void Log(int level, string message, uv logger)
		{
			logger.I(level, (yX)yl.Z.q("EM"), message, new object[0]);
		}

		/// <summary>
		/// Logs at level 6 through Log.
		/// </summary>
		public static void LogDetail(string message, uv logger)
		{
			Log(6, message, logger);
		}

		public QueryContext(Xbt command, int mode, XNy pipeline)
		{
			this.command = command;
			this.pipeline = pipeline;
			parameters = command.rK();
			this.mode = mode;
			catalog = command.DS();
			table = command.Dr();
			resolver = new XQN.CC(this);
			evaluator = new XQw.Cf(this);
			settings = (bC)command.rQ();
			// The QueryPassthrough and QueryEngineCaseSensitive settings both default to false, so
			// without settings passthrough is off and name matching is case-insensitive.
			queryPassthrough = settings.SL(Pzj.QueryPassthrough, false);
			caseSensitive = settings.up("QueryEngineCaseSensitive", false);
			primaryCache = new XvM(settings.xZ());
			secondaryCache = new XvM(settings.rL());
		}

		public bC GetSettings()
		{
			return settings;
		}

		/// <summary>
		/// Each handle is created once from its settings source on first use and reused on later
		/// calls.
		/// </summary>
		public zu GetHandle(bool primary)
		{
			if (primary)
			{
				if (primaryHandle == null)
					primaryHandle = settings.xZ().C();

				return primaryHandle;
			}

			if (secondaryHandle == null)
				secondaryHandle = settings.rL().C();

			return secondaryHandle;
		}

		public Pze GetCache(bool primary)
		{
			return primary ? primaryCache : secondaryCache;
		}

		public bool IsQueryPassthrough()
		{
			return queryPassthrough;
		}

		public bool IsProcessed()
		{
			return processed;
		}

		public void SetProcessed(bool value)
		{
			processed = value;
		}

		public void AddCursor(Pdk key, Xdv cursor)
		{
			if (cursors == null)
				cursors = new CursorChain();

			cursors.Add(key, cursor);
		}

		public bool MoveNextCursor()
		{
			return cursors != null && cursors.MoveNext(0);
		}

		public bool HasActiveCursor()
		{
			return cursors != null && cursors.AnyActive();
		}

		public XQQ GetResolver()
		{
			return resolver;
		}

		public XQd GetEvaluator()
		{
			return evaluator;
		}

		public bool IsCaseInsensitive()
		{
			return !caseSensitive;
		}

		public XNy GetPipeline()
		{
			return pipeline;
		}

		public XFC GetParameters()
		{
			return parameters;
		}

		/// <summary>
		/// Mode 0, or a mode te.W accepts, is returned unchanged. For a mode te.H accepts, 0 is
		/// returned when the command's query has AY, AK, b, non-empty TA or TV, or any PQw column
		/// with an aggregate by Xdj.C. Any other mode is returned as stored.
		/// </summary>
		public int GetMode()
		{
			if (mode == 0 || te.W(mode))
				return mode;

			if (te.H(mode))
			{
				PdC query = command.rY().b().X();
				if (query.AY() != null || query.AK() || query.b() || query.TA().y() > 0 || query.TV().y() > 0)
					return 0;

				using (Pow<Por> columns = query.AN().F())
				{
					while (columns.MoveNext())
					{
						Por column = columns.Current;
						if (column is PQw && Xdj.C(column.X()))
							return 0;
					}
				}
			}

			return mode;
		}

		public Xjy GetCatalog()
		{
			return catalog;
		}

		public PdM GetTable()
		{
			return table;
		}

		public XQy GetQueryInfo()
		{
			return pipeline.X();
		}

		public Xbg GetBinding()
		{
			return pipeline.t();
		}

		public HashSet<PdM> GetTableSet()
		{
			return tableSet;
		}

		public void SetTableSet(HashSet<PdM> value)
		{
			tableSet = value;
		}

		public Xbt GetCommand()
		{
			return command;
		}

		public XFl GetParameter(string name)
		{
			XFC assigned = GetParameters();
			// With no parameters assigned, a mode te.W accepts gets a placeholder parameter with
			// value "0". Any other mode throws.
			if (assigned == null || assigned.Count == 0)
			{
				if (!te.W(mode))
					throw new Exception("Parameters not assigned");

				return new XFl(name, 16, (object)"0");
			}

			// A leading '@' is always stripped, but '?' only when more follows, so a lone "?" is
			// kept. For example, "@id" and "?id" both become "id" and match each other, and the
			// first stored parameter that matches is returned.
			if (name[0] == '@' || (name[0] == '?' && name.Length > 1))
				name = llC.X(name, 1);

			using (Pow<XFl> items = assigned.F())
			{
				while (items.MoveNext())
				{
					XFl parameter = items.Current;
					string candidate = parameter.R();
					if (candidate[0] == '@' || (candidate[0] == '?' && candidate.Length > 1))
						candidate = llC.X(candidate, 1);

					if (XwH.l(name, candidate))
						return parameter;
				}
			}

			throw new Exception("Parameter '" + name + "' not found");
		}

		/// <summary>
		/// Keeps cursors by key plus the order in which keys were first added.
		/// </summary>
		private sealed class CursorChain
		{
			private Xjj<Pdk, Xdv> cursors = new Xjj<Pdk, Xdv>();
			private PjN<Pdk> order = new PjN<Pdk>();

			/// <summary>
			/// Adding an existing key replaces its cursor but keeps the key's original position in
			/// the order.
			/// </summary>
			public void Add(Pdk key, Xdv cursor)
			{
				if (!cursors.ContainsKey((object)key))
					order.Add(key);

				cursors.C(key, cursor);
			}

			/// <summary>
			/// Tries the cursor at index with false first. If that does not succeed, the chain
			/// moves on to the next index. When a later one succeeds, the cursor at index is called
			/// again with true before reporting success. Past the last index it returns false.
			/// </summary>
			public bool MoveNext(int index)
			{
				if (index >= order.AT())
					return false;

				Pdk key = order.Jw(index);
				Xdv cursor = cursors.s(key);
				if (cursor.a(false))
					return true;

				if (MoveNext(index + 1))
				{
					cursor.a(true);
					return true;
				}

				return false;
			}

			/// <summary>
			/// Returns true as soon as any cursor in insertion order reports DJ(); false when none
			/// does or the chain is empty.
			/// </summary>
			public bool AnyActive()
			{
				using (lXr<Pdk> keys = order.n())
				{
					while (keys.MoveNext())
					{
						if (cursors.s(keys.Current).DJ())
							return true;
					}
				}

				return false;
			}
		}
	}
}
