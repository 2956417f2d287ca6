/*
 * UploadFile sends a file to the Dropbox upload endpoint. Accept validates the inputs, reads the
 * bytes from LocalFilePath or the stream:content stream, and posts them as
 * application/octet-stream. The upload options go in a Dropbox-API-Arg header built by
 * BuildApiArg. ParseResponse parses the reply through the UploadFile column mappings, and
 * Initialize reports Success from the returned id.
 */
using System;

namespace DataProvider
{
    class UploadFile : IIdentified, IPageLoader
    {
        public void Accept(RequestContext ctx)
        {
            ConnectionContext connection = (ConnectionContext)ctx.Lk("connection");
            // Reading a local file is disk access, so the DiskIo constraint is checked before
            // anything is read.
            if (!StringUtil.vO(ctx.La("LocalFilePath")))
            {
                connection.CheckConstraintAllowed(ScriptingOptions.DiskIo, "UploadFile");
            }
            string folder = ctx.La("Path");
            string localFilePath = ctx.La("LocalFilePath");
            DataStream content = (DataStream)ctx.Lk("stream:content");
            string fileName = ctx.La("FileName");
            // Path is always required, plus either LocalFilePath or both a content stream and
            // FileName. Path /docs with content but an empty FileName and LocalFilePath throws.
            if (StringUtil.vO(folder) || (StringUtil.vO(localFilePath) && (content == null || StringUtil.vO(fileName))))
            {
                throw new DetailedException("Execute Request", "Path and LocalFilePath (or Content and FileName), are required inputs to upload a file.");
            }
            // An explicit FileName is kept. The name is taken from LocalFilePath through
            // PathSeparators.W only when FileName is empty and LocalFilePath is given.
            fileName = !StringUtil.vO(fileName) || StringUtil.vO(localFilePath) ? fileName : new PathSeparators(localFilePath).W();
            // Bytes come from the content stream when LocalFilePath is empty, otherwise through
            // SecureFile.ReadAllBytes. Either way the whole file is held in one array.
            byte[] arr = StringUtil.vO(localFilePath) ? StringUtil.H(content) : SecureFile.ReadAllBytes(ctx, localFilePath, 2);
            DropboxRequest restEx = new DropboxRequest(ctx);
            restEx.InitializeRequest(null, "https://content.dropboxapi.com/2/files/upload");
            restEx.Writer.AttachTarget(this);
            // The bytes are set on the sender, the request is marked octet-stream, and the upload
            // options travel in the header instead of the body.
            restEx.Sender.SetBodyBytes(arr);
            restEx.Settings.SetUseCookies(true);
            restEx.Settings.SetContentType("application/octet-stream");
            restEx.Settings.SetHeader("Dropbox-API-Arg", BuildApiArg(ctx, folder, fileName));
            string serviceUrl = restEx.ExecuteAsUtf8("post");
            this.ParseResponse(ctx, connection, serviceUrl);
        }

        private void ParseResponse(RequestContext ctx, ConnectionContext connection, string response)
        {            
            ParameterCollection restServicesDb = connection.GetRowsWithValues("", "", "UploadFile");
            CookieJar update = new CookieJar();
            // Each UploadFile row with an other:internalname maps /json/<name> to its column, so
            // internal name id maps /json/id.
            for (int rowindex = 0; rowindex < restServicesDb.U(); ++rowindex)
            {
                string rawJsonPath = restServicesDb.GetParameterValue(rowindex, "other:internalname");
                if (!StringUtil.vO(rawJsonPath))
                {
                    string rawValue = restServicesDb.GetParameterScale(rowindex);
                    update.U("/json/" + rawJsonPath, rawValue);
                }
            } 

            PagedJsonHandler streamParse = new PagedJsonHandler(ctx);
            streamParse.g(update);
            streamParse.qL(false);
            streamParse.qo(false);
            streamParse.qP(this);
            streamParse.T(response, "/json");
        }

        private string BuildApiArg(RequestContext ctx, string folder, string fileName)
        {
            // Mode goes through tQ with add and then SZ. The booleans go through tX with false.
            string mode = StringUtil.tQ(ctx.La("Mode"), "add");
            bool autorename = StringUtil.tX(ctx.La("AutoRename"), false);
            bool mute = StringUtil.tX(ctx.La("Mute"), false);
            bool strictConflict = StringUtil.tX(ctx.La("StrictConflict"), false);
            string clientModified = ctx.La("ClientModified");
            string contentHash = ctx.La("ContentHash");
            string propertyGroups = ctx.La("PropertyGroups");

            JsonBody json = new JsonBody();           
            json.U(false);
            // A slash is appended when tr returns false for the folder. The result is then joined
            // with the file name, JSON-escaped and quoted, so /docs and a.txt give "/docs/a.txt".
            folder = !StringUtil.tr(folder, "/", true) ? folder + "/" : folder;
            folder = '"' + JsonEscaper.EscapeJson(folder + fileName) + '"';
            json.U("/json/path", folder, JsonFieldNames<JsonNode>.agr);
            json.U("/json/mode", StringUtil.SZ(mode), JsonFieldNames<JsonNode>.ags);
            json.U("/json/autorename", StringUtil.vI(autorename).ToLower(), JsonFieldNames<JsonNode>.u);
            json.U("/json/mute", StringUtil.vI(mute).ToLower(), JsonFieldNames<JsonNode>.u);

            // strict_conflict is sent only when true. client_modified, content_hash and
            // property_groups are sent only when given, and property_groups is inserted as is, so
            // it must already be JSON.
            if (strictConflict)
            {
                json.U("/json/strict_conflict", "true", JsonFieldNames<JsonNode>.u);
            }

            if (!StringUtil.vO(clientModified))
            {
                json.U("/json/client_modified", clientModified, JsonFieldNames<JsonNode>.ags);
            }

            if (!StringUtil.vO(contentHash))
            {
                json.U("/json/content_hash", contentHash, JsonFieldNames<JsonNode>.ags);
            }

            if (!StringUtil.vO(propertyGroups))
            {
                json.U("/json/property_groups", propertyGroups, JsonFieldNames<JsonNode>.agr);
            }

            string target = json.ToString();
            return target;
        }

        public string GetIdentifier()
        {
            string target = null;
            return target;
        }

        public void Initialize(RequestContext ctx)
        {
            // Success is StringUtil.vI of the negated vO test on the parsed id field.
            string id = ctx.OV().Lf("id");
            ctx.hS("Success", StringUtil.vI(!StringUtil.vO(id)));
            ctx.Oh();
        }

        public void ConfigureSink(RecordList2<AttributeCollection2> ctx)
        {}
    }
}
