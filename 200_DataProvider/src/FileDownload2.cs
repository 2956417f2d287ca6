/*
 * FileDownload2 downloads one Dropbox file, or a zip when AsZip is set, from the content download
 * endpoint. Accept builds the Dropbox-API-Arg JSON from Revision, Id or Path and passes either a
 * temporary file under DownloadTo or the stream:FileStream value to SetRequestBody. It then sends
 * the request and parses the dropbox-api-result header through ParseStream. fileName is set only
 * in Initialize, so the final name of the downloaded file depends on Initialize having run during
 * ParseStream. Afterwards the FileData and Success outputs are written.
 */
using System;
using System.IO;

namespace DataProvider
{
    class FileDownload2 : IIdentified, IPageLoader
    {
        /// <summary>
        /// Set in Initialize from the parsed name plus .zip for zip downloads. Used to name the
        /// final file under DownloadTo.
        /// </summary>
        private string fileName;
        /// <summary>
        /// Read from AsZip in Accept. It picks the _zip endpoint, the .zip extensions and the
        /// /json/metadata parse root.
        /// </summary>
        private bool asZip;

	static string TempExt = ".tmp";
	static string ZipExt = ".zip";

    public void Accept(RequestContext context)
    {
        ConnectionContext connection = (ConnectionContext)context.Lk("connection");
        asZip = StringUtil.tX(context.La("AsZip"), false);
        string downloadTo  = context.La("DownloadTo");

        string tempFile = "";
        if (!StringUtil.vO(downloadTo))
        {
            // PathSeparators.B() is appended when StringUtil.tr returns false for the trimmed
            // path. The temp name is a fixed prefix, the value of StringUtil.H(), and .zip or
            // .tmp.
            downloadTo = StringUtil.tr(downloadTo.Trim(), PathSeparators.B(), true) ? downloadTo : downloadTo + PathSeparators.B();
            tempFile = "EvdeFen" + StringUtil.H() + (asZip ? ZipExt : TempExt);
            tempFile = downloadTo + tempFile;
        }
        DataStream localStream = (DataStream)context.Lk("stream:FileStream");
        if (!StringUtil.vO(downloadTo))
        {
            // The DiskIo constraint is checked, under the operation name, before any request is
            // made, and only when a DownloadTo path is given.
            connection.CheckConstraintAllowed(ScriptingOptions.DiskIo, context.La("operationname"));
        }
        
        string id = context.La("Id");
        string revision = context.La("Revision");
        if (!StringUtil.vO(revision))
        {
            // A Revision gets the rev: prefix when the tU test fails, so abc123 is sent as
            // rev:abc123.
            revision = StringUtil.tU(revision, "rev:", true) ? revision : "rev:" + revision;
        }
        string path = context.La("Path");

        string filters = BuildArg(id, revision, path);
        
        string url = "https://content.dropboxapi.com/2/files/download" + (asZip ? "_zip" : "");

        DropboxRequest request = new DropboxRequest(context);
        // The writer is cast to RawResponseWriter next. CreateWriter returns that type only for
        // link deletion, or for downloadfile and deletepermanently outside team namespace calls,
        // so this procedure relies on operationname being one of those.
        request.Writer.AttachTarget(this);
        ((RawResponseWriter)request.Writer).SetWriteResponse(false);
        request.ConfigureSettings(url);

        request.Settings.SetHeader("Dropbox-API-Arg", filters);
        // The temp file under DownloadTo takes priority. The stream:FileStream value is used only
        // when no DownloadTo was given.
        if (!StringUtil.vO(tempFile))
        {
            request.Settings.SetRequestBody((DataStream) SecureFile.OpenStream(context, tempFile, 2));
		}
        else if (localStream != null)
        {
            request.Settings.SetRequestBody(localStream);
        }

        request.CreateRequest(filters);
        // A RecordingListener collects the response, so both the error text and the file bytes can
        // be read after the call.
        var target = new RecordingListener();
        request.Sender.SetHandler(target);

        try {
            request.Sender.Get();
        }
        catch (Exception exc) {
            // On failure the temp file is passed to SH when Y reports it. A text/plain error
            // becomes "[status] recorded text", for example [409] followed by the body. Any other
            // failure carries the exception text from xB.
            if (StringUtil.Y(tempFile)) {
                StringUtil.SH(tempFile);
            }
            if (StringUtil.tC(request.Sender.GetContentType(), "text/plain", true)) {
                throw new DetailedException("", "[" + request.Sender.GetStatusCode()  + "] " + target.U());
            }
            throw new DetailedException("", StringUtil.xB(exc));
        }
        finally
        {
            //Make sure the request stream is closed.
            if (request.Settings.GetRequestBody() != null)
            {
                try
                {
                    // Close errors are swallowed so they cannot replace the download result or an
                    // exception that is already propagating out of the catch.
                    request.Settings.GetRequestBody().Oe();
                }
                catch(Exception){}
            }
        }

        // The file metadata arrives as JSON in the dropbox-api-result header, because the response
        // body is the file content.
        string apiResult = (string)request.Sender.GetResponseHeaders().Y("dropbox-api-result");
        ParseStream(context, connection, apiResult);

        if (!StringUtil.vO(downloadTo)) {

            // When Y reports a file with the final name, it is passed to SH first. Then
            // PathSeparators.q is called with the temp file and the final path.
            if (StringUtil.Y(downloadTo + fileName)) {
                StringUtil.SH(downloadTo + fileName);
            }
            PathSeparators item = new PathSeparators(tempFile);
            item.q(new PathSeparators(downloadTo + fileName));

        }

        // FileData is set only when some bytes were recorded. Success is set to true whenever
        // execution gets this far.
        byte[] fileData = target.r();
        if (fileData != null && fileData.Length > 0)
        {
            context.hS("FileData",  StringUtil.IB(fileData));
        }
        context.hS("Success", "true");
        context.Oh();
    }

