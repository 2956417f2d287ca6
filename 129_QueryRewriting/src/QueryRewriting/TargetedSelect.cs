/*
 * Extends Builder with a target table and a target literal, passing every other part through
 * Builder's list constructor. Position returns the literal. Clone builds a null-owner instance
 * and, after Builder's own copy, replaces both extra fields with their lq() results.
 */
namespace QueryRewriting
{
    ///<summary>SELECT statement with a target table and literal</summary>
    internal class TargetedSelect : Builder
    {
        ///<summary>Target table</summary>
        private SqlTable targetTable;
        ///<summary>Target literal</summary>
        private Literal targetLiteral;
        public TargetedSelect(ConnectionOwner owner)
          : base(owner)
        {
        }

        public TargetedSelect(SqlTable target, Literal literal, ItemList<ColumnReference2> columnList, Condition joinCond, Condition fkCondition, ItemList<AliasedExpression> aliasedColumns, ItemList<Expression> groupBy, bool isTopLevel, ItemList<SqlTable> sources, ItemList<Literal> optionList, bool isAggregate, Expression firstExpression, Expression secondExpression, bool distinct, ConnectionOwner owner)
          : base(columnList, joinCond, fkCondition, aliasedColumns, groupBy, isTopLevel, sources, optionList, isAggregate, firstExpression, secondExpression, distinct, owner)
        {
            targetTable = target;
            targetLiteral = literal;
        }

        public Literal Position()
        {
            return targetLiteral;
        }

        /// <summary>
        /// This hides Builder.GetTableSources with a different return type, so a reference typed as
        /// Builder gets the source list while one typed as TargetedSelect gets targetTable.
        /// </summary>
        public SqlTable GetTableSources()
        {
            return targetTable;
        }

        public override object Clone()
        {
            TargetedSelect copy = new TargetedSelect(null);
            copy.CopyFrom(this);
            return copy;
        }

        protected override void CopyFrom(TableStatement source)
        {
            base.CopyFrom(source);
            TargetedSelect other = (TargetedSelect)source;
            targetTable = (other.targetTable == null) ? null : (SqlTable)other.targetTable.lq();
            targetLiteral = (other.targetLiteral == null) ? null : (Literal)other.targetLiteral.lq();
        }
    }
}
