/*
 * Runs a JSON find command against a source named by the command's first field. Servers at
 * Version5_1 or later get a find command; older servers go through a legacy cursor. A command with
 * a cursor yields a single DOCUMENT column carrying whole documents; otherwise the columns come
 * from a NamedIndexResolver. BuildFromCommand maps each column to a FieldPathNode and uses $ROOT
 * for whole documents.
 */
using System;
#region NestedSourcePlan
namespace ApiScript.Translation
{
  internal sealed class NestedSourcePlan: QueryPlanBase {
    private readonly ParsedCommand command;
    // コンストラクタ
    public NestedSourcePlan(DatabaseSession session, MongoConnection mongoConnection, ParsedCommand command)
              : base(session, mongoConnection, null, null) {
      this.command = command;
    }
    // 公開されているメンバ/メソッド
    protected internal override CommandResult BuildResult() {
      commandBuilder = new JsonFindCommand(connection, settings, this.commandSession, command);
      CollectionSchemaBase schema = new NamedIndexResolver(this.commandSession, connection.CZ(), command);
      // Only the first field names the source, unlike LookupPlan, which joins all of them.
      string sourceName = command.GetFields().xp(0);
      QueryShape source = QueryShape.j(sourceName).d();
      ColumnDefinition[] columns = null;
      if (((FindCommand)command).HasCursor()) {
        // The single column has index -1 and type code 16, and is named and labelled DOCUMENT.
        columns = new ColumnDefinition[]{new ColumnDefinition2(-1, null, null, null, null, "DOCUMENT", "DOCUMENT", 16, 0, 2000, 0, 0, false, false, false, true, true, false, false, null, null, null), };
      } else {
        columns = schema.ReadResultColumns(collectionName, command);
      }
      // Only the minimum server version selects the command path here; UseFindApi is not
      // consulted.
      if (settings.MinServerVersion.CompareTo(ServerVersion.Version5_1) >= 0) {
        return BuildFromCommand(source, columns);
      } else {
        if (((FindCommand)command).HasCursor()) {
          pipelineSource = new SimpleCursorFactory(settings);
        } else {
          FindRequest projection = PlanHelpers.ToProjectionDocument(columns, source);
          // The projection's paths are split on the literal ".", not on PeriodsSeparator.
          pipelineSource = new PooledCursorFactory(settings, FieldPathNode.BuildFromFields(projection.RW(), "."[0]));
        }
        this.cursorHandle = new FindRequest2(collectionName, source.E(), settings.SlaveOk);
        this.cursorHandle.Query = commandBuilder.GetRequestBytes();
        this.cursorHandle.Sort = commandBuilder.GetResponseBytes();
        CommandResult result = new DocumentCursor(columns, new CursorFetcher(this.commandSession, this.cursorHandle, pipelineSource), settings);
        return result;
      }
    }
    private CommandResult BuildFromCommand(QueryShape source, ColumnDefinition[] columns) {
      FieldPathNode[] paths = new FieldPathNode[columns.Length];
      for (int index = 0; index < columns.Length; index++) {
        ColumnDefinition column = columns[index];
        FieldPathNode node = null;
        // With a cursor every node is $ROOT; since there is one DOCUMENT column, that node sits at
        // index 0.
        if (((FindCommand)command).HasCursor()) {
          node = new FieldPathNode();
          node.name = "$ROOT";
        } else {
          string[] names = new string[]{column.U(), };
          string[] aliases = new string[]{column.U(), };
          // Each column's U() name serves as both the name and the alias of its node.
          node = FieldPathNode.ParseNodes(names, aliases, ",", settings.PeriodsSeparator[0]);
        }
        node.index = index;
        paths[index] = node;
      }
      // The query goes to the source's E() namespace and carries both the request bytes and the
      // response bytes.
      CommandResult result = new OffsetCursor(columns, new ResultEnumerator(new CursorReplyReader(this.commandSession, new CommandClient(this.commandSession).SendQueryBytes(collectionName, source.E(), 0, -1, commandBuilder.GetRequestBytes(), commandBuilder.GetResponseBytes())), paths), 0, settings);
      return result;
    }
  }   // NestedSourcePlan
} // namespace ApiScript.Translation
#endregion NestedSourcePlan
