/*
 * Picks the operation object for a request. It first requires a Url connection property and runs
 * the REST initializer. A statement whose query is a SELECT then gets OracleERPSelectOperation.
 * Everything else is routed by the lower-cased operationname input to schema, connection-test,
 * view, column or stored-procedure operations, and unknown names are rejected.
 */
using System;
using EvdeFen.ODBCStream.Base;
using EvdeFen.ODBCStream.Interface;


internal class OracleERPOperationProvider : Provider
{
    public IOperation GetOperation(ConnectionProperties connectionProperties, QueryStatement statement, OperationContext context)
    {
        // Checked before anything else, so a missing Url fails every request with code 500, a
        // connection test included.
        if (StringUtils.IsNullOrEmpty(connectionProperties.Get("Url")))
        {
            throw new ProviderException("500", "Url is a required connection property.");
        }
        // Runs on every call, before any operation is chosen.
        new RestApiInitializer().Initialize();

        // Only SELECT is handled here. A non-null statement of another type falls through to
        // name-based routing.
        if (statement != null)
        {
            StatementType statementType = context.GetQuery().GetStatementType();
            if (statementType == StatementType.Select)
            {
                return new OracleERPSelectOperation();
            }
        }

        InputParameters input = context.GetInput();
        // A missing name becomes empty and ends in the rejection below. Lower-casing makes
        // matching case-insensitive, so ListSchemas matches listschemas.
        string operationName = StringUtils.Coalesce(input.GetValue("operationname"), "").ToLower();
        // Set before the name is matched, so it happens even for names that are then rejected.
        connectionProperties.SetConstraintTypes(input.GetValue("constraintTypes"), operationName);

        IOperation operation;
        if (operationName.Equals("listschemas"))
        {
            operation = new ListSchemasOperation();
        }
        else if (operationName.Equals("testconnection"))
        {
            operation = new TestConnectionOperation();
        }
        else if (operationName.Equals("listviews"))
        {
            operation = new ListViewsOperation();
        }
        else if (operationName.Equals("listcolumns"))
        {
            operation = new ListColumnsOperation();
        }
        else if (operationName.Equals("generatedistributionsforinvoice")
            || operationName.Equals("applycashadvance")
            || operationName.Equals("submitexpensereport")
            || operationName.Equals("removecashadvance")
            || operationName.Equals("processworkflowaction")
            || operationName.Equals("reversedistributionsforinvoice")
            || operationName.Equals("unapplyprepaymentforaninvoice")
            || operationName.Equals("applyprepaymentforaninvoice")
            || operationName.Equals("calculatetaxforinvoice")
            || operationName.Equals("cancelinvoice")
            || operationName.Equals("cancelinvoiceline")
            || operationName.Equals("validateinvoice"))
        {
            // All these procedure names share one StoredProcedureOperation. The name itself is not
            // passed to it here.
            operation = new StoredProcedureOperation();
        }
        else
        {
            throw new OperationNotSupportedException("Could not execute operation.");
        }
        return operation;
    }
}
