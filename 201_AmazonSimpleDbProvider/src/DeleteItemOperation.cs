/*
 * Deletes one row by handing a DeleteItem command to the context. Execute fills RequestProperties,
 * requires an ID, takes the domain from the query's table and passes itself to BH as host.
 * Complete later calls the context's kD.
 */
using System;
using System.Web;

namespace AmazonSimpleDbProvider {
    internal class DeleteItemOperation : OperationBase, IOperation, IOperationHost {
        public void Execute(IRequestContext context) {
            Initialize(context);
            // A rows@next value, when present, is forwarded under nexttoken.
            if (!StringUtil.Us(context.kZ("rows@next"))) {
                RequestProperties.cl("nexttoken", context.kZ("rows@next"));
            }
            ILanguageService languageService = (ILanguageService)context.lD("language.service");
            IQueryState query = languageService.kH("_query");
            // The ID is required; without it an error is thrown before any command is handed to
            // BH.
            if (!StringUtil.Us(context.kZ("ID"))) {
                RequestProperties.cl("itemname", context.kZ("ID"));
            }
            else {
                throw DynamoDbMessages.CreateError("SimpleDB Exception", "The ID must be specified to delete a row in Amazon Simple DB.", new object[0]);
            }
            // The domain comes from the query state's table, not from the request inputs.
            RequestProperties.cl("domain", query.lQ("table"));
            Parameters.Clear();
            context.BH(new DeleteItem(), RequestProperties, this);
        }

        public string GetInfo() {
            StringBuilderWrapper info = new StringBuilderWrapper();
            info.le("<rsb:info                     desc='Executes a stored procedure.'>");
            info.le("<input name='*'               desc='Inputs may vary for various operations.' />");
            info.le("<output name='result'         desc='Whether or not teh table was deleted.' />");
            info.le("</rsb:info>");
            string result = info.ToString();
            return result;
        }

        public void Complete(IQueryState state) {
            Context.kD();
        }
    }
}
