/*
 * Downloads a file's content with a GET to files/{FileID}/content, optionally pinned to
 * FileVersionID. The bytes go to one of three places: a FileStream object supplied by the caller,
 * a file under DownloadTo, or the FileData field. When DownloadTo is given without a Name, this
 * instance becomes the listener. OnHeaderReceived then takes the file name from
 * Content-Disposition, checks that the joined path stays inside DownloadTo, opens the file and
 * attaches it as the body stream during the transfer. Failures in that callback are parked in
 * pendingError, and Accept rethrows them after the request returns.
 */
using System;
using System.Linq;
using System.IO;

namespace DataProvider
{
    /// <summary>
    /// Represents the entry point for the command DownloadFile.
    /// </summary>
    internal class FileDownload : ReplayListener, IIdentified
    {

        public static String[] ErrorPaths = {"/json/message", "/json/context_info/errors/*/message" };
        public static String[] StatusPaths = {"/json/status"};

		private RequestContext requestContext;

		private HttpRequest httpConnection;

		/// <summary>
		/// Target for the body: the caller's stream, a file opened in Accept, or one opened later
		/// from the response header. When it stays null, the bytes come back as the result array
		/// instead.
		/// </summary>
		private DataStream fileStream;

		/// <summary>
		/// Set inside OnHeaderReceived while the transfer is running; Accept throws it once the GET
		/// call returns.
		/// </summary>
		private DetailedException pendingError;

        public void Accept(RequestContext context)
        {
            this.requestContext = context;
			String fileId = context.La("FileID");
			if (StringUtil.vO(fileId)) {
				throw new DetailedException("", "FileId is required.");
			}
			ConnectionContext connection = (ConnectionContext) context.Lk("connection");
			String downloadTo = context.La("DownloadTo");
			bool hasDownloadTo = !StringUtil.vO(downloadTo);
			if (hasDownloadTo) {
				// The disk-access permission check runs only when a DownloadTo folder is given.
				connection.CheckConstraintAllowed(ScriptingOptions.DiskIo, "DownloadFile");
			}
            AttributeCollection2 settings = context.OQ();
            StringUtil.Uk(context.OR(), settings, false);
            StringUtil.tV(settings, FileDownload.ErrorPaths, FileDownload.StatusPaths);
            HttpRequest2 httpRequest = new HttpRequest2(settings, ConnectionHelper.GetConnectionLogger(context));
            httpRequest.SetAuthorization("Bearer " + settings.Lf("accesstoken"));
            httpRequest.SetAccept("*/*");
            httpRequest.SetHeader("Expect", "100-Continue");
            httpRequest.SetHeader("Proxy-Connection", "Keep-Alive");
            // Keeps the transfer from closing the stream; Accept handles the stream itself after
            // the request and reports a failure there as a close error.
            httpRequest.AddInternalConfigLine("CloseStreamAfterTransfer=FALSE");
            String asUserId = context.La("AsUserId");
            if (!StringUtil.vO(asUserId))
            {
                httpRequest.SetHeader("As-User", asUserId);
            }
            String version = context.La("FileVersionID");
            // Without a version the URL is unchanged; with version 123 it ends in
            // /content?version=123.
            version = StringUtil.vO(version) ? "" : "?version=" + version;
            String url = "https://api.box.com/2.0/files/" + context.La("FileID") + "/content" + version;
            httpRequest.SetUrl(url);
            ReplayListener listener = new ReplayListener();
            this.fileStream = (DataStream) context.Lk("stream:FileStream");
            // A caller-supplied stream takes priority; DownloadTo is used only when no stream
            // object was given.
            if(this.fileStream == null && hasDownloadTo) {
                    string name = context.La("Name");
                    if (!StringUtil.vO(name))
                    {
                        if (StringUtil.tX(context.La("UseSimpleName"), false))
                        {
                            name = CleanFileName(name);
                        }
                        string path = StringUtil.F(downloadTo, name);
                        this.fileStream = (DataStream) SecureFile.OpenStream(context, path, 2);

                    }
                    else {
                        // Without a Name the file cannot be opened yet, so this instance becomes
                        // the listener and opens it when the Content-Disposition header arrives.
                        listener = this;
                    }
				
            }
            // This may still be null here; in the header-driven case the stream is attached later
            // through SetBodyStream.
            httpRequest.SetRequestBody(this.fileStream);
            httpConnection = new HttpRequest(httpRequest);

            byte[] array = listener.l(httpConnection, "GET");
            if (pendingError != null)
            {
                throw pendingError;
            }
            if (this.fileStream != null)
            {
                try
                {
                    this.fileStream.Oe();
                }
                catch (Exception)
                {
                    throw QueryErrorBuilder.CreateException("", "Failed to close the stream for the FileStream object/File handle you have specified.", new Object[0]);
                }
            }
			context.OV().Nu("*");
            // FileData is added only when the returned array has content, so a download routed to
            // a stream adds no such field.
            if (array != null && array.Length > 0)
            {
                context.hS("FileData", StringUtil.IB(array));
            }
			context.hS("Success", "true");
            context.Oh();
            
        }

