/*
 * Runs one of two sub-operations chosen by the operationname input and republishes its rows.
 * Execute builds the sub-operation and passes it to u together with base.L and this object as the
 * IResultSink, whose AddRow buffers rows in results. WriteResults then copies each buffered row
 * into a row taken from context.il and calls context.iE once per row. Any other operation name
 * produces no rows.
 */
using System;

namespace App.Errors
{
    internal class ExecuteOperation : BaseOperation, IOperation, IResultSink
    {
        public void Execute(IOperationContext context)
        {
            this.u(context);
            IOperation r = null;
            string text = context.iR("operationname");
            if (text.Equals("amazonDynamoDbListTables"))
            {
                r = new ListTablesCommand();
            }
            else if (text.Equals("amazonDynamoDbCreateTable"))
            {
                r = new CreateTableOperation();
            }
            // An unrecognised operationname returns without touching results, so there is no
            // output and no error.
            if (r == null)
            {
                return;
            }
            // Cleared before each run so rows buffered by an earlier Execute on the same instance
            // are not written again.
            results.Clear();
            u(r, base.L, this);
            this.WriteResults(context);
        }
        private void WriteResults(IOperationContext context)
        {
            int i = 0;
            while (i < results.y())
            {
                RowItem source = (RowItem)results.t(i);
                RowItem row = ((IRowProvider)(object)context.il()).o();
                row.X(source.h());
                context.iE();
                i++;
            }
        }

        public string GetDescription()
        {
            TextBuffer buffer = new TextBuffer();
            buffer.xP("<rsb:info                     desc='Executes a stored procedure.'>");
            buffer.xP("<input name='*'               desc='Inputs may vary for various operations.' />");
            buffer.xP("<output name='tablename'           desc='Displayed table name.' />");
            buffer.xP("<output name='internaltablename'   desc='Internal table name.' />");
            buffer.xP("<output name='basetemplate'        desc='Base template for the table.' />");
            buffer.xP("</rsb:info>");
            string result = buffer.ToString();
            return result;
        }
        public void AddRow(IDataRow recArgs)
        {
            RowItem item = ((IRowProvider)(object)recArgs).o();
            results.Add(item);
        }
        private ObjectList results = new ObjectList();
        public ExecuteOperation()
        {
        }
    }
}
