/*
 * Copies one file into a destination folder by POSTing a JSON body to files/{FileID}/copy and
 * mapping the JSON reply into the result row. Accept builds headers from the connection settings,
 * requires FileID and DestinationFolderId, and adds FileVersionID and NewName to the body only
 * when they are given. A RecordingListener captures the reply, and that text is handed to a
 * PagedJsonHandler that has this object registered as its page loader. The handler calls back into
 * Initialize for each row; ConfigureSink does nothing.
 */
using System;

namespace DataProvider
{
    /// <summary>
    /// Represents the entry point for the command CopyFile.
    /// </summary>
    internal class FileCopy : IIdentified, IPageLoader
    {

        /// <summary>
        /// Response locations for error messages and a status value; they are passed with the
        /// settings to StringUtil.tV before the request is built.
        /// </summary>
        public static String[] ErrorPaths = {"/json/message", "/json/context_info/errors/*/message" };
        public static String[] StatusPaths = {"/json/status"};

        public void Accept(RequestContext context)
        {
            AttributeCollection2 settings = context.OQ();
            StringUtil.Uk(context.OR(), settings, false);
            StringUtil.tV(settings, FileCopy.ErrorPaths, FileCopy.StatusPaths);
            PagedJsonHandler mapper = new PagedJsonHandler(context);
            mapper.qP((IPageLoader) this);
            HttpRequest2 httpRequest = new HttpRequest2(settings, ConnectionHelper.GetConnectionLogger(context));
            httpRequest.SetAuthorization("Bearer " + settings.Lf("accesstoken"));
            httpRequest.SetAccept("*/*");
            httpRequest.SetHeader("Expect", "100-Continue");
            httpRequest.SetHeader("Proxy-Connection", "Keep-Alive");
            String asUserId = context.La("AsUserId");
            if (!StringUtil.vO(asUserId))
            {
                httpRequest.SetHeader("As-User", asUserId);
            }
            // FileID is placed directly into the URL path, so it is checked before any body is
            // built.
            String fileId = context.OV().Lf("FileID");
            if (StringUtil.vO(fileId)) {
                throw new DetailedException("500", "FileID input is required.");
            }
            String destinationFolderId = context.OV().Lf("DestinationFolderId");
            String fileVersionId = context.OV().Lf("FileVersionID");
            String newName = context.OV().Lf("NewName");
            JsonBodyBuilder requestObj = new JsonBodyBuilder();
            if (!StringUtil.vO(destinationFolderId)) {
                requestObj.U("/json/parent/id", destinationFolderId, JsonContentKind.u);
            }
            else {
                throw new DetailedException("500", "DestinationFolderId input is required.");
            }
            if (!StringUtil.vO(fileVersionId)) {
                requestObj.U("/json/version", fileVersionId, JsonContentKind.u);
            }
            if (!StringUtil.vO(newName)) {
                requestObj.U("/json/name", newName, JsonContentKind.u);
            }
            String url = "https://api.box.com/2.0/files/" + fileId + "/copy";
            httpRequest.SetUrl(url);

            RecordingListener responsefromURLJson = new RecordingListener();

            HttpRequest httpConnection = new HttpRequest(httpRequest);
            httpConnection.SetHandler((IResponseListener) responsefromURLJson);
            // The body is attached before Post. Reset in finally releases the connection even when
            // Post throws; in that case the exception leaves Accept and no row is mapped.
            httpConnection.SetBody(requestObj.ToString());
            try
            {
                httpConnection.Post();
            } finally {
                httpConnection.Reset();
            }
            // Mapping starts at the /json root, so the whole reply object becomes the row.
            mapper.T(responsefromURLJson.U(), "/json");
			context.hS("Success", "True");
            context.Oh();
            
        }

        public String GetIdentifier() { return default(String); }

        /// <summary>
        /// Per-row callback: every column name except id is passed to Nu. For columns id, name and
        /// size, only name and size are passed.
        /// </summary>
        public void Initialize(RequestContext context) {

            String[] columns = context.OV().Ot();
			for (int i = 0; i < columns.Length; i++)
			{
				if(!StringUtil.tA(columns[i], "id")) 
                    context.OV().Nu(columns[i]);
			}
            
        }

        public void ConfigureSink(RecordList2<AttributeCollection2> records)
        {
        }
    }

}
