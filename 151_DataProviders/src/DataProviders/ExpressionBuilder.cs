/*
 * Builds a changed copy of an expression from settings gathered by fluent setters. Each setter
 * stores its value and returns the same builder, so earlier values stay in place until they are
 * overwritten. Build chooses a branch by the expression's runtime type. It applies the stored name
 * as an alias, with its quoted flag, and applies the stored table wherever that type has a table.
 */
namespace DataProviders
{
    internal sealed class ExpressionBuilder
    {
        /// <summary>
        /// Always marks the name as quoted; WithName leaves that choice to the caller.
        /// </summary>
        public ExpressionBuilder WithQuotedName(string a)
        {
            this.name = a;
            this.quoted = true;
            return this;
        }
        public ExpressionBuilder WithName(string a, bool b)
        {
            this.name = a;
            this.quoted = b;
            return this;
        }
        public ExpressionBuilder WithExpression(SqlExpr a)
        {
            this.expression = a;
            return this;
        }
        public ExpressionBuilder WithTable(TableSource a)
        {
            this.table = a;
            return this;
        }
        public SqlExpr Build()
        {
            SqlExpr result;
            // Tested ahead of FuncCall because this branch also casts the same expression to
            // FuncCall, so a FuncCall test placed first would catch it.
            if (this.expression is GroupedProjection)
            {
                // A stored name becomes the alias and the over clause is kept. With no stored
                // name, an aliased projection is rebuilt without its alias, and an unaliased one
                // is returned as the same instance.
                if (this.name != null)
                {
                    result = new GroupedProjection(((GroupedProjection)this.expression).GetName(), this.name, ((GroupedProjection)this.expression).GetArgs(), this.quoted, ((GroupedProjection)this.expression).IsDistinct(), ((GroupedProjection)this.expression).GetOverClause());
                }
                else if (((FuncCall)this.expression).HasAlias())
                {
                    result = new GroupedProjection(((FuncCall)this.expression).GetName(), ((FuncCall)this.expression).GetArgs(), ((FuncCall)this.expression).IsDistinct(), ((GroupedProjection)this.expression).GetOverClause());
                }
                else
                {
                    result = this.expression;
                }
            }
            else if (this.expression is FuncCall)
            {
                if (this.name != null)
                {
                    result = new FuncCall(((FuncCall)this.expression).GetName(), this.name, ((FuncCall)this.expression).GetArgs(), this.quoted, ((FuncCall)this.expression).IsDistinct());
                }
                else if (((FuncCall)this.expression).HasAlias())
                {
                    result = new FuncCall(((FuncCall)this.expression).GetName(), ((FuncCall)this.expression).GetArgs(), ((FuncCall)this.expression).IsDistinct());
                }
                else
                {
                    result = this.expression;
                }
            }
            else if (this.expression is ParameterExpr)
            {
                ParameterExpr parameter = (ParameterExpr)this.expression;
                if (this.name != null)
                {
                    // Takes the alias flag given with the name while replacing the name. With no
                    // new name, an aliased parameter keeps its name but loses the flag.
                    result = new ParameterExpr(this.name, (BinaryExpression)parameter.GetValue(), this.quoted);
                }
                else if (((ParameterExpr)this.expression).HasAlias())
                {
                    result = new ParameterExpr(parameter.GetName(), (BinaryExpression)parameter.GetValue(), false);
                }
                else
                {
                    result = this.expression;
                }
            }
            else if (this.expression is PseudoColumnNode)
            {
                // Only the table is replaced here; any stored name is ignored.
                result = new PseudoColumnNode((this.table != null) ? this.table : ((PseudoColumnNode)this.expression).GetTable());
            }
            else if (this.expression is ColumnRef)
            {
                // Column references are always rebuilt, using the stored table if one is set and
                // their own table otherwise. Without a stored name, an existing alias is dropped:
                // column a aliased x comes back as plain a. ColumnQualifier passes the alias back
                // in as a quoted name to keep it.
                if (this.name != null)
                {
                    result = new ColumnRef((this.table != null) ? this.table : ((ColumnRef)this.expression).GetTable(), ((ColumnRef)this.expression).GetName(), this.name, null, this.quoted);
                }
                else
                {
                    result = new ColumnRef((this.table != null) ? this.table : ((ColumnRef)this.expression).GetTable(), ((ColumnRef)this.expression).GetName());
                }
            }
            else if (this.expression is VariableRef)
            {
                // The stored name is used even when it is null.
                result = new VariableRef(this.name, (Literal)((VariableRef)this.expression).GetValue());
            }
            else
            {
                // Any other expression type is returned unchanged, and the stored table is not
                // applied to it.
                result = this.expression;
            }
            return result;
        }
        private string name = null;

        private bool quoted = false;

        private SqlExpr expression = null;

        private TableSource table = null;
    }
}
