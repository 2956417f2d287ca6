/*
 * Creates an ACL rule on a calendar. Execute validates calendarid, gets a token, and builds a JSON
 * body of the form {"role":…,"scope":{"type":…,"value":…}} from nested ConnectionStringReader maps
 * via SerializeJsonObject. It sends the body with the INSERT method, which becomes a POST, to
 * CalendarsUrl/{calendarId}/acl. The rule the service returns is flattened into one result row,
 * with scope fields prefixed by "scope", as in the get command.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Text;

namespace CalendarEvents {
	internal class AclInsertCommand : GoogleCalendarApiBase, ICommand  {
	
		public void Execute(ContactWriter cmd) {
			this.Context = cmd;
			if (StringUtil2.isEmbedded()) 
				StringUtil2.refreshCommand(cmd,  null);
				
			string calendarId = cmd.getValue("calendarid");
			// Only calendarid is checked before the token request. Role, scopetype and scopevalue
			// are read after the endpoint is built.
			if (StringUtil2.isNullOrWhitespace((calendarId)))
				throw ErrorFactory.New("ACLInsertException", "The CalendarId must be specified.", new object[0]); 
			string authToken = GetAuthToken(cmd, "cl");
			string endpoint = AclInsertCommand.CalendarsUrl + "/" + StringUtil2.escape(calendarId) + "/" + "acl";

			string role = cmd.getValue("role");
			string scopeType = cmd.getValue("scopetype");
			string scopeValue = cmd.getValue("scopevalue");		
			ConnectionStringReader e2 = new ConnectionStringReader();
			e2.put("role", role);
			ConnectionStringReader e1 = new ConnectionStringReader();
			// The scope type is lower-cased, so the schema values Default, User, Group and Domain
			// are written as default, user, group and domain.
			e1.put("type", scopeType.ToLower());
			// The value is left out when blank, as for the default scope. That gives a body such
			// as {"role":"reader","scope":{"type":"default"}}.
			if (!StringUtil2.isNullOrWhitespace(scopeValue)) {
					e1.put("value", scopeValue);
			}
			// The scope map is stored as a value, so SerializeJsonObject recurses and writes it as
			// an inner object rather than a quoted string.
			e2.put("scope", e1);
			string query = SerializeJsonObject(e2);
			
			String rst = "";
			try {
				// In ExecuteRequest, INSERT maps to http.post. The "application/json" content type
				// replaces the atom default used when no type is given.
				rst = SendJsonRequest(GoogleCalendarBase.MethodInsert, query, authToken, endpoint, "application/json");	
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
	
			this.jsonReader.setPath("/json");
			int rowCount = this.jsonReader.getCount();
			for (int idx = 0; idx < rowCount; idx++) {
				string rowValue = this.jsonReader.getItem(idx);
				string rowKey = this.jsonReader.getKey(idx);
				if (rowKey.Equals("scope")) {
					this.jsonReader.setPath("/json/scope");
					for (int j = 0; j < jsonReader.getCount(); j++) {
						string scopeValue_ = jsonReader.getItem(j);
						string scopeKey = jsonReader.getKey(j);
						cmd.addResultColumn("scope" + scopeKey, scopeValue_);
					}
					jsonReader.setPath("..");
				} else {
					cmd.addResultColumn(rowKey, rowValue);
				}
			}
			// The label reads "id" from the current result item, which holds the columns just
			// added. It therefore has to come after the loop that copies the service's id into
			// that item.
			cmd.addResultRow("Insert ACL Rule " + cmd.getResultItem().GetAttr("id"), null);
		}
		
		public string Describe() {
			StringBuilder schema = new StringBuilder();
			schema.Append("<rsb:info desc='Insert an ACL rule to the calendar.'>");
			schema.Append(GoogleCalendarBase.NamespaceXml);
			schema.Append(GoogleCalendarBase.AuthTokenXml);
			schema.Append(GoogleCalendarBase.EmailXml);
			schema.Append(GoogleCalendarBase.PasswordXml);
			schema.Append(GoogleCalendarBase.CommonOptionsXml);
			schema.Append(GoogleCalendarBase.ShareAuthTokenXml);
			schema.Append(GoogleCalendarBase.ApiKeyXml);
			schema.Append("<input name=calendarid     desc='The calendar identifier.' required=true />");
			schema.Append("<input name=role           desc='The role assigned to the scope. \"none\" - Provides no access. \"freeBusyReader\" - Provides read access to free/busy information. \"reader\" - Provides read access to the calendar. Private events will appear to users with reader access, but event details will be hidden. \"writer\" - Provides read and write access to the calendar. Private events will appear to users with writer access, and event details will be visible. \"owner\" - Provides ownership of the calendar. This role has all of the permissions of the writer role with the additional ability to see and manipulate ACLs.' values='none,freeBusyReader,reader,writer,owner' default='reader' required=true/>");
			schema.Append("<input name=scopetype      desc='The type of the scope. The permissions granted to the \"default\", or public, scope apply to any user, authenticated or not.' values='Default,User,Group,Domain' required=true />");
			schema.Append("<input name=scopevalue     desc='The email address of a user or group, or the name of a domain, depending on the scope type. Omitted for type \"default\".'/>");			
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
