/*
 * Changes an existing ACL rule through a partial update. Execute validates calendarid and id, then
 * builds a JSON body holding the id and, when supplied, the role. It sends that body with PATCH to
 * CalendarsUrl/{calendarId}/acl/{id}. The rule the service returns is flattened into one result
 * row, with nested scope fields becoming columns prefixed by "scope".
 */
using System;
using System.Data;
using System.Data.Common;
using System.Text;

namespace CalendarEvents {
	internal class AclUpdateCommand : GoogleCalendarApiBase, ICommand  {
	
		public void Execute(ContactWriter cmd) {
			this.Context = cmd;
			if (StringUtil2.isEmbedded()) 
				StringUtil2.refreshCommand(cmd,  null);
				
			string calendarId = cmd.getValue("calendarid");
			string id = cmd.getValue("id");
			if (StringUtil2.isNullOrWhitespace((calendarId)) || StringUtil2.isNullOrWhitespace((id)))
				throw ErrorFactory.New("ACLUpdateException", "The Id and CalendarId must be specified.", new object[0]); 
			string authToken = GetAuthToken(cmd, "cl");
			string endpoint = AclUpdateCommand.CalendarsUrl + "/" + StringUtil2.escape(calendarId) + "/" + "acl" + "/" + StringUtil2.escape(id);				

			// The body always carries the id. With role "writer" it serialises as
			// {"id":"…","role":"writer"}, and with no role it is just {"id":"…"}. This command
			// never sends a scope.
			ConnectionStringReader e2 = new ConnectionStringReader();
			e2.put("id", id);
			string role = cmd.getValue("role");
			// A blank role is left out of the body rather than sent empty. The schema's
			// default='reader' takes effect only if the caller actually passes that value in.
			if (!StringUtil2.isNullOrWhitespace(role)) {
				e2.put("role", role);
			}
			string query = SerializeJsonObject(e2);
			
			String rst = "";
			try {
				// PATCH maps to http.patch in ExecuteRequest, carrying the JSON body with the
				// explicit content type.
				rst = SendJsonRequest(GoogleCalendarBase.MethodPatch, query, authToken, endpoint, "application/json");
			}	
			catch (ServiceException e){
				if (!StringUtil2.isNullOrWhitespace(rst))
					throw new ConnectorException(rst);
				HandleError(e);
			}	
			// The response is parsed into the shared field the same way as in the get and insert
			// commands. Any change to the flattening logic needs to be kept in step across all
			// three.
			this.jsonReader = new JsonReader();
			this.jsonReader.setBuildDom(true);
			this.jsonReader.config("CacheContent=true");
			this.jsonReader.config("ReturnRawString=false");
			this.jsonReader.setInputData(rst);
	
			this.jsonReader.setPath("/json");
			int rowCount = this.jsonReader.getCount();
			for (int idx = 0; idx < rowCount; idx++) {
				string rowValue = this.jsonReader.getItem(idx);
				string rowKey = this.jsonReader.getKey(idx);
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
			// The row label uses the requested id rather than the id returned in the response.
			cmd.addResultRow("Update ACL Rule " + id, null);
		}
		
		public string Describe() {
			StringBuilder schema = new StringBuilder();
			schema.Append("<rsb:info desc='Update an ACL rule to the calendar.'>");
			schema.Append(GoogleCalendarBase.NamespaceXml);
			schema.Append(GoogleCalendarBase.AuthTokenXml);
			schema.Append(GoogleCalendarBase.EmailXml);
			schema.Append(GoogleCalendarBase.PasswordXml);
			schema.Append(GoogleCalendarBase.CommonOptionsXml);
			schema.Append(GoogleCalendarBase.ShareAuthTokenXml);
			schema.Append(GoogleCalendarBase.ApiKeyXml);
			schema.Append("<input name=calendarid     desc='The calendar identifier.' required=true />");
			schema.Append("<input name=id             desc='The ACL rule identifier.' required=true />");
			schema.Append("<input name=role           desc='The role assigned to the scope. \"none\" - Provides no access. \"freeBusyReader\" - Provides read access to free/busy information. \"reader\" - Provides read access to the calendar. Private events will appear to users with reader access, but event details will be hidden. \"writer\" - Provides read and write access to the calendar. Private events will appear to users with writer access, and event details will be visible. \"owner\" - Provides ownership of the calendar. This role has all of the permissions of the writer role with the additional ability to see and manipulate ACLs.' values='none,freeBusyReader,reader,writer,owner' default='reader'/>");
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
