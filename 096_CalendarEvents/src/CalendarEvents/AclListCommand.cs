/*
 * Lists every ACL rule of a calendar, one result row per rule. Execute validates calendarid and
 * GETs CalendarsUrl/{calendarId}/acl. It parses the body and walks the /json/items array by
 * position. Each item's fields, and its nested scope fields prefixed with "scope", become columns
 * before that item's row is emitted.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Text;

namespace CalendarEvents {
	internal class AclListCommand : GoogleCalendarApiBase, ICommand  {
	
		public void Execute(ContactWriter cmd) {
			this.Context = cmd;
			if (StringUtil2.isEmbedded()) 
				StringUtil2.refreshCommand(cmd,  null);
				
			string calendarId = cmd.getValue("calendarid");
			if (StringUtil2.isNullOrWhitespace((calendarId)))
				throw ErrorFactory.New("ACLListException", "The CalendarId must be specified.", new object[0]); 
			string authToken = GetAuthToken(cmd, "cl");
			string endpoint = AclListCommand.CalendarsUrl + "/" + StringUtil2.escape(calendarId) + "/" + "acl";
			
			String rst = "";
			try {
				rst = SendRequest(GoogleCalendarBase.MethodGet, null, authToken, endpoint);
			}
			catch (ServiceException e){ 
				if (!StringUtil2.isNullOrWhitespace(rst))
					throw new ConnectorException(rst);
				HandleError(e);
			}	
			
			this.jsonReader = new JsonReader();
			this.jsonReader.setBuildDom(true);
			this.jsonReader.config("CacheContent=true");
			this.jsonReader.config("ReturnRawString=false");
			this.jsonReader.setInputData(rst);
	
			this.jsonReader.setPath("/json/items");
			int length = this.jsonReader.getCount();
			// The index i runs from 1 to length inclusive, matching the 1-based [i] paths below.
			// With three items the paths are /json/items/[1], [2] and [3].
			int i = 1;
			while (i <= length) {
				// The path is reset to an absolute value on every pass, so the relative ".." move
				// in the scope branch cannot carry over into the next item.
				this.jsonReader.setPath("/json/items/" + "[" + i + "]");		
				for (int j = 0; j < jsonReader.getCount(); j++) {
					string rowValue = this.jsonReader.getItem(j);
					string rowKey = this.jsonReader.getKey(j);
					if (rowKey.Equals("scope")) {
						// The concatenation yields an absolute path such as /json/items/[2]/scope,
						// which points at the current item's scope object.
						this.jsonReader.setPath(String.Concat(new Object[] {
							"/json/items/" + "[" + i + "]" + "/scope" }));
						for (int k = 0; k < jsonReader.getCount(); k++) {
							string scopeValue = this.jsonReader.getItem(k);
							string scopeKey = this.jsonReader.getKey(k);
							cmd.addResultColumn("scope" + scopeKey, scopeValue);
						}
						jsonReader.setPath("..");
					} else {
						cmd.addResultColumn(rowKey, rowValue);
					}
				}
				// Each row is labelled by position, for example "ACL Rule 2". When the items count
				// is zero the loop body never runs and no rows are added.
				cmd.addResultRow("ACL Rule " + i, null);
				i++;
			}
		}
		
		public string Describe() {
			StringBuilder schema = new StringBuilder();
			schema.Append("<rsb:info desc='List all acl rules in the access control list for the calendar.'>");
			schema.Append(GoogleCalendarBase.NamespaceXml);
			schema.Append(GoogleCalendarBase.AuthTokenXml);
			schema.Append(GoogleCalendarBase.EmailXml);
			schema.Append(GoogleCalendarBase.PasswordXml);
			schema.Append(GoogleCalendarBase.CommonOptionsXml);
			schema.Append(GoogleCalendarBase.ShareAuthTokenXml);
			schema.Append(GoogleCalendarBase.ApiKeyXml);
			schema.Append("<input name=calendarid     desc='The calendar identifier.' required=true />");
			schema.Append("<output name=kind          desc='The type of the resource.'/>");
			schema.Append("<output name=id            desc='The task identifier.'/>");
			schema.Append("<output name=etag          desc='The ETag of the resource.'/>");
			schema.Append("<output name=scopetype     desc='The type of the scope.'/>");
			schema.Append("<output name=scopevalue    desc='The email address of a user or group, or the name of a domain, depending on the scope type.'/>");
			schema.Append("<output name=role          desc='The role assigned to the scope.'/>");
			schema.Append("</rsb:info>");	
			return schema.ToString();
		}	
	}
}
