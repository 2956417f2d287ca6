/*
 * Runs a find query either as a find command or through a legacy cursor. BuildResult takes the
 * command path when UseFindApi is set or the minimum server version is at least Version5_1, and
 * takes the cursor path otherwise. Both paths fill the inherited commandBuilder and resultBuilder,
 * and use resultBuilder to derive the result columns from the request. The cursor path also sets
 * cursorHandle and pipelineSource. The command path instead builds one FieldPathNode per selected
 * field, so that reply documents can be mapped back to columns.
 */
using System;
#region ConditionalPlan
namespace ApiScript.Translation
{
  internal sealed class ConditionalPlan: QueryPlanBase {
    // コンストラクタ
    public ConditionalPlan(DatabaseSession session, MongoConnection mongoConnection, FindRequest request)
              : base(session, mongoConnection, request, null) {
    }
    // 公開されているメンバ/メソッド
    protected internal override CommandResult BuildResult() {
      // A CompareTo result of 0 or more means the configured minimum version is Version5_1 or
      // later.
      if (settings.UseFindApi || settings.MinServerVersion.CompareTo(ServerVersion.Version5_1) >= 0) {
        return BuildFromCommand();
      } else {
        return BuildFromCursor();
      }
    }
    private CommandResult BuildFromCommand() {
      commandBuilder = new FindOperation(connection, settings);
      // A fresh QueryState is filled from the request's RF(), an empty DocumentList passed to FY,
      // and RR(); the request's own field list is not copied into it.
      QueryState query = new QueryState((CommandContext)null);
      query.WS(this.requestMessage.RF());
      query.FY(new DocumentList<Document>());
      query.FZ(this.requestMessage.RR());
      // The limit is read from t(), as BuildFromCursor does; -1 means no limit.
      int limit = ((ElementContainer)this.requestMessage).t();
      if (limit != -1) {
        // The limit is sent as a literal with the limit's text, e.g. a limit of 10 becomes the
        // string "10".
        query.t(new LiteralExpression(new TypedValue(ValueKind.ENT_CHAR, limit.ToString())));
      }
      ((ElementContainer)query).c(((QueryState)this.requestMessage).i());
      commandBuilder.ApplyContext(query);
      resultBuilder = new DirectSchemaGenerator(connection, this.commandSession, connection.CZ());
      ColumnDefinition[] columns = resultBuilder.ReadResultColumns(collectionName, this.requestMessage);
      FieldPathNode[] paths = BuildFieldPaths(this.requestMessage, settings);
      // The request bytes are sent to ProtocolConstants.CommandCollection, and the reply is read
      // through CursorReplyReader. The paths map each reply document to columns, and the result is
      // wrapped in an OffsetCursor starting at 0.
      CommandResult result = new OffsetCursor(columns, new ResultEnumerator(new CursorReplyReader(this.commandSession, new CommandClient(this.commandSession).SendQuery(collectionName, ProtocolConstants.CommandCollection, 0, -1, commandBuilder.GetRequestBytes())), paths), 0, settings);
      return result;
    }
    private CommandResult BuildFromCursor() {
      ElementContainer request = (ElementContainer)this.requestMessage;
      // errors gathers any serialization problems from FindCommandBase; it is checked only after
      // the request bytes have been produced.
      PathBuilder errors = new PathBuilder();
      commandBuilder = new FindCommandBase(connection, settings, errors);
      this.cursorHandle = new FindRequest2(collectionName, sourceSession.E(), settings.SlaveOk, settings.NoCursorTimeout);
      // -1 marks an unset limit or skip, and only other values are copied onto the cursor handle.
      if (request.t() != -1) {
        this.cursorHandle.LimitValue = request.t();
      }
      if (request.o() != -1) {
        this.cursorHandle.SkipCount = request.o();
      }
      resultBuilder = new DirectSchemaGenerator(connection, this.commandSession, connection.CZ());
      DocumentColumnMap columnMap = DocumentColumnMap.Create(request, settings);
      // Exactly one selected field uses SimpleCursorFactory. Any other count, including zero, uses
      // ArrayCursorFactory with the column map's columns.
      if (1 == request.RW().j()) {
        pipelineSource = new SimpleCursorFactory(settings);
      } else {
        pipelineSource = new ArrayCursorFactory(settings, columnMap.Columns);
      }
      ColumnDefinition[] columns = resultBuilder.ReadResultColumns(collectionName, this.requestMessage);
      // A limit of 0 returns an empty cursor with the derived columns before any request bytes are
      // built or sent.
      if (request.t() == 0) {
        return new EmptyCursor(columns);
      }
      // ApplyContext must run before GetRequestBytes and GetResponseBytes, whose results become
      // the cursor's Query and Sort.
      commandBuilder.ApplyContext(this.requestMessage);
      this.cursorHandle.Query = commandBuilder.GetRequestBytes();
      this.cursorHandle.Sort = commandBuilder.GetResponseBytes();
      if (errors.c() > 0) {
        throw ErrorMessages.CreateException(null, "Failed to write bson, {0}", new object[]{errors.ToString(), });
      }
      // false is passed as the fetcher's last argument on this path.
      return new LiveCursor(columns, new CursorFetcher(this.commandSession, this.cursorHandle, pipelineSource, false), settings);
    }
    private FieldPathNode[] BuildFieldPaths(FindRequest request, ConnectionSettings connectionSettings) {
      DocumentList<Document> fields = request.RW();
      FieldPathNode[] paths = new FieldPathNode[fields.j()];
      for (int index = 0; index < fields.j(); index++) {
        FieldPathNode node = null;
        Document field = fields.c(index);
        // A DOCUMENT aggregate maps the whole document: its node is named $ROOT, and its outputKey
        // comes from the field's n().
        if ((field is GroupExpression) && (StringHelper.SY("DOCUMENT", field.K()))) {
          node = new FieldPathNode();
          node.name = "$ROOT";
          node.index = index;
          node.outputKey = field.n();
        } else {
          string[] names = new string[]{field.K(), };
          string[] aliases = new string[]{field.n(), };
          // Other fields are parsed from their K() and n() values, using only the first character
          // of PeriodsSeparator as the path separator.
          node = FieldPathNode.ParseNodes(names, aliases, ",", connectionSettings.PeriodsSeparator[0]);
          node.index = index;
        }
        paths[index] = node;
      }
      return paths;
    }
  }   // ConditionalPlan
} // namespace ApiScript.Translation
#endregion ConditionalPlan
