/*
 * Decides which parts of a query the OData service can evaluate. ProcessQueryRoot loads table
 * metadata into fields: kind, href, paging support and column descriptors. It also reads the
 * URL-transform flags, runs base processing and re-reports the feed builder's diagnostics. The
 * Can* overrides rely on those fields. Each of them refuses when a FeedURL is set, and all but
 * CanApplyProjection also refuse after a metadata failure. EvaluateTopNode and EvaluateSkipNode
 * report Complete when equality criteria exactly match an alternate key group. EvaluateResult runs
 * under a lock and rethrows any EvaluationError recorded during evaluation.
 */
using System;

namespace Compression
{
	internal class ODataQueryExecutor : HPO
	{
		/// <summary>
		/// Set from the root in ProcessQueryRoot; the table lookups in CanPushDownFilter read it
		/// afterwards.
		/// </summary>
		protected internal UriResolver RequestContext;

		protected internal SchemaRestrictions QueryRoot;

		protected internal string ServiceUrl;

		public override HPu EvaluateResult(IStatement aa)
		{
			// The lock serialises evaluation, because the Can* callbacks mutate shared fields such
			// as IsRootPending and EvaluationError.
			lock (this)
			{
				HPu hpu = base.EvaluateResult(aa);
				// A result that is not Complete is stored on the statement with the feed URL,
				// under "ODATAEVALUATIONRESULT".
				if (hpu.Ud() != Pkq.Complete)
				{
					PPq ppq = aa.Cb();
					SessionConfig value = new SessionConfig.Builder().WithConnection(hpu.Ud()).WithPrefix(this.GetFeedUrl()).Build();
					ppq.y("ODATAEVALUATIONRESULT", value);
				}
				// EvaluationError is set by CanEvaluateNode during base evaluation; it is thrown
				// only after the result has been stored.
				if (this.EvaluationError != null)
				{
					throw this.EvaluationError;
				}
				return hpu;
			}
		}

		protected internal override HPu ProcessQueryRoot(SchemaRestrictions aa)
		{
			HPu result;
			// When JO() has entries, each clause is reported as Unsupported and Partial is
			// returned without loading any metadata.
			if (aa.JO() != null && aa.JO().j() > 0)
			{
				HPb hpb = new HPb(Pkq.Partial);
				using (ExpressionEnumerator<ClauseNode> clauses = aa.JO().e())
				{
					while (clauses.MoveNext())
					{
						this.Q((object)clauses.Current, DiagnosticKind.Unsupported);
					}
				}
				hpb.k(this.E);
				result = hpb;
			}
			else
			{
				this.RequestContext = aa.nR();
				this.QueryRoot = aa;
				// Per-root state is reset so that CanEvaluateUrl rebuilds the alias map for this
				// root.
				this.IsRootPending = true;
				this.aliasMap = null;
				try
				{
					this.SupportsFormulas = StringUtil.HL(this.btj.FI("SupportsFormulas"), this.SupportsFormulas);
					// TableDefinition is loaded only while null, so a loaded definition is reused
					// on later calls.
					if (this.TableDefinition == null)
					{
						this.TableDefinition = UriFormatter.E(this.btj, this.RequestContext.m(), this.RequestContext.e(), this.RequestContext.G(), true, false);
					}
					this.tableKind = StringUtil.Hn(this.TableDefinition.WY("other:TableKind"), "");
					this.tableHref = StringUtil.Hn(this.TableDefinition.WY("other:TableHref"), "");
					// Server paging needs SupportsOffset; for example, SupportsOffset true with
					// UseClientSidePaging true ends as false.
					this.SupportsPaging = StringUtil.HL(this.TableDefinition.WY("other:SupportsOffset"), this.SupportsPaging);
					if (this.SupportsPaging)
					{
						this.SupportsPaging = !StringUtil.HL(this.btj.FI("UseClientSidePaging"), false);
					}
					this.ColumnDescriptors = UriFormatter.w(this.btj, aa.nR().m(), aa.nR().e(), aa.nR().G());
					this.hasOpenTypeProperties = ODataFormatter.HasOpenTypeProperties(this.btj, this.TableDefinition, this.RequestContext, this.ColumnDescriptors);
				}
				catch (Exception)
				{
					this.tableKind = null;
					this.ColumnDescriptors = null;
					this.HasConfigError = true;
				}
				this.HasStaticUrl = ConnectionStringBuilder.ShouldTransformProperties(this.btj, this.btj.FI("Url"));
				this.HasUrlFilter = ConnectionStringBuilder.ShouldTransformEntities(this.btj, this.btj.FI("Url"));
				this.HasUrlOrder = ConnectionStringBuilder.ShouldTransformLinks(this.btj, this.btj.FI("Url"));
				this.aggregationFormulas = ConnectionStringBuilder.GetAggregationFormulas(this.btj);
				// When HasUrlFilter holds, pq is called with Complete before base processing.
				if (this.HasUrlFilter)
				{
					this.pq(Pkq.Complete);
				}
				HPu hpu = base.ProcessQueryRoot(aa);
				// Diagnostics are replayed. An item found in Q()'s map, or a navigation
				// comparison, is re-reported through its e() part instead of itself.
				KeyEnumerator keys = this.FeedBuilder.GetDiagnostics().B();
				while (keys.SO())
				{
					DiagnosticKind kind = (DiagnosticKind)keys.MZ();
					using (ItemEnumerator<object> items = this.FeedBuilder.GetDiagnostics().X(kind).i())
					{
						while (items.MoveNext())
						{
							object obj = items.Current;
							if (this.Q() != null && this.Q().ContainsKey(obj) || this.IsNavigationLink(obj))
							{
								this.Q((object)((ComparisonExpression)obj).e(), kind);
							}
							else
							{
								this.Q(obj, kind);
							}
						}
					}
				}
				result = hpu;
			}
			return result;
		}

