/*
 * Sends HTTP requests for operations on files, folders, web links, buckets, resource instances and
 * tokens; every operation class exposes Exec, which reads inputs from an RSBContext and pushes
 * output items back. Most file operations build a JSON body or a multipart form, send it through a
 * Ju connection, and pass the response to a Wu parser with the operation attached, so the
 * operation's gY can prune output attributes before items are pushed. JhN.DI is shared by the
 * new-upload and new-version operations, and a flag chooses which inputs each requires. The bucket
 * and resource operations set attributes on an item and delegate to Jhk, which chooses an XML or
 * JSON parser, sets authentication headers and wires next-page paths. JhC supplies the shared
 * error factory that Jhk throws through.
 */
namespace dwo240f
{
	using System;



	using System.Security.Cryptography;

	using System.Security.Cryptography.X509Certificates;





	using System.Xml.XPath;

	using System.Xml.Schema;

	using MelmeTro;

/// <summary>
/// Creates or updates a shared link on a file, folder or web link by sending a JSON shared_link
/// object built from the output item's attributes.
/// </summary>
class JhM : RSBOperation, WW
{
    /// <summary>
    /// Set in Exec before the field loop, because AddSharedLinkField reads it to decide whether
    /// can_download may go under permissions.
    /// </summary>
    string itemType;

    /// <summary>
    /// Maps one shared-link field to a JSON path in body, returning early when LA.Gh(value) holds.
    /// A path containing can_download goes to /json/shared_link/permissions/can_download only for
    /// non-bookmark items without collaborator-only access, and a path containing can_preview goes
    /// to /json/shared_link/permissions/can_preview; both use WN.b. Every other path, including
    /// can_download on a bookmark, is written as given with WN.Y, so field access becomes
    /// /json/shared_link/access.
    /// </summary>
    void AddSharedLinkField(Og body, string path, string value)
    {
        if (LA.Gh(value)) return;
        string permission = null;
        if (path.Contains("can_download") && !LA.NL(itemType, "bookmark") && !collaboratorsOnly)
        {
            permission = "can_download";
        }
        else if (path.Contains("can_preview"))
        {
            permission = "can_preview";
        }

        if (!LA.Gh(permission))
        {
            body.n("/json/shared_link/permissions/" + permission, value, WN.b);
        }
        else
        {
            body.n(path, value, WN.Y);
        }
    }

    /// <summary>
    /// ItemId and the shared-link field values are read from context.GetOutputItem(), not from the
    /// inputs; only AsUserId and ItemType come from inputs.
    /// </summary>
    public void Exec(RSBContext context)
    {
        RSBItem item = context.CreateItem();
        LA.bP(context.GetInputItem(), item, false);

        Og body = new Og();
        // Seeds the body at /json with shared_link before any field paths are added beneath it.
        body.n("/json", "shared_link", WN.aih);

        VJ request = new VJ(item, IO.cQ(context));
        request.Q("Bearer " + item.GetAttr("accesstoken"));

        string itemId = context.GetOutputItem().GetAttr("ItemId");
        string asUserId = context.GetInput("AsUserId");

        itemType = context.GetInput("ItemType");
        string url = null;
        // Any ItemType other than folder or bookmark, including none, uses the file endpoint; the
        // item id is appended directly, which works because every base URL ends with a slash.
        if (LA.NL(itemType, "folder"))
        {
            url = FolderUrl;
        }
        else if (LA.NL(itemType, "bookmark"))
        {
            url = WebLinkUrl;
        }
        else
        {
            url = FileUrl;
        }

        url += itemId;

        request.jQ(url);

        // Must be computed before the field loop, because both the loop and AddSharedLinkField
        // read it.
        collaboratorsOnly = LA.NL(context.GetOutputItem().GetAttr("access"), "collaborators");

        if (!LA.Gh(asUserId))
        {
            request.G("As-User", asUserId);
        }

        foreach (string field in sharedLinkFields)
        {
            // With collaborator-only access, can_download is left out of the body entirely.
            if (LA.NL(field,"can_download") && collaboratorsOnly) continue;
            AddSharedLinkField(body, "/json/shared_link/" + field, context.GetOutputItem().GetAttr(field));
        }

        request.Wu("application/json");

        JZ response = new JZ();

        // The response holder is attached with S(response) before the body is written, and the
        // request is sent by the parameterless S(); v() runs in finally, so it is called even when
        // sending throws.
        Ju connection = new Ju(request);
        connection.S(response);
        connection.c(body.ToString());

        try
        {
            connection.S();
        }
        finally
        {
            connection.v();
        }

        // The parser receives this instance, whose gY prunes the output item, and then reads only
        // the /json/shared_link part of the response.
        Wu parser = new Wu(context);
        parser.ux(this);
        parser.gP(response.j(), "/json/shared_link");

        context.SetOutput("Success", "True");
        context.PushItem();
    }
    public string Info()
    {
      string info = null;
      return info;
    }


