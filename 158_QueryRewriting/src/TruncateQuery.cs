/*
 * Runs a TRUNCATE statement by preparing it on the statement factory and passing it, with
 * parameters and row limit, to the data source. CheckCapabilities rejects the statement unless the
 * connection lists "truncate" among its bulk keywords.
 */
using QueryRewriting;
using QueryRewriting.jft;

namespace QueryRewriting {
internal class TruncateQuery : QueryCommandBase {

public override DataReaderWrapper CreateStatement() {
IOptions options = new IOptions(this.CurrentQuery, this.Timeout, null, null);
IDataSource source = GetStatementFactory();
CurrentStatement = CreatePreparedStatement(source, options);
DataReaderWrapper result = source.VQ(CurrentStatement, this.Parameters, this.RowLimit);
return result;
}

public override void CheckCapabilities() {
base.CheckCapabilities();
// The read-only check applies only in passthrough mode and when dF() is set.
if (PassthroughEnabled && CurrentQuery.dF() != null) CheckReadOnlyRestriction(TraceOptions.FlagOne, "TRUNCATE");
if (!ActiveConnection.IsBulkKeyword("truncate")) {
throw CacheErrorFactory.W(ErrorCode.InvalidQuery,
"The query cannot be executed: [TRUNCATE] is not supported.");
}
}

}
}
