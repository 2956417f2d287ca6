/*
 * Models a query node tied to a formula tree, alias, condition and expression. It carries distinct
 * and level settings, columns by index, child statements, a parent and typed joins, and renders
 * itself into an SqlTextBuilder.
 */
namespace AccessDataProvider {
    internal interface IObjectNode : IClauseNode, IStatementNode, IQueryNode, INode {
        IFormulaTree GetTree();
        void SetTree(IFormulaTree tree);

        string GetAlias();

        IExpression GetCondition();
        IExpression GetExpression();
        bool IsDistinct();
        void SetLevel(int level);
        int GetLevel();

        void SetColumn(int index, ColumnInfo column);
        void AddStatement(IStatementNode statement);
        void SetParent(IObjectNode parent);

        void SetDistinct(bool distinct);

        IObjectNode GetParent();

        /// <summary>
        /// GetJoin selects a join by index and JoinKind; GetJoinCount and GetJoinKind describe the
        /// node's joins.
        /// </summary>
        IObjectNode GetJoin(int index, QueryPlanner.JoinSection.JoinKind kind);

        int GetJoinCount();
        QueryPlanner.JoinSection.JoinKind GetJoinKind();

        /// <summary>
        /// Build returns an SqlTextBuilder, so calls can chain on the result.
        /// </summary>
        SqlTextBuilder Build(SqlTextBuilder builder);
    }
}
