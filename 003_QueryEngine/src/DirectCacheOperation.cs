/*
 * Same native-connection write as the base BuildResult: the query with its timeout, the parameters
 * and the flags go to CreateWriter. All other behaviour is inherited from AutoCacheOperation.
 */
namespace QueryEngine {
internal sealed class DirectCacheOperation : AutoCacheOperation {
	protected internal override IRowSet BuildResult() {
		IExecutionContext executionContext = context.GetNativeConnection();
		ExpressionContext expressionContext = new ExpressionContext(query, GetTimeout());
		int mode = GetFlags();
		IRowSet result = executionContext.CreateWriter(expressionContext, parameters, mode);
		return result;
	}
}

} // namespace QueryEngine
