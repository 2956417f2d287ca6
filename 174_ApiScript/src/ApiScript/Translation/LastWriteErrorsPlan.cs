/*
 * Runs an UpdateArrayOperation over the rows that the session's result info stores for the
 * requested table. It collects write errors from the reply and records them with the rows through
 * WriteUpdateResult. The steps match the other result-info plans, but the error table and column
 * pairs are parsed again on each call. The returned result has no columns.
 */
#region LastWriteErrorsPlan
namespace ApiScript.Translation
{
  internal sealed class LastWriteErrorsPlan: QueryPlanBase {
    private readonly qM resultInfo;
    private readonly ResultBatch batch = new ResultBatch(new ColumnDefinition[0]);
    // コンストラクタ
    public LastWriteErrorsPlan(DatabaseSession session, MongoConnection mongoConnection, FindRequest request)
              : base(session, mongoConnection, request, new ParameterList()) {
      // The connection must be a DataSession, or this cast throws during construction.
      this.resultInfo = ((DataSession)connection).IY();
    }
    // 公開されているメンバ/メソッド
    protected internal override CommandResult BuildResult() {
      this.resultInfo.y("LastResultInfo");
      CommandMessage message = (CommandMessage)this.requestMessage;
      string tableName = message.y().c();
      // The stored rows for the table named by the request's y().c() become the operation's input.
      BatchItem[] rows = this.resultInfo.G(tableName);
      commandBuilder = new UpdateArrayOperation(connection, settings, rows);
      commandBuilder.ApplyContext(this.requestMessage);
      FindRequest2 findRequest = new FindRequest2(collectionName, ProtocolConstants.CommandCollection, settings.SlaveOk);
      findRequest.LimitValue = -1;
      findRequest.Query = commandBuilder.GetRequestBytes();
      findRequest.Sort = commandBuilder.GetResponseBytes();
      string errorQuery = "SELECT index, code, errmsg FROM [$cmd.writeErrors]";
      // The SELECT text describes the three error columns read from each write error entry.
      ColumnPairs pairs = ColumnPairs.Create(CacheEntry.WI(errorQuery).n(), settings);
      TableReference table = TableReference.Parse(QueryShape.j("$cmd.writeErrors").d());
      CursorFactory factory = new ProjectionCursorFactory(settings, table.Path, pairs.ForeignColumns, pairs.LocalColumns);
      CursorFetcher fetcher = new CursorFetcher(this.commandSession, findRequest, factory);
      ChunkList<BatchItem> errors = new ChunkList<BatchItem>();
      // errors is filled from the fetcher before it is closed, then passed to WriteUpdateResult
      // alongside the rows.
      ResultInfoWriter.CollectErrors(this.commandSession, fetcher, errors);
      fetcher.Close();
      ResultInfoWriter.WriteUpdateResult(this.resultInfo, rows, errors);
      CommandResult result = new ResultCursor(batch);
      return result;
    }
  } // LastWriteErrorsPlan
} // namespace ApiScript.Translation
#endregion LastWriteErrorsPlan
