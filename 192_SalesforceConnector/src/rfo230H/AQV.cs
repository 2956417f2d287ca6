/*
 * Decides which filters can be pushed down to each table and builds per-table join conditions. O
 * clears the pushed-filter map and runs AnalyzeFilters, which turns eligible filters into
 * per-table pushed filters or ORDER BY clauses and sets the row limit and offset to -1 when
 * anything stays behind. F works once per instance: it walks join-capable filters over the tables
 * into an AQZ map and then creates the resolver. M reads a table's condition back, and G checks a
 * table's pushed filter. AnalyzeFilters consults the resolver only once it exists, so calling F
 * before O lets pushdown use column mappings.
 */
using System;

namespace rfo230H
{
	internal class AQV
	{
		public sealed class sY
		{
			private string[] values;
			private bool flag;

			public sY(string[] values, bool flag)
			{
				this.values = values;
				this.flag = flag;
			}

			public string[] x()
			{
				return this.values;
			}

			public bool S()
			{
				return this.flag;
			}
		}

		/// <summary>
		/// Both start from the constructor arguments, and AnalyzeFilters sets both to -1 when some
		/// filter cannot be fully pushed.
		/// </summary>
		private int rowLimit;
		private int rowOffset;
		private AWg capabilities;
		private AQu context;
		private AWD resolver;
		/// <summary>
		/// Filled by F through AddJoinConditions, read by M, and handed to the resolver when
		/// EnsureResolver creates it.
		/// </summary>
		private AQZ joinConditions = new AQZ();
		private bool prepared = false;
		/// <summary>
		/// Cleared and refilled by every call to O, and read by G.
		/// </summary>
		private AcR<IfZ, AWf> pushedFilters = new AcR<IfZ, AWf>();

		public AQV(int limit, int offset, AQu context)
		{
			rowLimit = limit;
			rowOffset = offset;
			this.context = context;
			this.capabilities = context.wN();
		}

		private bool IsEqualOperator(IPV op)
		{
			return op == IPV.Equal;
		}

		private bool IsAnd(IWg op)
		{
			return op == IWg.And;
		}

		/// <summary>
		/// Zero or one table gives true. With more tables, the first table for which oa() holds and
		/// whose e().p() is not Inner gives false; for example, two tables where the second has
		/// oa() true and an Inner join still return true.
		/// </summary>
		private bool CanUseResolver(IcB<IfZ> tables)
		{
			if (tables.Kw() <= 1)
			{
				return true;
			}
			xxt<IfZ> iterator = tables.a();
			try
			{
				while (iterator.MoveNext())
				{
					IfZ table = iterator.Current;
					if (table.oa() && table.e().p() != Ino.Inner)
					{
						return false;
					}
				}
			}
			finally
			{
				if (iterator != null)
				{
					((IDisposable)iterator).Dispose();
				}
			}
			return true;
		}