		public virtual bool IsNavigationLink(object aa)
		{
			bool result;
			if (aa is ComparisonExpression)
			{
				result = this.IsNavigationLink((ComparisonExpression)aa);
			}
			else
			{
				result = false;
			}
			return result;
		}

		/// <summary>
		/// True only for an HRX whose operator is Navigation; IsNavigationLink(object) returns
		/// false for any non-comparison.
		/// </summary>
		public virtual bool IsNavigationLink(ComparisonExpression aa)
		{
			return aa.l() == BinaryOperator.Navigation && aa is HRX;
		}

		protected internal override bool CanPushDownFilter(ExpressionNode2 aa)
		{
			bool flag;
			if (this.HasFeedUrl())
			{
				flag = false;
			}
			else if (this.HasConfigError)
			{
				flag = false;
			}
			else if (this.ColumnDescriptors == null)
			{
				flag = false;
			}
			else
			{
				bool result = true;
				try
				{
					// A missing definition is reloaded by table name alone, passing null for the
					// other two arguments.
					if (this.TableDefinition == null)
					{
						this.TableDefinition = UriFormatter.E(this.btj, null, null, this.RequestContext.G(), true, false);
					}
					string text = this.TableDefinition.WY("other:TableKind");
					// The per-node navigation check is used only for a "navigation_set" marked
					// executeAsSP. Every other table needs SupportsFilter, and the whole QueryRoot
					// filter must be complete, not just this node.
					if (StringUtil.Ts(text) || !text.Equals("navigation_set") || !StringUtil.HL(this.TableDefinition.WY("other:executeAsSP"), false))
					{
						this.ConfigureFeedBuilder();
						result = (this.SupportsFilter() && this.FeedBuilder.IsFilterComplete(this.QueryRoot));
					}
					else
					{
						result = this.FeedBuilder.CanFilterNavigation(aa, (DriverConnection)(object)this.btj, this.RequestContext.G());
					}
				}
				catch (Exception)
				{
					result = false;
				}
				flag = result;
			}
			return flag;
		}

