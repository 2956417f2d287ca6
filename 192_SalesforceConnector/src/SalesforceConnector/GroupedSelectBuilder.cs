using System;

namespace SalesforceConnector
{
	/// <summary>
	///   Compile queries that use joins (p2c and c2p joins).
	/// </summary>
	internal class GroupedSelectBuilder : SelectBuilder
	{
		/// <summary>
		///    Build consistent SOQL subquery within a query containing a relation to a sibling element. For example:
		///    <p>
		///    	SELECT (SELECT Id, BarId__c, BazId__r.Id, BazId__r.Name, FooId__r.Id, FooId__r.Name, FooId__r.User__c, FooId__r.User__r.FirstName, FooId__r.User__r.LastName
		///     FROM Bars__r) FROM Foos__c
		/// </p>
		/// </summary>
		private SubqueryBuilder subqueryBuilder;
		private RelationshipResolver joinDescriptor;
		private ObjectList<ColumnEntry> childColumns;
		/// <summary>
		/// Starts at 1 and goes up only when MakeGroupFieldName gives the generic GroupField name.
		/// </summary>
		private int groupFieldIndex = 1;

		public GroupedSelectBuilder(RelationshipFieldBuilder projection_strategy, SelectClauseBuilder expression_processor, RelationshipResolver join_desc, ConnectionHandle conn, QueryEntry query) : base(projection_strategy, expression_processor, conn, query)
		{
			joinDescriptor = join_desc;
			// Child columns and the subquery builder exist only when there are joins; the methods
			// below check GetJoinCount before using them.
			bool hasJoins = join_desc.GetJoinCount() > 0;
			if (hasJoins)
			{
				childColumns = new ObjectList<ColumnEntry>();
				subqueryBuilder = new SubqueryBuilder(hasCompoundFields, convertCurrency, conn, query, join_desc);
			}
		}

		/// <summary>
		///      Returns a name list of the aggregate arguments and grouping fields to be used in the SOQL query.
		/// </summary>
		public override string BuildAggregateSelect()
		{
			int gcount = 1;
			ObjectList<string> processed = new ObjectList<string>();
			BatchList<ColumnEntry> destColIdxs = base.definition.hM();
			if (destColIdxs == null)
			{
				// no selection expressions --> this is a retrieval
				return "";
			}

			ObjectList<string> aggr_attrs = new ObjectList<string>();
			SqlBuilder sb = new SqlBuilder();
			BatchList<Expression> gb;
			BatchEnumerator<ColumnEntry> enumerator = destColIdxs.k();
			try
			{
				while (enumerator.MoveNext())
				{
					ColumnEntry selection_expr = enumerator.get_Current();
					ValidateColumn(selection_expr);

					if (selection_expr is FunctionExpression)
					{
						FieldTable table = QueryMetadata.z((ConnectionSettings)this.context, DataUtils.AL(selection_expr.G(), ((ObjectReference)base.definition).B()));
						// handle COUNT( DISTINCT ... ) aggregations differently
						if (!DataUtils.AM(selection_expr.n(), "Count") || SalesforceDataLoader.IsAggregatable(table.p(SalesforceDataLoader.FindIdColumnNameInTable(this.hasCompoundFields, table))))
						{
							// special name to identify required expressions
							sb.Rb(DataUtils.X(aggr_attrs, "rsbexpr", true)).Rb("=").Rb(selection_expr.X()).Rb(";");
						}
						else
						{
							sb.Rb("size=").Rb(selection_expr.X()).Rb(";");
						}
					}

					// Each expression key gets one grouping entry, even if it is selected twice.
					if (!processed.Contains(selection_expr.k()))
					{
						gb = base.definition.MP();
						if (gb != null && gb.L() > 0 && !DataUtils.sg(selection_expr.G()))
						{
							// If the helper falls back to "GroupField" plus the counter, the
							// counter moves up so the next fallback name is different.
							string groupingCol = QueryHelpers.MakeGroupFieldName(selection_expr.G() + "_" + selection_expr.n(), gcount);
							sb.Rb(groupingCol).Rb("=").Rb(selection_expr.hx().J()).Rb(".").Rb(selection_expr.n()).Rb(";");
							if (DataUtils.AM(groupingCol, "GroupField" + gcount))
							{
								gcount++;
							}
							processed.Add(selection_expr.k());
						}
					}
				}
			}
			finally
			{
				if (enumerator != null)
				{
					((System.IDisposable)enumerator).Dispose();
				}
			}
			return sb.ToString().ToLower();
		}

        /// <summary>
        ///    Generate the SOQL snippet of a select item, collecting the child columns of the parent-to-child join.
        /// </summary>
        public override string FormatSelectField(ColumnEntry b, int c)
        {
            string xResult;
            if (this.joinDescriptor.GetJoinCount() == 0)
            {
                // this is c2p query
                xResult = base.FormatSelectField(b, c);
            }
            else
            {
                if (b is FunctionExpression && this.joinDescriptor.GetJoinCount() > 0)
                {
                    // In join mode, any function in the select list aborts the query.
                    throw new SoapFaultException("300", "Formulas on parent fields cannot be honoured properly in p2c queries and formulas of child fields cannot be appended in sub SOQL.");
                }
                xResult = base.FormatSelectField(b, c);
                // Empty output that is not a skipped binary means a child column, which is added
                // to the subquery instead.
                if (DataUtils.sg(xResult) && !base.binaryColumnIndexes.Contains(c))
                {
                    this.childColumns.Add(b);
                }
            }
            // Throws when a GROUP BY is combined with joins, and otherwise adds a group-field alias
            // to non-empty output only.
            string suffix = this.GetGroupingSuffix(b.G(), b.n());
            return DataUtils.sg(xResult) ? xResult : xResult + suffix;
        }


