/*
 * Returns the views of the list named by "list". Without a list it throws a coded error whose text
 * matches a catalog entry, so it can be localized. With a "viewid", GetView fetches that view and
 * the manager is kept in views. Otherwise GetViewCollection fetches every view, and
 * ReceiveViewDetails builds a ViewManager for each one. WriteView turns each result record into
 * outputs and writes the row.
 */
using System;

namespace AmazonS3Metadata
{
    internal class ViewListAction : ActionBase, IViewSink, IExecutable
    {
        private IActionContext context;

        public void Execute(IActionContext input)
        {
            context = input;
            listName = input.GetInput("list");
            string viewId = input.GetInput("viewid");
            ViewManager manager;
            if (ResponseDecoder.IsNullOrEmpty(listName))
            {
                // The check happens before any client is created, so a missing list fails without
                // configuring a connection.
                throw new CodedException("07007", "SharePointException", ErrorMessages.FormatMessage("The List must be specified to return Views."));
            }
            manager = new ViewManager(this);
            RequestHelper.Configure(input, manager);
            if (ResponseDecoder.IsGaePlatform())
            {
                ResponseDecoder.InitPlatform(input, null);
                manager.Config("UsePlatformHTTPClient=true");
            }
            try
            {
                // The handler is registered before either request, so each result record reaches
                // WriteView.
                manager.SetHandler(this);
                manager.SetListName(listName);
                if (!ResponseDecoder.IsNullOrEmpty(viewId))
                {
                    manager.SetViewId(viewId);
                    manager.GetView();
                    views.Add(manager);
                }
                else if (!ResponseDecoder.IsNullOrEmpty(listName))
                {
                    manager.GetViewCollection();
                }
                RequestHelper.Complete(input, manager);
            }
            catch (Exception ex)
            {
                RequestHelper.Cleanup(input, manager, ex);
                RequestHelper.ReportError(input, ex);
            }
        }

        public string GetStatusText()
        {
            string status = "";
            return status;
        }

        public void ReceiveViewIndex(int index, string value)
        {
        }

        /// <summary>
        /// Each view reported through this callback becomes its own ViewManager, tagged with the
        /// current list name.
        /// </summary>
        public void ReceiveViewDetails(string viewId, string viewName, string viewType, string url, bool isDefault)
        {
            ViewManager view = new ViewManager();
            view.SetViewId(viewId);
            view.SetViewName(viewName);
            view.SetViewType(viewType);
            view.SetDefaultView(isDefault);
            view.SetListName(listName);
            views.Add(view);
        }

        public void WriteView(IActionContext output)
        {
            IPropertyBag record = output.GetCurrentRecord();
            // A missing or unparseable "defaultview" becomes false, so the output is "False"; a
            // true value gives "True".
            output.SetOutput("IsDefault", ResponseDecoder.ParseBool(record.GetValue("defaultview"), false).ToString());
            output.SetOutput("list", listName);
            // The view id comes from the record's "name" and the display name from "displayname".
            output.SetOutput("viewid", record.GetValue("name"));
            output.SetOutput("name", record.GetValue("displayname"));
            // "fields" and "query" are output only when the record has non-empty values for them.
            if (!ResponseDecoder.IsNullOrEmpty(record.GetValue("viewfields")))
            {
                output.SetOutput("fields", record.GetValue("viewfields"));
            }
            if (!ResponseDecoder.IsNullOrEmpty(record.GetValue("query")))
            {
                output.SetOutput("query", record.GetValue("query"));
            }
            output.WriteRow();
        }

        private ObjectList views = new ObjectList();
        private string listName = "";
    }
}