    public void gX(gEA<RSBItem> items){}
    /// <summary>
    /// Clears every output attribute whose name does not match an entry of keptAttributes, so only
    /// the link URLs, effective access, password flag, expiry and counters remain.
    /// </summary>
    public void gY(RSBContext context)
    {
        string[] attributes = context.GetOutputItem().ListAttrs();
        foreach (string attribute in attributes)
        {
            bool keep = false;
            foreach (string kept in keptAttributes)
            {
                if (LA.NL(attribute, kept))
                {
                    keep = true;
                    break;
                }
            }
            if (!keep)
            {
                context.GetOutputItem().ClearAttrs(attribute);
            }
        }
    }

    readonly string FolderUrl = "https://api.box.com/2.0/folders/";
    readonly string WebLinkUrl = "https://api.box.com/2.0/web_links/";
    readonly string FileUrl = "https://api.box.com/2.0/files/";

    /// <summary>
    /// Processed in this order by Exec; can_download and can_preview are rerouted by
    /// AddSharedLinkField.
    /// </summary>
    string[] sharedLinkFields = new string[] { "access", "password", "unshared_at", "permissions", "can_download", "can_preview" };
    /// <summary>
    /// The only attribute names gY leaves on the output item.
    /// </summary>
    string[] keptAttributes = new string[] { "url", "download_url", "effective_access", "is_password_enabled", "unshared_at", "download_count", "preview_count" };

    bool collaboratorsOnly = false;
}


/// <summary>
/// Sends a JSON body whose lock field is null for the given FileId through JhA.c, and throws before
/// sending when FileId is missing.
/// </summary>
class Jhu : RSBOperation
{
    public string Info()
    {
      string info = null;
      return info;
    }


