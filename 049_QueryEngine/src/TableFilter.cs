/*
 * Tree rewriter pass that records whether a query uses special columns or functions. One case is a
 * field with no nested query and no parent whose column name passes DataTypeMapper.v or S. The
 * other is a RoutineReference whose h() name passes DataTypeMapper.f. Either sets a flag and is
 * returned as is, without the base rewrite. IsPassThrough is true only while neither flag is set.
 * The flags are never reset, so a reused instance keeps earlier matches.
 */
namespace QueryEngine
{
    internal sealed class TableFilter : SqlTreeRewriter
    {
        private bool hasSpecialColumn = false;
        private bool hasSpecialFunction = false;
        public bool IsPassThrough()
        {
            return !this.hasSpecialColumn && !this.hasSpecialFunction;
        }
        protected override QueryField Rewrite(QueryField field)
        {
            QueryField result;
            if (field != null && !field.HasNestedQuery() && !field.HasParent())
            {
                string name = field.GetColumnName();
                if (DataTypeMapper.v(name) || DataTypeMapper.S(name))
                {
                    this.hasSpecialColumn = true;
                    result = field;
                    return result;
                }
            }
            result = base.Rewrite(field);
            return result;
        }
        protected override ColumnBase Rewrite(ColumnBase column)
        {
            ColumnBase result;
            if (column is RoutineReference)
            {
                string name = ((RoutineReference)column).h();
                if (DataTypeMapper.f(name))
                {
                    this.hasSpecialFunction = true;
                    result = column;
                    return result;
                }
            }
            result = base.Rewrite(column);
            return result;
        }
    }
}
