/*
 * Holds the inputs of one query run and the collection it targets, and subclasses implement
 * BuildResult. The constructor reads settings from commandSession, so commandSession must not be
 * null. It resolves collectionName from the request's RF() shape through
 * SharedHelpers.ResolveName, and falls back to the configured Database when there is no request or
 * no shape.
 */
namespace ApiScript.Translation {
   internal abstract class QueryPlanBase {
         protected internal readonly DatabaseSession connection;
         protected internal readonly MongoConnection commandSession;
         protected internal readonly FindRequest requestMessage;
         protected internal readonly ParameterList requestOptions;
         protected internal readonly ConnectionSettings settings;
         protected internal readonly string collectionName;
         protected internal readonly QueryShape sourceSession;
         /// <summary>
         /// The fields below are left unset by the constructor, and a subclass or WithBuilder fills
         /// them.
         /// </summary>
         protected internal CollectionSchemaBase resultBuilder;
         protected internal FindRequest2 cursorHandle;
         protected internal OperationBase commandBuilder;
         protected internal CursorFactory pipelineSource;
         protected internal abstract CommandResult BuildResult();
         protected internal QueryPlanBase(DatabaseSession connection, MongoConnection commandSession, FindRequest requestMessage, ParameterList requestOptions) {
               this.connection = connection;
               this.commandSession = commandSession;
               this.requestMessage = requestMessage;
               this.requestOptions = requestOptions;
               settings = this.commandSession.GetSettings();
               sourceSession = this.requestMessage != null ? this.requestMessage.RF() : null;
               if (sourceSession != null) {
                     collectionName = SharedHelpers.ResolveName(sourceSession, settings);
               } else {
                     collectionName = settings.Database;
               }
         }
         /// <summary>
         /// Returns this so the call can be chained before BuildResult, though
         /// AggregateQueryPlan.BuildResult assigns resultBuilder itself.
         /// </summary>
         public QueryPlanBase WithBuilder(CollectionSchemaBase builder) {
               resultBuilder = builder;
               return this;
         }
   }
}
