/*
 * Handles one comparison node together with a procedure parameter reader.
 */
namespace QueryEngine {
	internal interface IComparisonHandler {
		void Handle(QueryEngine.ProcedureParameterReader reader, QueryEngine.ComparisonNode comparison);
	}

}
