/*
 * Visitor with a Traverse overload for each of five node types; the overload chosen follows the
 * argument's compile-time type.
 */
namespace QueryEngine {
	internal interface IVisitor {
		void Traverse(QueryEngine.TableInfo node);
		void Traverse(QueryEngine.DbObject node);
		void Traverse(QueryEngine.Expression node);
		void Traverse(QueryEngine.CaptureFilter node);
		void Traverse(ColumnSpan node);
	}

}
