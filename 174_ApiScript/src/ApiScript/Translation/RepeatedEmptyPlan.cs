/*
 * Sends a DeleteCommand with no rows through the command collection. It returns as many rows from
 * HkE.o() as the reply's second count field reports, under no columns.
 */
#region RepeatedEmptyPlan
namespace ApiScript.Translation
{
  internal sealed class RepeatedEmptyPlan: QueryPlanBase {
    /// <summary>
    /// batch belongs to the instance, so rows added by earlier calls remain in it.
    /// </summary>
    private readonly ResultBatch batch = new ResultBatch(new ColumnDefinition[0]);
    // コンストラクタ
    public RepeatedEmptyPlan(DatabaseSession session,
           MongoConnection mongoConnection,
           FindRequest request,
           ParameterList parameters) : base(session, mongoConnection, request, parameters) {
    }
    // 公開されているメンバ/メソッド
    protected internal override CommandResult BuildResult() {
      commandBuilder = new DeleteCommand(connection, settings, new BatchItem[0]);
      commandBuilder.ApplyContext(this.requestMessage);
      FindRequest2 findRequest = new FindRequest2(collectionName, ProtocolConstants.CommandCollection, settings.SlaveOk);
      findRequest.LimitValue = -1;
      findRequest.Query = commandBuilder.GetRequestBytes();
      findRequest.Sort = commandBuilder.GetResponseBytes();
      CursorFactory factory = new PooledCursorFactory(settings, FieldPathNode.ParsePaths(CollectionSchemaBase.CountResultFields, CollectionSchemaBase.CountResultFields));
      CursorFetcher fetcher = new CursorFetcher(this.commandSession, findRequest, factory);
      // If no reply document arrives, no rows are added and the batch stays as it is.
      if (fetcher.MoveNext()) {
        // The value at position 1 is cast to int, e.g. 3 adds three rows, while 0 or a negative
        // value adds none.
        int remaining = (int)fetcher.GetValue(1);
        while(remaining > 0) {
          this.batch.Segments.Add(HkE.o());
          remaining -= 1;
        }
      }
      fetcher.Close();
      CommandResult result = new ResultCursor(this.batch);
      return result;
    }
  }   // RepeatedEmptyPlan
} // namespace ApiScript.Translation
#endregion RepeatedEmptyPlan
