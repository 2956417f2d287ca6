/*
 * Runs an insert command and returns the inserted document's _id as a result with one column.
 * BuildResult looks for an _id among the selected fields. When none is given and GenerateId is
 * set, it adds one holding a newly generated object id. After sending the InsertCommand, it reads
 * the first write error from the reply and throws if one is reported. Otherwise it records the row
 * with the DataSession, when the connection is one, and returns it.
 */
using System;
using System.Collections.Generic;
#region IdInsertPlan
namespace ApiScript.Translation
{
  internal sealed class IdInsertPlan: QueryPlanBase {
    /// <summary>
    /// idColumn and idValue are built once for the type, and every generated _id field shares the
    /// same idValue.
    /// </summary>
    private static ColumnDefinition idColumn;
    private static ValueWrapper idValue;
    static IdInsertPlan() {
      // The metadata list holds key and value in alternating order, giving both keys the value
      // bson:ObjectId.
      ChunkList<string> metadata = new ChunkList<string>();
      metadata.Add("SystemDataType");
      metadata.Add("bson:ObjectId");
      metadata.Add("__SOURCE_BSON_TYPE_NAME");
      metadata.Add("bson:ObjectId");
      idColumn = new ColumnDefinition(0, (string)null, (string)null, (string)null, "_id", 16, 0, 2000, 0, 0, false, false, false, false, false, false, false, (string)null, (string)null, (IList<string>)metadata);
      idValue = new ValueWrapper(idColumn);
    }
    /// <summary>
    /// batch belongs to the instance, so rows added by BuildResult accumulate across calls.
    /// </summary>
    private readonly ResultBatch batch = new ResultBatch(new ColumnDefinition[]{new ColumnDefinition(0, new ColumnDefinition("_id", 16, 2000))});
    // コンストラクタ
    public IdInsertPlan(DatabaseSession session,
           MongoConnection mongoConnection,
           FindRequest request,
           ParameterList parameters) : base(session, mongoConnection, request, parameters) {
    }
    // 公開されているメンバ/メソッド
    protected internal override CommandResult BuildResult() {
      bool hasId = false;
      Document idField = null;
      ElementEnumerator<Document> enumerator = base.requestMessage.RW().P();
      try {
        while(enumerator.MoveNext()) {
          Document field = enumerator.Current;
          // Only the first field named _id counts, and the loop stops there.
          if (StringHelper.SY("_id", field.K())) {
            hasId = true;
            idField = field;
            break;
          }
        }
      }
      finally {
        if (enumerator != null) {
          enumerator.Dispose();
        }
      }
      // When no _id is given and GenerateId is false, idField stays null and the row gets no _id
      // entry.
      if ((!(hasId)) && settings.GenerateId) {
        string objectId = SharedHelpers.GenerateObjectId();
        idField = new ColumnReference("_id", new LiteralExpression(new TypedValue(ValueKind.String, objectId)));
        idField.o(IdInsertPlan.idValue);
        // The generated field is added to the request itself, so the InsertCommand built below
        // includes it.
        base.requestMessage.RW().Add(idField);
      }
      PathBuilder errors = new PathBuilder();
      commandBuilder = new InsertCommand(connection, settings, new BatchItem[0], errors);
      commandBuilder.ApplyContext(base.requestMessage);
      FindRequest2 findRequest = new FindRequest2(collectionName, ProtocolConstants.CommandCollection, settings.SlaveOk);
      findRequest.LimitValue = -1;
      findRequest.Query = commandBuilder.GetRequestBytes();
      findRequest.Sort = commandBuilder.GetResponseBytes();
      if (errors.c() > 0) {
        throw ErrorMessages.CreateException(null, "Failed to write bson, {0}", new object[]{errors.ToString(), });
      }
      BatchItem row = HkE.o();
      if (idField != null) {
        row.xD("_id", idField.RM().Rq().r(""));
      }
      this.batch.Segments.Add(row);
      // The paths read ok, n and the index, code and errmsg of the first write error; positions 2
      // to 4 below are these three error fields.
      CursorFactory factory = new PooledCursorFactory(settings, FieldPathNode.ParsePaths(new string[]{"ok", "n", "writeErrors.0.index", "writeErrors.0.code", "writeErrors.0.errmsg", }, new string[]{"ok", "n", "writeErrors.0.index", "writeErrors.0.code", "writeErrors.0.errmsg", }));
      CursorFetcher fetcher = new CursorFetcher(this.commandSession, findRequest, factory);
      fetcher.MoveNext();
      // errorIndex stays null when position 2 has no value. The code and message use + "", so a
      // null value becomes an empty string.
      string errorIndex = fetcher.GetValue(2) != null ? fetcher.GetValue(2) + "" : null;
      string errorCode = fetcher.GetValue(3) + "";
      string errorMessage = fetcher.GetValue(4) + "";
      fetcher.Close();
      // When JJ rejects errorIndex, all three error values are reported in an exception, and the
      // row is never recorded with the session.
      if (!(StringHelper.JJ(errorIndex))) {
        throw ErrorMessages.CreateException(null, "Error Message: index:{0}, code:{1}, errmsg: \"{2}\".", new object[]{errorIndex, errorCode, errorMessage, });
      }
      // Only a DataSession connection records the batch rows through IB(); for other connections
      // the result is returned without that step.
      if (connection is DataSession dataSession) {
        Hcy resultInfo = dataSession.IB();
        resultInfo.b(sourceSession, resultInfo.U(), this.batch.Segments, this.batch.Segments.Fx());
      }
      CommandResult result = new ResultCursor(this.batch);
      return result;
    }
  } // IdInsertPlan
} // namespace ApiScript.Translation
#endregion IdInsertPlan
