/*
 * Deletes one access control rule from a calendar. Execute reads calendarid and id, gets a token
 * through the inherited GetAuthToken, and sends a DELETE to CalendarsUrl/{calendarId}/acl/{id}. It
 * then records a single result row whose success column depends on the response body. Describe
 * returns the matching input and output schema as markup text.
 */
using System;
using System.Data.Common;
using System.Text;

namespace CalendarEvents {
	internal class AclDeleteCommand : GoogleCalendarApiBase, ICommand  {
	
		public void Execute(ContactWriter cmd) {
			this.Context = cmd;
			// When embedded, the command's inputs are refreshed first, so the getValue calls below
			// read the refreshed values.
			if (StringUtil2.isEmbedded()) 
				StringUtil2.refreshCommand(cmd,  null);
				
			string calendarId = cmd.getValue("calendarid");
			string id = cmd.getValue("id");
			
			// Both identifiers are required, and whitespace-only counts as missing. The check runs
			// before any token request or network call.
			if (StringUtil2.isNullOrWhitespace((calendarId)) || StringUtil2.isNullOrWhitespace((id)))
				throw ErrorFactory.New("ACLDeleteException", "The Id and CalendarId must be specified.", new object[0]); 
			string authToken = GetAuthToken(cmd, "cl");		
			// Each identifier goes through StringUtil2.escape before it becomes a path segment of
			// the rule URL.
			string endpoint = AclDeleteCommand.CalendarsUrl + "/" + StringUtil2.escape(calendarId) + "/" + "acl" + "/" + StringUtil2.escape(id);				
			String rst = "";
			try {
				rst = SendRequest(GoogleCalendarBase.MethodDelete, null, authToken, endpoint);
			}
			catch (ServiceException e){ 
				if (!StringUtil2.isNullOrWhitespace(rst))
					throw new ConnectorException(rst);
				// HandleError throws on every path, so the success columns below are reached only
				// when the request itself did not throw.
				HandleError(e);
			}	
			// success depends only on whether the response body is empty.
			if (StringUtil2.isNullOrWhitespace((rst))) {
				cmd.addResultColumn("success", "true");			
			} else {
				cmd.addResultColumn("success", "false");
			}
			cmd.addResultRow("Delete access control rule " + id, null);
		}
		
		public string Describe() {
			StringBuilder schema = new StringBuilder();
			schema.Append("<rsb:info desc='Deletes an access control rule of a calendar.'>");
			schema.Append(GoogleCalendarBase.NamespaceXml);
			schema.Append(GoogleCalendarBase.AuthTokenXml);
			schema.Append(GoogleCalendarBase.EmailXml);
			schema.Append(GoogleCalendarBase.PasswordXml);
			schema.Append(GoogleCalendarBase.CommonOptionsXml);
			schema.Append(GoogleCalendarBase.ShareAuthTokenXml);
			schema.Append(GoogleCalendarBase.ApiKeyXml);
			schema.Append("<input name=calendarid     desc='The calendar identifier.' required=true />");
			schema.Append("<input name=id             desc='The ACL rule identifier.' required=true />");
			schema.Append("<output name=success       desc='Delete the ACL rule success or not.'/>");
			schema.Append("</rsb:info>");	
			return schema.ToString();
		}	
	}
}
