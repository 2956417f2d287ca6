/*
 * Runs a projected find against a table found from the session and returns columns resolved for
 * either an array source or a plain source. BuildResult keeps any resultBuilder already set or
 * picks one by table.IsArrayObject(), and returns an empty cursor for a limit of 0. Otherwise it
 * sends a find command when UseFindApi is set or the server is Version5_1 or later. If neither
 * holds, it opens a legacy cursor with the limit, the skip and a ProjectionCursorFactory.
 */
using System;
#region ScalarQueryPlan
namespace ApiScript.Translation
{
  internal sealed class ScalarQueryPlan: QueryPlanBase {
    // コンストラクタ
    public ScalarQueryPlan(DatabaseSession session,
           MongoConnection mongoConnection,
           FindRequest request,
           ParameterList parameters) : base(session, mongoConnection, request, parameters) {
    }
    // 公開されているメンバ/メソッド
    protected internal override CommandResult BuildResult() {
      ElementContainer request = (ElementContainer)this.requestMessage;
      TableReference table = TableReference.Find(sourceSession, connection);
      commandBuilder = new ProjectedFindCommand(connection, settings, table);
      // resultBuilder is created only when none is set, so a builder already on the plan is kept.
      if (null == resultBuilder) {
        if (table.IsArrayObject()) {
          resultBuilder = new ColumnSchemaProvider(this.commandSession, connection.CZ());
        } else {
          resultBuilder = new ProjectionResolver(this.commandSession, connection.CZ());
        }
      }
      ColumnDefinition[] columns = resultBuilder.ReadResultColumns(collectionName, this.requestMessage);
      // A limit of 0 returns an empty cursor before any request is built or sent.
      if (request.t() == 0) {
        return new EmptyCursor(columns);
      }
      // pairs is built before the branch because both the command path and the cursor path map
      // their rows through it.
      ColumnPairs pairs = ColumnPairs.Create(this.requestMessage, settings);
      this.cursorHandle = new FindRequest2(collectionName, table.Name, settings.SlaveOk);
      if (settings.UseFindApi || settings.MinServerVersion.CompareTo(ServerVersion.Version5_1) >= 0) {
        return BuildFromCommand(table, pairs, columns);
      }
      // -1 marks an unset limit or skip, and only other values are copied onto the cursor handle.
      if (request.t() != -1) {
        this.cursorHandle.LimitValue = request.t();
      }
      if (request.o() != -1) {
        this.cursorHandle.SkipCount = request.o();
      }
      pipelineSource = new ProjectionCursorFactory(settings, table, pairs.ForeignColumns, pairs.LocalColumns);
      // ApplyContext runs before the request and response bytes are read.
      commandBuilder.ApplyContext(this.requestMessage);
      this.cursorHandle.Query = commandBuilder.GetRequestBytes();
      this.cursorHandle.Sort = commandBuilder.GetResponseBytes();
      CommandResult result = new DocumentCursor(columns, new CursorFetcher(this.commandSession, this.cursorHandle, pipelineSource), settings);
      return result;
    }
    private CommandResult BuildFromCommand(TableReference table, ColumnPairs pairs, ColumnDefinition[] columns) {
      // A ProjectedFindOperation replaces the ProjectedFindCommand assigned in BuildResult.
      commandBuilder = new ProjectedFindOperation(connection, settings, table);
      commandBuilder.ApplyContext(this.requestMessage);
      // Reply documents are mapped through the local and foreign column pairs under table.Path,
      // starting at offset 0.
      CommandResult result = new OffsetCursor(columns, new ResultEnumerator(new CursorReplyReader(this.commandSession, new CommandClient(this.commandSession).SendQueryBytes(collectionName, ProtocolConstants.CommandCollection, 0, -1, commandBuilder.GetRequestBytes(), commandBuilder.GetResponseBytes())), pairs.LocalColumns, table.Path, pairs.ForeignColumns), 0, settings);
      return result;
    }
  }   // ScalarQueryPlan
} // namespace ApiScript.Translation
#endregion ScalarQueryPlan
