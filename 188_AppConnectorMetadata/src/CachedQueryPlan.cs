/*
 * Prepares, builds and caches the plan for a query on top of the caching base. ResolveProvider
 * runs the base resolution first. Then, when n.c() is false and any of the six checked parts of
 * the source is non-null, it applies Fg, collects result columns per table through a ParseStage
 * taken from the stage chain, and hands them to Fe. BuildPlan reuses the prepared statement Y
 * while its text still matches. NeedsRebind may replace the source and reports whether anything
 * changed; ShouldUseCache decides whether the cache is used.
 */
namespace App.Connector.Metadata
{
	internal class CachedQueryPlan : CachingPlanBase
	{
		protected internal override void ResolveProvider()
		{
			base.ResolveProvider();
			bool flag = !n.c();
			if (flag)
			{
				// When all six parts are null, the column collection and both the Fg and Fe calls
				// are skipped.
				bool flag2 = base.C.W() == null && base.C.s() == null &&
				base.C.z() == null && base.C.c() == null &&
				base.C.O() == null && base.C.Rk() == null;
				if (!flag2)
				{
					new Fg(this.W).i(base.C);
					DataStage stage = this.k();
					LookupMap<string, ColumnSet> tableColumns = new LookupMap<string, ColumnSet>();
					// The loop walks the chain through xS() and breaks after the first ParseStage.
					// If no ParseStage exists, Fe still runs with an empty map.
					while (stage != null)
					{
						bool flag3 = stage is ParseStage;
						if (flag3)
						{
							// An exception at any table ends the collection, but the entries added
							// before it stay in the map.
							try
							{
								ParseStage parser = new ParseStage(this.W, null);
								ItemList<TableName> tables = euR.W(base.C.X());
								bool flag4 = tables != null;
								if (flag4)
								{
									ItemEnumerator<TableName> enumerator = tables.N();
									try
									{
										while (enumerator.MoveNext())
										{
											TableName current = enumerator.Current;
											ResultColumn[] columns = parser.Z(current.h(), current.v(), current.J());
											// A table whose lookup returns null gets no entry, so
											// Fe only sees tables that produced columns.
											bool flag5 = columns != null;
											if (flag5)
											{
												tableColumns.g(current.J(), new ColumnSet(columns));
											}
										}
									}
									finally
									{
										bool flag6 = enumerator != null;
										if (flag6)
										{
											((System.IDisposable)enumerator).Dispose();
										}
									}
								}
							}
							catch (System.Exception)
							{
							}
							break;
						}
						stage = stage.xS();
					}
					new Fe(this.W, tableColumns).i(base.C);
				}
			}
		}

		protected internal override IPlanResult RegisterPlan(IPlanResult plan)
		{
			plan = base.RegisterPlan(plan);
			// The plan stored under bbh is the one returned by the base, not the argument.
			this.W.CD().s(this.bbh, base.C, plan);
			return plan;
		}

		protected internal override IPlanResult BuildPlan()
		{
			int executionFlags = r();
			DataStage stage = k();
			SourceSpec spec;
			IPlanResult result;
			// The prepared statement Y is reused only while its source text still matches the
			// current query, compared case-sensitively.
			bool flag = this.Y != null && this.bbe != null && System.String.Equals(this.Y.SZ().W().k(), base.C.k(), System.StringComparison.Ordinal);
			if (flag)
			{
				result = stage.xC(this.Y, this.bbc, executionFlags);
			}
			else
			{
				spec = new SourceSpec(base.C, this.J(), null, null);
				this.Y = stage.xw(spec);
				result = stage.xC(this.Y, this.bbc, executionFlags);
			}
			return result;
		}

		public override bool NeedsRebind()
		{
			bool flag = false;
			bool flag2 = base.C.W() != null;
			if (flag2)
			{
				euR.c(base.C.W());
			}
			// The query is captured before BindSource so that any replacement made by binding or
			// by the rewrites below is caught by the reference comparison at the end.
			eng originalQuery = base.C.X();
			this.BindSource(base.C);
			// The Fn.W rewrite needs ConnectionFlag.Cl (default false) and a non-empty bbh.J(). It
			// counts as a rebind only when the result differs from the current source.
			bool flag3 = !n.c() && this.W.qx(ConnectionFlag.Cl, false) && this.bbh != null && !StringHelper.Ov(this.bbh.J());
			if (flag3)
			{
				TableSource rewritten = Fn.W(base.C, this);
				bool flag4 = !rewritten.Equals(base.C);
				if (flag4)
				{
					flag = true;
					this.i(rewritten);
				}
			}
			// With ConnectionFlag.F (default true) and a filter present, a filter with d() equal
			// to 3 and k(true) false sets bbg to 2. A filter satisfying Equals(true) instead
			// replaces the source with a rebuilt statement that has h(null) applied.
			bool flag5 = this.W.qx(ConnectionFlag.F, true) && base.C.W() != null && base.C.W().VD() != null && base.C.W().VD().Kl();
			if (flag5)
			{
				euH filter = base.C.W().VD().Kx();
				bool flag6 = filter.d() == (eum)3 && !filter.k(true);
				if (flag6)
				{
					this.bbg = 2;
				}
				else
				{
					bool flag7 = filter.Equals(true);
					if (flag7)
					{
						ProviderFactory factory = ProviderFactory.W();
						factory.O(base.C.W());
						factory.h(null);
						this.i(TableSource.v(factory.m()));
						flag = true;
					}
				}
			}
			// This is a reference comparison: a new query object forces a rebind and O() even when
			// its text is unchanged.
			bool flag8 = originalQuery != base.C.X();
			if (flag8)
			{
				flag = true;
				this.O();
			}
			// The base check always runs, even when a rebind is already required, so its side
			// effects are never skipped.
			flag |= base.NeedsRebind();
			return flag;
		}

		public override bool ShouldUseCache()
		{
			bool flag = this.W.qx(ConnectionFlag.k, false);
			bool result;
			// Returns false only when n.c() is false, ConnectionFlag.k is off and the source's
			// W().g() is the empty string.
			if (!n.c() && !flag && base.C.W() != null && base.C.W().g().Equals(""))
			{
				result = false;
			}
			else
			{
				result = true;
			}
			return result;
		}
	}
}
