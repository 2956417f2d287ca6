/*
 * Builds the column list for the Contacts, ContactsInList, Companies and Deals tables by combining
 * fixed columns from the static arrays with columns discovered from the matching HubSpot
 * properties endpoint. Execute first requires an OAuth access token and then writes the fixed
 * rows. Next it runs a properties request with this object as the handler, and reads back the
 * columns list, which only AddColumnFromProperty fills. The praefixCacheAttribs list is shared
 * state: fixed names go in before the request, so a discovered name that clashes with one gets a
 * numeric suffix. A trailing ExtraUrlParameters row closes each of the four tables.
 */
using System;
using System.Management;
using System.ComponentModel;
using System.Web;

namespace Formatters
{
    internal class ListColumns : OperationBase, ICommand, IOperationInfo
    {
		/// <summary>
		/// The four contact arrays are parallel and read with the same index, so all must keep the
		/// same length (ten) and order; a new column needs a matching entry in each.
		/// </summary>
		private static string[] columnNames = { "VID", "ListId", "SearchTerms", "CanonicalVid", "ProfileToken", "ProfileUrl", "IdentityProfilesAggregate", "FormSubmissionsAggregate", "MergeAuditsAggregate", "MergedVidsAggregate" };
		private static string[] columnTypes = { "integer", "long", "string", "long", "string", "string", "string", "string", "string", "string" };
		private static string[] outputNames = { "vid", "", "searchterms", "canonical-vid", "profile-token", "profile-url", "identity-profiles", "form-submissions", "merge-audits", "merged-vids" };
		/// <summary>
		/// A non-empty relative XPath is what makes Execute flag a column as an aggregate; only the
		/// four Aggregate columns have one.
		/// </summary>
		private static string[] relativeXPaths = { "", "", "", "", "", "", "/identity-profiles", "/form-submissions", "/merge-audits", "/merged-vids" };

		/// <summary>
		/// Parallel arrays; CompanyId sits at index 0 because the loop marks only i == 0 as the
		/// key.
		/// </summary>
		private static string[] companyColumnNames = { "CompanyId", "IsDeleted" };
		private static string[] companyColumnTypes = { "integer", "boolean" };
		private static string[] companyOutputNames = { "companyId", "isDeleted" };

		/// <summary>
		/// Parallel arrays; DealId at index 0 is the key, and the three association columns become
		/// aggregates because their relative XPaths are non-empty.
		/// </summary>
		private static string[] dealColumnNames = { "DealId", "IsDeleted", "AssociatedCompanyIds", "AssociatedDealIds", "AssociatedVids" };
		private static string[] dealColumnTypes = { "long", "boolean", "string", "string", "string" };
		private static string[] dealOutputNames = { "dealId", "isDeleted", "associations_associatedCompanyIds", "associations_associatedDealIds", "associations_associatedVids" };
		private static string[] dealRelativeXPaths = { "", "", "/associations/associatedCompanyIds", "/associations/associatedDealIds", "/associations/associatedVids" };

