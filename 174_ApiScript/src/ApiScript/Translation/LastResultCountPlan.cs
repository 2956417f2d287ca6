/*
 * Runs a DeleteCommand over rows stored in the session's result info and writes the outcome back
 * into it. The rows are looked up by the name from the request's f().c(). The reply is fetched
 * once and discarded, and WriteUpdateResult records the rows with an empty error list. The
 * returned result has no columns.
 */
#region LastResultCountPlan
namespace ApiScript.Translation
{
  internal sealed class LastResultCountPlan: QueryPlanBase {
    private readonly qM resultInfo;
    private readonly ResultBatch batch = new ResultBatch(new ColumnDefinition[0]);
    // コンストラクタ
    public LastResultCountPlan(DatabaseSession session, MongoConnection mongoConnection, FindRequest request)
              : base(session, mongoConnection, request, new ParameterList()) {
      // The connection must be a DataSession; any other type makes this cast throw while the plan
      // is being constructed.
      resultInfo = ((DataSession)connection).IY();
    }
    // 公開されているメンバ/メソッド
    protected internal override CommandResult BuildResult() {
      resultInfo.y("LastResultInfo");
      QueryBuilder query = (QueryBuilder)this.requestMessage;
      // The request must be a QueryBuilder, or this cast throws before any command is built.
      BatchItem[] rows = resultInfo.G(query.f().c());
      commandBuilder = new DeleteCommand(connection, settings, rows);
      commandBuilder.ApplyContext(this.requestMessage);
      FindRequest2 findRequest = new FindRequest2(collectionName, ProtocolConstants.CommandCollection, settings.SlaveOk);
      findRequest.LimitValue = -1;
      findRequest.Query = commandBuilder.GetRequestBytes();
      findRequest.Sort = commandBuilder.GetResponseBytes();
      CursorFactory factory = new PooledCursorFactory(settings, FieldPathNode.ParsePaths(CollectionSchemaBase.CountResultFields, CollectionSchemaBase.CountResultFields));
      CursorFetcher fetcher = new CursorFetcher(this.commandSession, findRequest, factory);
      fetcher.MoveNext();
      fetcher.Close();
      // No errors are read from the reply, so an empty ChunkList is passed as the error list.
      ResultInfoWriter.WriteUpdateResult(resultInfo, rows, new ChunkList<BatchItem>());
      CommandResult result = new ResultCursor(this.batch);
      return result;
    }
  }   // LastResultCountPlan
} // namespace ApiScript.Translation
#endregion LastResultCountPlan
