/*
 * Runs an invoice search that, before calling the FilteredSearchBase search, may add a
 * created-date bound taken from a lower bound on the last-modified column in the query's
 * condition. ApplyDateFilter first checks procedure calls, then uses ExtractDateRange to find the
 * bound. When the query has no created-date restriction, it builds a SELECT text, parses it, and
 * passes the parsed condition's tv() result to gD on the query.
 */
using System;

namespace NetSuiteConnector
{
	internal class InvoiceSearchFilter : FilteredSearchBase
	{
		public InvoiceSearchFilter(Connection connection, WarningNode warnings) : base(connection, warnings)
		{
		}

		public override RawResultSet ApplyDateFilter(ExecutionContext context, ParameterCache parameters, int count)
		{
			RecordDefinition definition = context.mm();
			OperationKind kind = definition.C().C();
			// A procedure missing from its list throws here, before any filter work.
			CheckStoredProcedure(definition, kind);
			// Find query restrictions X > y.
			bool skipFilter;

			// The rewrite is done only for SELECT operations. It is skipped when yW holds for
			// "SuiteQL" and the schema setting.
			skipFilter = definition.C().C() != OperationKind.SELECT || StringUtil.yW("SuiteQL", bje.DD("schema"));
			if (!skipFilter)
			{
				// Only a lower bound is found. A query with just an upper bound leaves
				// modifiedRange null, and nothing is added.
				string[] modifiedRange = ExtractDateRange(definition.C().Kx().tv(), "LastModifiedDate");
				if (modifiedRange == null)
				{// try alternate search
					modifiedRange = ExtractDateRange(definition.C().Kx().tv(), "LastModified");
				}

				if (modifiedRange != null)
				{
					string[] createdRange = ExtractDateRange(definition.C().Kx().tv(), "CreatedDate");
					string[] iSuiteQl = ExtractDateRange(definition.C().Kx().tv(), "DateCreated");
					bool taxItemSuiteQlSupport;
					taxItemSuiteQlSupport = StringUtil.yV(bje.DD(ProviderConstants2.AppendCreatedAtFilterSetting), true);
					if (!taxItemSuiteQlSupport)
					{
						RecordMetadata metadata = TypeMapper.p(bje, context.mm().C().Kx().C(), true);
						if (StringUtil.Ot("" + metadata.go("other:listname")))
							taxItemSuiteQlSupport = true;
					}

					// Nothing is added when the query already bounds CreatedDate or DateCreated.
					// It is also skipped when the flag is still false after both the
					// AppendCreatedAtFilter setting and the listname check.
					if (createdRange == null && iSuiteQl == null && taxItemSuiteQlSupport)
					{
						// Single quotes are doubled so the value stays one SQL string literal;
						// O'Hara becomes O''Hara.
						string bound = modifiedRange[1].Replace("'", "''");
						// A strict bound produces <= and an inclusive one produces <. From [">=",
						// "v"] the text reads CreatedDate < 'v' AND DateCreated < 'v'.
						SqlParser parser = SqlParser.O("Select * FROM invoice WHERE CreatedDate " + (modifiedRange[0].Equals(">") ? "<=" : "<") + " '" + bound + "' AND DateCreated " + (modifiedRange[0].Equals(">") ? "<=" : "<") + " '" + bound + "'");
						definition.C().Kx().gD(parser.f().tv());
					}
				}
			}
			// The base search runs whether or not the condition was changed.
			RawResultSet result = base.ApplyDateFilter(context, parameters, count);

			return result;
		}

		/// <summary>
		/// Only the three procedure kinds are checked. When the schema matches SuiteQL, the
		/// procedure name must pass XF against OAuthOperationNames; otherwise it must pass against
		/// RestletOperationNames. A failure throws a CheckStoredProcedureListing error.
		/// </summary>
		private void CheckStoredProcedure(RecordDefinition definition, OperationKind kind)
		{
			if (kind == OperationKind.NET_SUITE_WS_QUERY_2020_1_PROCEDURE || kind == OperationKind.NET_SUITE_REST_PROCEDURE || kind == OperationKind.NET_SUITE_SUITE_QL_PROCEDURE)
			{
				string[] procedures = SuiteQLOptions.RestletOperationNames;
				string[] suiteQlProcedures = SuiteQLOptions.OAuthOperationNames;
				string procedureName = TypeMapper.T(definition.C());
				if (StringUtil.yW("SuiteQL", bje.DD("schema")))
				{//SuiteQL has its own stored procedure list
					if (!StringUtil.XF(suiteQlProcedures, procedureName, true))
					{
						throw MessageFormatter.s("CheckStoredProcedureListing", "The \"{0}\" Stored Procedure is not found.", definition.C().J());
					}
				}
				else if (!StringUtil.XF(procedures, procedureName, true))
				{
					throw MessageFormatter.s("CheckStoredProcedureListing", "The \"{0}\" Stored Procedure is not found.", definition.C().J());
				}
			}
		}

		/// <summary>
		/// Returns two strings, the operator and the value text of a lower bound on columnName, or
		/// null. Only AND nodes are searched, left side before right, so a bound under any other
		/// operator yields null.
		/// </summary>
		public static string[] ExtractDateRange(SearchFilter filter, string columnName)
		{
			if (filter == null)
			{
				return null;
			}
			if (filter is CompoundFilterNode)
			{
				CompoundFilterNode compound = (CompoundFilterNode)filter;
				if ((compound.r()) == BoolOperator.AND)
				{
					string[] range = ExtractDateRange(compound.f(), columnName);
					if (range == null)
					{
						range = ExtractDateRange(compound.M(), columnName);
					}

					return range;
				}
			}

			else if (filter is FilterComparison)
			{
				FilterComparison comparison = (FilterComparison)filter;
				// Column > value and column >= value are taken as written.
				if ((comparison.J() == ComparisonOperator.GREATER_THAN || comparison.J() == ComparisonOperator.GREATER_THAN_EQUALS) && comparison.s() is ColumnReference && StringUtil.yW(((ColumnReference)comparison.s()).A(), columnName) && comparison.d() is ReferenceValue)
				{
					string[] range = new string[2];
					range[0] = comparison.J() == ComparisonOperator.GREATER_THAN ? ">" : ">=";
					range[1] = "" + ((ReferenceValue)comparison.d()).tn().u(null);
					return range;
				}
				else if ((comparison.J() == ComparisonOperator.LESS_THAN || comparison.J() == ComparisonOperator.LESS_THAN_EQUALS) && comparison.d() is ColumnReference && StringUtil.yW(((ColumnReference)comparison.d()).A(), columnName) && comparison.s() is ReferenceValue)
				{
					string[] range = new string[2];
					// Value < column means column > value, so the operator is flipped and the
					// array always describes a lower bound.
					range[0] = comparison.J() == ComparisonOperator.LESS_THAN ? ">" : ">=";
					range[1] = "" + ((ReferenceValue)comparison.s()).tn().u(null);
					return range;
				}
			}
			return null;
		}
	}
}
