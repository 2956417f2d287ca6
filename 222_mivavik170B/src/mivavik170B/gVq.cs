/*
 * Builds SELECT DOCUMENT(*) FROM table WHERE _id = id from two parameters of B and runs it through
 * gHf, returning gHf's result set. The first parameter is evaluated to the table name, with "" as
 * the default.
 */
using EvdeFen.Sql;

namespace mivavik170B
{
    internal sealed class gVq : gHJ
    {
        protected internal gVq(IDataConnection connection, gHw owner, SqlStatement statement, QueryParameterCollection parameters) : base(connection, owner, statement, parameters)
        {
        }

        protected internal override IResultSet oB()
        {
            SqlSelectStatement select = new SqlSelectStatement(null);
            SqlValueExpression tableName = this.B.GetParameterList().Get(0);
            select.SetTable(new SqlTable(tableName.Evaluate().GetValueAsString("")));
            SqlCollection<SqlExpression> arguments = new SqlCollection<SqlExpression>();
            arguments.Add(new SqlWildcardColumn());
            SqlFormulaColumn document = new SqlFormulaColumn("DOCUMENT", "DOCUMENT", arguments);
            SqlCollection<SqlColumn> columns = new SqlCollection<SqlColumn>();
            columns.Add(document);
            select.SetColumns(columns);
            // The second parameter goes into the criteria as an unevaluated expression, unlike the
            // table name, which is turned into a string above.
            SqlValueExpression id = this.B.GetParameterList().Get(1);
            SqlConditionNode criteria = new SqlCriteria(new SqlGeneralColumn("_id"), ComparisonType.EQUAL, id);
            select.SetCriteria(criteria);
            gHJ executor = new gHf(this.o, R, select, new QueryParameterCollection());
            IResultSet result = executor.oB();
            return result;
        }
    }
}
