/*
 * Runs a JSON find command whose source path is built by joining all of the command's fields with
 * PeriodsSeparator. The columns come from a NamedIndexResolver, and a ProjectionCursorFactory maps
 * documents found under the table's Path to those columns. The result is a DocumentCursor. The
 * base receives a null request and a null parameter list, so command alone drives the query.
 */
#region LookupPlan
namespace ApiScript.Translation
{
  internal sealed class LookupPlan: QueryPlanBase {
    private readonly ParsedCommand command;
    // コンストラクタ
    public LookupPlan(DatabaseSession session, MongoConnection mongoConnection, ParsedCommand command)
              : base(session, mongoConnection, null, null) {
      this.command = command;
    }
    // 公開されているメンバ/メソッド
    protected internal override CommandResult BuildResult() {
      commandBuilder = new JsonFindCommand(connection, settings, this.commandSession, command);
      CollectionSchemaBase schema = new NamedIndexResolver(this.commandSession, connection.CZ(), command);
      ColumnDefinition[] columns = schema.ReadResultColumns(collectionName, command);
      // All fields are joined, e.g. fields a and b with separator "." give a.b; the parsed table
      // supplies the request's Name and the factory's Path.
      QueryShape source = PlanHelpers.JoinWithSeparator(command.GetFields(), settings.PeriodsSeparator);
      TableReference table = TableReference.Parse(source);
      FindRequest2 findRequest = new FindRequest2(collectionName, table.Name, settings.SlaveOk);
      // The projection document selects each column by its U() name from the joined source.
      ColumnPairs pairs = ColumnPairs.Create(PlanHelpers.ToProjectionDocument(columns, source), settings);
      pipelineSource = new ProjectionCursorFactory(settings, table.Path, pairs.ForeignColumns, pairs.LocalColumns);
      findRequest.Query = commandBuilder.GetRequestBytes();
      findRequest.Sort = commandBuilder.GetResponseBytes();
      CommandResult result = new DocumentCursor(columns, new CursorFetcher(this.commandSession, findRequest, pipelineSource), settings);
      return result;
    }
  }   // LookupPlan
} // namespace ApiScript.Translation
#endregion LookupPlan