    public void Exec(RSBContext context)
    {
        string fileId = context.GetInput("FileId");
        if (LA.Gh(fileId))
        {
            throw new RSBException("","FileId is required.");
        }
        string body = "{\"lock\":null}";
        JhA.c(body, context, fileId);
    }
}
/// <summary>
/// Updates a file's name, description, parent, download permission or tags with a PUT request, and
/// requires FileID plus at least one of those inputs.
/// </summary>
class JhB : RSBOperation, WW
{
    /// <summary>
    /// Written in Exec from request.R() before the response is parsed; gY pushes output only when
    /// it equals 200.
    /// </summary>
    int statusCode;
    string newName, description, parent, canDownload, tags;
    string[] tagList;
    public void Exec(RSBContext context)
    {
        string fileId = context.GetInput("FileID");
        newName = context.GetInput("NewName");
        parent = context.GetInput("Parent");
        description = context.GetInput("description");
        canDownload = context.GetInput("CanDownload");
        tags = context.GetInput("tags");
        if (LA.Gh(fileId))
        {
            throw JXY.c("Box | UpdateResource", "Column {0} is required", "FileID");
        }
        if (LA.Gh(newName) && LA.Gh(parent) && LA.Gh(description) && LA.Gh(canDownload) && LA.Gh(tags))
        {
          throw new RSBException("UpdateFile", "At least 1 parameter needs to be specified to execute this operation!");
        }
        // tagList stays null when no tags input is given, and BuildBody checks for that.
        if (!LA.Gh(tags))
        {
            tagList = LA.NS(tags, ",");
        }

        // The method, path and body are set before the parameterless m() call, and statusCode is
        // read before the response is parsed, because gY depends on it.
        JhE request = new JhE(context);
        request.U("PUT");
        request.m("files/" + fileId);
        request.Q(BuildBody());

        request.m();
        statusCode = request.R();
        Wu parser = new Wu(context);
        parser.ux(this);
        parser.c(request.G());
    }
    /// <summary>
    /// Writes each supplied field to its JSON path, adding the surrounding quote characters itself,
    /// so CanDownload is sent as a string too. Tags become indexed array entries: a tagList of a
    /// and b yields /json/tags[0] set to a and /json/tags[1] set to b.
    /// </summary>
    string BuildBody()
    {
        OD body = new OD();
        if (!LA.Gh(newName))
        {
            body.v("/json/name", "\"" + newName + "\"", WN.Y);
        }
        if (!LA.Gh(description))
        {
            body.v("/json/description", "\"" + description + "\"", WN.Y);
        }
        if (!LA.Gh(parent))
        {
            body.v("/json/parent/id", "\"" + parent + "\"", WN.Y);
        }
        if (!LA.Gh(canDownload))
        {
            body.v("/json/permissions/can_download", "\"" + canDownload + "\"", WN.Y);
        }

        if (tagList != null && tagList.Length > 0)
        {
            int index = 0;
            foreach (string tag in tagList)
            {
                body.v("/json/tags[" + index + "]", "\"" + tag + "\"", WN.Y);
                index++;
             }
        }
        string result = body.ToString();
        return result;
    }
    public string Info()
    {
      string info = null;
            return info;
    }
    /// <summary>
    /// When the status is not 200 nothing is pushed, so no item reaches the caller; otherwise all
    /// attributes but id are removed and Success is reported.
    /// </summary>
    public void gY(RSBContext context)
    {
        if (statusCode == 200)
        {
            string[] attributes = context.GetOutputItem().ListAttrs();
            for (int i = 0; i < attributes.Length; i++)
            {
                if (!LA.NL(attributes[i], "id"))
                {
                    context.GetOutputItem().ClearAttrs(attributes[i]);
                }
            }
            context.SetOutput("Success", "true");
            context.PushItem();
        }
    }

    public void gX(gEA<RSBItem> items){}
}
/// <summary>
/// Uploads a new file by passing the upload URL and isNewVersion false to the shared DI routine.
/// </summary>
class JhN : RSBOperation, WW
{
    public void Exec(RSBContext context)
    {
        fk connection = (fk)context.GetObject("connection");
        if (!LA.Gh(context.GetInput("FilePath")))
        {
            // Calls connection.G with hD.W and this operation's name only when a FilePath input is
            // given.
            connection.G(hD.W, "UploadFile");
        }
        string url = "https://upload.box.com/api/2.0/files/content";
        Wu parser = new Wu(context);
        parser.ux(this);
        DI(context, url, false, parser);
    }

