/*
 * Publishes each SharePoint list as a table row, but only when the Capabilities.sb check passes
 * for the context. LoadLists sends one REST request for the site's lists, with this instance as
 * the handler, and ProcessListEntry collects every entry that comes back. A loop then binds one
 * table row per collected entry. The callback rewrites each entry's title before storing it, and
 * the loop reads those stored titles afterwards, so the request must run before the loop.
 * UseSimpleNames is kept in a field because the callback, not LoadLists, applies it.
 */
using System.Security.Cryptography;
using System.Linq;
namespace SharePointConnector {
#pragma warning disable 1591
    // Component to read SharePoint lists AS tables.
    internal class ListTablesSchema : SchemaBase, ICommand {
        public void Load(IRequestContext context) {
            if(Capabilities.sb(context)) {
                LoadLists(context);
            }
        }

        /// <summary>
        /// Calls base.y and clears dlj before dlg reaches ConfigureConnection. ConfigureConnection
        /// raises its "URL is required" error based on the url entry dlg holds at that moment,
        /// which is before this method passes its own _api url.
        /// </summary>
        private void LoadLists(IRequestContext context) {
          base.y(context);
          dlj = false;

          // add the headers.
          SharePointAuthHelper.ConfigureConnection(N, context, dlg);
          dlg.bl("url", this.dlh + "_api");
          bool useEntityTypeName = N.OA("UseEntityTypeName", false);
          useSimpleNames = N.OA("UseSimpleNames", false);

          // A new list is created on every load, so entries from an earlier load are not mixed in.
          // ProcessListEntry appends to it while the request below runs.
          listEntries = new ColumnList<PropertyBag>();

          // execute the request.
          dlg.bl("url", this.dlh+ "_api/lists");
          dlg.bl("repeatElementXPath", "/feed/entry/");
          // This instance is passed as the handler, and listEntries is filled only through
          // ProcessListEntry, so the loop below depends on this call finishing first.
          Y.Re(new RestRequestExecutor(), dlg, this);

          foreach(PropertyBag list in listEntries.I()) {
            string tableName = useEntityTypeName ? list.vR("content_properties_entitytypename") : list.vR("content_properties_title");
            // The item URL joins the site root, the entry's link@href and "/Items". For example,
            // root "<site>/" and href "Web/Lists(x)" give "<site>/_api/Web/Lists(x)/Items".
            string href = this.dlh + "_api/"+list.vR("link@href")+"/Items";
            string baseTemplate = list.vR("content_properties_BaseTemplate");

            string entityTypeFullName = list.vR("content_properties_ListItemEntityTypeFullName");
            // Only the entity argument receives the copy passed through PJ when the PP check on
            // "SP.Data." passes. The fullentityname argument still gets the unmodified
            // ListItemEntityTypeFullName.
            if(ODataHelper.PP(entityTypeFullName, "SP.Data.", true)) {
              // remove SP.Data from the entity name
              entityTypeFullName = ODataHelper.PJ(entityTypeFullName, "SP.Data.", "");
            }

            bind(context, tableName, href, "EntitySet", entityTypeFullName,
              list.vR("content_properties_ListItemEntityTypeFullName"), list.vR("content_properties_EntityTypeName"),
              list.vR("content_properties_ItemCount"), list.vR("content_properties_BaseType"), baseTemplate);
          }
        }

        public override void ProcessListEntry(PropertyBag entry) {

          // The title is rewritten in place with hi or hB, chosen by UseSimpleNames, so LoadLists
          // later reads the converted title as the table name.
          string value = useSimpleNames ? ODataHelper.hi(entry.vR("content_properties_title")) : ODataHelper.hB(entry.vR("content_properties_title"));
          entry.bl("content_properties_title", value);
          listEntries.Add(entry);

        }
        /// <summary>
        /// Passes fourteen name/value pairs to context.bA and calls context.hs only after all of
        /// them. other:islist is always "true"; SharePointQueryBuilder.ApplyDefaults checks that
        /// same key to choose ExpandAll.
        /// </summary>
        private void bind(IRequestContext context, string tableName, string href, string kind, string entityName, string fullEntityName, string entitytypename, string itemcount, string baseType, string baseTemplate) {
          context.bA("BaseCatalogName", N.Rz());
          context.bA("BaseSchemaName", N.wA());
          context.bA("TableName", tableName);
          context.bA("TableType", "TABLE");
          context.bA("other:TableRealName", tableName);
          context.bA("other:TableHref", href);
          context.bA("other:TableKind", kind);
          context.bA("entity", entityName);
          context.bA("fullentityname", fullEntityName);
          context.bA("other:entitytypename", entitytypename);
          context.bA("other:itemcount", itemcount);
          context.bA("other:islist", "true");
          context.bA("other:baseType", baseType);
          context.bA("other:baseTemplate", baseTemplate);
          context.hs();
        }
        public string GetAlias() {
            string alias = "";
            return alias;
        }

        ColumnList<PropertyBag> listEntries;
        bool useSimpleNames = false;
    }
}
