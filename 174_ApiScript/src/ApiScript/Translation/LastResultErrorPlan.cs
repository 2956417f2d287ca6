/*
 * Runs a bulk insert of the rows that the session's result info stores for the requested table,
 * then records per-row results and write errors back into it. When GenerateId is set and no _id
 * field is selected, every stored row gets a new object id and an _id field is added to the
 * request. The request is serialized into a BsonWriter that the find request carries as
 * Projection. Write errors are read from the $cmd.writeErrors path, and WriteDetailedResult stores
 * them with the rows. The returned result has no columns.
 */
#region LastResultErrorPlan
namespace ApiScript.Translation
{
  internal sealed class LastResultErrorPlan: QueryPlanBase {
    private readonly qM resultInfo;
    private readonly ResultBatch batch = new ResultBatch(new ColumnDefinition2[0]);
    // コンストラクタ
    public LastResultErrorPlan(DatabaseSession session, MongoConnection mongoConnection, FindRequest request)
              : base(session, mongoConnection, request, new ParameterList()) {
      // The connection must be a DataSession, or this cast throws during construction.
      resultInfo = ((DataSession)connection).IY();
    }
    // 公開されているメンバ/メソッド
    protected internal override CommandResult BuildResult() {
      resultInfo.y("LastResultInfo");
      CommandMessage message = (CommandMessage)this.requestMessage;
      // The table name comes from the request's y().c() and selects which stored rows are
      // inserted.
      string tableName = message.y().c();
      BatchItem[] rows = resultInfo.G(tableName);
      if (settings.GenerateId) {
        bool hasId = false;
        ElementEnumerator<Document> enumerator = this.requestMessage.RW().P();
        try {
          while(enumerator.MoveNext()) {
            Document field = enumerator.Current;
            if (StringHelper.SY("_id", field.K())) {
              hasId = true;
              break;
            }
          }
        }
        finally {
          if (enumerator != null) {
            enumerator.Dispose();
          }
        }
        // Each row receives its own id from GenerateObjectId, e.g. three stored rows get three
        // different ids. The field added to the request carries no literal value.
        if (!(hasId)) {
          for (int index = 0; index < rows.Length; index++) {
            BatchItem row = rows[index];
            row.xD("_id", SharedHelpers.GenerateObjectId());
          }
          Document idField = new ColumnReference("_id");
          this.requestMessage.RW().Add(idField);
        }
      }
      BsonWriter writer = null;
      // When SslCertBytes is configured, a ByteArrayCommand built with those bytes serves as the
      // writer; otherwise a plain BsonWriter is used.
      if (settings.SslCertBytes != null) {
        writer = new ByteArrayCommand(null, settings.SslCertBytes);
      } else {
        writer = new BsonWriter(null);
      }
      commandBuilder = new BulkInsertCommand(connection, settings, rows, new PathBuilder(), writer);
      commandBuilder.ApplyContext(this.requestMessage);
      // The returned bytes are discarded; the request goes out through writer, which is assigned
      // as Projection, rather than through Query.
      commandBuilder.GetRequestBytes();
      FindRequest2 findRequest = new FindRequest2(collectionName, ProtocolConstants.CommandCollection, settings.SlaveOk);
      findRequest.LimitValue = -1;
      findRequest.Projection = writer;
      findRequest.Sort = commandBuilder.GetResponseBytes();
      // The index, code and errmsg columns are described by parsing a SELECT over
      // [$cmd.writeErrors].
      ColumnPairs pairs = ColumnPairs.Create(CacheEntry.WI("SELECT index, code, errmsg FROM [$cmd.writeErrors]").n(), settings);
      CursorFactory factory = new ProjectionCursorFactory(settings, WriteErrorsTable.Path, pairs.ForeignColumns, pairs.LocalColumns);
      CursorFetcher fetcher = new CursorFetcher(this.commandSession, findRequest, factory);
      ChunkList<BatchItem> errors = new ChunkList<BatchItem>();
      // CollectErrors fills errors from the fetcher before the fetcher is closed.
      ResultInfoWriter.CollectErrors(this.commandSession, fetcher, errors);
      fetcher.Close();
      // WriteDetailedResult stores the rows together with any collected errors in the result info.
      ResultInfoWriter.WriteDetailedResult(resultInfo, rows, errors);
      CommandResult result = new ResultCursor(batch);
      return result;
    }
    /// <summary>
    /// Parsed once for the type and shared by all calls.
    /// </summary>
    private static readonly TableReference WriteErrorsTable = TableReference.Parse(QueryShape.j("$cmd.writeErrors").d());
  } // LastResultErrorPlan
} // namespace ApiScript.Translation
#endregion LastResultErrorPlan