    /// <summary>
    /// Builds a multipart upload with an attributes JSON part and a file part, posts it, and copies
    /// the first returned entry's id, version id, etag and sha1 into the outputs. With isNewVersion
    /// the name comes only from NewName and If-Match is sent; otherwise FileName or a name derived
    /// from FilePath, ParentId and CreatedAt are sent. ModifiedAt, As-User and content-md5 apply to
    /// both.
    /// </summary>
    public static void DI(RSBContext context, string url, bool isNewVersion, Wu parser)
    {
        RSBItem item = context.CreateItem();
        LA.bP(context.GetInputItem(), item, false);

        // Sets timeout 0 on the copied item; the request below also sends a Timeout header of 0.
        item.SetAttr("timeout","0");

        string filePath = context.GetInput("FilePath");
        JDW content = (JDW)context.GetObject("stream:Content");
        string fileName;

        Og attributes = new Og();

        if (isNewVersion)
        {
            // A new version needs either a path or a stream in the context object stream:Content.
            if (LA.Gh(filePath) && content == null)
            {
                throw JXY.c("Box | UploadFile","FilePath or Content must be specified to upload file.");
            }
            fileName = LA.LU(context.GetInput("NewName"),"");
            if (!LA.Gh(fileName))
            {
                attributes.n("/json/name",fileName,WN.Y);
            }
        }
        else
        {
            fileName = LA.LU(context.GetInput("FileName"),"");
            // Throws when there is no FilePath and either no Content stream or no FileName, so a
            // stream upload must come with a name.
            if (LA.Gh(filePath) && (content == null || LA.Gh(fileName)))
            {
                throw new RSBException("500","FilePath, or FileName and Content must be specified to upload file.");
            }
            // With a path but no FileName, the name is taken from JAE(filePath).w().
            if (LA.Gh(fileName) && !LA.Gh(filePath))
            {
                fileName = new JAE(filePath).w();
            }
            // The parent id is "0" when ParentId is not given.
            string parentId = LA.LU(context.GetInput("ParentId"),"0");
            Af createdAt = LA.d(context.GetInput("CreatedAt"),(Af)null,(string)null);

            attributes.n("/json/name",fileName,WN.Y);
            attributes.n("/json/parent/id",parentId,WN.Y);
            if (createdAt != null)
            {
                attributes.n("/json/content_created_at",createdAt.m(null,true),WN.Y);
            }
        }

        Af modifiedAt = LA.Q(context.GetInput("ModifiedAt"),(Af)null,(string)null,true);
        if (modifiedAt != null)
        {
            attributes.n("/json/content_modified_at",modifiedAt.m(null,true),WN.Y);
        }

        VJ request = new VJ(item, IO.cQ(context));

        request.jQ(url);

        request.Q("Bearer " + item.GetAttr("accesstoken"));
        request.H("*/*");
        request.G( "Expect","100-Continue");
        request.G("Timeout","0");
        request.G("Proxy-Connection","Keep-Alive");

        string asUserId = context.GetInput("AsUserId");
        if (!LA.Gh(asUserId))
        {
            request.G("As-User", asUserId);
        }

        string hash = context.GetInput("Hash");
        if (!LA.Gh(hash))
        {
            request.G("content-md5", hash);
        }

        string ifMatch = context.GetInput("IfMatch");
        if (isNewVersion && !LA.Gh(ifMatch))
        {
            request.G("if-match", ifMatch);
        }
        VW form = new VW();

        // The attributes JSON is added first under the name attributes; the file part then comes
        // from the stream when present, otherwise from the path, and is labelled file with
        // fileName.
        form.e(attributes.ToString()).w("attributes");
        VW.m filePart;
        if (content != null)
        {
            filePart = form.H(content);
        }
        else 
        {
            filePart = form.n(filePath);
        }
        filePart.U("file", fileName);

        form.R(request);

        string response;

        // v() in finally runs whether or not the post throws.
        Ju connection = new Ju(request);
        try
        {
            Vg sender = new Vg();
            response = sender.o(connection,"post");
        }
        finally
        {
            connection.v();
        }
        // Clears every output attribute before parsing, so only values from this response reach
        // the outputs.
        context.GetOutputItem().ClearAttrs("*");
        // Entries are parsed as items, and the four outputs below all read item 0, the first entry
        // in the response.
        parser.gP(response,"/json/entries/");
        context.SetOutput("ID", parser.U().EN(0).GetAttr("id"));
        context.SetOutput("VersionID", parser.U().EN(0).GetAttr("file_version_id"));
        context.SetOutput("Etag", parser.U().EN(0).GetAttr("etag"));
        context.SetOutput("Hash", parser.U().EN(0).GetAttr("file_version_sha1"));
        context.SetOutput("Success","true");
        context.PushItem();
    }
    /// <summary>
    /// Keeps only id on each output item.
    /// </summary>
    public void gY(RSBContext context)
    {
        string[] attributes = context.GetOutputItem().ListAttrs();
        foreach (string attribute in attributes)
        {
            if (!LA.NL(attribute,"id"))
            {
                context.GetOutputItem().ClearAttrs(attribute);
            }
        }
    }
    public void gX(gEA<RSBItem> items){}
    public string Info()
    {
      string info = null;
      return info;
    }
}

/// <summary>
/// Uploads a new version of an existing file by putting FileId into the upload URL template and
/// calling JhN.DI with isNewVersion true.
/// </summary>
class Jhr : RSBOperation, WW
{
    public void Exec(RSBContext context)
    {
        fk connection = (fk)context.GetObject("connection");
        if (!LA.Gh(context.GetInput("FilePath")))
        {
            connection.G(hD.W, "UploadFileVersion");
        }
        string fileId = context.GetInput("FileId");
        if (LA.Gh(fileId))
        {
            throw new RSBException("500", "FileId is required.");

        }
        string url = LA.ot("https://upload.box.com/api/2.0/files/{file_id}/content", "{file_id}", fileId);
        Wu parser = new Wu(context);
        parser.ux(this);
        JhN.DI(context, url, true, parser);
    }
    public string Info()
    {
      string info = null;
      return info;
    }


