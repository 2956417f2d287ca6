using System;
using System.Collections.Generic;
using System.Web;
using System.Data;

namespace SapConnector
{
    using System.ComponentModel;
    using System.Resources;
    using System.Runtime.CompilerServices;
    using System.Runtime.Versioning;
    ///<details>
    /// Executes the SAP function call.
    ///</details>
    internal class QueryInfoHandler : RfcConnectionBase, IRfcFunction
    {

        public string Describe()
        {
            string sXML = "<rsb:info desc='Get columns and data from a table.'>" + RfcDocConstants.CommonInputs + "<input name=internalconfig#     desc='Sets a configuration setting on component.'/>"
                + "<input name='UserGroup' desc='The user group to return queries for.' required='true' />"
                + "<input name='Query' desc='The name of the query.' required='true'/>"
                + "<input name='Workspace' desc='The workspace to use when executing the query.' values='Global,Local' default='Global'/>"
                + "<output name='FieldClass' desc='The class of the query field.'/>"
                + "<output name='FieldName' desc='The name of the query field.'/>"
                + "<output name='FieldApiName' desc='The api name of the query field.'/>"
                + "<output name='FieldDescription' desc='The description of the query field.'/>"
                + "<output name='FieldType' desc='The type of the query field.'/>"
                + "<output name='FieldInputIndex' desc='The index of the input for the query. When executing a query, the field index, not name, is used to specify an input.'/>"
                + "<output name='FieldDecimals' desc='The decimals response value of the query field.'/>"
                + "<output name='FieldLength' desc='The length of the query field.'/>"
                + "</rsb:info>";
            return sXML;
        }

