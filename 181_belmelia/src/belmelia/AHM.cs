/*
 * Registers eight table rows in schemaQuery when ez.Xj accepts it, each row being a series of
 * named values passed to gC and closed by mW. L writes every row. O and h are shorthands: both
 * pass null for the expansion URL, and O also passes null for hasChildTables. The "entity",
 * "other:containsReferenceKey" and "other:hasChildTables" keys are the same keys AHB reads from
 * its rows.
 */
namespace belmelia {
    using System.Data.Common;

    internal class AHM : QYF, Yl, zY {

        public void Wf(QQU schemaQuery) { 
            bool miProc = ez.Xj(schemaQuery);
            if (!miProc) {
                return;
            }
            dsq = false;
            // dsu must be set before the first L call, since L reads dsu.Iz and dsu.aC for every
            // row.
            dsu = (er) schemaQuery.Ox("connection");
            L(schemaQuery, "Calendars", "https://graph.microsoft.com/v1.0/me/calendars", "EntitySet", "calendar", null, "calendarGroups/{calendarGroupId}/calendars", "true");
            h(schemaQuery, "CalendarGroups", "https://graph.microsoft.com/v1.0/me/calendarGroups", "EntitySet", "calendarGroup", null, "true");
            O(schemaQuery, "Contacts", "https://graph.microsoft.com/v1.0/me/contacts", "EntitySet", "contact", "false");
            L(schemaQuery, "Events", "https://graph.microsoft.com/v1.0/me/events", "EntitySet", "event", null, "calendars/{calendarId}/events", "true");
            h(schemaQuery, "MailFolders", "https://graph.microsoft.com/v1.0/me/mailFolders", "EntitySet", "mailFolder", ("false"), "true");
            L(schemaQuery, "Messages", "https://graph.microsoft.com/v1.0/me/messages", "EntitySet", "message", ("false"), "mailFolders/{parentFolderId}/messages", "true");
            h(schemaQuery, "Groups", "https://graph.microsoft.com/v1.0/groups", "EntitySet", "group", "false", "true");
            h(schemaQuery, "Users", "https://graph.microsoft.com/v1.0/users", "EntitySet", "user", "false", "true");
        }

        public void L(QQU v, string name, string href, string type, string kind, string supportsOffset, string isExpansion, string hasChildTables) {
            v.gC("TableName", name);
            v.gC("BaseCatalogName", dsu.Iz());
            v.gC("BaseSchemaName", dsu.aC());
            v.gC("other:TableRealName", name);
            v.gC("other:TableHref", href);
            v.gC("other:TableKind", type);
            v.gC("Description", name + " table for Outlook data provider.");
            if (!rH.Le(isExpansion)) {
                v.gC("other:ExpansionUrl", isExpansion);
            }
            if (!rH.Le(supportsOffset)) {
                v.gC("other:SupportsOffset", supportsOffset);
            }
            if (QTA.c(kind, "attachment")) {
                v.gC("other:requiredReferenceId", "true");
            }
            // Message rows carry the pair that AHB.Wf stores in referenceKeys under entity
            // "message".
            if (QTA.c(kind, "message")) {
                v.gC("other:containsReferenceKey", "mailFolder->parentFolderId");
            }
            // Contacts is registered through O, which passes null here.
            if (!rH.Le(hasChildTables)) {
                v.gC("other:hasChildTables", hasChildTables);
            }
            v.gC("TableType", "TABLE");
            v.gC("entity", kind);
            v.mW();
        }

        public void O(QQU v, string name, string href, string type, string kind, string supportsOffset) {
            L(v, name, href, type, kind, supportsOffset, null, null);
        }

        public void h(QQU v, string name, string href, string type, string kind, string supportsOffset, string hasChildTables) {
            L(v, name, href, type, kind, supportsOffset, null, hasChildTables);
        }

        public string WI() {
            string result = ("");
            return result;
        }
    }
}