    public void gX(gEA<RSBItem> items){}
    public void gY(RSBContext context)
    {
        string[] attributes = context.GetOutputItem().ListAttrs();
        for (int i = 0; i < attributes.Length; i++)
        {
            // Uses exact string Equals here, while JhN.gY compares through LA.NL.
            if (!attributes[i].Equals("id"))
            {
                context.GetOutputItem().ClearAttrs(attributes[i]);
            }
        }
    }
}
/// <summary>
/// Subclass of JYL used by the bucket and resource operations; it chooses the response parser from
/// a content type, sets the authorization header, sets the request content type and filters errors.
/// </summary>
class Jhk : JYL
{
    /// <summary>
    /// Starts true; CreateParser turns it off when no page provider is available or it is disabled,
    /// and nothing in this class sets it back.
    /// </summary>
    bool usePageProvider = true;

    public Jhk()
    {
    }
    /// <summary>
    /// Uses defaultcontenttype only when __httptestfile is also given; otherwise the base parser
    /// choice applies.
    /// </summary>
    public override JYA fP()
    {
        if (!LA.Gh(((JYE)this).O.GetInput("defaultcontenttype")) && !LA.Gh(((JYE)this).O.GetInput("__httptestfile")))
        {
            return CreateParser(((JYE)this).O.GetInput("defaultcontenttype"));
        }
        else
        {
            return base.fP();
        }
    }
    public override void gJ(string name, string value)
    {
        try
        {
            if (LA.NL(name, "content-type"))
            {
                I = CreateParser(value);
            }

        }
        catch (RSBException ex)
        {
            a = ex;
        }
        base.gJ(name, value);
    }
    /// <summary>
    /// Page-provider use is turned off when context O is null, holds no PAGEPROVIDER object, or
    /// disablePageProvider is set. The XML branch, chosen through LA.ob on xml, gets JXA with the
    /// NextContinuationToken path, '_' passed to y.i and this instance attached via TD; any other
    /// content type gets JYT with the next_url path.
    /// </summary>
    private JYA CreateParser(string contentType)
    {
        if (!(((JYE)this).O != null && ((JYE)this).O.GetObject("PAGEPROVIDER") != null && !LA.LS(((JYE)this).O.GetInput("disablePageProvider"), false)))
        {
            usePageProvider = false;
         }
        if (LA.ob(contentType, "xml", true))
        {
            JXA xmlParser = new JXA(((JYE)this).O);

            SetNextPagePath(xmlParser, "/ListBucketResult/NextContinuationToken");
            xmlParser.y.i('_');
            xmlParser.fu();
            xmlParser.TD(this);
            return xmlParser;
        }
        else
        {
            JYT jsonParser = new JYT(((JYE)this).O);
            SetNextPagePath(jsonParser, "/json/next_url");
            jsonParser.fu();
            return jsonParser;
        }
    }
    /// <summary>
    /// With a page provider the path is registered on the parser's own member; otherwise the value
    /// at that path is mapped to the rows@next output, which Jhf reads on its next call to build
    /// the URL.
    /// </summary>
    private void SetNextPagePath(JYA parser, string path)
    {
        if (usePageProvider)
        {
            if (parser is JXA)
            {
                ((JXA)parser).y.sn(path);
            }
            else if (parser is JYT)
            {
                ((JYT)parser).X.CY(path);
            }
        }
        else
        {
            parser.X.j(path, "rows@next");
        }
    }