		/// <summary>
		/// Walks the filters by index because it removes some from the list as it goes. allPushed
		/// starts true only in native mode with exactly one table. Each filter goes down one
		/// branch: an ri, rQ, rw or ry filter clears the flag; in single-table native mode an rT
		/// filter becomes an ORDER BY clause; otherwise an ro filter is built into a pushed filter
		/// for every table.
		/// </summary>
		private void AnalyzeFilters(IcB<Asf> filters, IcB<IfZ> tables, AcR<IfZ, AWf> pushed, AcR<IfZ, string> orderBy, bool extended)
		{
			InZ formatter = InZ.a();
			bool nativeMode = this.capabilities != null && this.capabilities.F() == ARW.Native;
			bool singleTable = tables.Kw() == 1;
			bool allPushed = nativeMode && singleTable;
			for (int index = 0; index < filters.Kw(); index++)
			{
				Asf filter = filters.lZ(index);
				if (filter.ri() || filter.rQ() || filter.rw() || filter.ry())
				{
					allPushed = false;
				}
				else if (singleTable && nativeMode && filter.rT())
				{
					xxt<IfZ> iterator = tables.a();
					try
					{
						if (iterator.MoveNext())
						{
							IfZ table = iterator.Current;
							string clause = BuildOrderByClause(filter, table, formatter);
							if (clause != null)
							{
								orderBy.Pi(table, clause);
								// The decrement makes the loop revisit this slot: after removing
								// item 2 of 4, the old item 3 becomes item 2 and is checked next.
								filters.RemoveAt(index--);
							}
							else
							{
								allPushed = false;
							}
						}
					}
					finally
					{
						if (iterator != null)
						{
							((IDisposable)iterator).Dispose();
						}
					}
				}
				else if (filter.ro())
				{
					// When capabilities.D() is false, any ro filter clears allPushed, and results
					// for which j() holds are never stored.
					bool partialAllowed = this.capabilities.D();
					if (!partialAllowed)
					{
						allPushed = false;
					}
					bool useResolver = CanUseResolver(tables);
					xxt<IfZ> iterator = tables.a();
					try
					{
						while (iterator.MoveNext())
						{
							IfZ table = iterator.Current;
							// The resolver's mapping is used only when a resolver exists and
							// CanUseResolver allowed it for this table set.
							AWt mapping = resolver == null || !useResolver ? null : resolver.n();
							// A fresh unsupported list for each table keeps the nodes collected
							// for one table out of another table's filter.
							Acs unsupported = new Acs();
							AWf pushedFilter = BuildFilter(filter, table, mapping, unsupported, extended);
							if (pushedFilter != null)
							{
								pushedFilter.t();
								// A result with a() set clears allPushed but can still be stored.
								// One with j() is stored only under partial support, one with C()
								// is always stored, and any other clears allPushed.
								if (pushedFilter.a())
								{
									allPushed = false;
								}
								if (pushedFilter.j())
								{
									if (partialAllowed)
									{
										pushed.Pi(table, pushedFilter);
									}
								}
								else if (pushedFilter.C())
								{
									pushed.Pi(table, pushedFilter);
								}
								else
								{
									allPushed = false;
								}
							}
						}
					}
					finally
					{
						if (iterator != null)
						{
							((IDisposable)iterator).Dispose();
						}
					}
				}
			}
			// If any filter stayed behind, both the limit and the offset become -1.
			if (!allPushed)
			{
				rowLimit = -1;
				rowOffset = -1;
			}
		}

		/// <summary>
		/// Returns null unless capabilities.t() holds, the filter is an Anf whose whole tree passes
		/// CanPushDown against the OrderBy support list, and D() gives a non-empty item list. A
		/// null result leaves the filter in place, and the caller then clears allPushed.
		/// </summary>
		private string BuildOrderByClause(Asf filter, IfZ table, InZ formatter)
		{
			if (!this.capabilities.t())
			{
				return null;
			}
			if (filter is Anf && CanPushDown(filter, table, this.GetSupported(ARD.OrderBy), null, null, null))
			{
				IQB<IfE> items = ((Anf)filter).D();
				if (items == null || items.j() == 0)
				{
					return null;
				}
				xxg clause = new xxg();
				clause.im(" ORDER BY ").im(formatter.Dv(items));
				return clause.ToString();
			}
			return null;
		}

		/// <summary>
		/// Recurses over the filter tree. Acy leaves are built by the comparison itself with the
		/// local flag from CanPushDown. AMk nodes combine both sides with S for And and e
		/// otherwise. AQL applies M to its first child's result. Any other node, or a null side,
		/// makes the whole result null for this table.
		/// </summary>
		private AWf BuildFilter(Asf filter, IfZ table, AWt mapping, Acs unsupported, bool extended)
		{
			if (filter is Acy)
			{
				// The mappings collection exists only when a resolver mapping is passed, so column
				// mappings are recorded only in that case.
				AcD mappings = mapping == null ? null : new AcD();
				bool local = CanPushDown(filter, table, this.GetSupported(ARD.Where), mapping, mappings, unsupported);
				return ((Acy)filter).p(this.capabilities, local, table, mappings, unsupported, context, extended);
			}
			if (filter is AMk)
			{
				AMk logical = (AMk)filter;
				AWf left = BuildFilter(logical.UQ(), table, mapping, unsupported, extended);
				if (left == null)
				{
					return null;
				}
				AWf right = BuildFilter(logical.UT(), table, mapping, unsupported, extended);
				if (right == null)
				{
					return null;
				}
				return logical.k() == IWg.And ? left.S(right, context) : left.e(right);
			}
			if (filter is AQL)
			{
				AQL negation = (AQL)filter;
				AWf operand = BuildFilter((Asf)negation.rr().lZ(0), table, mapping, unsupported, extended);
				if (operand == null)
				{
					return null;
				}
				return operand.M(context);
			}
			return null;
		}

