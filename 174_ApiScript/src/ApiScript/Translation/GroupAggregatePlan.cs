/*
 * Runs a grouping query as an aggregate command and returns rows through either a command cursor
 * or a legacy result array. BuildResult rewrites the selected fields as column references to
 * derive ColumnPairs and serializes the AggregateCommand. It builds the columns with
 * AggregateFieldBuilder and chooses the reader by server version. When the source reports DI() of
 * 0, the request uses aggregate operators, and pC() is empty, a single row is returned instead of
 * the source.
 */
using System;
#region GroupAggregatePlan
namespace ApiScript.Translation
{
  internal sealed class GroupAggregatePlan: QueryPlanBase {
    // コンストラクタ
    public GroupAggregatePlan(DatabaseSession session,
           MongoConnection mongoConnection,
           FindRequest request,
           ParameterList parameters) : base(session, mongoConnection, request, parameters) {
    }
    // 公開されているメンバ/メソッド
    protected internal override CommandResult BuildResult() {
      PathBuilder errors = new PathBuilder();
      commandBuilder = new AggregateCommand(connection, settings, errors);
      this.cursorHandle = new FindRequest2(collectionName, ProtocolConstants.CommandCollection, settings.SlaveOk);
      this.cursorHandle.LimitValue = -1;
      int versionFlag;
      // Servers below Version3_5 read the rows from the command's result array; 3.5 and later go
      // through a command cursor.
      if (settings.MinServerVersion.CompareTo(ServerVersion.Version3_5) < 0) {
        versionFlag = 0;
      } else {
        versionFlag = 1;
      }
      bool useCommandCursor = (versionFlag != 0);
      QueryState query = new QueryState((CommandContext)null);
      DocumentList<Document> projectedFields = new DocumentList<Document>();
      ElementEnumerator<Document> enumerator = this.requestMessage.RW().P();
      try {
        while(enumerator.MoveNext()) {
          Document field = enumerator.Current;
          Document projected;
          // Fields for which j() is true are referenced by their n() value. Others are parsed with
          // n() before K() and flattened into a single name by BuildPath with "_".
          if (field.j()) {
            projected = new ColumnReference(field.n());
          } else {
            string[] aliases = new string[]{field.n(), };
            string[] names = new string[]{field.K(), };
            FieldPathNode path = FieldPathNode.ParseNodes(aliases, names, ",", settings.PeriodsSeparator[0]);
            projected = new ColumnReference(FieldPathNode.BuildPath(path, "_"));
          }
          projectedFields.Add(projected);
        }
      }
      finally {
        // The enumerator is disposed in finally, so it is released even when building a reference
        // throws.
        if (enumerator != null) {
          enumerator.Dispose();
        }
      }
      query.FY(projectedFields);
      query.WS(this.requestMessage.RF());
      // pairs comes from the rewritten query, not from the request, so its columns use the
      // flattened names built above.
      ColumnPairs pairs = ColumnPairs.Create(query, settings);
      commandBuilder.ApplyContext(this.requestMessage);
      this.cursorHandle.Query = commandBuilder.GetRequestBytes();
      this.cursorHandle.Sort = commandBuilder.GetResponseBytes();
      // Serialization errors are reported only after both byte arrays are produced.
      if (errors.c() > 0) {
        throw ErrorMessages.CreateException(null, "Failed to write bson, {0}", new object[]{errors.ToString(), });
      }
      CommandResult result;
      ColumnDefinition[] columns = new AggregateFieldBuilder(this.commandSession, connection, collectionName).ReadResultColumns(collectionName, this.requestMessage);
      // A limit of 0 returns an empty cursor after the command bytes are built but before anything
      // is sent.
      if (0 == ((ElementContainer)this.requestMessage).t()) {
        return new EmptyCursor(columns);
      }
      ResultEnumeratorBase source = null;
      if (useCommandCursor) {
        source = new CommandClient(this.commandSession).OpenRawCursor(collectionName, commandBuilder, pairs.ForeignColumns);
      } else {
        // The legacy path reads the array at CommandCollection plus ".result" in the reply.
        string resultPath = ProtocolConstants.CommandCollection + ".result";
        TableReference table = TableReference.Parse(QueryShape.j(resultPath).d());
        source = new CursorFetcher(this.commandSession, this.cursorHandle, new ProjectionCursorFactory(settings, table.Path, pairs.ForeignColumns, pairs.LocalColumns));
      }
      // All three conditions must hold to produce the single row from HkE.o(), e.g. a request
      // using an aggregate operator with an empty pC() whose source reports DI() of 0. If any one
      // fails, the source is returned.
      if ((source.DI() == 0) && (SharedHelpers.ContainsAnyName((ElementContainer)this.requestMessage, SharedHelpers.AggregateOperators)) && (((ElementContainer)this.requestMessage).pC().j() == 0)) {
        ResultBatch batch = new ResultBatch(columns);
        batch.Segments.Add(HkE.o());
        result = new ResultCursor(batch);
      } else {
        if (useCommandCursor) {
          // The command cursor is read through an OffsetCursor starting at 0, and the legacy array
          // through a DocumentCursor.
          result = new OffsetCursor(columns, source, 0, settings);
        } else {
          result = new DocumentCursor(columns, source, settings);
        }
      }
      return result;
    }
  }   // GroupAggregatePlan
} // namespace ApiScript.Translation
#endregion GroupAggregatePlan
