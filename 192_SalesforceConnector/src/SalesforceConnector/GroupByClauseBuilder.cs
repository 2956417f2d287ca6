using System;
using System.Collections.Generic;

namespace SalesforceConnector
{
	/// <summary>
	///      This class handles grouping expressions for connector queries.
	/// </summary>
	internal class GroupByClauseBuilder
	{
		private readonly ConnectionHandle connection;
		private readonly SelectClauseBuilder expressionProcessor;
		private readonly RelationshipFieldBuilder projector;
		private readonly bool isBiDirectional;
		private readonly QueryEntry query;
		private readonly bool wizardMode;
		private readonly ObjectList<object> errors;

		/// <summary>
		/// Parts are handed in by the caller; errors collects problems when isBiDirectional is set,
		/// otherwise CollectOrThrow may throw instead.
		/// </summary>
		public GroupByClauseBuilder(ConnectionHandle conn, QueryEntry query, ObjectList<object> errors, RelationshipFieldBuilder projector, SelectClauseBuilder expression_processor, bool isBiDirectional, bool wizardMode)
		{
			this.query = query;
			connection = conn;
			this.errors = errors;
			this.isBiDirectional = isBiDirectional;
			this.wizardMode = wizardMode;
			expressionProcessor = expression_processor;
			this.projector = projector;
		}

		/// <summary>
		///      Convert column reference to grouping column.
		/// </summary>
		public string BuildGroupByField(AllDayEventField colRef)
		{
			// Compound field types that cannot be grouped even when the field metadata reports
			// isgroupable.
			string[] array = new string[] { "address", "location" };

			string text = colRef.n();
			EventEntity sourceInTable = QueryHelpers.ResolveTable(colRef, query.hh());
			FieldTable metaTable = QueryMetadata.V((ConnectionSettings)this.connection, sourceInTable);
			FieldDescriptor2 metaColumn = metaTable.p(text);
			string compoundType = SalesforceDataLoader.GetCompoundFieldType(metaColumn);
			// A field is rejected when it lacks the isgroupable flag or is an address or location
			// compound; the empty result then adds nothing to the clause.
			if (!DataUtils.Ar(metaColumn.Il("isgroupable"), true) || DataUtils.FN(array, compoundType, true))
			{
				// grouping of address and location is not supported
				QueryHelpers.CollectOrThrow(errors, colRef, "500", DataUtils.TT("Field '{0}' can not be grouped in a query call.", text), isBiDirectional);
				return "";
			}
			// The select text from the projector replaces the raw name so relationship paths are
			// kept before the naming mode is applied.
			text = projector.BuildFieldInfo(colRef).Select;
			return SalesforceDataLoader.ResolveColumnName(this.wizardMode, metaTable, text);
		}

		/// <summary>
		///      Group by expression must be of form "func(field)" where func is one of
		///      the date functions CALENDAR_MONTH, CALENDAR_QUARTER, etc.
		/// </summary>
		public string BuildDateFunctionGroupBy(FunctionExpression serverExpr)
		{
			bool isDateFunction = false;
			// Upper-cased here because the name table is compared with case-sensitive Equals.
			string funcName = serverExpr.k().ToUpper();

			int i = 0;
			while (i < ProviderRegistry.CalendarFunctionNames.Length)
			{
				if (ProviderRegistry.CalendarFunctionNames[i].Equals(funcName))
				{
					isDateFunction = true;
					break;
				}
				i++;
			}

			// Any function that is not a calendar function is reported, and an empty string is
			// returned so the caller can keep going.
			if (!isDateFunction)
			{
				QueryHelpers.CollectOrThrow(errors, serverExpr, "500", "Only date aggregate functions are allowed as grouping expressions.", isBiDirectional);
				return "";
			}

			return expressionProcessor.BuildFunctionExpression(serverExpr);
		}