    /// <summary>
    /// Builds the Dropbox-API-Arg JSON with one path value, chosen in the order Revision, Id, Path.
    /// Given both Revision rev:abc and Path /a.txt, rev:abc is sent. Only Path is escaped with
    /// JsonEscaper and wrapped in quotes here. If all three are empty per vO, an error is thrown.
    /// </summary>
    private string BuildArg(string id, string revision, string path)
    {
        JsonBody json = new JsonBody();
        json.U(false);
        if (!StringUtil.vO(revision))
        {
            json.U("/json/path", revision, JsonFieldNames<JsonNode>.ags);
        }
        else if (!StringUtil.vO(id))
        {
            json.U("/json/path", id, JsonFieldNames<JsonNode>.ags);
        }
        else if (!StringUtil.vO(path))
        {
            path = '"' + JsonEscaper.EscapeJson(path) + '"';
            json.U("/json/path", path, JsonFieldNames<JsonNode>.agr);
        }
        else
        {
            throw ErrorFactory4.CreateError("", "You must specify either the Id, Revision, or Path of the document to download in order to use this procedure.");
        }
        string target = json.ToString();
        return target;
    }

    private void ParseStream(RequestContext context, ConnectionContext connection, string jsResult)
    {
        // Each DownloadFile row with an other:internalname value maps the JSON under itemPath to
        // that row's column. For example, internal name name maps /json/name, or
        // /json/metadata/name for zip downloads.
        ParameterCollection restServicesDb = connection.GetRowsWithValues("", "", "DownloadFile");
        string itemPath = asZip ? "/json/metadata" : "/json";

        CookieJar update = new CookieJar();
        for (int rowindex = 0; rowindex < restServicesDb.U(); ++rowindex)
        {
            string rawJsonPath = restServicesDb.GetParameterValue(rowindex, "other:internalname");
            if (!StringUtil.vO(rawJsonPath))
            {
                string rawValue = restServicesDb.GetParameterScale(rowindex);
                update.U(itemPath + "/" + rawJsonPath, rawValue);
            }
        } 
        
        PagedJsonHandler streamParse = new PagedJsonHandler(context);
        streamParse.g(update);
        streamParse.o(true);
        streamParse.qL(false);
        streamParse.qP(this);
        streamParse.T(jsResult, itemPath);
    } 

	public string GetIdentifier()
    {
		string target = null;
		return target;
    }

    public void Initialize(RequestContext ctx)
    {
        // Adds .zip for zip downloads, so a folder named reports is saved as reports.zip.
        fileName = ctx.OV().Lf("name") + (asZip ? ".zip" : "");
    }
	
    public void ConfigureSink(RecordList2<AttributeCollection2> ctx)
    {}
}
}