        public void Execute(ITableConnection centObj)
        {
            try
            {
                ApplyConnectionSettings(centObj);

                String userGroup = centObj.GetFieldType("UserGroup");
                // A missing workspace defaults to global (1); a value other than global or local
                // leaves the workspace unchanged.
                if (CommonHelpers.IsNullOrEmpty(centObj.GetFieldType("Workspace")))
                {
                    Builder.SetWorkspace(1);//global
                }
                else
                {
                    // The comparison is case-insensitive, so "Global" and "GLOBAL" both select the
                    // global workspace.
                    if (centObj.GetFieldType("Workspace").ToLower().Equals("global"))
                    {
                        Builder.SetWorkspace(1);//global
                    }
                    else if (centObj.GetFieldType("Workspace").ToLower().Equals("local"))
                    {
                        Builder.SetWorkspace(0);//local
                    }
                }
                Builder.SetQueryName(centObj.GetFieldType("Query"));
                Builder.SetUserGroup(userGroup);
                Builder.LoadQuery();
                /**
              * Very sketchy way of getting both exports and imports from a query. Put the results from exports into a
              * hashtable (the ones from EXPORT), and loop over the imports. If we found a export field with the same name
              * as the import, then name it as such. Otherwise, list it as a Query.Input. If its in the export and not the
              * import, list it as a output.
             *	
            **/
                List<QueryInfoHandler.QueryField> qif_list = new List<QueryInfoHandler.QueryField>();
                // Maps each trimmed output name to its index in qif_list, so later inputs can be
                // matched to outputs.
                NameIndex hsAdded = new NameIndex();
                for (int i = 0; i < Builder.GetOutputCount(); i++)
                {
                    String sType = GetFieldTypeName(Builder.GetOutputType(i));
                    QueryInfoHandler.QueryField qif = new QueryInfoHandler.QueryField();
                    qif.Name = Builder.GetOutputName(i).Trim();
                    qif.Type = sType;
                    qif.Description = Builder.GetOutputDescription(i).Trim();
                    qif.Decimals = Builder.GetOutputDecimals(i);
                    qif.InputIndex = "";
                    qif.Length = Builder.GetOutputLength(i);
                    qif.FieldClass = "output";
                    // If two outputs share a name, the later index replaces the earlier one, and
                    // inputs then attach only to that later entry.
                    hsAdded.Put(qif.Name, i);
                    qif_list.Add(qif);
                }
                for (int i = 0; i < Builder.GetInputCount(); i++)
                { //imports

                    QueryInfoHandler.QueryField qif = new QueryInfoHandler.QueryField();
                    Builder.SelectInput(i);
                    // The lookup uses the trimmed input name, matching how output names were
                    // stored, so a name with padding is merged into the output field.
                    if (hsAdded.ContainsKey(Builder.GetInputName().Trim()))
                    {
                        // The index is read back through a string, so hsAdded.Get must return a
                        // value that prints as an integer.
                        int iIndex = CommonHelpers.ParseInteger("" + hsAdded.Get(Builder.GetInputName().Trim()));
                        // QueryField is a class, so changing qif here updates the output entry
                        // already in the list; it is not re-added.
                        qif = qif_list[iIndex];
                        qif.InputIndex = "" + Builder.GetInputId();

                        if (!CommonHelpers.IsNullOrEmpty(Builder.GetInputDescription()))
                        {
                            // An input description fills in only a blank output description and
                            // never overwrites one.
                            if (CommonHelpers.IsNullOrEmpty(qif.Description))
                            {
                                qif.Description = Builder.GetInputDescription();
                            }
                        }
                    }
                    else
                    {
                        // Inputs with no matching output become separate "input" entries, and only
                        // these get an ApiName.
                        String sType = GetFieldTypeName(Builder.GetInputType());
                        qif.Name = Builder.GetInputName().Trim();
                        qif.ApiName = Builder.GetInputApiName().Trim();
                        qif.Description = Builder.GetInputDescription().Trim();
                        qif.Type = sType;
                        qif.InputIndex = "" + Builder.GetInputId();
                        qif.Length = Builder.GetInputLength();
                        qif.FieldClass = "input";
                        qif_list.Add(qif);
                    }
                }
                for (int i = 0; i < qif_list.Count; i++)
                {
                    QueryInfoHandler.QueryField qif = qif_list[i];
                    // Entries with an empty name are kept in the list but never written as output.
                    if (CommonHelpers.IsNullOrEmpty(qif.Name))
                        continue;
                    centObj.SetFieldValue("FieldClass", qif.FieldClass);
                    centObj.SetFieldValue("FieldName", qif.Name);
                    centObj.SetFieldValue("FieldApiName", qif.ApiName);
                    centObj.SetFieldValue("FieldDescription", qif.Description);
                    centObj.SetFieldValue("FieldType", qif.Type);
                    centObj.SetFieldValue("FieldInputIndex", qif.InputIndex);
                    centObj.SetFieldValue("FieldDecimals", "" + qif.Decimals);
                    centObj.SetFieldValue("FieldLength", "" + qif.Length);
                    centObj.ClearParameters();
                }
            }
            catch (Exception exc)
            {
                String msg = exc.Message;
                if (HasError && !CommonHelpers.IsNullOrEmpty(centObj.GetFieldType("RFCUrl")))
                {
                    throw MessageCatalog.CreateException("Get Query Info", "ERROR: {0}. Message: {1}", new object[2] { ErrorCode, this.ErrorMessage });
                }
                else
                {
                    // Other failures are wrapped as ConnectorException using only the message
                    // text.
                    throw new ConnectorException(msg);
                }

            }
            finally
            {
                // Always disconnects, even when loading the query fails.
                Builder.Disconnect();
            }
        }
        /// <summary>
        /// Fields start as empty strings or zero, so unset values are written as "" or "0" instead
        /// of null.
        /// </summary>
        internal sealed class QueryField
        {
            public QueryField() { }

            public string Type = "";

            public string Name = "";

            public string ApiName = "";

            public string Description = "";

            public string FieldClass = "";

            public string InputIndex = "";

            public int Length = 0;

            public int Decimals = 0;
        }
    }
}
