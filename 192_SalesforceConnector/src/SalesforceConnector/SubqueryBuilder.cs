using System;

namespace SalesforceConnector
{
	/// <summary>
	/// This class handles generation of SOQL elements for joins.
	/// </summary>
	sealed class SubqueryBuilder
	{
		private readonly bool namingMode;
		private readonly ObjectList<string> ambiguousAliases;
		private readonly bool convertCurrency;
		private readonly ConnectionHandle connection;
		private readonly QueryEntry query;
		private readonly RelationshipResolver joinDescriptor;
		private FieldTable childTable;
		private RequestRoute parentRoute = null;
		private ObjectList<string> selectItems = new ObjectList<string>();
		private LookupMap<string, string> relationshipAliases = new LookupMap<string, string>();
		/// <summary>
		/// Placeholders are the columns, the relationship source and an optional WHERE.
		/// </summary>
		private readonly string subqueryFormat = " ( SELECT {0} FROM {1} {2}) ";

		public SubqueryBuilder(bool naming_mode, bool convert_currency, ConnectionHandle conn, QueryEntry query, RelationshipResolver join_desc)
		{
			this.query = query;
			connection = conn;
			namingMode = naming_mode;
			joinDescriptor = join_desc;
			convertCurrency = convert_currency;
			ambiguousAliases = join_desc.GetAmbiguousAliases();
		}

		/// <summary>
		/// This method processes expressions that use columns
		/// of a p2c relationship to map them correctly into
		/// SOQL stmt.
		/// <p>
		/// 	Example: request the Description column from the Product (p2c) for the on the query
		///          SELECT Description from Product JOIN PricebookEntry on Product.Id=PricebookEntry.ProductId
		///     would return a SOQL snippet containing both select items: <i>Id, (Select Description from PricebookEntries)</i>.
		/// </p>
		/// </summary>
		public void AppendRelationshipColumns(ObjectList<ColumnEntry> server_proj, SqlBuilder sb)
		{
			// 1. first Bbb__r.Id, Bbb__r.Name, Bbb__r.Aaa__c and similar select items for c2p
			IFieldEnumerator<ColumnEntry> columnEnumerator = server_proj.A();
			try
			{
				while (columnEnumerator.MoveNext())
				{
					ColumnEntry server_expr = columnEnumerator.get_Current();
					IFieldEnumerator<RequestRoute> routeEnumerator = this.joinDescriptor.GetRelations().A();
					try
					{
						while (routeEnumerator.MoveNext())
						{
							RequestRoute c2p = routeEnumerator.get_Current();
							// The first route that matches wins; a column that matches no route is
							// left out of the subquery.
							if (QueryHelpers.MatchesPrimary(c2p, server_expr.hx(), this.ambiguousAliases) && c2p.MatchesRequestedTarget())
							{
								AddColumn(server_expr, c2p);
								break;
							}
							// Secondary matching applies only to routes that are not idle.
							if (!c2p.IsIdle() && (QueryHelpers.MatchesSecondary(c2p, server_expr.hx(), this.ambiguousAliases) || QueryHelpers.MatchesSecondary(c2p, server_expr.hx(), this.ambiguousAliases)))
							{
								AddColumn(server_expr, c2p);
								break;
							}
						}
					}
					finally
					{
						if (routeEnumerator != null)
						{
							((System.IDisposable)routeEnumerator).Dispose();
						}
					}
				}
			}
			finally
			{
				if (columnEnumerator != null)
				{
					((System.IDisposable)columnEnumerator).Dispose();
				}
			}

			// 2. finally complete the p2c select element
			WriteSubquery(sb);
		}