		/// <summary>
		///     Returns a comma-separated name list of the values to be retrieved from the SFORCE server.
		/// </summary>
		/// For example SelProject="Id,Email,Last Name, Birth Date__c"
		public override string BuildFieldList()
		{
			if (this.joinDescriptor.GetJoinCount() == 0)
			{
				// the query is c2p --> use the default implementation
				return base.BuildFieldList();
			}

			SqlBuilder sb = new SqlBuilder();
			// The outer field list comes first, then the subquery, which WriteSubquery adds after
			// a comma.
			sb.Rb(base.BuildFieldList());
			subqueryBuilder.AppendRelationshipColumns(childColumns, sb);
			return sb.ToString();
		}

		/// <summary>
		///      Generate projections based on the query and metadata.
		/// </summary>
		/// Override the default strategy to add the ID fields of the related entities when no grouping is used.
		public override ObjectList<ColumnEntry> GetSelectableColumns(BatchList<ColumnEntry> server_proj)
		{
			ObjectList<ColumnEntry> server_proj_full = new ObjectList<ColumnEntry>();

			if (server_proj != null)
			{
                BatchList<Expression> groupBy = base.definition.MP();
                FieldTable currentMeta = null;
                // A null MP() means no grouping; the Id columns are added only when there is no
                // grouping.
                bool isStarWReq = (groupBy == null || groupBy.L() == 0);
                string currentEntity = "";
                BatchEnumerator<ColumnEntry> enumerator = server_proj.k();
				try
				{
					while (enumerator.MoveNext())
					{
						ColumnEntry attr = enumerator.get_Current();
						ValidateColumn(attr);
						if (attr is AllDayEventField)
						{
							// skip attributes: id for CRs and <attr> for item_id column
							if (attr.hx() != null && attr.hx().KU())
							{
								continue;
							}

							// Metadata is loaded again only when the table name changes; empty
							// names use the query's main object.
							if (!(DataUtils.sg(attr.G()) || currentEntity.Equals(attr.G())))
							{
								currentEntity = attr.G();
								currentMeta = QueryMetadata.z((ConnectionSettings)this.context, currentEntity);
							}
							if (DataUtils.sg(currentEntity))
							{
								currentEntity = ((ObjectReference)base.definition).B();
								currentMeta = QueryMetadata.z((ConnectionSettings)this.context, currentEntity);
							}

							if (QueryHelpers.IsPseudoColumn(currentMeta, attr.n()))
							{
								continue;
							}
						}
						server_proj_full.Add(attr);
						// Reserved-field functions or column references turn off the automatic Id
						// columns.
						if (((attr is FunctionExpression) && QueryHelpers.IsReservedField((FunctionExpression)attr)) || (attr is ColumnRefExpression))
						{
							isStarWReq = false;
						}
					}
				}
				finally
				{
					if (enumerator != null)
					{
						((System.IDisposable)enumerator).Dispose();
					}
				}

				if (isStarWReq)
				{
                    // add the ID fields for related entities
                    BatchEnumerator<EventEntity> tableEnumerator = QueryHelpers.CollectTables((ObjectReference)base.definition).k();
                    try
                    {
                        while (tableEnumerator.MoveNext())
                        {
                            EventEntity table = tableEnumerator.get_Current();
                            // Adds an Id column for every table the query uses.
                            server_proj_full.Add(new AllDayEventField(table, "Id"));
                        }
                    }
                    finally
                    {
                        if (tableEnumerator != null)
                        {
                            ((System.IDisposable)tableEnumerator).Dispose();
                        }
                    }

                }
			}
			return server_proj_full;
		}

		/// <summary>
		///    Utility for creating a unique mnemonic in the SOQL statement.
		/// </summary>
		private string GetGroupingSuffix(string prefix, string grouping_attr)
		{
			if (base.definition.MP() != null && base.definition.MP().L() > 0)
			{
				if (joinDescriptor.GetJoinCount() > 0)
				{
					// SOQL subqueries cannot be grouped, so GROUP BY with joins is refused.
					throw new SoapFaultException("InvalidQuery", "GROUP BY clause cannot be used with parent-to-child relationship (join) queries.");
				}
				else
				{
					if (!DataUtils.sg(prefix))
					{
						string groupingConst = QueryHelpers.MakeGroupFieldName(prefix + "_" + grouping_attr, groupFieldIndex);
						if (DataUtils.AM(groupingConst, "GroupField" + groupFieldIndex))
						{
							groupFieldIndex++;
						}
						return " " + groupingConst;
					}
				}
			}
			return "";
		}
	}
}
