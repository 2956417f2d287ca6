/*
 * Exposes two fixed views, Lists and SubSites, pointing at the site's web/Lists and web/webs
 * endpoints, when the Capabilities.sD check passes. Unlike ListTablesSchema it runs no executor:
 * it configures the connection and then binds both rows directly with TableType VIEW.
 */
using System.Security.Cryptography;
namespace SharePointConnector {
#pragma warning disable 1591
    internal class WebViewsSchema : ViewSchemaBase, ICommand {
        public void Load(IRequestContext context) {
          if(Capabilities.sD(context)) {
            LoadViews(context);
          }
        }

        private void LoadViews(IRequestContext context) {
          base.y(context);
          // add the headers.
          SharePointAuthHelper.ConfigureConnection(N, context, dlg);
          dlg.bl("url", this.dlh + "_api");

          bind(context, "Lists", this.dlh + "_api/web/Lists", "EntitySet", "Lists");
          bind(context, "SubSites", this.dlh + "_api/web/webs", "EntitySet", "Webs");
        }

        private void bind(IRequestContext context, string tableName, string href, string kind, string entityName) {
          context.bA("BaseCatalogName", N.Rz());
          context.bA("BaseSchemaName", N.wA());
          context.bA("TableName", tableName);
          context.bA("TableType", "VIEW");
          context.bA("other:TableRealName", tableName);
          context.bA("other:TableHref", href);
          context.bA("other:TableKind", kind);
          context.bA("entity", entityName);
          context.hs();
        }

        public string GetAlias() {
            string alias = null;
            return alias;
        }

    }
}