        public void Execute(ConnectionHandle rm)
        {
            base.Initialize(rm);

            IConnectionService rsl = (IConnectionService)rm.getServiceData("language.service");

            ConnectorAttributes rt = rsl.getTable("_connection");

            // The token check comes before any row is written, so a missing token throws and
            // yields no columns at all, even for an unknown table name.
            if(!HttpUtil.isUnassigned(rt.GetAttr("OAuthAccessToken")))
            {
                base.Connection.SetAttr("paramnames#", "access_token");
                base.Connection.SetAttr("paramvalues#", rt.GetAttr("OAuthAccessToken"));
            }
            else
            {
                throw new ConnectorException("All queries against HubSpot must be authenticated. Please consult the help for information on how to authenticate to HubSpot.");
            }

			// A table name other than the four handled below produces no rows, not even
			// ExtraUrlParameters.
			string tablename = rm.getParameter("tablename");
			if(StringUtil.isEqual(tablename, "Contacts") || StringUtil.isEqual(tablename, "ContactsInList"))
			{
				int i = 0;
				while(i < columnNames.Length)
				{
					rm.setValue("columnname", columnNames[i]);
					rm.setValue("systemdatatype", columnTypes[i]);
					rm.setValue("DataType", columnTypes[i]);

					// VID is always a key; ListId becomes a second key only for ContactsInList,
					// giving that table a composite key of VID and ListId.
					bool isKey = false;
					if(columnNames[i].Equals("VID"))
					{
						isKey = true;
					}
					else if(StringUtil.isEqual(tablename, "ContactsInList") && columnNames[i].Equals("ListId"))
					{
						isKey = true;
					}
					rm.setValue("iskey", isKey.ToString());

					Context.setValue("other:selectname", "");
					rm.setValue("other:outputname", outputNames[i]);
					rm.setValue("other:relativexpath", relativeXPaths[i]);
					// Example: IdentityProfilesAggregate has "/identity-profiles", so it is
					// flagged as an aggregate; VID has "" and is not.
					if(!HttpUtil.isUnassigned(relativeXPaths[i]))
					{
						rm.setValue("other:isaggregate", "true");
					}
					else
					{
						rm.setValue("other:isaggregate", "false");
					}
                    rm.setValue("isreadonly", "true");
                    // The lower-cased fixed name is registered so checkPraefix renames any
                    // discovered property matching it case-insensitively.
                    praefixCacheAttribs.Add(columnNames[i].ToLower());
					rm.saveRow();
					i++;
				}

				String url = HubSpotEndpoints.getUrl(HubSpotEndpoints.HubSpotObjectType.ContactProperties);
				String repelem = HubSpotEndpoints.getRepeatElement(HubSpotEndpoints.HubSpotObjectType.ContactProperties);
	            base.Connection.SetAttr("url", url);
				base.Connection.SetAttr("repeatelement", repelem);
	            // After this call, columns holds the discovered properties in ascending
	            // case-insensitive name order, each already renamed to avoid clashes.
	            rm.executeCommand(new RequestExecutor(), base.Connection, this);

                i = 0;
                while(i < columns.size())
                {
                    ColumnInfo2 column = (ColumnInfo2)columns.get(i);
                    // Discovered properties are writable for Contacts but read-only for
                    // ContactsInList.
                    if(StringUtil.isEqual(tablename, "Contacts"))
                    {
                        Context.setValue("isreadonly", "false");
                    }
                    else
                    {
                        Context.setValue("isreadonly", "true");
                    }
                    Context.setValue("iskey", "false");
                    Context.setValue("columnname", column.ColumnName);
                    Context.setValue("systemdatatype", column.DataType);
                    Context.setValue("DataType", column.DataType);
                    Context.setValue("other:selectname", column.SelectName);
                    Context.setValue("other:outputname", column.OutputName);
                    Context.setValue("other:isaggregate", "false");
                    Context.setValue("other:relativexpath", "");
                    Context.setValue("description", column.Description);
                    Context.saveRow();
                    i++;
                }
			}
			else if(StringUtil.isEqual(tablename, "Companies"))
			{
				int i = 0;
				while(i < companyColumnNames.Length)
				{
					rm.setValue("columnname", companyColumnNames[i]);
					rm.setValue("systemdatatype", companyColumnTypes[i]);
					rm.setValue("DataType", companyColumnTypes[i]);

					bool isKey = false;
					// Only CompanyId is a key, and both fixed company columns are read-only.
					if(i == 0)
					{
						isKey = true;
					}
					rm.setValue("iskey", isKey.ToString());

					rm.setValue("other:selectname", "");
					rm.setValue("other:outputname", companyOutputNames[i]);
					rm.setValue("other:relativexpath", "");
					rm.setValue("other:isaggregate", "false");
                    rm.setValue("isreadonly", "true");
                    praefixCacheAttribs.Add(companyColumnNames[i].ToLower());
					rm.saveRow();
					i++;
				}

				String url = HubSpotEndpoints.getUrl(HubSpotEndpoints.HubSpotObjectType.CompanyProperties);
				String repelem = HubSpotEndpoints.getRepeatElement(HubSpotEndpoints.HubSpotObjectType.CompanyProperties);
	            base.Connection.SetAttr("url", url);
				base.Connection.SetAttr("repeatelement", repelem);
	            rm.executeCommand(new RequestExecutor(), base.Connection, this);

                i = 0;
                while(i < columns.size())
                {
                    ColumnInfo2 column = (ColumnInfo2)columns.get(i);
                    Context.setValue("columnname", column.ColumnName);
                    Context.setValue("systemdatatype", column.DataType);
                    Context.setValue("DataType", column.DataType);
                    // Unlike the fixed columns, every discovered company property is writable.
                    Context.setValue("isreadonly", "false");
                    Context.setValue("iskey", "false");
                    Context.setValue("other:selectname", column.SelectName);
                    Context.setValue("other:outputname", column.OutputName);
                    Context.setValue("other:isaggregate", "false");
                    Context.setValue("other:relativexpath", "");
                    Context.setValue("description", column.Description);
                    Context.saveRow();
                    i++;
                }
			}
			else if(StringUtil.isEqual(tablename, "Deals"))
			{
				int i = 0;
				while(i < dealColumnNames.Length)
				{
					rm.setValue("columnname", dealColumnNames[i]);
					rm.setValue("systemdatatype", dealColumnTypes[i]);
					rm.setValue("DataType", dealColumnTypes[i]);

					bool isKey = false;
					if(i == 0)
					{
						isKey = true;
					}
					rm.setValue("iskey", isKey.ToString());

					Context.setValue("other:selectname", "");
					rm.setValue("other:outputname", dealOutputNames[i]);
					rm.setValue("other:relativexpath", dealRelativeXPaths[i]);
					if(!HttpUtil.isUnassigned(dealRelativeXPaths[i]))
					{
						rm.setValue("other:isaggregate", "true");
					}
					else
					{
						rm.setValue("other:isaggregate", "false");
					}
					// Read-only follows the key flag, so DealId cannot be written while IsDeleted
					// and the association columns can.
					rm.setValue("isreadonly", isKey ? "true" : "false");
                    praefixCacheAttribs.Add(dealColumnNames[i].ToLower());
					rm.saveRow();
					i++;
				}

				String url = HubSpotEndpoints.getUrl(HubSpotEndpoints.HubSpotObjectType.DealProperties);
				String repelem = HubSpotEndpoints.getRepeatElement(HubSpotEndpoints.HubSpotObjectType.DealProperties);
	            base.Connection.SetAttr("url", url);
				base.Connection.SetAttr("repeatelement", repelem);
	            rm.executeCommand(new RequestExecutor(), base.Connection, this);

                i = 0;
                while(i < columns.size())
                {
                    ColumnInfo2 column = (ColumnInfo2)columns.get(i);
                    Context.setValue("columnname", column.ColumnName);
                    Context.setValue("systemdatatype", column.DataType);
                    Context.setValue("DataType", column.DataType);
                    Context.setValue("isreadonly", "false");
                    Context.setValue("iskey", "false");
                    Context.setValue("other:selectname", column.SelectName);
                    Context.setValue("other:outputname", column.OutputName);
                    Context.setValue("other:isaggregate", "false");
                    Context.setValue("other:relativexpath", "");
                    Context.setValue("description", column.Description);
                    Context.saveRow();
                    i++;
                }
			}

            // options to both contacts and companies
            if(StringUtil.isEqual(tablename, "Contacts") || StringUtil.isEqual(tablename, "ContactsInList") ||
               StringUtil.isEqual(tablename, "Companies") || StringUtil.isEqual(tablename, "Deals"))
            {
                // Written after the discovered columns, this read-only row has no select or output
                // name and only describes an input parameter.
                Context.setValue("isreadonly", "true");
                Context.setValue("iskey", "false");
                Context.setValue("columnname", "ExtraUrlParameters");
                Context.setValue("systemdatatype", "string");
                Context.setValue("DataType", "string");
                Context.setValue("other:selectname", "");
                Context.setValue("other:outputname", "");
                Context.setValue("other:isaggregate", "false");
                Context.setValue("other:relativexpath", "");
                Context.setValue("description", "An input only property for specifying additional parameters when selecting data from HubSpot. Specify the parameters as name=value pairs in a comma separated list. For instance, 'param1=value1,param2=value2,param3=value3'.");
                Context.saveRow();
            }
		}