		private IcB<object> GetSupported(ARD kind)
		{
			return this.capabilities.R(kind);
		}

		/// <summary>
		/// The node fails when KK returns true for the support list. In that case an AfL node is
		/// added to unsupported when that list exists; otherwise the mappings are cleared. Children
		/// are all checked, and the walk stops at the first failure only when neither mappings nor
		/// unsupported is being collected, so collection can continue past failures.
		/// </summary>
		private bool CanPushDown(Asf expression, IfZ table, IcB<object> supported, AWt mapping, AcD mappings, Acs unsupported)
		{
			if (((AsW)expression).KK(supported))
			{
				if (expression is AfL && unsupported != null)
				{
					unsupported.Add(expression);
				}
				else if (mappings != null)
				{
					mappings.Clear();
				}
				return false;
			}
			IcB<Asg> children = expression.rr();
			if (children != null)
			{
				bool result = true;
				xxt<Asg> iterator = children.a();
				try
				{
					while (iterator.MoveNext())
					{
						Asg child = iterator.Current;
						if (!CanPushDown((Asf)child, table, supported, mapping, mappings, unsupported))
						{
							if (mappings == null && unsupported == null)
							{
								return false;
							}
							result = false;
						}
					}
				}
				finally
				{
					if (iterator != null)
					{
						((IDisposable)iterator).Dispose();
					}
				}
				return result;
			}
			// A childless node for which rU holds passes. Any other non-column leaf fails and
			// wipes the collected mappings.
			if (expression.rU())
			{
				return true;
			}
			if (!(expression is AMJ))
			{
				if (mappings != null)
				{
					mappings.Clear();
				}
				return false;
			}
			AMJ column = (AMJ)expression;
			// A column passes when AkL.e matches its owning table's name with this table's name.
			if (AkL.e(column.oH().a(), table.a()))
			{
				return true;
			}
			// mapping is non-null only when BuildFilter also created mappings (BuildOrderByClause
			// passes null for both), so PJ below always has a collection.
			if (mapping == null)
			{
				return false;
			}
			// The mapped pair is recorded but the column still counts as failed; the pair reaches
			// Acy.p through the mappings argument.
			AMJ mapped = mapping.L(column, table);
			if (mapped != null)
			{
				mappings.PJ(column, mapped);
			}
			return false;
		}

		/// <summary>
		/// Acy nodes become comparison conditions. For AMk nodes, a non-And operator caps the level
		/// at Partial by enum order, so a Full level becomes Partial and a lower level stays. Both
		/// sides are then combined with AQZ.e for And or AQZ.M otherwise. Other nodes give null.
		/// </summary>
		private AWR BuildJoinCondition(Asf expression, IfZ table, IcB<IfZ> joinedTables, bool hasJoin, bool innerJoin, AWI level, AQg metadata)
		{
			if (expression is Acy)
			{
				return BuildComparisonCondition((Acy)expression, table, joinedTables, hasJoin, innerJoin, level);
			}
			if (expression is AMk)
			{
				AMk logical = (AMk)expression;
				AWI childLevel = level;
				if (!this.IsAnd(logical.k()))
				{
					childLevel = level < AWI.Partial ? level : AWI.Partial;
				}
				AWR left = this.BuildJoinCondition(logical.UQ(), table, joinedTables, hasJoin, innerJoin, childLevel, metadata);
				AWR right = this.BuildJoinCondition(logical.UT(), table, joinedTables, hasJoin, innerJoin, childLevel, metadata);
				return logical.k() == IWg.And ? AQZ.e(left, right, childLevel, metadata) : AQZ.M(left, right, childLevel, metadata);
			}
			return null;
		}

