/*
 * Validates table qualifiers in join conditions and in the queries behind tables that have a
 * source query or a parent. As a visitor it only reacts to binary expressions whose two sides are
 * both column nodes, checking each side against the outer tables and then the inner ones.
 * CheckRelations and CheckQuery collect a query's tables and run QualifierChecker over it, and
 * that checker calls back into CheckRelations for each table it visits.
 */
using System;

namespace DataProviders {
internal sealed class RelationshipChecker: IVisitorSink {
	
	private readonly ExprList<TableReference> outerTables;
	
	private readonly ExprList<TableReference> innerTables;
	
	public RelationshipChecker(ExprList<TableReference>  outerTables, ExprList<TableReference>  innerTables): base() {
		this.outerTables = outerTables;
		this.innerTables = innerTables;
	}
	
	public void  VisitMid(TableReference  table) { }
	
	public void  VisitWriter(CommandParameters  statement) { }
	
	public void  VisitFileMark(ExprNode  expression) { }
	
	public void  VisitFormat(ValueExpr  value) {
		if (value is BinaryExpr) 
		{
			BinaryExpr  binary = (BinaryExpr)value;
			// If either side is not an ExprNode, neither side is checked, including a column on
			// the other side.
			if (binary.GetLeft() is ExprNode && binary.GetRight() is ExprNode) 
			{
				ExprNode  left = (ExprNode)binary.GetLeft();
				ExprNode  right = (ExprNode)binary.GetRight();
				QualifierChecker.ValidateQualifier(left, this.outerTables, this.innerTables);
				QualifierChecker.ValidateQualifier(right, this.outerTables, this.innerTables);
			}
		}
	}
	
	public void  VisitStream(OtherClause  clause) { }
	
	public static void CheckRelations(TableReference  table) {
		if (table.HasSource()) {
			QueryNode  query = table.GetSource();
			try {
				CheckQuery(query);
			} catch (Exception error) {
				// Errors are rewrapped as NotSupportedException2 tagged "SqlTableRelationChecker",
				// keeping only the original message.
				throw new NotSupportedException2("SqlTableRelationChecker", KeywordValidator.GetMessage(error));
			}
		} else {
			if (table.HasParent()) 
			{
				TableReference  parent = table.GetParent();
				try {
					ExprList<ExprNode>  columns = new ExprList<ExprNode>();
					columns.Add(new RelationMarker());
					// With no source query but a parent, a one-column query over the parent is
					// built so the same check can run.
					QueryScope  scope = new QueryScope(columns, (ValueExpr)null, (ValueExpr)null, new ExprList<OrderItem>(), new ExprList<SqlExpr>(), false, parent, new ExprList<Literal>(), false, (SqlExpr)null, (SqlExpr)null, false, (SqlDialect)null);
					CheckQuery(scope);
				} catch (Exception error) {
					throw new NotSupportedException2("SqlTableRelationChecker", KeywordValidator.GetMessage(error));
				}
			}
		}
	}
	
	private static void CheckQuery(QueryNode query) {
		ExprList<TableReference>  tables = new ExprList<TableReference>();
		TableCollector  collector = new TableCollector(tables, new ColumnTracker());
		// Collection must finish before the QualifierChecker runs, because the checker reads the
		// collected list.
		query.Accept(collector);
		query.Accept(new QualifierChecker(tables));
	}
}

}
