/*
 * Sends an insert to HubSpot for the table named in the query. Execute requires an OAuth access
 * token and picks the endpoint, HTTP method and request body for that table. It then loads the
 * table's column rows into cache, keyed by output name, and registers aggregate XPaths before
 * running the request with this object as the handler. WriteRowValues turns one response row back
 * into output columns through that cache, converting assigned datetime values from Unix time. The
 * cache must be filled in Execute before any row is written, or each row is saved with no values.
 */
using System;
using System.Management;
using System.Web;

namespace Formatters
{
    internal class HubSpotInsert : OperationBase, ICommand, IOperationInfo
    {
        public void Execute(ConnectionHandle rm)
        {
            this.Initialize(rm);

            IConnectionService rsl = (IConnectionService)rm.getServiceData("language.service");

            // _query supplies the target table; _connection supplies the token and the
            // connectionobject used further down.
            ConnectorAttributes rt = rsl.getTable("_query");

            ConnectorAttributes rtc = rsl.getTable("_connection");

            if(!HttpUtil.isUnassigned(rtc.GetAttr("OAuthAccessToken")))
            {
                Connection.SetAttr("paramnames#", "access_token");
                Connection.SetAttr("paramvalues#", rtc.GetAttr("OAuthAccessToken"));
            }
            else
            {
                throw new ConnectorException("All queries against HubSpot must be authenticated. Please consult the help for information on how to authenticate to HubSpot.");
            }

			string tablename = rt.GetAttr("table"); // needed to find the correct POST URL
            string requestxmlbody = "";
            // For a table name not matched below, checker stays _base and both url and the body
            // stay empty.
            HubSpotEndpoints.HubSpotObjectType checker = HubSpotEndpoints.HubSpotObjectType._base;
            string url = "";

			string post_type = "POST";

			if(StringUtil.isEqual(tablename, "Contacts"))
            {
				checker = HubSpotEndpoints.HubSpotObjectType.ContactsQry;
                // Contacts build the body from property/value pairs, while Companies and Deals use
                // name/value pairs.
                requestxmlbody = BuildRequestBody(tablename, "property", "value");
				url = HubSpotEndpoints.getUrl(checker);
			}
			else if(StringUtil.isEqual(tablename, "Companies") || StringUtil.isEqual(tablename, "Deals"))
			{
				if(StringUtil.isEqual(tablename, "Companies"))
                {
					checker = HubSpotEndpoints.HubSpotObjectType.CompaniesQry;
                }
                else
                {
					checker = HubSpotEndpoints.HubSpotObjectType.DealsQry;
                }
                requestxmlbody = BuildRequestBody(tablename, "name", "value");
				url = HubSpotEndpoints.getUrl(checker);
			}
            else if(StringUtil.isEqual(tablename, "ContactsInList"))
            {
                RequireValue("VID");
                RequireValue("ListId");
				checker = HubSpotEndpoints.HubSpotObjectType.ContactsInListQry;
                requestxmlbody = BuildVidsBody();
                // String.Format puts the listid parameter into the endpoint template, which is why
                // ListId is required just above.
                url = String.Format(HubSpotEndpoints.getUrl(checker), rm.getParameter("listid"));
            }
			else if(StringUtil.isEqual(tablename, "ContactLists"))
			{
				checker = HubSpotEndpoints.HubSpotObjectType.ContactListsQry;
				requestxmlbody = BuildOutputJson(tablename);
				url = HubSpotEndpoints.getUrl(checker);
			}
            else if(StringUtil.isEqual(tablename, "CompanyProperties"))
            {
                RequireValue("Name");
                // The name is checked before the URL or body is built, so a bad name fails without
                // sending any request.
                enforceValidationForName(rm.getParameter("name"));
				checker = HubSpotEndpoints.HubSpotObjectType.CreateCompanyProperty;
				requestxmlbody = BuildOutputJson(tablename);
				url = HubSpotEndpoints.getUrl(checker);
            }
			else if(StringUtil.isEqual(tablename, "CompanyPropertyGroups"))
			{
                RequireValue("Name");
				checker = HubSpotEndpoints.HubSpotObjectType.CreateCompanyPropertyGroup;
				requestxmlbody = BuildOutputJson(tablename);
                url = HubSpotEndpoints.getUrl(checker);
			}
			else if(StringUtil.isEqual(tablename, "ContactProperties"))
			{
				RequireValue("Name");
				enforceValidationForName(rm.getParameter("name"));
                checker = HubSpotEndpoints.HubSpotObjectType.ContactPropertyUpdate;
				requestxmlbody = BuildOutputJson(tablename);
				// Contact properties and property groups are updated with PUT against the endpoint
				// plus the url-encoded name, e.g. name "score1" gives ".../score1".
				post_type = "PUT";
                // assuming name attribute is not empty due to the enforce... call above
				url = HubSpotEndpoints.getUrl(checker) + "/" + HttpUtil.urlEncode(rm.getParameter("name"));
			}
			else if(StringUtil.isEqual(tablename, "ContactPropertyGroups"))
			{
                RequireValue("Name");
				enforceValidationForName(rm.getParameter("name"));
                checker = HubSpotEndpoints.HubSpotObjectType.ContactPropertyGroupUpdate;
                requestxmlbody = BuildOutputJson(tablename);
                post_type = "PUT";
                // assuming name attribute is not empty due to the enforce... call above
                url = HubSpotEndpoints.getUrl(checker) + "/" + HttpUtil.urlEncode(rm.getParameter("name"));
			}
			else if(StringUtil.isEqual(tablename, "DealProperties"))
            {
				RequireValue("Name");
                enforceValidationForName(rm.getParameter("name"));
				checker = HubSpotEndpoints.HubSpotObjectType.CreateDealProperty;
				requestxmlbody = BuildOutputJson(tablename);
				url = HubSpotEndpoints.getUrl(checker);
            }
			else if(StringUtil.isEqual(tablename, "DealPropertyGroups"))
			{
				RequireValue("Name");
				enforceValidationForName(rm.getParameter("name"));
                checker = HubSpotEndpoints.HubSpotObjectType.CreateDealPropertyGroup;
				requestxmlbody = BuildOutputJson(tablename);
				url = HubSpotEndpoints.getUrl(checker);
			}
            else if(StringUtil.isEqual(tablename, "Forms"))
            {
				checker = HubSpotEndpoints.HubSpotObjectType.CreateForm;
				requestxmlbody = BuildOutputJson(tablename);
				url = HubSpotEndpoints.getUrl(checker);
            }
            else if(StringUtil.isEqual(tablename, "Settings"))
            {
				checker = HubSpotEndpoints.HubSpotObjectType.CreateSetting;

                if(HttpUtil.isUnassigned(rm.getParameter("name")))
                    throw new ConnectorException("A Name must be specified in order to insert a new Setting.");

                // Settings send no body; name and the optional value go in the query string, each
                // followed by "&", e.g. name "a" and value "5" give "?name=a&value=5&".
                url = HubSpotEndpoints.getUrl(checker) + "?name=" + rm.getParameter("name") + "&";
                string val = rm.getParameter("value");
                if(!HttpUtil.isUnassigned(val))
                    url += "value=" + HttpUtil.urlEncode(val) + "&";
            }
			else if(StringUtil.isEqual(tablename, "SocialMediaMessages"))
			{
                RequireValue("ContentBody");
                RequireValue("ChannelGuid");
				checker = HubSpotEndpoints.HubSpotObjectType.CreateSocialMediaMessage;
				requestxmlbody = BuildOutputJson(tablename);
				url = HubSpotEndpoints.getUrl(checker);
			}
			else if(StringUtil.isEqual(tablename, "Workflows"))
			{
				checker = HubSpotEndpoints.HubSpotObjectType.CreateWorkflow;
				requestxmlbody = BuildOutputJson(tablename);
				url = HubSpotEndpoints.getUrl(checker);
			}

			String repelem = HubSpotEndpoints.getRepeatElement(checker);

			// setup message
			ConnectorAttributes t = rm.getTable();
			t.SetAttr("query:table", tablename);
			t.SetAttr("sysresults", "TRUE");
			t.SetAttr("connectionobject", rtc.GetAttr("connectionobject"));

            // Each returned row carries the column attributes read below: output name, aggregate
            // flag, relative XPath, column name and data type.
            ConnectorAttributes[] cc = rm.getCommandCollection(new QueryOptions(), t);

            for (int j = 0; j < cc.Length; j++)
            {
                // Keying by output name lets WriteRowValues read each response field by that name.
                cache.put(cc[j].GetAttr("other:outputname"), cc[j]);
				if(HttpUtil.cBool(cc[j].GetAttr("other:isaggregate"), false))
				{
					// Aggregate paths are made absolute by prefixing the repeat element, e.g.
					// repeat element R plus "/merge-audits".
					Connection.SetAttr("aggregatexpaths#", repelem + cc[j].GetAttr("other:relativexpath"));
					Connection.SetAttr("aggregatenames#", cc[j].GetAttr("other:outputname"));
				}
            }
            // The request settings go on last, after the column loop has registered every
            // aggregate.
            Connection.SetAttr("postdata", requestxmlbody);
			Connection.SetAttr("url", url);
			Connection.SetAttr("requesttype", post_type);
			Connection.SetAttr("repeatelement", repelem);
            rm.executeCommand(new RequestExecutor(), Connection, this);
        }