		/// <summary>
		/// Returns the same info block for every table, with wildcard input and output.
		/// </summary>
		public string GetDescription()
		{
			LogBuilder sb = new LogBuilder();
            sb.Append("<rsb:info                     desc='Lists columns for sys tables.'>");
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
		private string checkPraefix(string s)
		{
            // Example: with "firstname" registered, "FirstName" becomes "FirstName2"; if
            // "firstname2" is also taken, it tries "FirstName3", always appending to the original
            // s. Matching is case-insensitive because the cache holds lower-case names.
            string toReturn = s;
            int i = 2;
            while(praefixCacheAttribs.Contains(toReturn.ToLower()))
            {
                toReturn = s + i; // Notice that string + int will cast the int to a string automatically
                i += 1;
            }

            return toReturn;
        }

		/// <summary>
		/// Lower-cased names of every column emitted so far, fixed and discovered; this class only
		/// ever adds to it.
		/// </summary>
		private ObjectList praefixCacheAttribs = new ObjectList();

		/// <summary>
		/// Discovered columns, kept in ascending case-insensitive name order by addToSortedList.
		/// </summary>
		private ObjectList columns = new ObjectList();

        private void addToSortedList(ColumnInfo2 r)
        {
            bool inserted = false;

            int i = 0;
            while(i < columns.size())
            {
                ColumnInfo2 comp = (ColumnInfo2)columns.get(i);

                // Linear insertion: r goes before the first entry whose lower-cased name compares
                // greater, so equal names land after existing ones. Example: [Age, Zip] plus City;
                // Age compares less and Zip greater, so City goes in at index 1, giving [Age,
                // City, Zip].
                if(comp.ColumnName.ToLower().CompareTo(r.ColumnName.ToLower()) > 0)
                {
                    columns.insert(r, i);
                    inserted = true;
                    break;
                }

                i++;
            }
            // No entry compared greater, so r belongs at the end, which also covers an empty list.
            if(!inserted)
            {
                columns.Add(r);
            }
        }

        public void AddColumnFromProperty(ConnectorAttributes t)
        {
			// The label is preferred as the column name, and the property's internal name is the
			// fallback when the label is unassigned.
			string cname = t.GetAttr("label");
			if(HttpUtil.isUnassigned(cname))
			{
				cname = t.GetAttr("name");
			}
	        
            string cn = ToCamelCaseName(cname);
            // Renaming happens before cn is registered below, so a property never clashes with
            // itself.
            cn = checkPraefix(cn);
			ColumnInfo2 r = new ColumnInfo2();

			r.ColumnName = cn;
			// Mapping: number becomes double and bool becomes boolean; string, datetime and date
			// pass through; any other type, such as enumeration, becomes string.
			string type = t.GetAttr("type").ToLower();
			if(type.Equals("number"))
			{
				type = "double";
			}
			else if(type.Equals("bool"))
			{
				type = "boolean";
			}
			else if(!(type.Equals("string") || type.Equals("datetime") || type.Equals("date")))
			{
				type = "string";
			}
			r.DataType = type;
			// SelectName keeps the raw property name, and OutputName wraps it, e.g. name "email"
			// gives "properties_email_value".
			r.SelectName = t.GetAttr("name");
			r.OutputName = "properties_" + t.GetAttr("name") + "_value";
			r.Description = t.GetAttr("description");
			praefixCacheAttribs.Add(cn.ToLower());
			addToSortedList(r);
        }
    }

    /// <summary>
    /// Holds one discovered column; every field starts as an empty string rather than null.
    /// </summary>
    internal sealed class ColumnInfo2
    {
        public string ColumnName = "";
        public string OutputName = "";
        public string DataType = "";
        public string SelectName = "";
        public string Description = "";
    }
}
