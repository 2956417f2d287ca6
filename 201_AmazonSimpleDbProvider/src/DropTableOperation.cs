/*
 * Sends a DeleteDomain command through the context's BH with itself as host, after Initialize has
 * filled RequestProperties. The domain key is copied from RequestProperties' own table value.
 * GetInfo returns a fixed XML description, and Complete calls the context's kD.
 */
using System.Web;

namespace AmazonSimpleDbProvider {
    internal class DropTableOperation : OperationBase, IOperation, IOperationHost {
        public void Execute(IRequestContext context) {
            Initialize(context);
            ILanguageService languageService = (ILanguageService)context.lD("language.service");
            IQueryState query = languageService.kH("_query");
            // domain is set only when table is present; otherwise this code adds no domain before
            // the command runs.
            if (!StringUtil.Us(RequestProperties.lQ("table"))) {
                RequestProperties.cl("domain", RequestProperties.lQ("table"));
            }
            Parameters.Clear();
            context.BH(new DeleteDomain(), RequestProperties, this);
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
