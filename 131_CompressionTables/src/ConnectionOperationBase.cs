/*
 * Provides the setup shared by the connection operations. Initialize pulls the _connection and
 * _query rows from language.service and creates the request row with ctxt.hf. It then fills that
 * row through TextValidator.J and ConnectionSettingsCopier, so subclasses must call it before
 * using requestNode, queryNode or context.
 */
namespace Compression.Tables {
    internal class ConnectionOperationBase
    {
        private ResultRow connectionNode = null;
        protected internal ResultRow requestNode = null;
        protected internal IServiceContext context = null;
        protected internal ResultRow queryNode = null;

        protected internal void Initialize(IServiceContext ctxt)
        {
          context = ctxt;
          ILanguageService service = (ILanguageService) ctxt.hk("language.service");
          connectionNode = service.hG("_connection");
          this.queryNode = service.hG("_query");
          requestNode = ctxt.hf();
          TextValidator.J(ctxt.wz(), requestNode, false);
          ConnectionSettingsCopier.CopyConnectionAttributes(ctxt, requestNode);
        }
    }
}