    /// <summary>
    /// Authorization is chosen in order: a token input gives a Bearer header; otherwise AccessKey,
    /// SecretKey and Region together go to JhX.t with O.QH(); with neither, a 500 error is thrown.
    /// The service instance header is then added whenever that input is present.
    /// </summary>
    public override void fC()
    {
        if (!LA.Gh(((JYE)this).O.GetInput("token")))
        {
            this.O.Q("Bearer " + ((JYE)this).O.GetInput("token"));
        }
        else if (!LA.Gh(((JYE)this).O.GetInput("AccessKey")) && !LA.Gh(((JYE)this).O.GetInput("SecretKey")) && !LA.Gh(((JYE)this).O.GetInput("Region")))
        {
            JhX.t(this.O, this.O.QH(), ((JYE)this).O.GetInput("AccessKey"), ((JYE)this).O.GetInput("SecretKey"), ((JYE)this).O.GetInput("Region"));
        }
        else
        {
            throw JhC.Q("500","Access Token is null.");
        }

        if (!LA.Gh(((JYE)this).O.GetInput("ibm-service-instance-id")))
        {
            this.O.G("ibm-service-instance-id", ((JYE)this).O.GetInput("ibm-service-instance-id"));
        }
    }

    /// <summary>
    /// isJobs selects JSON for Wv; any other value, or none, selects XML.
    /// </summary>
    public override void fk()
    {
        if (LA.LS(((JYE)this).O.GetInput("isJobs"), false))
        {
            this.O.Wv("application/json");
        }
        else
        {
            this.O.Wv("application/xml");
        }
    }

    /// <summary>
    /// A 404 status is always turned into a not-found exception, even when error is null; otherwise
    /// a null error, or one whose LA.hx text contains Interrupted, is dropped.
    /// </summary>
    public override void TW(System.Exception error)
    {
        if (K.BB() == 404)
        {
            throw new gJT("The resource you tried to select was not found");
        }
        if (error != null && !LA.hx(error).Contains("Interrupted"))
        {
            base.TW(error);
        }
    }
}
/// <summary>
/// Exchanges an API key or a refresh token for tokens by posting a form body, and pushes the access
/// token, refresh token and expiry when the parsed response yields at least one item.
/// </summary>
class JhP : RSBOperation
{
    public void Exec(RSBContext context)
    {
        VJ request = new VJ(context.GetInputItem(), IO.cQ(context));
        request.jQ("https://iam.bluemix.net/identity/token");

        request.Q("Basic " + LA.sW(":"));
        request.Wv("application/x-www-form-urlencoded");
        request.WD(true);
        request.QR().Add("refresh_token");
        request.WL(true);
        request.Qv().Add("access_token");
        request.Qv().Add("refresh_token");


        // Registers the errorMessage and errorCode paths on the request through RQ and RR.
        request.RQ().Add((object)"/json/errorMessage");
        request.RR().Add((object)"/json/errorCode");

        Ju connection = new Ju(request);
        // isRefreshToken selects the refresh grant using oauthrefreshtoken; otherwise the apikey
        // grant is used. The input values are concatenated into the form body as given.
        if (LA.LS(context.GetInput("isRefreshToken"), false))
        {
            connection.c("refresh_token=" + context.GetInput("oauthrefreshtoken") + "&grant_type=refresh_token");
        }
        else
        {
            connection.c("apikey=" + context.GetInput("apikey") + "&grant_type=urn:ibm:params:oauth:grant-type:apikey");
        }

        string response = new Vg().gu(connection);

        Wu parser = new Wu(context);
        // Parses the whole /json object; when no item results, no outputs are set and nothing is
        // pushed.
        parser.i(null, "/json", true);
        parser.x(response);
        gEA<RSBItem> items = parser.U();
        if (items.Lq() > 0)
        {
            string accessToken = items.EN(0).GetAttr("access_token");
            string refreshToken = items.EN(0).GetAttr("refresh_token");
            string expiresIn = items.EN(0).GetAttr("expires_in");
            context.SetOutput("OAuthAccessToken", accessToken);
            context.SetOutput("OAuthRefreshToken", refreshToken);
            context.SetOutput("ExpiresIn", expiresIn);
            context.PushItem();
        }
    }


