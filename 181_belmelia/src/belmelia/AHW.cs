/*
 * Registers four view rows in schemaQuery when ez.XS accepts it, in the way AHM registers tables
 * but with TableType "VIEW". N writes every row. The two attachment views put two comma-separated
 * URLs in one href and use entity "attachment", which AHB.SE tests against "Attachment" to add a
 * userId column.
 */
namespace belmelia {
    using System.Data.Common;

    internal class AHW : QYY, Yl {

        public void Wf(QQU schemaQuery) { 
            bool miProc = ez.XS(schemaQuery);
            if (!miProc) {
                return;
            }
            dsq = false;
            // dsu is set before the N calls because N reads dsu.Iz and dsu.aC for each row.
            dsu = (er) schemaQuery.Ox("connection");
            N(schemaQuery, "CalendarView", "https://graph.microsoft.com/v1.0//me/calendar/calendarView", "EntitySet", "event", null, "calendars/{calendarId}/calendarView");
            N(schemaQuery, "EventInstances", "https://graph.microsoft.com/v1.0/me/events/{id}/instances", "EntitySet", "event", null, "events/{eventId}/instances");
            N(schemaQuery, "MessageAttachments", "https://graph.microsoft.com/v1.0/me/mail/attachments,https://graph.microsoft.com/v1.0/users/{userId}/messages/{id}/attachments/{id}", "EntitySet", "attachment", null, "messages/{messageId}/attachments");
            N(schemaQuery, "EventAttachments", "https://graph.microsoft.com/v1.0/me/events/attachments,https://graph.microsoft.com/v1.0/users/{userId}/events/attachments/{id}", "EntitySet", "attachment", null, "events/{eventId}/attachments");
        }

        public void N(QQU v, string name, string href, string type, string kind, string supportsOffset, string isExpansion) {
            v.gC("TableName", name);
            v.gC("BaseCatalogName", dsu.Iz());
            v.gC("BaseSchemaName", dsu.aC());
            v.gC("other:TableRealName", name);
            v.gC("Description", name + " view for Outlook data provider.");
            v.gC("other:TableHref", href);
            v.gC("other:TableKind", type);
            if (!rH.Le(supportsOffset)) {
                v.gC("other:SupportsOffset", supportsOffset);
            }
            if (!rH.Le(isExpansion)) {
                v.gC("other:ExpansionUrl", isExpansion);
            }
            // The test is on the view name, not the kind, because CalendarView shares kind "event"
            // with EventInstances.
            if (QTA.c(name, "EventInstances")) {
                v.gC("other:requiredReferenceId", "true");
            }
            v.gC("TableType", "VIEW");
            v.gC("entity", kind);
            v.mW();
        }

        public string WI() {
            string result = ("");
            return result;
        }
    }
}