        /// <summary>
        /// Takes the third piece from StringUtil.Ui on ';' and then the second piece from
        /// StringUtil.UX on two single quotes. A header that yields fewer pieces throws an index
        /// error, which OnHeaderReceived turns into pendingError.
        /// </summary>
        private static String getFileNameFromResponse(String input)
        {
            String[] array = StringUtil.Ui(input, ';');
            String[] array2 = StringUtil.UX(array[2], "''");
            String text = StringUtil.vE(StringUtil.ty(array2[1], "\"", ""));
            return text;
        }

        /// <summary>
        /// Resolves both paths to absolute form and requires the file path to start with the folder
        /// plus a trailing separator, ignoring case. A name with .. that climbs out is rejected. A
        /// sibling such as /data/dl2 is also rejected against /data/dl, because /data/dl/ is not
        /// its prefix. An empty folder means the current directory.
        /// </summary>
        private static bool IsInsideFolder(String folder, String path)
        {
            String basePath = Path.GetFullPath(String.IsNullOrEmpty(folder) ? "." : folder);
            if (!basePath.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                basePath += Path.DirectorySeparatorChar;
            }
            String fullPath = Path.GetFullPath(path);
            return fullPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Runs the text through StringUtil.ty once for each of the eight listed characters, with
        /// an empty replacement, in the order listed.
        /// </summary>
        private static String CleanFileName(String text)
        {
            String[] array = new String[] { "/", "\\", ":", "*", "?", "<", ">", "|" };
            String[] array2 = array;
            for (int i = 0; i < array2.Length; i++)
            {
                String value = array2[i];
                text = StringUtil.ty(text, value, "");
            }

            return text;
        }

        public override void OnHeaderReceived(String s, String t)
        {
            base.OnHeaderReceived(s, t);
            if (StringUtil.tA(s, "content-disposition"))
            {
                try
                {
					String downloadTo = this.requestContext.La("DownloadTo");
					String r = getFileNameFromResponse(t);
					if (StringUtil.tX(this.requestContext.La("UseSimpleName"), false))
					{
						r = CleanFileName(r);
					}
					String text = StringUtil.F(downloadTo, r);
					// The containment check runs on the joined path before any file is opened, so
					// a rejected name never opens a file.
					if (!IsInsideFolder(downloadTo, text))
					{
						throw new IOException("The file name resolves outside of the DownloadTo folder.");
					}
					this.fileStream = (DataStream) SecureFile.OpenStream(this.requestContext, text, 2);
                    httpConnection.SetBodyStream(this.fileStream);
                }
                catch (System.Exception) {
                    pendingError = QueryErrorBuilder.CreateException("500", "The filename, directory name, or volume label syntax is incorrect, please double-check the values provided for Name and DownloadTo parameters, or configure UseSimpleName connection property to clean invalid characters from file names.", new Object[0]);
                }
            }
        }

        public String GetIdentifier() { return default(String); }



    }
}
