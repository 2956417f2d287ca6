/*
 * Runs one entity request: it prepares the shared state from the execution context, makes sure
 * security values are current for the connection type resolved from the version, and records the
 * lower-cased or configured table name as the entity set before passing the response attributes on
 * with a collection reader.
 */
namespace CrmConnector
{
    internal class CrmEntityRequest : CrmRequestBase, IConnectorOperation
    {
        public string GetDefaultValue()
        {
            string value = "";
            return value;
        }

        public void Execute(IExecutionContext context)
        {
            this.Initialize(context);
            ConnectionType connectionType = ConnectionType.ForConnectionType(this.CrmVersion);
            this.ExecuteRequest(connectionType);
            this.ResponseAttributes.SetAttr("entityset", this.ToTableName(context.yJ("table")));
            this.ExecutionContext.vE(connectionType.CreateCollectionReader(), this.ResponseAttributes);
        }
    }
}
