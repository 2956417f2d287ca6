/*
 * Returns a new ExpressionList with a ColumnReference for each column of the from.Tv() table whose
 * metadata reports SS() true, in the order md.LoadColumns gives them; no matching columns yield an
 * empty list.
 */
namespace QueryRewriting
{
	internal class ColumnListWriter : ColumnListSource {
		public virtual ExpressionList<Expression2> CollectColumnList(ConnectionBase dbcon, IDataSource md, QueryNode from) {
			ExpressionList<Expression2> cols = new ExpressionList<Expression2>();
			SelectQuery root = from.Tv();
			ColumnInfo2[] meta = md.LoadColumns(root.GetCatalog(), root.GetSchema(), root.GetName());
			foreach (ColumnInfo2 cmd in meta) {
				string name = cmd.J();
				if (cmd.SS()) {
					cols.Add(new ColumnReference(name, name));
				}
			}
			return cols;
		}

	} // class
} // namespace