		/// <summary>
		/// Requires TableDefinition and ColumnDescriptors to be loaded, since it dereferences both.
		/// </summary>
		protected internal virtual void ConfigureFeedBuilder()
		{
			this.FeedBuilder.SetNavigationOption(this.TableDefinition.WY("other:TableKind"));
			this.FeedBuilder.SetAllowFunctionOperands(this.SupportsFormulas);
			this.FeedBuilder.SetIgnoreCase(StringUtil.HL(this.btj.FI("SupportsLike"), this.SupportsLike));
			// Both navigation kinds flatten navigation paths in the builder.
			bool flag = StringUtil.HV(this.tableKind, "navigation_set") || StringUtil.HV(this.tableKind, "navigation_single");
			this.FeedBuilder.SetFlattenNavigation(flag);
			this.FeedBuilder.SetEntityModel(this.ColumnDescriptors);
			this.FeedBuilder.SetODataVersion(ODataRequestWriter.DetectODataVersion(this.ServiceUrl, this.btj));
			this.FeedBuilder.SetCollectionQuantifier(this.PreferredFormat);
			if (!StringUtil.Ts(this.btj.FI("ServerTimeZone")))
			{
				this.FeedBuilder.SetResourceAlias(this.btj.FI("ServerTimeZone"));
			}
			this.HasSingleParent = ODataRequestWriter.HasExpandableNavigation(this.ColumnDescriptors.j(), this.btj, this.QueryRoot, StringUtil.HL(this.TableDefinition.WY("other:ParentIsSingle"), false));
			if (flag && this.HasSingleParent)
			{
				// The index just past the last '/' in tableHref, which is 0 when there is none, is
				// passed with it as the root path.
				this.FeedBuilder.SetRootPath(StringHelper2.l(this.tableHref, this.tableHref.LastIndexOf('/') + 1));
			}
			// MaxFilterLength falls back to the builder's current limit.
			this.FeedBuilder.SetMaxFilterLength(((DriverConnection)(object)this.btj).Vq("MaxFilterLength", this.FeedBuilder.GetMaxFilterLength()));
			if (this.UsesCustomPaging())
			{
				this.FeedBuilder.SetExposeComplexProperties(this.hasOpenTypeProperties);
			}
		}

		protected internal override bool CanEvaluateUrl(OrderByClause aa)
		{
			bool flag;
			if (this.HasFeedUrl())
			{
				flag = false;
			}
			else if (this.HasConfigError)
			{
				flag = false;
			}
			else
			{
				// The inherited k value is the default; it is cleared when the order column cannot
				// be resolved.
				bool flag2 = this.k;
				// The alias map is built once per root and only when HasUrlFilter holds.
				if (this.HasUrlFilter && this.aliasMap == null)
				{
					this.aliasMap = QueryTranslator.BuildAliasMap(this.QueryRoot.nU(), this.aggregationFormulas);
				}
				try
				{
					string text = QueryTranslator.ResolveOrderByColumn(aa, this.ColumnDescriptors, "", this.tableKind, this.IsRootPending, this.aggregationFormulas, this.aliasMap);
					if (StringUtil.Ts(text))
					{
						flag2 = false;
					}
				}
				catch (Exception)
				{
					flag2 = false;
				}
				flag = flag2;
			}
			return flag;
		}

		protected internal override bool CanEvaluateNode(EntityProperty aa)
		{
			bool flag;
			if (this.HasFeedUrl())
			{
				flag = false;
			}
			else if (this.HasConfigError)
			{
				flag = false;
			}
			else
			{
				bool flag2 = base.CanEvaluateNode(aa);
				// Under custom paging, an unknown entity column records EvaluationError unless the
				// table has open-type properties, yet flag2 keeps the base answer.
				if (this.UsesCustomPaging() && !(aa is ComplexTypeMarker) && aa is EntityTypeMarker)
				{
					bool flag3 = true;
					try
					{
						this.ColumnDescriptors.h(aa.i());
					}
					catch (Exception)
					{
						flag3 = false;
					}
					if (!flag3 && !this.hasOpenTypeProperties)
					{
						this.EvaluationError = LocalizedMessages.CreateException("500", "The column '{0}' was not found.", new object[]
						{
							aa.i()
						});
					}
				}
				else if (aa is DistinctSpec && (this.HasUrlFilter || this.HasUrlOrder || StringUtil.HV("count", aa.i()) || StringUtil.Ts(this.btj.FI("Url"))))
				{
					DistinctSpec hgE = (DistinctSpec)aa;
					if (this.HasUrlFilter)
					{
						flag2 = QueryTranslator.IsCountDistinct(hgE, this.aggregationFormulas);
						this.IsRootPending = false;
					}
					if (!flag2 && this.HasUrlOrder)
					{
						flag2 = QueryTranslator.IsSupportedFunction(hgE, this.aggregationFormulas);
						this.IsRootPending = false;
					}
					// A "count" is refused outright when SupportsCount is off.
					if (StringUtil.HV(hgE.i(), "count") && !this.SupportsCount())
					{
						flag = false;
						return flag;
					}
					// A plain count with no arguments, or with a single column argument, is
					// accepted even when no formula matched; a matched count on a "navigation_set"
					// is refused instead.
					if (!flag2 && StringUtil.HV(hgE.i(), "count") && (hgE.c().j() == 0 || (hgE.c().j() == 1 && hgE.c().o(0) is EntityTypeMarker)))
					{
						flag2 = true;
					}
					else if (flag2 && StringUtil.HV(hgE.i(), "count") && this.tableKind.Equals("navigation_set"))
					{
						flag2 = false;
					}
				}
				flag = flag2;
			}
			return flag;
		}

