/*
 * Updates one item. Execute first runs QueryTableOperation with this object as sink, collecting
 * the table's column rows in columns. It then hands base.L.dE the UpdateExpression and
 * ConditionExpression from the _query row and the attribute values and names from ckm, each
 * wrapped as JSON member text. Next it adds key_name#, key_valuetype# and key_value# entries for
 * each key column that has a value. Finally it clears columns, runs UpdateItemOperation and calls
 * h.
 */
using System;

namespace App.Errors
{
    internal class UpdateOperation : BaseOperation, IOperation, IResultSink
    {
        public void Execute(IOperationContext context)
        {
            this.u(context);
            ILanguageService languageService = (ILanguageService)context.iM("language.service");
            IDataRow connection = languageService.ii("_connection");
            IDataRow query = languageService.ii("_query");
            this.tableName = base.s(context.iR("table"));
            base.L.dE("query:table", context.iR("table"));
            base.L.dE("connectionobject", connection.xd("connectionobject"));
            this.columns.Clear();
            context.gA(new QueryTableOperation(), base.L, this);
            string updateExpression = query.xd("DynamoDBUpdate");
            if (!JsonHelper.nP(updateExpression))
            {
                // The expression text is placed between double quotes as given, with no
                // JsonHelper.nA call.
                updateExpression = "  \"UpdateExpression\":  \"" + updateExpression + "\"";
                base.L.dE("updateexpression", updateExpression);
            }
            string condition = query.xd("DynamoDBUpdateFilter");
            if (!JsonHelper.nP(condition))
            {
                condition = "  \"ConditionExpression\": \"" + condition + "\"";
                base.L.dE("ConditionExpression", condition);
            }
            string attributeValues = this.ckm.xd("DynamoDBExpressionAttributeValues");
            if (!JsonHelper.nP(attributeValues))
            {
                // Wrapped in braces, so the input must already be comma-separated JSON members.
                attributeValues = "  \"ExpressionAttributeValues\": {  " + attributeValues + "  }";
                base.L.dE("ExpressionAttributeValues", attributeValues);
            }
            string attributeNames = this.ckm.xd("DynamoDBExpressionAttributeNames");
            if (!JsonHelper.nP(attributeNames))
            {
                attributeNames = "  \"ExpressionAttributeNames\": {  " + attributeNames + "  }";
                base.L.dE("ExpressionAttributeNames", attributeNames);
            }
            for (int i = 0; i < this.columns.y(); i++)
            {
                IDataRow column = (IDataRow)this.columns.k(i);
                string internalName = column.xd(TableColumnsOperation.InternalNameKey);
                string internalType = column.xd(TableColumnsOperation.InternalTypeKey);
                bool isKey = JsonHelper.G(column.xd("IsKey"), false);
                string columnName = column.xd("ColumnName");
                // Columns that carry an internal name record name_type against the display name in
                // columnNames, and keep the internal type for the key entries below.
                if (!JsonHelper.nP(internalName))
                {
                    this.columnNames.B(internalName + "_" + internalType, columnName);
                }
                else if (isKey)
                {
                    string dataType = column.xd("SystemDataType").ToLower();
                    if (dataType.Equals("int") || dataType.Equals("integer") || dataType.Equals("double"))
                    {
                        internalType = "N";
                    }
                    else if (dataType.Equals("boolean"))
                    {
                        internalType = "B";
                    }
                    else
                    {
                        internalType = "S";
                    }
                    internalName = columnName;
                }
                // Only key columns whose display name gives a non-null base.L.xd value are added,
                // each as one name, type and value entry in matching order.
                if (base.L.xd(columnName) != null && isKey)
                {
                    base.L.dE("key_name#", internalName);
                    base.L.dE("key_valuetype#", internalType);
                    base.L.dE("key_value#", base.L.xd(columnName));
                }
            }
            base.L.dE("tablename", this.tableName);
            // Cleared because UpdateItemOperation also reports through AddRow, which would
            // otherwise append its rows after the column rows.
            this.columns.Clear();
            this.u(new UpdateItemOperation(), base.L, this);
            this.h();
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
            this.columns.Add(recArgs);
        }
        private ObjectList columns = new ObjectList();
        private ColumnDictionary columnNames = new ColumnDictionary();
        private string tableName = "";
    }
}