		/// <summary>
		/// The level is None when comparison.t() holds, the incoming level for Equal, and otherwise
		/// capped at Partial. Every operand must be an AMJ for which UA() is false. The operand on
		/// this table becomes own, and the others must reference only already joined tables. Both
		/// own and at least one other operand are needed, so two columns of the same table give
		/// null.
		/// </summary>
		private AWR BuildComparisonCondition(Acy comparison, IfZ table, IcB<IfZ> joinedTables, bool hasJoin, bool innerJoin, AWI level)
		{
			AWu others = null;
			AMJ own = null;
			AWI conditionLevel;
			if (comparison.t())
			{
				conditionLevel = AWI.None;
			}
			else if (IsEqualOperator(comparison.F()))
			{
				conditionLevel = level;
			}
			else
			{
				conditionLevel = level < AWI.Partial ? level : AWI.Partial;
			}
			xxt<Asg> iterator = comparison.rr().a();
			try
			{
				while (iterator.MoveNext())
				{
					Asg operand = iterator.Current;
					if (!(operand is AMJ))
					{
						return null;
					}
					if (operand.UA())
					{
						return null;
					}
					if (AkL.e(((AML)operand).oH().a(), table.a()))
					{
						own = (AMJ)operand;
					}
					else
					{
						if (!ReferencesOnlyTables((Asf)operand, joinedTables))
						{
							return null;
						}
						// Under a non-inner join a Partial level drops to None unless the operand
						// rU and the comparison S. The drop persists for the operands that follow
						// in this loop.
						if (conditionLevel == AWI.Partial && hasJoin && !innerJoin)
						{
							if (!(operand.rU() && comparison.S()))
							{
								conditionLevel = AWI.None;
							}
						}
						if (others == null)
						{
							others = new AWu();
						}
						others.Add(new AWo(new AWB((AMJ)operand, context.wH()), comparison.F(), conditionLevel));
					}
				}
			}
			finally
			{
				if (iterator != null)
				{
					((IDisposable)iterator).Dispose();
				}
			}
			if (own == null || others == null)
			{
				return null;
			}
			AWB ownColumn = new AWB(own, context.wH());
			AWE condition = new AWE(ownColumn, others);
			return new AWR(ownColumn, condition, context);
		}

		/// <summary>
		/// A node with children passes only if every child does. A childless node passes when rU
		/// holds, or when it is an AML whose owner's name matches one of the tables by AkL.e. An
		/// empty table list therefore rejects every column.
		/// </summary>
		private bool ReferencesOnlyTables(Asf expression, IcB<IfZ> tables)
		{
			IcB<Asg> children = expression.rr();
			if (children != null && children.Kw() != 0)
			{
				xxt<Asg> childIterator = children.a();
				try
				{
					while (childIterator.MoveNext())
					{
						if (!ReferencesOnlyTables((Asf)childIterator.Current, tables))
						{
							return false;
						}
					}
				}
				finally
				{
					if (childIterator != null)
					{
						((IDisposable)childIterator).Dispose();
					}
				}
				return true;
			}
			if (expression.rU())
			{
				return true;
			}
			if (!(expression is AML))
			{
				return false;
			}
			IfZ owner = ((AML)expression).oH();
			xxt<IfZ> tableIterator = tables.a();
			try
			{
				while (tableIterator.MoveNext())
				{
					if (AkL.e(owner.a(), tableIterator.Current.a()))
					{
						return true;
					}
				}
			}
			finally
			{
				if (tableIterator != null)
				{
					((IDisposable)tableIterator).Dispose();
				}
			}
			return false;
		}

		/// <summary>
		/// When oF() holds, the method first recurses on table.D() and then continues with that
		/// table's e().x() in place of the original. Adding the table after its condition is built
		/// means each table's condition can reference only tables processed before it in this pass.
		/// </summary>
		private void AddJoinConditions(AMW filter, IfZ table, IcB<IfZ> joinedTables, bool hasJoin, bool innerJoin, AQg metadata)
		{
			if (table.oF())
			{
				table = table.D();
				this.AddJoinConditions(filter, table, joinedTables, hasJoin, innerJoin, metadata);
				table = table.e().x();
			}
			AWR condition = this.BuildJoinCondition((Asf)filter, table, joinedTables, hasJoin, innerJoin, AWI.Full, metadata);
			joinConditions.R(table, condition, metadata);
			joinedTables.Add(table);
		}

