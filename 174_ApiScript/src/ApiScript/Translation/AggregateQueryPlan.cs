/*
 * Runs a SQL statement as an aggregate command and wraps the reply as a result. BuildResult builds
 * the command with AggregateCommandWriter and gets the result columns from SchemaQueryBuilder. It
 * turns each selected field into a path node that carries its position. It then sends the command,
 * so the reply stream feeds a ResultEnumerator inside an OffsetCursor.
 */
namespace ApiScript.Translation {
   internal sealed class AggregateQueryPlan : QueryPlanBase {
         public AggregateQueryPlan(DatabaseSession connection, MongoConnection commandSession, FindRequest requestMessage, ParameterList requestOptions) : base(connection, commandSession, requestMessage, requestOptions) {
         }
         protected internal override CommandResult BuildResult() {
               this.cursorHandle = new FindRequest2(collectionName, ProtocolConstants.CommandCollection, false);
               AggregateCommandWriter writer = new AggregateCommandWriter(connection, settings, new PathBuilder());
               writer.ApplyContext(this.requestMessage);
               this.cursorHandle.Query = writer.GetRequestBytes();
               resultBuilder = new SchemaQueryBuilder(this.commandSession, connection.CZ());
               ColumnDefinition[] columns = resultBuilder.ReadResultColumns(collectionName, this.requestMessage);
               // One path node is made per entry of requestMessage.RW(), and each node's index
               // keeps that entry's position.
               FieldPathNode[] fields = new FieldPathNode[this.requestMessage.RW().j()];
               for (int index = 0; index < this.requestMessage.RW().j(); index++) {
                     Document field = this.requestMessage.RW().c(index);
                     string[] keys = new string[] { field.K() };
                     string[] names = new string[] { field.n() };
                     // The key and alias are parsed as single-element lists, with the first
                     // character of the configured PeriodsSeparator as the path separator.
                     FieldPathNode node = FieldPathNode.ParseNodes(keys, names, ",", settings.PeriodsSeparator[0]);
                     node.index = index;
                     fields[index] = node;
               }
               // SendQuery targets the command collection under collectionName. Its reply stream
               // is wrapped by QueryCursorFactory and read by ResultEnumerator with the path
               // nodes, and the OffsetCursor starts at offset 0.
               CommandResult result = new OffsetCursor(columns, new ResultEnumerator(new QueryCursorFactory(this.commandSession, new CommandClient(this.commandSession).SendQuery(collectionName, ProtocolConstants.CommandCollection, 0, -1, writer.GetRequestBytes())), fields), 0, settings);
               return result;
         }
   }
}
