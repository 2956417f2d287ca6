/*
 * Handles local view DDL. When pass-through is on and the local-view DDL flag is not allowed, it
 * always throws an error naming the operation it detected. Otherwise it executes the statement
 * through a handle from the command factory.
 */
namespace DataProvider
{
    internal sealed class UpdateViewStatement : DataStatement
    {
        protected internal override void ValidatePassThrough()
        {
            base.ValidatePassThrough();
            string operation;
            bool allowed = !this.AllowPassThrough || Database.IsAllowed(ScriptingOptions.LocalViewDdlFlag);
            if (!allowed)
            {
                // The operation name only shapes the error message. AsOrderBy gives CREATE LOCAL
                // VIEW, AsFunction gives ALTER LOCAL VIEW, and AsWindow on an object of type LOCAL
                // VIEW gives DROP LOCAL VIEW; anything else stays "Unknown".
                operation = "Unknown";
                allowed = Query.AsOrderBy() == null;
                if (!allowed)
                {
                    operation = "CREATE LOCAL VIEW";
                }
                else
                {
                    allowed = Query.AsFunction() == null;
                    if (!allowed)
                    {
                        operation = "ALTER LOCAL VIEW";
                    }
                    else
                    {
                        allowed = Query.AsWindow() == null;
                        if (!allowed)
                        {
                            TableRequest request = Query.AsWindow();
                            allowed = !StringUtil.EqualsIgnoreCase(request.GetObjectType(), "LOCAL VIEW");
                            if (!allowed)
                            {
                                operation = "DROP LOCAL VIEW";
                            }
                        }
                    }
                }
                // Reached in every denied case, whatever operation was detected.
                string message = "The provider does not allow the \"{0}\" operation.";
                object[] args = new object[1] { operation };
                throw ErrorFactory5.Create("UpdateViewStatement", message, args);
            }
        }

        protected internal override ResultSet BuildResult()
        {
            NamedItem item = new NamedItem(Query, Options, null, null);
            IStatementBuilder builder = this.GetCommandFactory();
            // The handle comes straight from CreateTableHandle and is kept in PreparedCommand.
            PreparedCommand = builder.CreateTableHandle(item);
            ResultSet result = builder.CreateTable(PreparedCommand, Parameters2, ExecutionMode2);
            return result;
        }
    }
}
