using System;
using System.Web;
using System.Data;

namespace SapConnector
{
    using System.Resources;
    using System.Runtime.CompilerServices;
    using System.Runtime.Versioning;

    /// <summary>
    /// Lists field details for each table named in the "Tables#" input, one output row per field
    /// attribute.
    /// </summary>
    internal class FieldInfoHandler : RfcFunctionOperationBase, IRfcFunction
    {

        public string Describe()
        {
            string sXML = "<rsb:info desc='Calls the specified RFC function.'>" + RfcDocConstants.CommonInputs + "<input name=internalconfig#     desc='Sets a configuration setting on component.'/>"
                + "<input name='Tables#' desc='The specific tables to get field info about.' default=''/>"
                + "<output name='Tables#' desc='A comma separated list to get field info about.'/>"
                + "<output name='Row' desc='The row index of the current output.'/>"
                + "<output name='Column' desc='The column index of the current output.'/>"
                + "<output name='Name' desc='The name of the current output column.'/>"
                + "<output name='Value' desc='The value of the current output item in the table.'/>"
                + "</rsb:info>";
            return sXML;
        }

        public void Execute(ITableConnection centObj)
        {
            string sTable = "";
            try
            {
                InitializeConnection(centObj);
                Function.SetFunction("DDIF_FIELDINFO_GET");
                Function.LoadMetadata();
                // Parameter positions are looked up by name because their order comes from the
                // loaded metadata; -1 means the parameter was not found.
                int iALI = -1;
                int iTNI = -1;
                for (int i = 0; i < Function.GetParameterCount(); i++)
                {
                    if ("ALL_TYPES".Equals(Function.GetParameterName(i)))
                    {
                        iALI = i;
                    }
                    else if ("TABNAME".Equals(Function.GetParameterName(i)))
                    {
                        iTNI = i;
                    }
                }
                // TABNAME is required, but ALL_TYPES is optional and is set only when the function
                // module declares it.
                if (iTNI == -1)
                {
                    throw MessageCatalog.CreateException("GetFieldInfo", "Unable to find the parameter {0} on function module {1}.", new object[2] { "TABNAME", "DDIF_FIELDINFO_GET" });
                }

                for (int fti = 0; fti < centObj.GetFieldCount("Tables"); fti++)
                {
                    sTable = centObj.GetFieldValue("Tables", fti);
                    // Empty entries in the table list are skipped rather than sent as a blank
                    // table name.
                    if(!CommonHelpers.IsNullOrEmpty(sTable))
                    { 
                        if (iALI != -1)
                            Function.SetParameterValue(iALI, "T");
                        Function.SetParameterValue(iTNI, sTable);
                        Function.Execute();
                        // Only the DFIES_TAB table is read; other tables returned by the call are
                        // ignored.
                        for (int i = 0; i < Function.GetTableCount(); i++)
                        {
                            Function.SelectTable(i);
                            if ("DFIES_TAB".Equals(Function.GetTableName()))
                            {
                                for (int j = 0; j < Function.GetRowCount(); j++)
                                {
                                    Function.SelectRow(j);
                                    // Row is the index within the current table's result, so it
                                    // restarts at 0 for each table.
                                    centObj.SetFieldValue("Row", (j).ToString());
                                    for (int k = 0; k < Function.GetFieldCount(); k++)
                                    {
                                        centObj.SetFieldValue("Column#", k + "");
                                        centObj.SetFieldValue("Name#", Function.GetFieldName(k));
                                        // When a character set is configured, field bytes are
                                        // decoded with it; otherwise the default byte conversion
                                        // is used.
                                        if (!CommonHelpers.IsNullOrEmpty(CharacterSet))
                                        {
                                            centObj.SetFieldValue("Value#", CommonHelpers.GetStringWithEncoding(Function.GetFieldBytes(k), CharacterSet));
                                        }
                                        else
                                        {
                                            centObj.SetFieldValue("Value#", CommonHelpers.BytesToString(Function.GetFieldBytes(k)));
                                        }
                                    }
                                    // The table name is written on every output row so rows from
                                    // different tables can be told apart.
                                    centObj.SetFieldValue("Tables", sTable);
                                    centObj.ClearParameters();
                                }
                            }
                        }
                    }
                }
            }
            catch (RfcException csCism)
            {
                // The stored error code and message are reported only when an error was flagged
                // and an RFCUrl input is present; otherwise the original exception is rethrown.
                if (HasError && !CommonHelpers.IsNullOrEmpty(centObj.GetFieldType("RFCUrl")))
                {
                    throw MessageCatalog.CreateException("GetFieldInfo", "ERROR: {0}. Message: {1}", new object[2] { ErrorCode, ErrorMessage });
                }
                else
                {
                    throw csCism;
                }
            }
            finally
            {
                // The function is always closed, including after an exception.
                Function.Close();
            }
        }
    }
}