    public string Info()
    {
      string info = null;
      return info;
    }
}



/// <summary>
/// Error factory: Q builds an RSBException through EE.M using the shared instance d, and s returns
/// a translated message for kind EE.s when the table yields one.
/// </summary>
class JhC : W
{
    public static RSBException Q(string code, string message, params object[] args)
    {
        RSBException error = EE.M(d, code, message, args);
        return error;
    }
    /// <summary>
    /// Maps message templates to replacements; filled once in the private constructor.
    /// </summary>
    DPL<string, string> messages;
    private JhC()
    {
        messages = new DPL<string, string>();
        messages.e("Column {0} is required", "");
                messages.e("Operator {0} not supported", "");
    }
    public string s(string kind, string message)
    {
        string result = message;
        if (kind.Equals(EE.s))
        {
            string translated = messages.S(message);
            if (!LA.Gh(translated))
            {
                result = translated;
            }
        }
        return result;
    }
    /// <summary>
    /// Single shared instance, created when the type is initialized and passed to EE.M by Q.
    /// </summary>
    public static JhC d = new JhC();
}
/// <summary>
/// Lists buckets for a region, defaulting to us-south, by delegating a GET to Jhk with this
/// instance as the callback.
/// </summary>
class JhT : RSBOperation, RSBCallback
{
    /// <summary>
    /// Stored by Exec before context.Call, so FireItem can write outputs for each item it receives.
    /// </summary>
    RSBContext currentContext;
    public string Info()
    {
      string info = null;
      return info;
    }


    public void Exec(RSBContext context)
    {
        currentContext = context;
        RSBItem item = context.CreateItem();
        LA.bP(context.GetInputItem(), item, false);

        string region = LA.LU(item.GetAttr("Region"), "us-south");
        item.SetAttr("requesttype", "get");
        item.SetAttr("url", JhX.Q(region,"","","?extended"));
        item.SetAttr("defaultcontenttype", "xml");
        item.SetAttr("repeatelementxpath", "/ListAllMyBucketsResult/Buckets/Bucket");

        // Two elementname#/elementpath# pairs map the owner id and display name from the response
        // root into each item.
        item.SetAttr("elementname#", "ownerid");
        item.SetAttr("elementpath#", "/ListAllMyBucketsResult/Owner/ID");
        item.SetAttr("elementname#", "ownerdisplayname");
        item.SetAttr("elementpath#", "/ListAllMyBucketsResult/Owner/DisplayName");

        context.Call(new Jhk(), item, this);
    }
    /// <summary>
    /// Pushes each item it receives; LocationConstraint, when present, is first passed through
    /// JhX.R.
    /// </summary>
    public void FireItem(RSBItem item)
    {
        string locationConstraint = item.GetAttr("LocationConstraint");
        if (locationConstraint != null)
        {
            currentContext.SetOutput("LocationConstraint", JhX.R(locationConstraint));
        }
        currentContext.PushItem();
    }
}
/// <summary>
/// Lists resource instances by delegating a JSON GET to Jhk.
/// </summary>
class Jhf : RSBOperation
{
    public string Info()
    {
      string info = null;

      return info;
    }


    public void Exec(RSBContext context)
    {
        RSBItem item = context.CreateItem();
        LA.bP(context.GetInputItem(), item, false);

        // When the rows@next input is present, the path comes from the copied item's rows@next,
        // which Jhk maps from next_url; otherwise the first-page path is used.
        string url = "https://resource-controller.cloud.ibm.com"+ (context.GetInput("rows@next")!=null ? item.GetAttr("rows@next"): "/v2/resource_instances");

        item.SetAttr("url", url);
        item.SetAttr("defaultcontenttype", "json");

        item.SetAttr("requesttype", "get");

        context.Call(new Jhk(), item);
    }
}
/// <summary>
/// Lists a bucket's contents by delegating an XML GET to Jhk.
/// </summary>
class JhI : RSBOperation
{
    public string Info()
    {
      string info = null;

      return info;
    }


    public void Exec(RSBContext context)
    {
        RSBItem item = context.CreateItem();
        LA.bP(context.GetInputItem(), item, false);

        // AppendAttr keeps both paths, so both Contents entries and CommonPrefixes become rows.
        item.AppendAttr("repeatelementxpath","/ListBucketResult/Contents");
        item.AppendAttr("repeatelementxpath","/ListBucketResult/CommonPrefixes");
        item.SetAttr("requesttype", "get");
        item.SetAttr("defaultcontenttype", "xml");

        context.Call(new Jhk(), item);
    }
}
class JhY
{
}
}
