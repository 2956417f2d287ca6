/*
 * Answers an identity query in one of two ways. Initialize asks the connection's executor to
 * evaluate SCOPE_IDENTITY and keeps the boolean result. CreatePlan then either runs the query
 * through a prepared CacheableTableQuery, or wraps an empty, column-less result in an
 * IdentityReader with query caching disabled and source ownership turned off. Initialize must run
 * first, otherwise hasIdentity stays false.
 */
namespace Compression {
internal sealed class IdentityStatement : SqlReader {
#region IdentityStatement : Private
		private bool hasIdentity=false;
#endregion

#region IdentityStatement : Public
protected internal override void Initialize() {
ITransport result = this.Connection.GetExecutor().Evaluate(new DistinctSpec("SCOPE_IDENTITY", new IExpressionList<ExpressionNode2>()));
this.hasIdentity = result.ToBoolean();
}
protected internal override IResultReader CreatePlan() {
CacheableTableQuery tableQuery;
IResultReader source;
ReaderOptions options;
IdentityReader identityReader;
IResultReader reader;
bool check = this.hasIdentity;
if (check) {
tableQuery = new CacheableTableQuery();
tableQuery.SetConnection(this.Connection);
tableQuery.SetQuery(this.Query);
tableQuery.SetStatementFlags(1);
tableQuery.Prepare();
reader = tableQuery.CreatePlan();
}
else {
source = new ResultBuilder(this.Connection, null).SetSchema(new ColumnInfo[0], new BatchPartList()).Build();
options = new ReaderOptions(this.Connection, null, new ColumnInfo[0]);
options.SetProperty(ColumnKind.QueryCache, "Disable");
identityReader = new IdentityReader(this.Connection, this.Query.GetOperation(), source);
identityReader.SetSchema(new ReaderSchema(source.GetColumnInfo()));
identityReader.SetOptions(options);
identityReader.SetOwnsSource(false);
identityReader.Initialize();
reader = identityReader;
}
return reader;
}
#endregion
}
}
