/*
 * Column-walk callbacks: AddColumn supplies the found column, while OnColumnVisited carries an
 * error and a handled array that a handler can write back through.
 */
namespace QueryEngine {
	internal interface IColumnVisitor {
		void AddColumn(QueryEngine.ProcedureParameterReader reader, QueryEngine.TableInfo table, QueryEngine.Expression expression, QueryEngine.IColumnInfo column);
		void OnColumnVisited(QueryEngine.ProcedureParameterReader reader, QueryEngine.TableInfo table, QueryEngine.Expression expression, QueryEngine.CdcException error, bool[] handled);
	}
}
