/*
 * Registers four Outlook views, CalendarView, EventInstances, MessageAttachments and
 * EventAttachments, as rows of named values. Each row holds the href, the kind, the entity and an
 * expansion URL template, and NLI later substitutes the reference column's value into that
 * template to build the request path.
 */
using System.Security.Cryptography;
using System.Security.Principal;
using System.Windows.Forms;
using System.Xml.XPath;

namespace caldeRa
{
	/// <summary>
	/// Lists the Outlook views of this provider.
	/// </summary>
	internal class NLV : NGk, dE {
		public void at(RjO rows) {
			// Nothing is written when VE.HV rejects the rows object, and the connection is read
			// only after this check.
			if (!VE.HV(rows)) {
				return;
			}
			this.U = false;
			cof = (bG)rows.Ch("connection");
			c(rows, "CalendarView", "https://graph.microsoft.com/v1.0//me/calendar/calendarView", "EntitySet", "event", null, "calendars/{calendarId}/calendarView");
			c(rows, "EventInstances", "https://graph.microsoft.com/v1.0/me/events/{id}/instances", "EntitySet", "event", null, "events/{eventId}/instances");
			// The href value holds two comma-separated URLs in one string.
			c(rows, "MessageAttachments", "https://graph.microsoft.com/v1.0/me/mail/attachments,https://graph.microsoft.com/v1.0/users/{userId}/messages/{id}/attachments/{id}", "EntitySet", "attachment", null, "messages/{messageId}/attachments");
			c(rows, "EventAttachments", "https://graph.microsoft.com/v1.0/me/events/attachments,https://graph.microsoft.com/v1.0/users/{userId}/events/attachments/{id}", "EntitySet", "attachment", null, "events/{eventId}/attachments");
		}
		public void c(RjO rows, string viewName, string href, string kind, string entity, string supportsOffset, string expansionUrl) {
			rows.hQ("TableName", viewName);
			rows.hQ("BaseCatalogName", cof.gv());
			rows.hQ("BaseSchemaName", cof.gk());
			rows.hQ("other:TableRealName", viewName);
			rows.hQ("Description", viewName + " view for Outlook data provider.");
			rows.hQ("other:TableHref", href);
			rows.hQ("other:TableKind", kind);
			// All four calls in at pass null here, so at never writes other:SupportsOffset.
			if (!MF.OO(supportsOffset)) {
				rows.hQ("other:SupportsOffset", supportsOffset);
			}
			if (!MF.OO(expansionUrl)) {
				rows.hQ("other:ExpansionUrl", expansionUrl);
			}
			// NLI.W throws "Column ... is required" when this flag is set and the reference column
			// is empty, so EventInstances cannot be queried without its event id.
			if (ROR.o(viewName, "EventInstances")) {
				rows.hQ("other:requiredReferenceId", "true");
			}
			rows.hQ("TableType", "VIEW");
			rows.hQ("entity", entity);
			rows.Ez();
		}
		public string nB() {
			string type = "";
			return type;
		}
	}
}
