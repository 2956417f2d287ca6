/*
 * Base for the normalization rules: Run calls ApplyRule only when Matches accepts the node, and
 * subclasses share the stage kind, lookup context and error list set at construction.
 */
using System;

namespace DataProvider
{
	internal abstract class NormalizationRule
	{
		protected internal readonly StageKind Kind;

		protected internal readonly ILookupProvider Context;

		protected internal readonly RecordList2<Exception> Errors;

		protected internal abstract void ApplyRule(ColumnSchemaRow node);

		protected internal abstract bool Matches(ColumnSchemaRow node);

		protected internal NormalizationRule(StageKind kind, ILookupProvider context, RecordList2<Exception> errors)
		{
			this.Kind = kind;
			this.Context = context;
			this.Errors = errors;
		}

		public void Run(ColumnSchemaRow node)
		{
			if (!this.Matches(node))
			{
				return;
			}
			this.ApplyRule(node);
		}

		/// <summary>
		/// A query is a select with at least one column and a source table; IsFilterable applies
		/// the same tests to column, update and parameter nodes but exempts parameter nodes from
		/// the column count.
		/// </summary>
		protected internal static bool IsQuery(ColumnSchemaRow node)
		{
			if (!(node is SelectStatement))
			{
				return false;
			}
			bool flag = true;
			if (node.GetColumns().GetCount() == 0)
			{
				flag = false;
			}
			if (node.GetSourceTable() == null)
			{
				flag = false;
			}
			return flag;
		}

		protected internal static bool IsFilterable(ColumnSchemaRow node)
		{
			return (node is ColumnNode || node is UpdateStatement2 || node is ParameterNode) && (node.GetColumns().GetCount() != 0 || node is ParameterNode) && node.GetSourceTable() != null;
		}

		public StageKind GetKind()
		{
			StageKind kind = this.Kind;
			return kind;
		}
	}
}
