/*
 * Function registry: resolve from an aggregate term, look up by name, argument count and schema,
 * register local functions, and test for a result per table.
 */
namespace QueryEngine {
	internal interface ICommandFactory {
		QueryEngine.FunctionResult ResolveFunction(QueryEngine.AggregateTerm term);
		QueryEngine.FunctionResult FindFunction(string name, int argumentCount, string schema);
		void AddLocalFunction(QueryEngine.FunctionResult function);
		bool HasResult(QueryEngine.TableInfo table, QueryEngine.AggregateTerm term);
	}
}
