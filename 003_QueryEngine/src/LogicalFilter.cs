/*
 * Combines two truth values with the AND or OR of its LogicalCondition through BoolValues; any
 * other operator goes to Assertions.Check and yields Unknown.
 */
namespace QueryEngine
{
    internal class LogicalFilter : FilterNode, INodeBase, IItemMatcher
    {

        private LogicalCondition condition;
        private string alias;
        private bool flagged;

        public LogicalFilter(LogicalCondition condition, INodeBase parent, AliasRef aliasRef, bool flagged) : base("LOGICAL", parent)
        {

            this.condition = condition;
            this.AttachSource(condition);

            TableReference2 table = aliasRef == null ? null : aliasRef.GetTable();
            this.alias = table == null ? null : table.GetAlias();
            // ORed with the base class's flag in IsFlagged, which GetPrimaryRows uses to route a
            // root to the secondary rows.
            this.flagged = flagged;

        }

        public LogicalOperator GetOperator()
        {
            return condition.GetOperator();
        }

        protected override INodeItem ApplyOperator(INodeItem left, INodeItem right)
        {

            if (condition.GetOperator() == LogicalOperator.AND)
            {
                return BoolValues.And(left, right);
            }
            else if (condition.GetOperator() == LogicalOperator.OR)
            {
                return BoolValues.Or(left, right);
            }
            else
            {
                Assertions.Check(false, "Not expected logical operator " + condition.GetOperator());
                return BoolValues.Unknown;
            }
        }

        protected override INodeItem ApplyOperatorSafe(INodeItem left, INodeItem right)
        {
            return ApplyOperator(left, right);
        }

        public override bool IsFlagged()
        {
            return base.IsFlagged() || flagged;
        }

        /// <summary>
        /// Reported as fixed, so GetPrimaryRows does not count such a root as a result row.
        /// </summary>
        public override bool IsFixed()
        {
            return true;
        }

        public override bool HasAlias()
        {
            // Unlike ComparisonFilter, an empty alias counts as no alias here.
            return !StringUtil.IsNullOrEmpty(alias) || base.HasAlias();
        }

        public override string GetAlias()
        {
            return alias;
        }

    }
}