		/// <summary>
		/// Skips rQ and rT filters, keeps only filters for which ro holds and ry does not, and only
		/// those that are AMW. Each kept filter gets an empty joinedTables list. The prepared flag
		/// makes every later call return at once.
		/// </summary>
		public void F(IcB<Asf> filters, IcB<IfZ> tables, AQg metadata)
		{
			if (prepared)
			{
				return;
			}
			xxt<Asf> filterIterator = filters.a();
			try
			{
				while (filterIterator.MoveNext())
				{
					Asf filter = filterIterator.Current;
					if (filter.rQ() || filter.rT())
					{
						continue;
					}
					if (!(filter.ro() && !filter.ry()))
					{
						continue;
					}
					if (!(filter is AMW))
					{
						continue;
					}
					AMW joinFilter = (AMW)filter;
					IWn joinInfo = joinFilter.og();
					bool hasJoin = joinInfo != null;
					bool innerJoin = hasJoin && joinInfo.p() == Ino.Inner;
					IcB<IfZ> joinedTables = new IcB<IfZ>();
					xxt<IfZ> tableIterator = tables.a();
					try
					{
						while (tableIterator.MoveNext())
						{
							this.AddJoinConditions(joinFilter, tableIterator.Current, joinedTables, hasJoin, innerJoin, metadata);
						}
					}
					finally
					{
						if (tableIterator != null)
						{
							((IDisposable)tableIterator).Dispose();
						}
					}
				}
			}
			finally
			{
				if (filterIterator != null)
				{
					((IDisposable)filterIterator).Dispose();
				}
			}
			// The resolver is built after all join conditions are in place, and only if none
			// exists yet.
			EnsureResolver(tables, metadata);
			prepared = true;
		}

		private void EnsureResolver(IcB<IfZ> tables, AQg metadata)
		{
			if (resolver == null)
			{
				resolver = new AWD(tables, joinConditions, metadata);
			}
		}

		/// <summary>
		/// Reads the table's condition at Full level; a non-negative index is also bound into it by
		/// AQZ.a.
		/// </summary>
		public AWR M(IfZ table, int index, AQg metadata)
		{
			return joinConditions.a(table, index, AWI.Full, metadata);
		}

		/// <summary>
		/// Pairs every left item with every right item through R, so 2 and 3 items give 6 results
		/// and either empty input gives none.
		/// </summary>
		private IcB<AWk> CrossCombine(IcB<AWk> left, IcB<AWk> right)
		{
			IcB<AWk> result = new IcB<AWk>();
			xxt<AWk> outer = left.a();
			try
			{
				while (outer.MoveNext())
				{
					AWk first = outer.Current;
					xxt<AWk> inner = right.a();
					try
					{
						while (inner.MoveNext())
						{
							result.Add(first.R(inner.Current, context));
						}
					}
					finally
					{
						if (inner != null)
						{
							((IDisposable)inner).Dispose();
						}
					}
				}
			}
			finally
			{
				if (outer != null)
				{
					((IDisposable)outer).Dispose();
				}
			}
			return result;
		}

		/// <summary>
		/// Can remove ORDER BY filters from the caller's list and reset rowLimit and rowOffset as
		/// side effects.
		/// </summary>
		public AcR<IfZ, string> O(IcB<Asf> filters, IcB<IfZ> tables, bool extended)
		{
			pushedFilters.Clear();
			AcR<IfZ, string> orderBy = new AcR<IfZ, string>();
			this.AnalyzeFilters(filters, tables, pushedFilters, orderBy, extended);
			return orderBy;
		}

		/// <summary>
		/// True only when the table has a stored pushed filter for which C() holds, so filters
		/// stored for j() alone report false.
		/// </summary>
		public bool G(IfZ table)
		{
			AWf filter = pushedFilters.ContainsKey((object)table) ? pushedFilters.W(table) : null;
			return filter != null && filter.C();
		}
	}
}
