/*
 * Lists the table names for the connection, where each table is a sheet of a spreadsheet. Like
 * column discovery, it first fills the request from configuration and falls back to the feed link
 * of the first listed spreadsheet, saving it as the connection's default. It then answers from
 * what the request names. A single TableName is echoed back, a list of Tables is returned as one
 * record each, and otherwise each worksheet name from the worksheet list request becomes a record.
 */
using System;

namespace App.Connector.Data
{
    class TableListOperation : OperationBase

    {

        public RequestContext Context;

        public String GetOperationInfo()
        {
            XmlBuilder buf = new XmlBuilder();
            buf.Write("<rsb:info                     desc='Gets table names by listing sheets available for each spreadsheet, after first setting up the connection.'>");
            buf.Write("<input name='*'               desc='Inputs may vary for various operations.' />");
            buf.Write("<output name='id'             desc='Id of the returned entity.' />");
            buf.Write("<output name='*'              desc='Entities may be returned with many values.' />");
            buf.Write("</rsb:info>");
            String info = buf.ToString();
            return info;
        }

        /// <summary>
        /// Context is stored so that the response methods write to this request; each EndRecord
        /// closes one table-name row.
        /// </summary>
        public void ExecuteTableListing(RequestContext OMObj)
        {
            this.Context = OMObj;
            RequestParameters evdeFen = Context.GetData();
            evdeFen.SetErrorList(Context.GetErrorList());
            ConfigurationReader.GetConfigurationInfo(Context, evdeFen);
          
            // The spreadsheet lookup runs before the branches below, so the worksheet listing sees
            // the resolved feedlink; an empty feed link from the list is reported as not found.
            if (StringSplitter.IsEmpty(evdeFen.GetValue("spreadsheet")))
            {
                RequestParameters[] items;
                items = ((IRequestExecutor)Context).InvokeInternalCommand(new SpreadsheetListRequest(), evdeFen);
                RequestParameters tempDoc = items[0];
                ConnectionServices sweObj = (ConnectionServices)OMObj.GetService("language.service");
                RequestParameters connWalker = sweObj.GetCrdWalkerObj("_connection");
                if (StringSplitter.IsEmpty(tempDoc.GetValue("ggl:feedlink")))
                {
                    throw ErrorFactory.GetException("Google Exception", "The specified spreadsheet or worksheet cannot be found.");
                }
                evdeFen.SetValue("feedlink", tempDoc.GetValue("ggl:feedlink"));
                connWalker.SetValue("_defaultSpreadsheet", tempDoc.GetValue("ggl:feedlink"));
            }

            // TableName takes precedence over Tables, so a request with both gets back only the
            // single name.
            if (evdeFen.GetRepeatingElementSize("TableName") > 0)
            {
                //We are looking for a single result, so we just set the TableName value as specified by the user
                Context.AddResponseColumn("TableName", evdeFen.GetValue("TableName"));
                Context.EndRecord();
            }
            else if (evdeFen.GetRepeatingElementSize("Tables") > 0)
            {
                //we have been provided with a list of tab names, so we iterate through them and add them as row elements
                for (int i = 0; i < evdeFen.GetRepeatingElementSize("Tables"); i++)
                {
                    Context.AddResponseColumn("TableName", evdeFen.GetValue("Tables", i));
                    Context.EndRecord();
                }
            }
            else
            {
                //List all of the tabs that are available within the provided spreadsheet
                RequestParameters[] items;
                items = ((IRequestExecutor)Context).InvokeInternalCommand(new WorksheetListRequest(), evdeFen);


                // Emits one record per worksheet, in the order the list request returns them.
                foreach (RequestParameters cItem in items)
                {
                    Context.AddResponseColumn("TableName", cItem.GetValue("ggl:sheetname"));
                    Context.EndRecord();
                }
            }
        }
    }
   
}
