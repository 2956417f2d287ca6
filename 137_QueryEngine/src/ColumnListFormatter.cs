/*
 * Joins with commas the e() text of the items of a DeleteStatement2 node that pass the checks
 * below; any other node, or no passing item, yields an empty string.
 */
namespace QueryEngine {
internal class ColumnListFormatter {
    public string BuildColumnList(DbObject node) {
        SqlBuilder builder = new SqlBuilder(200);
        DeleteStatement2 statement = node as DeleteStatement2;
        if (statement != null) {
            using (IExpressionEnumerator<Expression> enumerator = statement.fJ().fr()) {
                while (enumerator.MoveNext()) {
                    Expression column = enumerator.Current;
                    bool include = false;
                    if (column.fN()) {
                        include = true;
                    } else if (column.fP()) {
                        BoolConstant value = (BoolConstant) column.fG();
                        // An fP() item is kept when fG() gives null or a BoolConstant whose d() is
                        // null.
                        if (value == null || value.d() == null) {
                            include = true;
                        }
                    }
                    if (include) {
                        // The comma goes only before later names, so kept items a and b give a,b.
                        if (builder.C() > 0) {
                            builder.Py(",");
                        }
                        builder.Py(column.e());
                    }
                }
            }
        }
        return builder.ToString();
    }
}
}
