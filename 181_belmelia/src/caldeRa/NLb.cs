/*
 * Registers eight base tables as rows of named values, with B and i as shorthands for R that pass
 * null for the unused settings. NLa later reads the entity, other:containsReferenceKey and
 * other:hasChildTables values written here, and NLI reads other:ExpansionUrl to build request
 * paths.
 */
using System.Security.Cryptography;
using System.Security.Principal;
using System.Windows.Forms;
using System.Xml.XPath;

namespace caldeRa
{
	/// <summary>
	/// Lists the Outlook tables of this provider.
	/// </summary>
	internal class NLb : NGs, dE, Fb {
		public void at(RjO rows) {
			// Nothing is written when VE.HN rejects the rows object.
			if (!VE.HN(rows)) {
				return;
			}
			this.U = false;
			cof = (bG)rows.Ch("connection");
			R(rows, "Calendars", "https://graph.microsoft.com/v1.0/me/calendars", "EntitySet", "calendar", null, "calendarGroups/{calendarGroupId}/calendars", "true");
			i(rows, "CalendarGroups", "https://graph.microsoft.com/v1.0/me/calendarGroups", "EntitySet", "calendarGroup", null, "true");
			// Contacts goes through B, so it gets neither an expansion URL nor the child-table
			// flag.
			B(rows, "Contacts", "https://graph.microsoft.com/v1.0/me/contacts", "EntitySet", "contact", "false");
			R(rows, "Events", "https://graph.microsoft.com/v1.0/me/events", "EntitySet", "event", null, "calendars/{calendarId}/events", "true");
			i(rows, "MailFolders", "https://graph.microsoft.com/v1.0/me/mailFolders", "EntitySet", "mailFolder", "false", "true");
			R(rows, "Messages", "https://graph.microsoft.com/v1.0/me/messages", "EntitySet", "message", "false", "mailFolders/{parentFolderId}/messages", "true");
			i(rows, "Groups", "https://graph.microsoft.com/v1.0/groups", "EntitySet", "group", "false", "true");
			i(rows, "Users", "https://graph.microsoft.com/v1.0/users", "EntitySet", "user", "false", "true");
		}
		public void R(RjO rows, string tableName, string href, string kind, string entity, string supportsOffset, string expansionUrl, string hasChildTables) {
			rows.hQ("TableName", tableName);
			rows.hQ("BaseCatalogName", cof.gv());
			rows.hQ("BaseSchemaName", cof.gk());
			rows.hQ("other:TableRealName", tableName);
			rows.hQ("other:TableHref", href);
			rows.hQ("other:TableKind", kind);
			rows.hQ("Description", tableName + " table for Outlook data provider.");
			if (!MF.OO(expansionUrl)) {
				rows.hQ("other:ExpansionUrl", expansionUrl);
			}
			if (!MF.OO(supportsOffset)) {
				rows.hQ("other:SupportsOffset", supportsOffset);
			}
			// No table registered by at has entity attachment, so at never writes this flag.
			if (ROR.o(entity, "attachment")) {
				rows.hQ("other:requiredReferenceId", "true");
			}
			// NLa splits this value on "->", which gives Messages a parentFolderId column that
			// references the mailFolder table's Id.
			if (ROR.o(entity, "message")) {
				rows.hQ("other:containsReferenceKey", "mailFolder->parentFolderId");
			}
			// For tables carrying this flag, NLa.g calls AddChildReferences, which adds parent id
			// columns to their child tables.
			if (!MF.OO(hasChildTables)) {
				rows.hQ("other:hasChildTables", hasChildTables);
			}
			rows.hQ("TableType", "TABLE");
			rows.hQ("entity", entity);
			rows.Ez();
		}
		public void B(RjO rows, string tableName, string href, string kind, string entity, string supportsOffset) {
			R(rows, tableName, href, kind, entity, supportsOffset, null, null);
		}
		public void i(RjO rows, string tableName, string href, string kind, string entity, string supportsOffset, string hasChildTables) {
			R(rows, tableName, href, kind, entity, supportsOffset, null, hasChildTables);
		}
		public string nB() {
			string type = "";
			return type;
		}
	}
}
