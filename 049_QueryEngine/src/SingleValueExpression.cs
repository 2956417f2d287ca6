/*
 * A scalar subquery node that accepts one column with at most one row. It evaluates eagerly when
 * bound, and remembers the result column's metadata so that later column lookups report it.
 */
namespace QueryEngine
{
	internal class SingleValueExpression : SubQueryNodeBase
	{
		private ColumnMetadata resultColumn;

		internal SingleValueExpression(SubqueryClause clause, string alias, IRelation relation, bool option, ExecModelBase model, ComparerSource comparerSource) : base(clause, alias, relation, option, true, model, comparerSource)
		{
		}

		protected override ColumnNodeBase CreateNode(SubqueryClause clause, string alias, IRelation relation, bool option, ExecModelBase model, ComparerSource comparerSource)
		{
			ColumnNodeBase result = new SingleValueExpression(clause, alias, relation, option, model, comparerSource);
			return result;
		}

		/// <summary>
		/// A result with more than one row, or with anything other than one column, is rejected.
		/// </summary>
		protected override bool IsPresent(DbConnection2 connection)
		{
			bool result = connection.GetColumnCount() == 1 && connection.GetRowCount() <= 1;
			return result;
		}

		/// <summary>
		/// The result column metadata is stored before the read, so CreateColumnInfo can use it
		/// even when no row comes back. An empty result yields ConstantValue2.Null.
		/// </summary>
		protected override IValue ResolveValue(DbConnection2 connection)
		{
			int valueType = connection.GetColumns()[0].GetPrecision();
			this.resultColumn = this.CreateResultTable(0, valueType);
			IValue result = connection.Read() ? (IValue)new ValueNode(connection.GetTypedValue(0, valueType), valueType, this.GetSettings().GetCollation()) : ConstantValue2.Null;
			return result;
		}

		/// <summary>
		/// The context is not used; binding only forces evaluation.
		/// </summary>
		public override void BindTo(ExecutionContext context)
		{
			this.Evaluate();
		}

		/// <summary>
		/// Before ResolveValue has run, this falls back to the base column info.
		/// </summary>
		public override ColumnMetadata CreateColumnInfo(int index, int valueType)
		{
			ColumnMetadata result = (this.resultColumn != null) ? this.resultColumn : base.CreateColumnInfo(index, valueType);
			return result;
		}
	}
}