		public string GetDescription()
		{
			LogBuilder sb = new LogBuilder();
            sb.Append("<rsb:info                     desc='Executes a request against Hubspot.'>");
            sb.Append("<input name='*'               desc='Inputs may vary depending on the request being executed.' />");
            sb.Append("<output name='*'              desc='Outputs may vary depending on the request being executed.' />");
            sb.Append("</rsb:info>");

			String xml = sb.ToString();

			return (xml);
		}

		/**
		 *
		 * Private methods
		 *
		 */
		
        // Makes sure the name intended to be used for a property name is within the parameters of the documentation
        // It must begin with a lowercase char and only contain lowercase chars and digits
		private void enforceValidationForName(String toCheck)
		{
            int i = 0;
            // Example: "abc1" passes; "1abc" fails at index 0; "aBc" fails at index 1 on the
            // uppercase B. An empty string has no characters to check and passes.
            while(i < toCheck.Length)
            {
                char c = toCheck[i];

                if( (i==0 && (c<'a' || c>'z')) ||
                    !( (c>='a' && c<='z') || (c>='0' && c<='9') )
                  )
                {
                    throw new ConnectorException("The property Name must begin with a lowercase character and can only contain lowercase characters and digits in the name.");
                }

                i++;
            }
        }

        public void WriteRowValues(ConnectorAttributes t)
        {
			// Clearing first keeps values from the previous row out of this one.
			Context.getOutputTable().ClearAttrs("*");
			KeyCursor keys = cache.getKeys();
			while(keys.hasNext())
			{
				string key = (string)keys.next();
				ConnectorAttributes rt = (ConnectorAttributes)cache.getItem(key);

                // val is written even when unassigned, so every cached column appears in each
                // output row; only assigned datetime values go through FormatUnixTime.
                string val = t.GetAttr(key);

                if(!HttpUtil.isUnassigned(t.GetAttr(key)))
                {
                    string datatype = rt.GetAttr("systemdatatype");
                    if(datatype.Equals("datetime"))
                    {
                        val = FormatUnixTime(t.GetAttr(key));
                    }
                }

				Context.setValue(rt.GetAttr("columnname"), val);
			}
            Context.saveRow();
		}

		/// <summary>
		/// Filled in Execute; maps each output name to that column's metadata row.
		/// </summary>
		private NameMap cache = new NameMap();
    }
}