		private string GetFeedUrl()
		{
			string result;
			try
			{
				// FeedURL is passed as the second argument to Hn alongside Url; any failure yields
				// "".
				string url = StringUtil.Hn(this.btj.FI("Url"), this.btj.FI("FeedURL"));
				result = this.FeedBuilder.BuildNavigationExpansion(url, this.TableDefinition.i(), this.tableHref);
			}
			catch (Exception)
			{
				result = "";
			}
			return result;
		}

		protected internal override bool CanApplyProjection(ExpressionNode2 aa)
		{
			bool flag;
			if (this.HasFeedUrl())
			{
				flag = false;
			}
			else
			{
				// Projection is possible only with HasStaticUrl and a resolvable property name,
				// and it clears IsRootPending.
				bool flag2 = this.HasStaticUrl;
				try
				{
					if (flag2)
					{
						flag2 = (QueryTranslator.GetPropertyName(aa, this.ColumnDescriptors, true, "") != null);
						this.IsRootPending = false;
					}
				}
				catch (Exception)
				{
					flag2 = false;
				}
				flag = flag2;
			}
			return flag;
		}

		protected internal override bool CanApplyRootFilter(Direction aa)
		{
			bool flag;
			if (this.HasFeedUrl())
			{
				flag = false;
			}
			else if (this.HasConfigError)
			{
				flag = false;
			}
			else if (aa != null)
			{
				// A null direction is always accepted. Otherwise acceptance needs HasUrlFilter,
				// and IsRootPending is set to its inverse.
				this.IsRootPending = !this.HasUrlFilter;
				flag = !this.IsRootPending;
			}
			else
			{
				flag = true;
			}
			return flag;
		}

		protected internal override bool CanApplyPaging(ExpressionNode2 aa)
		{
			bool flag;
			if (this.HasFeedUrl())
			{
				flag = false;
			}
			else if (this.HasConfigError)
			{
				flag = false;
			}
			else
			{
				flag = this.SupportsPaging;
			}
			return flag;
		}

		protected internal override bool CanApplyNavigation(ExpressionNode2 aa)
		{
			bool flag;
			if (this.HasFeedUrl() || !this.SupportsFilter())
			{
				flag = false;
			}
			else if (this.HasConfigError)
			{
				flag = false;
			}
			else
			{
				// Starts from the inherited Y value and refuses for either navigation table kind.
				bool flag2 = this.Y;
				try
				{
					if (flag2 && ("navigation_set".Equals(this.tableKind) || "navigation_single".Equals(this.tableKind)))
					{
						flag2 = false;
					}
				}
				catch (Exception)
				{
				}
				flag = flag2;
			}
			return flag;
		}

		private bool HasFeedUrl()
		{
			bool result;
			// Any non-blank FeedURL disables every pushdown check.
			if (!StringUtil.Ts(this.btj.FI("FeedURL")))
			{
				result = true;
			}
			else
			{
				result = false;
			}
			return result;
		}

		protected internal virtual bool SupportsCount()
		{
			// Both settings default to true when unset.
			return ((DriverConnection)(object)this.btj).VO("SupportsCount", true);
		}

		protected internal virtual bool SupportsFilter()
		{
			return ((DriverConnection)(object)this.btj).VO("SupportsFilter", true);
		}

		public virtual bool UsesCustomPaging()
		{
			return ODataFormatter.HasDefaultFlag((DriverConnection)(object)this.btj);
		}

		protected internal override HPu EvaluateTopNode(UpdateOperation aa)
		{
			HPu result;
			// A non-null y() keeps the result Partial. A CodedException from CollectColumns for
			// unsupported criteria falls back to base evaluation.
			if (aa.y() != null)
			{
				result = new HPb(Pkq.Partial);
			}
			else
			{
				try
				{
					result = this.EvaluateKeyLookup(aa);
				}
				catch (CodedException)
				{
					result = base.EvaluateTopNode(aa);
				}
			}
			return result;
		}