		/// <summary>
		/// Create consistent SOQL expressions using name of the parent (p2c) and child.
		/// </summary>
		public void AddColumn(ColumnEntry server_proj, RequestRoute c2p)
		{
			// if the local source table is unqualified, use the target
			// (i.e. child) table for mapping columns
			if (this.namingMode && (this.childTable == null || !DataUtils.AM(this.childTable.U(0), server_proj.G())))
			{
				this.childTable = QueryMetadata.z((ConnectionSettings)this.connection, server_proj.G());
			}

			// the parent part of the relationship
			string destMeta = c2p.pathInfo.W();

			// the property set containing the local columns participating in the relationship
			string nested_col = SalesforceDataLoader.ResolveObjectName(namingMode, (ConnectionSettings)this.connection, server_proj.G());

			// the target table column mapped to the local column
			string destMetaCol = SalesforceDataLoader.ResolveColumnName(this.namingMode, this.childTable, server_proj.n());

			string column_sql;
			if (QueryHelpers.MatchesPrimary(c2p, server_proj.hx(), ambiguousAliases) && c2p.MatchesRequestedTarget())
			{
				// the local column is part of the "sibling" relationship
				// use first resolvable foreign (parent) key
				SetParentRoute(c2p);

				// create the target parent-to-child reference as the aliased local column and the aliased target column
				column_sql = nested_col + "." + destMetaCol;

				// The first alias recorded for a table is kept; later routes do not replace it.
				if (!relationshipAliases.ContainsKey(server_proj.G().ToLower()))
				{
					relationshipAliases.aS(server_proj.G().ToLower(), nested_col);
				}
			}
			else if (QueryHelpers.MatchesSecondary(c2p, server_proj.hx(), ambiguousAliases)
					 && c2p.IsRunning())
			{
				// the local column is PK in the p2c relationship while matching FK is one that does not have "sibling" relationship
				// FIND which FK to use
				IFieldEnumerator<RequestRoute> routeEnumerator = this.joinDescriptor.GetRelations().A();
				try
				{
					while (routeEnumerator.MoveNext())
					{
						RequestRoute s = routeEnumerator.get_Current();
						if (DataUtils.AM(s.expectedHost, c2p.expectedHost) && s.MatchesRequestedTarget())
						{
							// found actual referring column name
							SetParentRoute(s);
							break;
						}
					}
				}
				finally
				{
					if (routeEnumerator != null)
					{
						((System.IDisposable)routeEnumerator).Dispose();
					}
				}

				// Fails when no route to the same host matches the requested target or its key is
				// empty.
				if (this.parentRoute == null || DataUtils.sg(this.parentRoute.key))
				{
					throw new SoapFaultException("", "Could not find the p2c relation between " + destMeta + " AND " + c2p.expectedHost);
				}

				column_sql = c2p.Y + "." + destMetaCol;

				if (!relationshipAliases.ContainsKey(server_proj.G().ToLower()))
				{
					relationshipAliases.aS(server_proj.G().ToLower(), c2p.Y);
				}
			}
			else
			{
				throw new SoapFaultException("", "Could not find valid relationship for column " + server_proj.G() + "." + server_proj.n());
			}

			// convert the column into a formula if necessary
			if (convertCurrency)
			{
                FieldDescriptor2 columnMeta = QueryMetadata.z((ConnectionSettings)this.connection, server_proj.G()).p(server_proj.n());
				column_sql = QueryHelpers.WrapCurrency(columnMeta, column_sql, true);
			}

			// generate the parent-to-child reference; eg:
			//    ParentTableKey__r.Field3
			if (!ContainsColumn(this.selectItems, column_sql))
			{
				this.selectItems.Add(column_sql);
			}
		}

