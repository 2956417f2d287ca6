/*
 * Sends an UpdateArrayOperation built with no rows through the command collection. It returns a
 * result with no columns that holds one BatchItem from HkE.o(). The first reply document is
 * requested and then closed without reading any value from it.
 */
#region EmptyBatchPlan
namespace ApiScript.Translation
{
  internal sealed class EmptyBatchPlan : QueryPlanBase {
    /// <summary>
    /// batch belongs to the instance, so each call to BuildResult appends one more row to the same
    /// batch.
    /// </summary>
    private readonly ResultBatch batch = new ResultBatch(new ColumnDefinition[0]);
    // コンストラクタ
    public EmptyBatchPlan(DatabaseSession session,
           MongoConnection mongoConnection,
           FindRequest request,
           ParameterList parameters) : base(session, mongoConnection, request, parameters) {
    }
    // 公開されているメンバ/メソッド
    protected internal override CommandResult BuildResult() {
      commandBuilder = new UpdateArrayOperation(connection, settings, new BatchItem[0]);
      commandBuilder.ApplyContext(this.requestMessage);
      FindRequest2 findRequest = new FindRequest2(collectionName, ProtocolConstants.CommandCollection, settings.SlaveOk);
      // A limit of -1 leaves the request without a limit.
      findRequest.LimitValue = -1;
      findRequest.Query = commandBuilder.GetRequestBytes();
      findRequest.Sort = commandBuilder.GetResponseBytes();
      CursorFactory factory = new PooledCursorFactory(settings, FieldPathNode.ParsePaths(CollectionSchemaBase.CountResultFields, CollectionSchemaBase.CountResultFields));
      CursorFetcher fetcher = new CursorFetcher(this.commandSession, findRequest, factory);
      // MoveNext is called once for the reply, and its return value is not used.
      fetcher.MoveNext();
      fetcher.Close();
      this.batch.Segments.Add(HkE.o());
      CommandResult result = new ResultCursor(this.batch);
      return result;
    }
  }   // EmptyBatchPlan
} // namespace ApiScript.Translation
#endregion EmptyBatchPlan
