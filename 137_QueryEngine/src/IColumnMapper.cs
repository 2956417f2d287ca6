/*
 * Given a table and an expression kind, reshapes the reference or answers whether it can be
 * eliminated or retained.
 */
namespace QueryEngine {
	internal interface IColumnMapper {
		QueryEngine.TableInfo ReshapeReference(QueryEngine.TableInfo table, ExpressionKind kind);
		bool CanEliminate(QueryEngine.TableInfo table, ExpressionKind kind);
		bool CanRetain(QueryEngine.TableInfo table, ExpressionKind kind);
	}

}
