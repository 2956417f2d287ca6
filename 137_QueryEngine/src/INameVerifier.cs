/*
 * Checks names for a table using a procedure parameter reader.
 */
namespace QueryEngine {
	internal interface INameVerifier {
		void VerifyNames(QueryEngine.ProcedureParameterReader reader, QueryEngine.TableInfo table);
	}
}
