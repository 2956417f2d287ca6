/*
 * Runs a count command and returns its answer as a single row with a single column. BuildResult
 * sends a CountCommand through the command collection and reads the n field from the first reply
 * document. It places that value as text under a column named after the request's first selected
 * field.
 */
#region CountCommandPlan
namespace ApiScript.Translation
{
  internal sealed class CountCommandPlan: QueryPlanBase {
    // コンストラクタ
    public CountCommandPlan(DatabaseSession session,
           MongoConnection mongoConnection,
           FindRequest request,
           ParameterList parameters) : base(session, mongoConnection, request, parameters) {
    }
    // 公開されているメンバ/メソッド
    protected internal override CommandResult BuildResult() {
      commandBuilder = new CountCommand(connection, settings);
      this.cursorHandle = new FindRequest2(collectionName, ProtocolConstants.CommandCollection, settings.SlaveOk);
      this.cursorHandle.LimitValue = -1;
      commandBuilder.ApplyContext(this.requestMessage);
      this.cursorHandle.Query = commandBuilder.GetRequestBytes();
      this.cursorHandle.Sort = commandBuilder.GetResponseBytes();
      FieldPathNode responsePaths = FieldPathNode.ParsePaths(ProtocolConstants.ResponseFieldNamesWithN, ProtocolConstants.ResponseFieldNamesWithN);
      CursorFactory factory = new PooledCursorFactory(settings, responsePaths);
      CursorFetcher fetcher = new CursorFetcher(this.commandSession, this.cursorHandle, factory);
      // Only the first reply document is read, and the fetcher is closed as soon as n has been
      // taken.
      fetcher.MoveNext();
      // Appending "" turns the value into a string, so a null value becomes an empty string rather
      // than null.
      string count = fetcher.GetValue(responsePaths.GetIndexOf("n")) + "";
      fetcher.Close();
      Document field = requestMessage.RW().c(0);
      // The column has index -1 and type code 11, and it takes its name and label from K() and n()
      // of the request's first selected field.
      ColumnDefinition2 column = new ColumnDefinition2(-1, "", collectionName, null, null, field.K(), field.n(), 11, 0, Vy.n(11), 0, 0, false, false, false, true, true, false, false, null, null, null);
      ResultBatch batch = new ResultBatch(new ColumnDefinition2[]{column, });
      BatchItem row = HkE.o();
      // The row stores the count under the column's U() name, so the row key matches the column
      // definition.
      row.xD(column.U(), count);
      batch.Segments.Add(row);
      CommandResult result = new ResultCursor(batch, true);
      return result;
    }
  } // CountCommandPlan
} // namespace ApiScript.Translation
#endregion CountCommandPlan
