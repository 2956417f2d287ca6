using System;
using System.Web;
using System.Data;

namespace SapConnector
{
    using System.Resources;
    using System.Runtime.CompilerServices;
    using System.Runtime.Versioning;

	///<details>
	/// Executes the SAP function call.
	///</details>
	internal class QueryListHandler : RfcConnectionBase, IRfcFunction
    {

        /// <summary>
        /// Lists saved queries; an empty Query or UserGroup becomes the * wildcard.
        /// </summary>
        public string Describe()
        {
            string sXML = "<rsb:info desc='Get columns and data from a table.'>" + RfcDocConstants.CommonInputs + "<input name=internalconfig#     desc='Sets a configuration setting on component.'/>"
                + "<input name='Query' desc='The name of the query to return results for. The wildcard * character may be used.' default='*' />"
                + "<input name='UserGroup' desc='The user group to return queries for. The wildcard * character may be used.' default='*' />"
                + "<input name='Workspace' desc='The workspace to use when executing the query.' values='Global,Local' default='Global'/>"
                + "<output name='QueryName' desc='The name of the query.'/>"
                + "<output name='UserGroup' desc='The user group the query is associated with.'/>"
                + "<output name='Variant' desc='The variant associated with the query.'/>"
                + "</rsb:info>";
            return sXML;
        }

        public void Execute(ITableConnection centObj)
        {
            try
            {
                ApplyConnectionSettings(centObj);

                String query = "*";
                String userGroup = "*";
                if (!CommonHelpers.IsNullOrEmpty(centObj.GetFieldType("UserGroup")))
                {
                    userGroup = centObj.GetFieldType("UserGroup");
                }
                if (!CommonHelpers.IsNullOrEmpty(centObj.GetFieldType("Query")))
                {
                    query = centObj.GetFieldType("Query");
                }
                // The check uses "Workspace" but the branches read "workspace"; a value other than
                // global or local leaves the workspace unchanged.
                if (CommonHelpers.IsNullOrEmpty(centObj.GetFieldType("Workspace")))
                {
                    Builder.SetWorkspace(1);//global
                }
                else
                {
                    if (centObj.GetFieldType("workspace").ToLower().Equals("global"))
                    {
                        Builder.SetWorkspace(1);//global
                    }
                    else if (centObj.GetFieldType("workspace").ToLower().Equals("local"))
                    {
                        Builder.SetWorkspace(0);//local
                    }
                }
                // The user group and query name must be set before ListQueries runs, because they
                // act as its filters.
                Builder.SetUserGroup(userGroup);
                Builder.SetQueryName(query);
                Builder.ListQueries();
                for (int i = 0; i < Builder.GetQueryCount(); i++)
                {
                    centObj.SetFieldValue("QueryName", Builder.GetQueryName(i));
                    centObj.SetFieldValue("UserGroup", Builder.GetQueryUserGroup(i));
                    centObj.SetFieldValue("Variant", Builder.GetQueryVariant(i));
                    // Each query becomes one output row; ClearParameters ends the current row.
                    centObj.ClearParameters();
                }
            }
            catch (Exception CsException)
            {
                String msg = CsException.Message;
                if (HasError && !CommonHelpers.IsNullOrEmpty(centObj.GetFieldType("RFCUrl")))
                {
                    throw MessageCatalog.CreateException("ListQueries", "ERROR: {0}. Message: {1}", new object[2] { ErrorCode, this.ErrorMessage });
                }
                else
                {
                    throw new ConnectorException(msg);
                }

            }
            finally
            {
                // Always disconnects, even when listing fails.
                Builder.Disconnect();
            }
        }
    }
}