		/// <summary>
		/// Complete generation of p2c SOQL expression within a query containing also a c2p relationship.
		/// </summary>
		public void WriteSubquery(SqlBuilder sb)
		{
			SqlBuilder columns = new SqlBuilder();
            SqlBuilder conditions = new SqlBuilder();
            string item;
			IFieldEnumerator<string> column = this.selectItems.A();
			try
			{
				while (column.MoveNext())
				{
					item = column.get_Current();
					if (columns.X() > 0)
					{
						columns.Rb(", ");
					}

					columns.Rb(item);
				}
			}
			finally
			{
				if (column != null)
				{
					((System.IDisposable)column).Dispose();
				}
			}
			// The comma is written before checking that a parent route exists; if that check
			// throws, the builder already holds the comma.
			if (sb.X() > 0)
			{
				sb.Rb(",");
			}

			// RecordTypes on multiple tables support
			if (DataUtils.Ar(this.connection.wP("ExposeConceptualEntities"), false))
			{
				// Each joined object that has a record type id adds a RecordTypeId condition,
				// joined with AND.
				string[] aliases = DataUtils.ui<string, string>(this.relationshipAliases);

				for(int k = 0; k < aliases.Length; k++)
				{
					string child = aliases[k];
					ObjectMetadata metadata = QueryMetadata.y((ConnectionSettings)this.connection, child, true);
					if (!DataUtils.sg(metadata.Il(ConceptualEntitiesReader.RecordTypeIdKey)))
					{
						if (conditions.X() > 0)
						{
							conditions.Rb(" AND ");
						}
						conditions.Rb(this.relationshipAliases.t(child) + ".RecordTypeId='" + metadata.Il(ConceptualEntitiesReader.RecordTypeIdKey) + "'");
					}
				}
			}

			if (this.query != null && this.query.hc() != null)
			{
				// A WHERE clause cannot be propagated without the parent route that SetParentRoute
				// fixes.
				if (this.parentRoute == null)
				{
					throw new SoapFaultException("500", "Unable to detect the PARENT-TO-CHILD relationship when building the SOQL subquery.");
				}

				CriteriaNode condition = this.query.hc();
				string local_cond = this.BuildPropagatedFilter(condition);
				if (!DataUtils.sg(local_cond))
				{
					if (conditions.X() > 0)
					{
						conditions.Rb(" AND ");
					}
					conditions.Rb(local_cond);
				}
			}

			// If no column matched a route, parentRoute is null here and this line throws.
			sb.Rb(DataUtils.TS(this.subqueryFormat, new string[] { columns.ToString(), joinDescriptor.GetParentObjectName() + "." + this.parentRoute.key, (conditions.X() == 0) ? "" : ("WHERE " + conditions.ToString()) }));
		}

		/// <summary>
		/// Append this foreign key to the list of resolved FK columns. Detect invalid SOQL queries early.
		/// </summary>
		private void SetParentRoute(RequestRoute c2p)
		{
			// The first route is kept; a different route instance throws, so only one subquery is
			// possible.
			if (this.parentRoute == null)
			{
				this.parentRoute = c2p;
			}
			else if (!object.ReferenceEquals(this.parentRoute, c2p))
			{
				throw new SoapFaultException("", "Only one parent-to-child relationship is allowed when executing joins!");
			}
		}

