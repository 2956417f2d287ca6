/*
 * Result-set node that also returns its ResultSetInfo.
 */
namespace QueryEngine {
	internal interface IResultSetSource : QueryEngine.IResultSetNode {
		ResultSetInfo GetResultSet();
	}

}
