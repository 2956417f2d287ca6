/*
 * Builds a chain of bDb join nodes, one per table from source.XG(0), linking each node to the next
 * with Pb. Each link takes its join type from the previous table's L(). While chaining, it tracks
 * which tables come before any outer join and hands that set to source.bE().hE. The head node is
 * configured through uE, and then qb is called on it with the source. Only the specific path
 * produces a plan, since CreateFromGeneric returns null.
 */
using System;

namespace eg220n
{
	internal class JoinPlanBuilder : PlanBuilder<bDb, bnc>
	{
		public override bDb ET()
		{
			return this.plan;
		}

		internal JoinPlanBuilder(bnc context, bJE factory, bSZ source) : base(context)
		{
			this.factory = factory;
			this.source = source;
		}

		private bDb BuildPlan(boh<bnc> handle)
		{
			bDb result;
			try
			{
				this.plan = this.CreateJoinChain(handle);
				this.plan.qb(this.source, 0, null);
				result = this.plan;
			}
			catch (Exception)
			{
				throw;
			}
			return result;
		}

		private void ConfigurePlan(bDb plan, boh<bnc> handle)
		{
			// primary is 1 when cuR.i holds for the source's rX() value; otherwise it is read from
			// the handle's ERm through GetPrimaryValue.
			int primary = cuR.i(this.source.bE().rX()) ? 1 : this.GetPrimaryValue(handle);
			int secondary = this.GetSecondaryValue(handle);
			int defaultValue = JoinPlanBuilder.defaultPlanValue;
			int setting = this.source.bE().rr().D();
			plan.uE(primary, secondary, defaultValue, setting);
		}

		protected virtual bDb CreateJoinChain(boh<bnc> handle)
		{
			// tables[0] is read directly, so the list must not be empty; the first node gets
			// EnS.None.
			System.Collections.Generic.IList<ERZ> tables = this.source.XG(0);
			ERZ table = tables[0];
			Eoo join = table.L();
			bDb first = this.CreateNode(handle.M(), table, EnS.None);
			System.Collections.Generic.HashSet<ERZ> filterableTables = new System.Collections.Generic.HashSet<ERZ>();
			bool hasLeftJoin = false;
			bool hasRightJoin = false;
			bDb previous = first;
			// Inner clears the set, Right clears it and stops further additions, and Left stops
			// additions. With A inner B left C the set ends as {B}; with only inner joins, just
			// the last table remains.
			for (int i = 1; i < tables.Count; i++)
			{
				bool flag = hasLeftJoin || hasRightJoin;
				if (!flag)
				{
					filterableTables.Add(table);
				}
				EnS joinType = join.g();
				if (joinType == EnS.Inner)
				{
					filterableTables.Clear();
				}
				else if (joinType == EnS.Right)
				{
					hasRightJoin = true;
					filterableTables.Clear();
				}
				else if (joinType == EnS.Left)
				{
					hasLeftJoin = true;
				}
				ERZ nextTable = tables[i];
				bDb node = this.CreateNode(handle.M(), nextTable, joinType);
				previous.Pb(node);
				previous = node;
				join = nextTable.L();
				table = nextTable;
			}
			if (!(hasLeftJoin || hasRightJoin))
			{
				filterableTables.Add(table);
			}
			this.source.bE().hE(filterableTables);
			this.ConfigurePlan(first, handle);
			return first;
		}

		protected virtual int GetPrimaryValue(boh<bnc> handle)
		{
			ERm erm = (ERm)handle.M();
			return erm.a();
		}

		protected virtual int GetSecondaryValue(boh<bnc> handle)
		{
			ERm erm = (ERm)handle.M();
			return erm.R();
		}

		private bDb CreateNode(EnZ query, ERZ table, EnS joinType)
		{
			return this.factory.qr(query, table, joinType);
		}

		protected override bDb CreateFromSpecific(boh<bnc> handle, bnc context)
		{
			return this.BuildPlan(handle);
		}

		protected override bDb CreateFromGeneric(bDG<bnc> node, bnc context)
		{
			bDb result = null;
			return result;
		}

		protected override void Initialize(bnc context)
		{
		}

		private static int defaultPlanValue = 10;

		private bSZ source = null;

		private bDb plan = null;

		private bJE factory = null;
	}
}
