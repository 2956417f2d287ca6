/*
 * Fetches one ACL rule of a calendar and flattens its JSON into a single result row. Execute
 * validates calendarid and id, gets a token, and GETs CalendarsUrl/{calendarId}/acl/{id}. It loads
 * the body into the inherited jsonReader field and walks the top-level keys. Nested scope fields
 * become columns prefixed with "scope", which matches the scopetype and scopevalue outputs
 * declared in Describe.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Text;

namespace CalendarEvents {
	internal class AclGetCommand : GoogleCalendarApiBase, ICommand  {
	
		public void Execute(ContactWriter cmd) {
			this.Context = cmd;
			if (StringUtil2.isEmbedded()) 
				StringUtil2.refreshCommand(cmd,  null);
				
			string calendarId = cmd.getValue("calendarid");
			string id = cmd.getValue("id");
			
			if (StringUtil2.isNullOrWhitespace((calendarId)) || StringUtil2.isNullOrWhitespace((id)))
				throw ErrorFactory.New("ACLGetException", "The Id and CalendarId must be specified.", new object[0]); 
			string authToken = GetAuthToken(cmd, "cl");
			string endpoint = AclGetCommand.CalendarsUrl + "/" + StringUtil2.escape(calendarId) + "/" + "acl" + "/" + StringUtil2.escape(id);				
			String rst = "";
			try {
				rst = SendRequest(GoogleCalendarBase.MethodGet, null, authToken, endpoint);
			}
			catch (ServiceException e){ 
				if (!StringUtil2.isNullOrWhitespace(rst))
					throw new ConnectorException(rst);
				HandleError(e);
			}	
			
			// The reader is stored in the inherited field rather than a local, so base-class
			// helpers such as ReadJsonPath read this parsed document afterwards.
			this.jsonReader = new JsonReader();
			this.jsonReader.setBuildDom(true);
			this.jsonReader.config("CacheContent=true");
			this.jsonReader.config("ReturnRawString=false");
			this.jsonReader.setInputData(rst);
	
			this.jsonReader.setPath("/json");
			// The count is taken once at /json. The scope branch moves the reader's path, and
			// setPath("..") steps it back so the later getItem and getKey calls index top-level
			// keys again.
			int rowCount = this.jsonReader.getCount();
			for (int idx = 0; idx < rowCount; idx++) {
				string rowValue = this.jsonReader.getItem(idx);
				string rowKey = this.jsonReader.getKey(idx);
				// For a body
				// {"kind":…,"id":…,"scope":{"type":"user","value":"team"},"role":"reader"}, this
				// produces the columns kind, id, scopetype, scopevalue and role. The scope key
				// itself never becomes a column.
				if (rowKey.Equals("scope")) {
					this.jsonReader.setPath("/json/scope");
					for (int j = 0; j < jsonReader.getCount(); j++) {
						string scopeValue = jsonReader.getItem(j);
						string scopeKey = jsonReader.getKey(j);
						cmd.addResultColumn("scope" + scopeKey, scopeValue);
					}
					jsonReader.setPath("..");
				} else {
					cmd.addResultColumn(rowKey, rowValue);
				}
			}
			// Every column gathered above goes into one row labelled with the requested id.
			cmd.addResultRow("Get ACL Rule " + id, null);
		}
		
		public string Describe() {
			StringBuilder schema = new StringBuilder();
			schema.Append("<rsb:info desc='Get an ACL rule of the calendar.'>");
			schema.Append(GoogleCalendarBase.NamespaceXml);
			schema.Append(GoogleCalendarBase.AuthTokenXml);
			schema.Append(GoogleCalendarBase.EmailXml);
			schema.Append(GoogleCalendarBase.PasswordXml);
			schema.Append(GoogleCalendarBase.CommonOptionsXml);
			schema.Append(GoogleCalendarBase.ShareAuthTokenXml);
			schema.Append(GoogleCalendarBase.ApiKeyXml);
			schema.Append("<input name=calendarid     desc='The calendar identifier.' required=true />");
			schema.Append("<input name=id             desc='The ACL rule identifier.' required=true />");
			schema.Append("<output name=kind          desc='The type of the resource.'/>");
			schema.Append("<output name=id            desc='The ACL rule identifier.'/>");
			schema.Append("<output name=etag          desc='The ETag of the resource.'/>");
			schema.Append("<output name=scopetype     desc='The type of the scope.'/>");
			schema.Append("<output name=scopevalue    desc='The email address of a user or group, or the name of a domain, depending on the scope type.'/>");
			schema.Append("<output name=role          desc='The role assigned to the scope.'/>");
			schema.Append("</rsb:info>");	
			return schema.ToString();
		}	
	}
}
