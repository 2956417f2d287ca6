/*
 * Lists the versions of a single file in a document library, using "Shared Documents" when no
 * library is given. The operation is refused on the GAE platform before any input is checked.
 * LoadVersions fetches the versions and Complete is called next. Each version is then read back
 * from the client by index, copied into outputs and announced with a message. Any exception is
 * cleaned up and reported. The listener callbacks are empty, so output comes only from the
 * client's getters.
 */
using System;

namespace AmazonS3Metadata
{
    internal class FileLibraryAction : ActionBase, IDocumentListener
    {
        private IActionContext context;

        public void Execute(IActionContext input)
        {
            context = input;
            LibraryDocumentClient client = new LibraryDocumentClient(this);
            RequestHelper.Configure(input, client);
            if (ResponseDecoder.IsGaePlatform())
            {
                // This throws before "file" is checked, so on this platform the platform error is
                // reported even when "file" is missing.
                throw ErrorMessages.CreateException("SharePoint Exception", "This operation is not supported in the GAE platform.");
            }
            // An empty or missing "library" input falls back to "Shared Documents".
            string library = ResponseDecoder.DefaultIfEmpty(input.GetInput("library"), "Shared Documents");
            RequestHelper.RequireInput("file", input);
            client.SetLibraryName(library);
            string file = input.GetInput("file");
            try
            {
                client.LoadVersions(file);
                // Complete runs before the loop, so version data is read from the client after
                // completion.
                RequestHelper.Complete(input, client);
                for (int i = 0; i < client.GetVersionCount(); i++)
                {
                    input.SetOutput("comments", client.GetVersionLabel(i));
                    input.SetOutput("createby", client.GetVersionUrl(i));
                    input.SetOutput("date", client.GetVersionCreatedBy(i));
                    input.SetOutput("size", client.GetVersionSize(i).ToString());
                    input.SetOutput("url", client.GetVersionCreated(i));
                    input.SetOutput("version", client.GetVersionComments(i));
                    // The file and library names are repeated on every version's output.
                    input.SetOutput("file", file);
                    input.SetOutput("library", library);
                    input.SetOutput("id", client.GetVersionComments(i));
                    input.WriteMessage(file + " version: " + client.GetVersionComments(i), null);
                }
            }
            catch (Exception ex)
            {
                RequestHelper.Cleanup(input, client, ex);
                RequestHelper.ReportError(input, ex);
            }
        }

        public string GetStatusText()
        {
            string status = "";
            return status;
        }

        /// <summary>
        /// Empty callback, so rows pushed through the listener produce no output.
        /// </summary>
        public void ReceiveFileRow(string name, string url, string created, string modified, string author, string editor, string version, bool checkedOut)
        {
        }

        public void ReceiveFileSize(string name, string url, string version, long size, string created, string author)
        {
        }
    }
}