		/// <summary>
		///      Builds the part of the WHERE clause that can be propagated into the parent-to-child subquery.
		/// </summary>
		/// Goes recursively through AND predicates.
		private string BuildPropagatedFilter(Expression element)
		{
			SqlBuilder sb = new SqlBuilder();
			// Only AND trees are followed; under OR or NOT nothing is propagated, because a
			// partial filter would change the results.
			if ((element is KEY) && ((KEY) element).r() == LogicalOperator.And)
			{
				// AND predicate
				KEY and_cond = (KEY) element;
				string left = this.BuildPropagatedFilter(and_cond.p());
				string right = this.BuildPropagatedFilter(and_cond.d());
				// If one side cannot be propagated the other is kept alone, which loosens the
				// filter but never tightens it.
				if (!DataUtils.sg(left) && !DataUtils.sg(right))
				{
					sb.Rb("(").Rb(left).Rb(" ").Rb(and_cond.r()).Rb(" ").Rb(right).Rb(")");
				}
				else if (!DataUtils.sg(left))
				{
					sb.Rb(left);
				}
				else
				{
					sb.Rb(right);
				}

			}
			else if ((element is RequestContext) && ((RequestContext) element).q() is AllDayEventField)
			{
				// comparison on a column
				RequestContext set_cond = (RequestContext) element;
				AllDayEventField join_atom = (AllDayEventField) set_cond.q();

				// do we have a filter that is propagatable
				string parentName = this.parentRoute.requestedHost;
				string childName = this.parentRoute.requestedPath;
				// Only comparisons on the parent's id, reached through this child path, are moved
				// into the child's join key.
				bool isPropagatable = DataUtils.AM(join_atom.G(), parentName) && DataUtils.AM(join_atom.hx().J(), childName) && DataUtils.AM(SalesforceDataLoader.ResolveFieldName(this.namingMode, (ConnectionSettings)this.connection, parentName, join_atom.n()), "id");
				if (isPropagatable)
				{
					// find actual JOIN condition. There could be multiple.
					string parentJN_name = null;
					if (this.parentRoute.context == null)
					{
						throw new SoapFaultException("500", "Unable to retrieve the join condition for" + " PARENT-TO-CHILD relationship when building filter propagation.");
					}

					RequestContext relCond = this.parentRoute.context;
					ColumnEntry left_colRef = (ColumnEntry) relCond.q();
					ColumnEntry right_colRef = (ColumnEntry) relCond.n();
					// The join condition may put the child column on either side.
					if (DataUtils.AM(left_colRef.G(), this.parentRoute.expectedHost))
					{
						// the child table is Left
						parentJN_name = left_colRef.n();
					}
					else if (DataUtils.AM(right_colRef.G(), this.parentRoute.expectedHost))
					{
						// the child column is Right
						parentJN_name = right_colRef.n();
					}

					// Comparisons whose value is neither a constant nor a list are left out.
					if (!DataUtils.sg(parentJN_name))
					{
						if ((set_cond.n() is ConstantExpression))
						{
							sb.Rb(parentJN_name).Rb(" ").Rb(set_cond.m()).Rb(" ").Rb(this.FormatConditionValues(set_cond));
						}
						else if ((set_cond.n() is ListLiteral))
						{
							sb.Rb(parentJN_name).Rb(" ").Rb(set_cond.m()).Rb(" (").Rb(this.FormatConditionValues(set_cond)).Rb(")");
						}
					}
				}
			}

			string filter = sb.ToString();
			return filter;
		}

		private string FormatConditionValues(RequestContext set_cond)
		{
			SqlBuilder result = new SqlBuilder();
			if ((set_cond.n() is ConstantExpression))
			{
				// single value
				result.Rb("'").Rb(EscapeValue(((ConstantExpression) set_cond.n()).A())).Rb("'");
			}
			else if ((set_cond.n() is ListLiteral))
			{
				// list of values
				Expression[] values = ((ListLiteral) set_cond.n()).q();

				for (int i = 0; i < values.Length; i++)
				{
					Expression atom = values[i];
					if (result.X() > 0)
					{
						result.Rb(",");
					}

					// Every value is quoted as a string, numbers included.
					result.Rb("'").Rb(EscapeValue(atom.hR().H(""))).Rb("'");
				}
			}
			return result.ToString();
		}

		private static string EscapeValue(object value)
		{
			string text = Convert.ToString(value);
			// Backslashes are escaped before quotes, so the backslash added for a quote is not
			// escaped twice.
			return text.Replace("\\", "\\\\").Replace("'", "\\'");
		}

		private bool ContainsColumn(ObjectList<string> destColIdxs, string colref)
		{
			IFieldEnumerator<string> enumerator = destColIdxs.A();
			try
			{
				while (enumerator.MoveNext())
				{
					string selection_expr = enumerator.get_Current();
					if (DataUtils.AM(selection_expr, colref))
					{
						return true;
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

			return false;
		}
	}
}
