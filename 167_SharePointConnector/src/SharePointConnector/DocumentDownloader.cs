/*
 * Downloads a document from a SharePoint library by building a spsDownloadDocument request and
 * running it with itself as callback. The context saved in Execute lets HandleResult push each
 * result row's Success value as output. The folder part of the library path becomes the
 * connection's _subsite. The download stream is chosen in order: a File parameter that is an
 * InputStream, or else the stream:filestream object when no local File path is given. The local
 * path is still sent as LocalFile in either case.
 */
namespace SharePointConnector {
      internal class DocumentDownloader : IOperation, IFeedCallback {
            private RequestContext context;

            public void HandleResult(BatchPart result) {
                  // Result rows are expected to implement IItemResult so the underlying list row
                  // can be read.
                  ListItemRow row = ((IItemResult)result).GetRow();
                  context.SetOutput("Success", row.GetValue("Success"));
                  context.PushOutput();
            }

            public string GetTitle() {
                  string title = null;
                  return title;
            }

            public void Execute(RequestContext context) {
                  this.context = context;
                  string library = context.GetValue("Library");
                  ClientConnection connection = (ClientConnection)context.GetObject("connection");
                  // For example, a library of 'Sub/Docs' sets _subsite to the normalized form of
                  // 'Sub'; a library with no slash sets ''.
                  connection.SetProperty("_subsite", BulkOperationBase.GetFolderName(library));
                  BatchPart request = BatchPartFactory.Create();
                  string localFile = context.GetValue("File");
                  object fileParameter = BulkOperationBase.FindParameter(context, "File");
                  if (!StringHelper.IsNullOrEmpty(localFile)) {
                        // The action is logged only when a local file path is given.
                        connection.LogAction(ActionTypes.StoredProcedure, "DownloadDocument");
                  }

                  if (fileParameter is InputStream) {
                        context.SetObject("FileDownloadStream", fileParameter);
                  }
                  else if (StringHelper.IsNullOrEmpty(localFile) && context.GetObject("stream:filestream") != null) {
                        context.SetObject("FileDownloadStream", context.GetObject("stream:filestream"));
                  }

                  request.SetValue("LocalFile", localFile);
                  request.SetValue("Library", library);
                  request.SetValue("list", library);
                  request.SetValue("Name", context.GetValue("Name"));
                  request.SetValue("RemoteFile", context.GetValue("RemoteFile"));
                  request.SetValue("operationname", "spsDownloadDocument");
                  ((IOperationRunner)context).RunOperation(new SharePointRequestHandler(), request, this);
            }
      }
}
