/*
 * Updates one row through a PutAttributes command. Execute needs the query's table and the ID,
 * fetches column mappings for that table with ColumnMapQuery, and puts each mapping and each input
 * under prefixed keys in RequestProperties before handing them to BH. The ID is kept in itemName
 * so that Complete can pass it back to the context under "ID".
 */
using System;
using System.Web;

namespace AmazonSimpleDbProvider {
    internal class UpdateItemOperation : OperationBase, IOperation, IOperationHost {
        public void Execute(IRequestContext context) {
            string mapKey = "";
            string internalName = "";
            string domain = "";
            Initialize(context);
            if (!StringUtil.Us(context.kZ("rows@next"))) {
                RequestProperties.cl("nexttoken", context.kZ("rows@next"));
            }
            ILanguageService languageService = (ILanguageService)context.lD("language.service");
            ConnectionProperties = languageService.kH("_connection");
            IQueryState query = languageService.kH("_query");
            // The table is checked before the ID, so a request missing both raises the domain
            // error.
            if (StringUtil.Us(query.lQ("table"))) {
                throw DynamoDbMessages.CreateError("SimpleDB Exception", "The Domain must be specified to update a row in Amazon Simple DB.", new object[0]);
            }
            domain = query.lQ("table");
            // A separate state for the column lookup, holding only the table and the connection
            // object.
            IQueryState mapRequest = Context.ki();
            mapRequest.cl("query:table", domain);
            mapRequest.cl("connectionobject", ConnectionProperties.lQ("connectionobject"));
            IQueryState[] columns = Context.Do(new ColumnMapQuery(), mapRequest);
            // Each column yields a key such as "map:Price" with its InternalName as the value. A
            // column is skipped when StringUtil.Us is true for either the key or the InternalName.
            for (int i = 0; i < columns.Length; i++) {
                mapKey = "map:" + columns[i].lQ("ColumnName");
                internalName = columns[i].lQ("InternalName");
                if (!StringUtil.Us(mapKey) && !StringUtil.Us(internalName)) {
                    RequestProperties.cl(mapKey, internalName);
                }
            }
            if (!StringUtil.Us(context.kZ("ID"))) {
                itemName = context.kZ("ID");
            }
            else {
                throw DynamoDbMessages.CreateError("SimpleDB Exception", "The ID must be specified to update a row in Amazon Simple DB.", new object[0]);
            }
            string[] keys = context.nZ().kl();
            // Every input except table and @x-http-method becomes an attrs: entry, so an input
            // price=10 gives "attrs:price" = "10". ID is not excluded, so it also appears as
            // "attrs:ID".
            for (int i = 0; i < keys.Length; i++) {
                string key = keys[i];
                if (!key.Equals("table") && !key.Equals("@x-http-method")) {
                    RequestProperties.cl("attrs:" + key, context.kZ(key));
                }
            }
            RequestProperties.cl("domain", domain);
            RequestProperties.cl("itemname", itemName);
            Parameters.Clear();
            context.BH(new PutAttributes(), RequestProperties, this);
        }

        public string GetInfo() {
            StringBuilderWrapper info = new StringBuilderWrapper();
            info.le("<rsb:info                     desc='Executes a stored procedure.'>");
            info.le("<input name='*'               desc='Inputs may vary for various operations.' />");
            info.le("<output name='result'         desc='Whether or not the row was inserted.' />");
            info.le("</rsb:info>");
            string result = info.ToString();
            return result;
        }

        public void Complete(IQueryState state) {
            Context.Ds("ID", itemName);
            Context.kD();
        }

        /// <summary>
        /// Set by Execute and read by Complete, so the ID travels from the request to its
        /// completion on the same instance.
        /// </summary>
        private string itemName = "";
    }
}