		/// <summary>
		///      Build the SOQL GROUP BY clause.
		/// </summary>
		public string BuildGroupByClause()
		{
			// With more than 100 selection items no GROUP BY is produced at all.
			if (query.hM().L() > 100)
			{
				return "";
			}

			// create the aggregate "groupby" element
			SqlBuilder gb = new SqlBuilder();

			BatchList<Expression> groupBy = this.query.MP();
			if (groupBy != null)
			{
				// The checker is fetched once and reused for every aggregate checked in
				// IsGroupingCompatible.
				SecurityChecker checker = this.connection.wN((ObjectReference)query);
				if (!IsGroupingCompatible(checker))
				{
					// The query cannot be executed.
					return "";
				}

				BatchEnumerator<Expression> enumerator = groupBy.k();
				try
				{
					while (enumerator.MoveNext())
					{
						Expression server_group_expr = enumerator.get_Current();
						// The separator is written before the item, so an item that comes back
						// empty still leaves a trailing ", ".
						gb.Rb(((gb.X() == 0) ? "" : ", "));

						// Expressions that are neither columns nor functions are skipped without
						// any error.
						if (server_group_expr is AllDayEventField)
						{
							gb.Rb(BuildGroupByField((AllDayEventField)server_group_expr));
						}
						else if (server_group_expr is FunctionExpression)
						{
							gb.Rb(BuildDateFunctionGroupBy((FunctionExpression)server_group_expr));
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
			}
			return gb.ToString();
		}

		/// <summary>
		///      Check whether this query can be executed.
		/// </summary>
		private bool IsGroupingCompatible(SecurityChecker checker)
		{
			// 1 build a list of grouping expressions
			System.Collections.Generic.HashSet<string> grouping_metadata = new System.Collections.Generic.HashSet<string>();
			Expression srv_expr;
			AllDayEventField colref;
			EventEntity source;
			ColumnEntry selection_expr;
			BatchList<Expression> group_by;
			AccessResult access;
			BatchEnumerator<Expression> groupEnumerator = query.MP().k();
			try
			{
				while (groupEnumerator.MoveNext())
				{
					srv_expr = groupEnumerator.get_Current();
					if (srv_expr is AllDayEventField)
					{
						colref = (AllDayEventField)srv_expr;
						source = QueryHelpers.ResolveTable(colref, this.query.hh());
						// Keys are lower-cased "table.column" strings, so the match ignores case;
						// for example Account.Name and account.name are the same key.
						grouping_metadata.Add(BuildQualifiedColumnName(source, colref).ToLower());
					}
				}
			}
			finally
			{
				if (groupEnumerator != null)
				{
					((System.IDisposable)groupEnumerator).Dispose();
				}
			}

			// 2 for every non-grouped selection expression (or argument of an aggregate) - check that it is in the grouping expression list
			if (grouping_metadata.Count == 0)
			{
				// no grouping expression => always aggregates
				return true;
			}

			BatchEnumerator<ColumnEntry> selectionEnumerator = query.hM().k();
			try
			{
				while (selectionEnumerator.MoveNext())
				{
					selection_expr = selectionEnumerator.get_Current();

					if (selection_expr is AllDayEventField)
					{
						// check whether the source column is grouping
						colref = (AllDayEventField)selection_expr;
						source = QueryHelpers.ResolveTable(colref, this.query.hh());
						// A selected column is rejected unless its column is grouped.
						if (!grouping_metadata.Contains(BuildQualifiedColumnName(source, colref).ToLower()))
						{
							return false;
						}
					}
					else if (selection_expr is FunctionExpression)
					{
						// check whether the aggregate argument is grouping
						group_by = ((FunctionExpression)selection_expr).C();
						if (group_by.L() > 0 && group_by.O(0) is AllDayEventField)
						{
							try
							{
								// If the checker throws, the error is logged and this aggregate is
								// skipped, so it cannot make the query fail.
								access = checker.Ec(((FunctionExpression)selection_expr).n(), 2, null);
							}
							catch (System.Exception ex)
							{
								if (connection.wE() != null)
								{
									connection.wE().gw(3, LogCategory.QD, ex);
								}
								continue;
							}
							// Only aggregates the checker flags need their argument to be grouped.
							if (access != null && access.Nu())
							{
								colref = (AllDayEventField)group_by.O(0);
								source = QueryHelpers.ResolveTable(colref, this.query.hh());
								if (!grouping_metadata.Contains(BuildQualifiedColumnName(source, colref).ToLower()))
								{
									return false;
								}
							}
						}
					}
				}
			}
			finally
			{
				if (selectionEnumerator != null)
				{
					((System.IDisposable)selectionEnumerator).Dispose();
				}
			}

			// OK, this is a compatible query ...
			return true;
		}

		private string BuildQualifiedColumnName(EventEntity source, AllDayEventField client)
		{
			// The column's own table reference takes precedence over the resolved source table.
			string res = (client.hx() == null ? source.L() : client.hx().L()) + "." + client.n();
			return res;
		}
	}
}