		protected internal override HPu EvaluateSkipNode(MergeOperation aa)
		{
			HPu result;
			if (aa.c() != null)
			{
				result = new HPb(Pkq.Partial);
			}
			else
			{
				try
				{
					result = this.EvaluateKeyLookup(aa);
				}
				catch (CodedException)
				{
					result = base.EvaluateSkipNode(aa);
				}
			}
			return result;
		}

		/// <summary>
		/// Returns Complete when some alternate key group has exactly as many columns as the
		/// equality criteria, and each criterion column is found in it. For group {Id, Region}, "Id
		/// = 1 AND Region = 'x'" gives Complete, while "Id = 1" alone gives Partial.
		/// </summary>
		private HPu EvaluateKeyLookup(IOperation aa)
		{
			UriResolver pxi = aa.nR();
			RowList<ColumnFilter> value = ODataRequestWriter.GetAlternateKeyGroups(this.btj, pxi.m(), pxi.e(), pxi.G());
			Direction value2 = aa.np();
			RowList<EntityTypeMarker> keys = this.CollectColumns(value2);
			HPu result;
			using (ItemEnumerator<ColumnFilter> groups = value.i())
			{
				while (groups.MoveNext())
				{
					ColumnFilter filter = groups.Current;
					ColumnInfo[] columns = filter.j();
					if (columns.Length == keys.bC())
					{
						int i;
						for (i = 0; i < keys.bC(); i++)
						{
							try
							{
								// A null lookup or an exception stops the scan early, so i stays
								// below the count.
								if (filter.h(keys.pM(i).i()) == null)
								{
									break;
								}
								continue;
							}
							catch (Exception)
							{
								break;
							}
						}
						if (i == keys.bC())
						{
							result = new HPb(Pkq.Complete);
							return result;
						}
					}
				}
			}
			result = new HPb(Pkq.Partial);
			return result;
		}

		/// <summary>
		/// Flattens a tree made only of AND nodes into its equality columns. OR, other operators or
		/// a non-column m() operand throw CodedException, which the callers catch.
		/// </summary>
		protected internal RowList<EntityTypeMarker> CollectColumns(ExpressionNode2 aa)
		{
			if (!(aa is LogicalExpression) && !(aa is ComparisonExpression))
			{
				throw new CodedException("Evaluation", "Unsupported criteria");
			}
			if (aa is LogicalExpression && ((LogicalExpression)aa).N() != LogicalOperator.And)
			{
				throw new CodedException("Evaluation", "Unsupported criteria");
			}
			RowList<EntityTypeMarker> result = new RowList<EntityTypeMarker>();
			if (aa is LogicalExpression)
			{
				result.T(this.CollectColumns(((LogicalExpression)aa).j()));
				result.T(this.CollectColumns(((LogicalExpression)aa).i()));
				return result;
			}
			if (!(((ComparisonExpression)aa).m() is EntityTypeMarker))
			{
				throw new CodedException("Evaluation", "Unsupported column type");
			}
			if (((ComparisonExpression)aa).l() != BinaryOperator.Equal)
			{
				throw new CodedException("Evaluation", "Unsupported operator");
			}
			result.Add((EntityTypeMarker)((ComparisonExpression)aa).m());
			return result;
		}

		/// <summary>
		/// Passed to SetCollectionQuantifier when the feed builder is configured.
		/// </summary>
		protected internal string PreferredFormat = "any";

		protected internal bool IsRootPending = true;

		protected internal bool HasStaticUrl = false;

		protected internal bool HasUrlFilter = false;

		protected internal bool HasUrlOrder = false;

		protected internal bool SupportsPaging = true;

		protected internal bool SupportsFormulas = false;

		protected internal bool SupportsLike = true;

		protected internal bool HasConfigError = false;

		protected internal ColumnFilter ColumnDescriptors = null;

		protected internal ODataRequest TableDefinition = null;

		private string tableKind = null;

		private string tableHref = null;

		private string[] aggregationFormulas = null;

		private LookupTable<string, string> aliasMap = null;

		protected internal QueryTranslator FeedBuilder = new QueryTranslator();

		protected internal bool HasSingleParent = false;

		/// <summary>
		/// Holds a deferred column error until EvaluateResult throws it.
		/// </summary>
		protected internal CodedException EvaluationError = null;

		private bool hasOpenTypeProperties = false;
	}
}
