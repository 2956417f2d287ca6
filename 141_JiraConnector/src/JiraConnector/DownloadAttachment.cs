/*
 * Downloads a Jira attachment by id in two GETs. Execute builds parameters for the attachment
 * metadata URL, stores them with the request, file location and stream in fields, and hands this
 * object to a PagedRequestRunner. SaveAttachment fetches the metadata, follows its content URL,
 * and writes the metadata and bytes back into attachmentInfo and content for Execute. The result
 * goes to a file when FileLocation is set, otherwise to the supplied stream, otherwise into the
 * FileData output.
 */
using System;

namespace JiraConnector
{
    internal class DownloadAttachment : ExecutableOperation, IRequestCallback
    {
        private ConnectionHandle connection;
        public string GetDefaultValue()
        {
            string result = null;
            return result;
        }
        public void Execute(OperationRequest request)
        {
            // AttachmentId is validated first, so nothing is requested or written without it.
            if (ConnectionStringParser.Kp(request.NT("AttachmentId")))
            {
                throw JiraErrors.CreateError(0, "'{0}' is required for this operation.", new object[]
                {
                    "AttachmentId"
                });
            }
            this.request = request;
            this.fileLocation = request.NT("FileLocation");
            this.fileStream = (IStreamWrapper)request.Nz("stream:FileStream");
            this.connection = (ConnectionHandle)request.Nz("connection");
            // connection.p is called with OperationKind.V only when the download is written to a
            // file location.
            if (!ConnectionStringParser.Kp(this.fileLocation))
            {
                this.connection.p(OperationKind.V, "DownloadAttachment");
            }

            this.parameters = request.TP();
            ConnectionStringParser.mt(request.Tj(), this.parameters, false);
            string text = request.NT("BaseApiUrl") + "attachment/" + request.NT("AttachmentId");
            this.parameters.Iz("url", text);
            this.parameters.Iz("requesttype", "get");
            this.parameters.Iz("repeatelementxpath", "/json");
            this.RunRequest();
            request.TM().gI("*");
            if (!ConnectionStringParser.Kp(this.fileLocation))
            {
                // The file path is resolved only after the request, so that the filename from the
                // attachment metadata is available.
                this.fileLocation = DownloadAttachment.ResolveFilePath(request, this.fileLocation, this.attachmentInfo);
                qrV.n(request, this.content, this.fileLocation, 2);
            }
            else
            {
                // When a stream was supplied, SaveAttachment already sent the body to it, so no
                // FileData output is added.
                if (this.fileStream == null)
                {
                    request.IO("FileData", ConnectionStringParser.CU(this.content));
                }
            }
            request.IO("Success", "True");
            request.Tb();
        }

        private void RunRequest()
        {
            PagedRequestRunner runner = new PagedRequestRunner((ConnectionInfo)this.connection, this);
            runner.o(true);
        }

        /// <summary>
        /// A path containing a dot is treated as a full file name and returned unchanged.
        /// Otherwise, if the path contains the nkV.S() string but does not end with it, that string
        /// is appended. Then FileName, or the attachment's filename when FileName fails Kp, is
        /// added. The filename keeps only the text after its last / or \, and . or .. becomes
        /// empty, so a/b/report.pdf becomes report.pdf.
        /// </summary>
        private static string ResolveFilePath(OperationRequest request, string path, ResultRow attachmentInfo)
        {
            if (!path.Contains("."))
            {
                if (path.Contains(nkV.S()))
                {
                    path += (path.EndsWith(nkV.S()) ? "" : nkV.S());
                }
                if (ConnectionStringParser.Kp(request.NT("FileName")))
                {
                    string fileName = attachmentInfo.gk("filename");
                    if (fileName != null)
                    {
                        fileName = fileName.Substring(fileName.LastIndexOfAny(new char[] { '/', '\\' }) + 1);
                        if (fileName == "." || fileName == "..")
                        {
                            fileName = "";
                        }
                    }
                    path += fileName;
                }
                else
                {
                    path += request.NT("FileName");
                }
            }
            return path;
        }

        public void SaveAttachment()
        {
            try
            {
                JiraRestRequest restRequest = new JiraRestRequest();
                // Only the first metadata row is used; its content column is passed to sd as the
                // download target.
                this.attachmentInfo = this.request.Ik(restRequest, this.parameters)[0];
                string text = this.attachmentInfo.gk("content");
                restRequest = new JiraRestRequest(this.request);
                restRequest.sd(null, text);
                // Streaming is chosen only when no file location is set and a stream exists; every
                // other case stores uy's result in content.
                if (ConnectionStringParser.Kp(this.fileLocation) && this.fileStream != null)
                {
                    restRequest.e.Wb(this.fileStream);
                    restRequest.u.m();
                }
                else
                {
                    this.content = new HttpClient().uy(restRequest.u, "GET");
                }
            }
            catch (System.Exception e)
            {
                // Exceptions for which ExceptionFactory.C holds are rethrown unchanged; all others
                // are wrapped as a download error with code 262146.
                if (ExceptionFactory.C(e))
                {
                    throw;
                }
                throw JiraErrors.CreateException(e, 262146, "Error while downloading attachment.", new object[0]);
            }

        }

        public BatchList<ResultRow> GetResults()
        {
            BatchList<ResultRow> result = null;
            return result;
        }

        private byte[] content = null;
        private IStreamWrapper fileStream;
        private string fileLocation;
        private OperationRequest request;
        private ResultRow parameters;
        private ResultRow attachmentInfo;
    }
}
