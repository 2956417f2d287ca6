/*
 * Implements several storage back ends behind Qbz and li, each implementing the same eight
 * members, with operations a back end does not support throwing Wg. QMM sends Google Drive v3 REST
 * requests and finds a Drive Id for an item by listing its parent folder. QMl is a callback that
 * gathers FileStatus listing rows into Qlt items. QMt builds one configurable HTTP request, QMv
 * pages through a bucket listing with HMAC or OAuth credentials, and QMn works on the local file
 * system. QME and QMu wrap another Qbz: QME expands folder listings recursively, and QMu runs a
 * move as a copy followed by a delete. In QMM, QMt and QMv, oj and vX notify the progress object
 * when present and then act on the most recently created request or client.
 */
using System;
using System.IO;
using System.Net;
using System.Security.AccessControl;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Policy;
using System.Text;
using System.Timers;
using System.Web;
using MelmeTro;

namespace dwo220T
{
    /// <summary>
    /// Every Drive request here carries a Bearer header built from the context item's token
    /// attribute, and every files URL includes supportsAllDrives=true. Items that have no Id
    /// attribute yet are turned into Drive entries by Resolve before any Id is used.
    /// </summary>
    internal class QMM : Qbz, li
    {
        private readonly QtP context;
        private readonly Qtj progress;
        /// <summary>
        /// Replaced by iB, ig and folder copies, so oj and vX reach only the client made by the
        /// latest of those calls; before any of them it is null and the null-conditional calls skip
        /// it.
        /// </summary>
        private QMf driveClient;

        internal QMM(QtP p, Qtj e)
        {
            context = p;
            progress = e;
        }

        public void iB(Qlt item)
        {
            // The item argument is not used; the client is driven by context.H() and reports
            // through progress.
            driveClient = new QMf(context);
            driveClient.Q(context.H(), progress);
        }

        /// <summary>
        /// The assignment is kept so that a later oj or vX acts on the client that produced this
        /// listing.
        /// </summary>
        public QMy ig(Qlt item) => (driveClient = new QMf(context)).G(item.r());

        public void oj()
        {
            if (progress != null)
                progress.a();
            driveClient?.N();
        }

        /// <summary>
        /// Returns false instead of throwing: a failed resolve or request is passed to QtQ.e with
        /// context.L(), and the caller only sees the boolean.
        /// </summary>
        public bool ih(Qlt item)
        {
            bool deleted;
            try
            {
                string fileId = Resolve(item).ff("Id");
                // When Wv.gm holds for the resolved Id, no request is sent and the result is
                // false.
                if (!Wv.gm(fileId))
                {
                    Qx request = new Qx(context.M());
                    request.Du("https://www.googleapis.com/drive/v3/files/" + fileId + "?supportsAllDrives=true");
                    request.z("Bearer " + context.M().GetAttr("token"));
                    Pf sender = new Pf(request);
                    sender.A();
                    // The outcome is whatever QtQ.J makes of sender.j() after A() has sent the
                    // request.
                    deleted = QtQ.J(sender.j());
                }
                else
                    deleted = false;
            }
            catch (Exception e)
            {
                QtQ.e(context.L(), e);
                deleted = false;
            }
            return deleted;
        }

        public void wS(Qlt source, Qlt target)
        {
            // For a source where k() holds, a folder of the same name is created under the target,
            // then the source's children are copied into it: p() children in one batch and the
            // others by recursing with the new folder as target.
            if (source.k())
            {
                // A target where p() holds is refused before anything is created on Drive.
                if (target.p())
                    throw new Wg("[GDrive Storage][COPY] The " + target.r() + " destination path must point to a folder.");
                source = Resolve(source);
                string parentId = Resolve(target).ff("Id");
                Qlt folder = CreateFolder(source.C(), parentId);
                try
                {
                    driveClient = new QMf(context);
                    // The children are listed with the r() string of the resolved source and 0 as
                    // the second argument.
                    gCx<Qlt> children = driveClient.s(source.r(), 0);
                    gCx<Qlt> files = new gCx<Qlt>();
                    gCx<Qlt> folders = new gCx<Qlt>();
                    foreach (Qlt child in children)
                    {
                        if (child.p())
                            files.Add(child);
                        else
                            folders.Add(child);
                    }
                    // Files go out in one batch before any subfolder is visited, so a failed batch
                    // stops the copy before deeper levels are created.
                    CopyFiles(folder, files);
                    foreach (Qlt child in folders)
                        wS(child, folder);
                }
                catch (RSBException e)
                {
                    ih(folder);
                    throw new Wg("[GDrive Storage][COPY] Failed to copy from \"" + source.r() + "\" to \"" + target.r() + "\".\r\n" + Wv.Tu(e));
                }
            }
            else
                CopyFile(source, target);
        }

        public void wR(Qlt source, Qlt target)
        {
            if (target.p())
                throw new Wg("[GDrive Storage][MOVE] The " + target.r() + " destination path must point to a folder.");
            // withParents is true so the Parents attribute is filled in; removeParents below needs
            // it to detach the file from its old folder.
            source = Resolve(source, true);
            // The file is attached to the target's Id and detached from the source's Parents value
            // in the same request; for the root item Resolve sets Parents to "".
            string parentId = Resolve(target).ff("Id");
            Qx request = new Qx(context.M());
            string url = "https://www.googleapis.com/drive/v3/files/" + source.ff("Id");
            gCx<Wl> parameters = new gCx<Wl>();
            parameters.Add(new Wl("supportsAllDrives", "true"));
            parameters.Add(new Wl("addParents", parentId));
            parameters.Add(new Wl("removeParents", source.ff("Parents")));
            // The three name and value pairs are appended to the URL by lC.RF after the Id.
            url += lC.RF(parameters);
            request.Du(url);
            request.z("Bearer " + context.M().GetAttr("token"));
            request.SO("application/json");
            Pf sender = new Pf(request);
            sender.p();
        }

        public void wv(Qlt item, Plf file) => throw new Wg("The 'UPLOAD' operation is not supported for this storage.");

        public void vX()
        {
            if (progress != null)
                progress.N();
            driveClient?.H();
        }

        /// <summary>
        /// Lists the single Qll value for this storage; CreateFolder and Resolve tag the items they
        /// build with the same value.
        /// </summary>
        public static Qll[] G() => new[] {Qll.r};

        /// <summary>
        /// Posts a JSON body to the files endpoint and reads /json/id from the response. For name
        /// "Reports" and parentId "abc" the body holds name "Reports", the Drive folder mime type
        /// and parents ["abc"].
        /// </summary>
        private Qlt CreateFolder(string name, string parentId)
        {
            Qx request = new Qx(context.M());
            request.Du("https://www.googleapis.com/drive/v3/files?supportsAllDrives=true");
            request.z("Bearer " + context.M().GetAttr("token"));
            request.SO("application/json");
            Pf sender = new Pf(request);
            rW json = new rW();
            json.D("json/name", name, Qk<Qz>.I);
            json.D("json/mimeType", "application/vnd.google-apps.folder", Qk<Qz>.I);
            json.D("json/parents[0]", parentId, Qk<Qz>.I);
            sender.s(json.ToString());
            string response = new QQ().r(sender);
            Px reader = new Px();
            reader.m(true);
            reader.i(response);
            reader.Y();
            reader.B("/json/id");
            string folderId = Wv.cH(reader.m(), true);
            // Only the Id attribute is set on the returned item; a Resolve with withParents true
            // on it would list its parent again to find Parents.
            Qlt folder = new Qlt(Qll.r, null, name, false);
            folder.wi("Id", folderId);
            return folder;
        }

        private void CopyFiles(Qlt folder, gCx<Qlt> files)
        {
            // When either HTTP test file setting is set, the token and boundary are fixed strings
            // so the generated batch body comes out the same on every run.
            bool testMode = !Wv.gm(context.G("HTTPTestFile")) || !Wv.gm(context.G("GenerateHTTPTestFile"));
            string token = testMode ? "token" : context.M().GetAttr("token");
            Qx request = new Qx(context.M());
            request.Du("https://www.googleapis.com/batch/drive/v3");
            request.z("Bearer " + token);
            string boundary = testMode ? "guid" : Wv.H();
            request.SO("multipart/mixed; boundary=batch_" + boundary);
            Pkl body = new Pkl();
            // Each part gets its own content-id, starting at 1: three files are numbered 1, 2 and
            // 3.
            int contentId = 1;
            string folderId = folder.ff("Id");
            foreach (Qlt file in files)
            {
                // Every copy names the new folder as the only parent, so all files of one level
                // land in the same folder.
                string part = "{\"parents\":[\"" + folderId + "\"]}";
                body.hA("--batch_").hA(boundary).hA("\r\n").
                hA("Content-Type: application/http\r\nContent-Transfer-Encoding: binary\r\ncontent-id: ").hA(contentId++).hA("\r\n\r\n").
                hA("POST https://www.googleapis.com/drive/v3/files/").hA(file.ff("Id")).
                hA("/copy?supportsAllDrives=true\r\n").
                hA("Authorization: Bearer ").hA(token).hA("\r\n").
                hA("Content-Length: ").hA(Wv.Tg(part).Length).hA("\r\n").
                hA("Content-Type: application/json; charset=UTF-8\r\n\r\n").
                hA(part).hA("\r\n");
            }
            // The delimiter with a trailing "--" closes the batch; with no files the body is only
            // this line.
            body.hA("--batch_").hA(boundary).hA("--\r\n");
            Pf sender = new Pf(request);
            sender.s(body.ToString());
            string response = new QQ().r(sender);
            xWC multipart = new xWC();
            // The response is split with a Content-Type header built from sender.L(), which
            // carries the boundary the server chose for its reply.
            multipart.k("Content-Type: " + sender.L());
            multipart.F(response);
            multipart.y();
            // Parts are checked in order and the first one with both an error code and an error
            // message throws; copies made by earlier parts stay on Drive, and later parts are not
            // looked at.
            for (int i = 0; i < multipart.H(); i++)
            {
                string content = multipart.Q(i);
                // Each part's JSON is taken from its first "{", which skips the HTTP status line
                // and headers in front of it.
                string json = PkH.x(content, content.IndexOf("{"));
                Px reader = new Px();
                reader.m(true);
                reader.i(json);
                reader.Y();
                if (reader.g("/json/error/code") && reader.g("/json/error/message"))
                {
                    reader.B("/json/error/code");
                    string code = Wv.cH(reader.m(), true);
                    reader.B("/json/error/message");
                    string message = Wv.cH(reader.m(), true);
                    throw new RSBException(code, message);
                }
            }
        }

        /// <summary>
        /// Copies one file through the files copy endpoint with a JSON body naming the resolved
        /// target as the only parent; the new file keeps the name Drive gives the copy.
        /// </summary>
        private void CopyFile(Qlt source, Qlt target)
        {
            string sourceId = Resolve(source).ff("Id");
            string targetId = Resolve(target).ff("Id");
            Qx request = new Qx(context.M());
            request.Du("https://www.googleapis.com/drive/v3/files/" + sourceId + "/copy?supportsAllDrives=true");
            request.z("Bearer " + context.M().GetAttr("token"));
            request.SO("application/json");
            Pf sender = new Pf(request);
            sender.s("{\"parents\":[\"" + targetId + "\"]}");
            sender.D();
        }

        /// <summary>
        /// Returns the item as is when it already has an Id, and also Parents when withParents is
        /// set. An empty r() string stands for the root, whose Id comes from QMf.D(). Any other
        /// item is looked up among the children of its parent, and if none matches, RSBException is
        /// thrown.
        /// </summary>
        private Qlt Resolve(Qlt item, bool withParents = false)
        {
            Qlt resolved;
            if (!Wv.gm(item.ff("Id")) && (!withParents || !Wv.gm(item.ff("Parents"))))
            {
                resolved = item;
            }
            else
            {
                resolved = null;
                if (item.r().Length == 0)
                {
                    resolved = new Qlt(Qll.r, "");
                    resolved.wi("Id", new QMf(context).D());
                    resolved.wi("Parents", "");
                }
                else
                {
                    // For an r() string of "docs/a.txt" the listing is taken of "docs" and each
                    // child is compared against "docs/a.txt".
                    string parentPath = GetParentPath(item.r());
                    gCx<Qlt> children = new QMf(context).s(parentPath, 0);
                    foreach (Qlt child in children)
                    {
                        // The second test adds "/" to the child's string, so a child "docs/sub" is
                        // accepted for a request of "docs/sub/".
                        if (Wv.wq(child.r(), item.r()) || Wv.wq(child.r() + "/", item.r()))
                        {
                            resolved = child;
                            break;
                        }
                    }
                }
                if (resolved == null)
                    throw new RSBException("[GDrive Storage]", "Unable to find the specified resource:" + item.r());
            }
            return resolved;
        }

        /// <summary>
        /// Drops one trailing "/" and then everything from the last "/" on: "a/b/c.txt" gives
        /// "a/b", "a/b/" gives "a", and "file.txt" or "/" gives "".
        /// </summary>
        private string GetParentPath(string path)
        {
            string parent;
            if (path.EndsWith("/"))
                path = path.Substring(0, path.Length - 1);
            if (path.Contains("/"))
                path = path.Substring(0, path.LastIndexOf("/"));
            else
                path = "";
            parent = path;
            return parent;
        }
    }

    /// <summary>
    /// Collects listing rows into a QMy: G sets up the request item and makes the call, and
    /// FireItem adds one Qlt to the same list for each FileStatus element the call reports.
    /// </summary>
    internal class QMl : RSBCallback
    {
        private QMy items;
        private string path;

        public QMy G(QtP p, string s, string baseUrl)
        {
            path = s;
            items = QtQ.F(p);
            RSBItem m = p.M();
            m.SetAttr("baseurl", baseUrl);
            // An empty s is sent as "/", while the field keeps the empty string, so items then get
            // bare pathSuffix values.
            m.SetAttr("Path", path.Length == 0 ? "/" : path);
            m.SetAttr("repeatelementxpath", "/json/FileStatuses/FileStatus");
            // The trailing "/" is added only after the Path attribute is set: for s "data" the
            // request says "data" and items become "data/part1".
            if (!Wv.gm(path) && !path.EndsWith("/"))
                path += "/";
            p.F().Call(new Qbf(QbW.IZ.t), m, this);
            return items;
        }

        public void FireItem(RSBItem m)
        {
            string suffix = m.GetAttr("pathSuffix");
            bool isFile = Wv.wq(m.GetAttr("type"), "FILE");
            // FILE rows with an empty pathSuffix are dropped; directory rows are kept even then.
            bool skip = isFile && Wv.gm(suffix);
            if (!skip)
                items.Add(new Qlt(Qll.OB, path + suffix, suffix, isFile, Wv.wB(m.GetAttr("modificationtime"), -1)));
        }
    }

    /// <summary>
    /// Turns each operation into a single HTTP call built by Send from context settings; the
    /// request field keeps the last Pf so oj, vX and ih can reach it.
    /// </summary>
    internal class QMt : Qbz, li
    {
        private Pf request;
        private readonly QtP context;
        private readonly Qtj progress;

        public QMt(QtP b, Qtj s)
        {
            context = b;
            progress = s;
        }

        /// <summary>
        /// The method comes from the "method" setting, defaulting to GET and upper-cased, so "post"
        /// is sent as POST.
        /// </summary>
        public void iB(Qlt item) => Send(context.e("method", "GET").ToUpper(), item.r());

        public QMy ig(Qlt item)
        {
            QMy items = QtQ.F(context);
            // No call is made: the result holds one item named "streamedtable" whose first string
            // is QtM.x of the item's r() value.
            items.Add(new Qlt(context.x(), QtM.x(item.r()), "streamedtable", true));
            return items;
        }

        public bool ih(Qlt item)
        {
            try
            {
                Send("DELETE", item.r());
                // The result is read from the request that Send just stored; any exception,
                // including one thrown by Send, is logged with context.L() and gives false.
                return QtQ.J(request.j());
            }
            catch (Exception e)
            {
                QtQ.e(context.L(), e);
                return false;
            }
        }

        public void oj()
        {
            if (progress != null)
                progress.a();
            request?.Q();
        }

        public void wS(Qlt source, Qlt target) => throw new Wg("The 'COPY' operation is not supported for this storage.");

        public void wR(Qlt source, Qlt target) => throw new Wg("The 'MOVE' operation is not supported for this storage.");

        public void wv(Qlt item, Plf file) => throw new Wg("The 'UPLOAD' operation is not supported for this storage.");

        public void vX()
        {
            if (progress != null)
                progress.N();
            request?.N();
        }

        /// <summary>
        /// Lists the two Qll values this storage is registered for.
        /// </summary>
        public static Qll[] a() => new[] {Qll.RC, Qll.cl};

        /// <summary>
        /// True when the __genhttptestfile setting is present or any of the checked settings values
        /// is non-empty; yW and yf count only when Wv.au also holds for them. Send uses this to log
        /// a local-file read.
        /// </summary>
        private bool HasLocalSource(Qx settings)
        {
            string testFile = context.H("__genhttptestfile");
            bool result;
            if (!Wv.gm(testFile))
                result = true;
            else if (!Wv.gm(settings.XA()))
                result = true;
            else if (!Wv.gm(settings.XJ()))
                result = true;
            else if (!Wv.gm(settings.yW()) && Wv.au(settings.yW()))
                result = true;
            else if (!Wv.gm(settings.yf()) && Wv.au(settings.yf()))
                result = true;
            else if (!Wv.gm(settings.yX()))
                result = true;
            else
                result = false;
            return result;
        }

        /// <summary>
        /// Builds the query from custom URL parameters and paramname/paramvalue pairs only when no
        /// data is set, then places it in the URL for GET and DELETE or in the body for POST, PUT
        /// and PATCH. It adds OAuth or access-key signing and sends with H(method).
        /// </summary>
        private void Send(string method, string url)
        {
            string body = null;
            string contentType = context.H("contenttype");
            string version = context.e("version", "Disabled");
            string token = context.H("token");
            string data = context.H("data");
            bool encodePostData = Wv.wv(context.H("encodepostdata"), true);
            Qx settings = new Qx(context.M());
            settings.Dl(10000000);
            settings.Du(url);
            settings.a(context.e("accept", ""));
            settings.SW(context.M("errormsgxpath", 0));
            Pkl query = new Pkl();
            if (Wv.gm(data))
            {
                if (!Wv.gm(context.H("customurlparams")))
                    query.hA(context.H("customurlparams"));
                if (context.U("paramname") > 0)
                {
                    int nameCount = context.U("paramname");
                    int valueCount = context.U("paramvalue");
                    // Names and values are paired by index, so the counts must match: two names
                    // with one value throw before anything is sent.
                    if (nameCount != valueCount)
                        throw new Wg("Mismatch between paramname and paramvalue parameters.");
                    for (int i = 0; i < nameCount; i++)
                    {
                        string name = context.M("paramname", i);
                        string value = context.M("paramvalue", i);
                        // "&" goes in front of every pair except when the query is still empty,
                        // which includes the first pair after customurlparams.
                        if (query.H() > 0)
                            query.hA("&");
                        query.hA(name);
                        query.hA("=");
                        // Values go through Wv.gy unless version is exactly "1.0"; with the
                        // default "Disabled" Wv.gy is used.
                        if (Wv.gm(version) || !version.Equals("1.0"))
                            query.hA(Wv.gy(value));
                        else
                            query.hA(Wv.gR(value));
                    }
                }
            }
            if (method.Equals("GET") || method.Equals("DELETE"))
            {
                if (query.H() > 0)
                {
                    if (url.IndexOf('?') > 0)
                        url = url + "&" + query.ToString();
                    else
                        url = url + "?" + query.ToString();
                }
                settings.Du(url);
                // For GET, data is sent as a body; in that case the query stays empty because
                // parameters are skipped when data is set.
                if (method.Equals("GET") && !Wv.gm(data))
                    body = data;
            }
            else if (method.Equals("POST") || method.Equals("PUT") || method.Equals("PATCH"))
            {
                // POST, PUT and PATCH default to form encoding, and only that content type with
                // encodepostdata on (its default) encodes data; other types send data as given.
                if (Wv.gm(contentType))
                    contentType = "application/x-www-form-urlencoded";
                if (!Wv.gm(data))
                {
                    if (encodePostData && contentType.Equals("application/x-www-form-urlencoded"))
                    {
                        if (Wv.gm(version) || !version.Equals("1.0"))
                            query.hA(Wv.gy(data));
                        else
                            query.hA(Wv.gR(data));
                    }
                    else
                        query.hA(data);
                }
                // With no data, the body is the parameter query built above, so POST parameters
                // travel in the body instead of the URL.
                body = query.ToString();
            }
            settings.SO(contentType);
            // OAuth signing needs a version of "1.0" or "2.0" and a non-empty token; otherwise
            // access-key signing runs when both keys are set, and with neither, no signature is
            // added.
            if (!Wv.gm(version) && (version.Equals("1.0") || version.Equals("2.0")) && !Wv.gm(token))
            {
                Qoj oauth = Qoj.oE(context.F());
                oauth.ic(contentType);
                oauth.iE(Wv.wf(context.H("sign_method"), "HMAC-SHA1"));
                oauth.ic(contentType);
                // The body is given to the OAuth object only when a query was built, so a GET body
                // set from data is not passed to it.
                if (query.H() > 0)
                    oauth.ih(body);
                // The signature covers url after any query was appended above.
                settings.z(Qan.F(oauth, method, url));
            }
            else if (!Wv.gm(context.H("AccessKey")) && !Wv.gm(context.H("SecretKey")))
            {
                if (body != null)
                    Qvj.t(settings, context.H("AccessKey"), context.H("SecretKey"), url, method, body);
                else
                    Qvj.t(settings, context.H("AccessKey"), context.H("SecretKey"), url, method, "");
            }
            bool fromFile = !Wv.gm(body) && body.StartsWith("file://");
            if (fromFile || HasLocalSource(settings))
                context.D().r(ni.U, "ReadFromLocalFile");
            request = new Pf(settings);
            request.Q(progress);
            // A non-empty body is sent as is; only without one are form fields added, and only
            // when settings.r() is "multipartformdata" and formvarname values exist.
            if (!Wv.gm(body))
                request.s(body);
            else if (settings.r() != null && settings.r().Equals("multipartformdata") && context.U("formvarname") > 0)
            {
                int nameCount = context.U("formvarname");
                int valueCount = context.U("formvarvalue");
                if (nameCount != valueCount)
                    throw new Wg("Mismatch between formvarname and formvarvalue parameters.");
                for (int i = 0; i < nameCount; i++)
                {
                    string name = context.M("formvarname", i);
                    string value = context.M("formvarvalue", i);
                    request.D(name, value);
                }
            }
            // The method call comes last so the body or form fields are attached before the
            // request goes out.
            request.H(method);
        }
    }

    internal sealed partial class QMv : Qbz, li
    {
        /// <summary>
        /// All credentials and the auth scheme are read once in the constructor; later changes to
        /// the context do not reach this instance.
        /// </summary>
        private readonly QtP context;
        private readonly Qtj progress;
        private readonly string region;
        private readonly string accessKey;
        private readonly string secretKey;
        private readonly RSBContext rsbContext;
        private readonly string bucketName;
        private Pf request;
        private readonly QMv.mh authScheme;

        /// <summary>
        /// Building an instance already checks the settings: a missing region, an unknown auth
        /// scheme or missing credentials throw here, before any request.
        /// </summary>
        internal QMv(QtP ctx, Qtj s)
        {
            progress = s;
            context = ctx;
            rsbContext = ctx.F();
            accessKey = context.G("AccessKey");
            secretKey = context.G("SecretKey");
            region = context.G("Region");
            bucketName = context.L("BucketName");
            authScheme = ResolveAuthScheme();
        }

        public static Qll[] J() => new[] {Qll.pr};

        public void iB(Qlt item)
        {
            // The object URL is built by QHj.U from the region, bucket and the item's r() value,
            // with "" as the last argument.
            string url = QHj.U(region, bucketName, item.r(), "");
            SendRequest(authScheme, url, progress);
        }

        /// <summary>
        /// Pages through the bucket listing: each page passes list-type=2 and, after the first
        /// page, the continuation token that the callback kept from the previous page. All pages
        /// add to one list, which is returned when no token comes back.
        /// </summary>
        public QMy ig(Qlt item)
        {
            RSBItem input = rsbContext.CreateItem();
            // The request item starts as a copy of the context item made by Wv.OA, and its url
            // attribute is overwritten for every page.
            Wv.OA(context.M(), input, false);
            QMy items = QtQ.F(context);
            ObjectCallback callback = new ObjectCallback(items);
            string continuationToken = null;
            do
            {
                gCx<Wl> parameters = new gCx<Wl>();
                parameters.Add(new Wl("list-type", "2"));
                if (!Wv.gm(continuationToken))
                    parameters.Add(new Wl("continuation-token", continuationToken));
                string url = QHj.U(region, bucketName, "", lC.Kn(parameters, true));
                input.SetAttr("url", url);
                input.SetAttr("disablePageProvider", "true");
                // Keys and region are put on the request item only for the HMAC scheme; for OAuth
                // they are left as copied from the context item.
                if (authScheme.Equals(QMv.mh.b))
                {
                    input.SetAttr("AccessKey", accessKey);
                    input.SetAttr("SecretKey", secretKey);
                    input.SetAttr("Region", region);
                }
                rsbContext.Call(new Qdy(), input, callback);
                continuationToken = callback.GetNextToken();
            } while (!Wv.gm(continuationToken));
            return callback.GetItems();
        }

        public void oj()
        {
            if (progress != null)
                progress.a();
            request?.Q();
        }

        public bool ih(Qlt item) => throw new Wg("The 'DELETE' operation is not supported for this storage.");

        public void wS(Qlt source, Qlt target) => throw new Wg("The 'COPY' operation is not supported for this storage.");

        public void wR(Qlt source, Qlt target) => throw new Wg("The 'MOVE' operation is not supported for this storage.");

        public void wv(Qlt item, Plf file) => throw new Wg("The 'UPLOAD' operation is not supported for this storage.");

        public void vX()
        {
            if (progress != null)
                progress.N();
            request?.N();
        }

        /// <summary>
        /// Sends one request with JSON error paths /json/message and /json/code, signs it with HMAC
        /// through QHj.Q or adds a Bearer token, and closes the request in the finally block even
        /// when sending throws.
        /// </summary>
        private void SendRequest(QMv.mh scheme, string url, Qtj listener)
        {
            Qx settings = new Qx(context.M());
            settings.a("application/json");
            PoP<string, string[]> errorPaths = new PoP<string, string[]>();
            errorPaths.Rf("errormessagepath", new[] {"/json/message"});
            errorPaths.Rf("errorcodepath", new[] {"/json/code"});
            settings.SY(errorPaths);
            settings.Du(url);
            if (scheme.Equals(QMv.mh.b))
                QHj.Q(settings, url, accessKey, secretKey, region);
            else if (scheme.Equals(QMv.mh.WM))
                settings.z("Bearer " + context.H("token"));
            request = new Pf(settings);
            try
            {
                if (listener != null)
                    request.Q(listener);
                request.s();
            }
            finally
            {
                request.N();
            }
        }

        /// <summary>
        /// The region is checked before the scheme, so a missing region is reported even when
        /// credentials are also missing. "OAUTH" needs a token, "HMAC" needs both keys, and any
        /// other value throws.
        /// </summary>
        private QMv.mh ResolveAuthScheme()
        {
            QMv.mh scheme;
            if (Wv.gm(region))
                throw new RSBException("500", "A region could not be resolved for this bucket.");
            if (Wv.wq(context.G("authscheme"), "OAUTH"))
            {
                if (Wv.gm(context.H("token")))
                    throw new RSBException("500", "Access Token is null.");
                scheme = QMv.mh.WM;
            }
            else if (Wv.wq(context.G("authscheme"), "HMAC"))
            {
                if (Wv.gm(accessKey))
                    throw Qty.t("500", "An Access Key must be specified.");
                if (Wv.gm(secretKey))
                    throw Qty.t("500", "A Secret Key must be specified.");
                scheme = QMv.mh.b;
            }
            else
                throw new RSBException("500", "Please select an auth scheme in order to authenticate. Check documentation for more info.");
            return scheme;
        }

        /// <summary>
        /// Turns each listed object into a Qlt and keeps the last page token for the paging loop in
        /// ig.
        /// </summary>
        private sealed class ObjectCallback : RSBCallback
        {
            private readonly QMy items;
            private string nextToken;

            public ObjectCallback(QMy q) => items = q;

            public void FireItem(RSBItem a)
            {
                long modified = -1L;
                try
                {
                    // A lastmodified value that fails to parse is ignored and leaves modified at
                    // -1.
                    modified = xE.C(a.GetAttr("lastmodified")).Km();
                }
                catch (Exception)
                {
                }
                string key = a.GetAttr("key");
                // The name is the part of the key after its last "/": "a/b/c.csv" gives "c.csv",
                // and a key without "/" is used whole.
                string name = key.LastIndexOf("/") != -1 ? PkH.x(key, key.LastIndexOf("/") + 1) : key;
                Qlt entry = new Qlt(Qll.pr, key, name, true, modified);
                // The token is read from each fired item in turn, so the last item fired decides the
                // next page.
                nextToken = a.GetAttr("rows@next");
                items.Add(entry);
            }

            public QMy GetItems() => items;

            public string GetNextToken() => nextToken;
        }
    }

    /// <summary>
    /// Passes every operation to the wrapped Qbz and adds recursive listing on top of ig.
    /// </summary>
    internal sealed class QME : Qbz, li
    {
        private readonly Qbz inner;
        private readonly QtP context;
        private QMy items;
        private bool includeSubdirectories;
        /// <summary>
        /// -1, the default, means no depth limit.
        /// </summary>
        private int maxDepth;

        public QME(Qbz b, QtP d)
        {
            inner = b;
            context = d;
        }

        public void iB(Qlt item) => inner.iB(item);

        public QMy ig(Qlt item)
        {
            // items is reset on each ig call and filled by AddItems from the wrapped listing.
            items = QtQ.D();
            includeSubdirectories = Wv.wv(context.H("IncludeSubdirectories"), false);
            maxDepth = Wv.wH(context.H("DirectoryRetrievalDepth"), -1);
            AddItems(inner.ig(item));
            return items;
        }
        public void oj() => inner.oj();

        public bool ih(Qlt item)
        {
            bool deleted = inner.ih(item);
            return deleted;
        }

        public void wS(Qlt source, Qlt target) => inner.wS(source, target);

        public void wR(Qlt source, Qlt target) => inner.wR(source, target);

        public void wv(Qlt item, Plf file) => inner.wv(item, file);

        public void vX() => inner.vX();

        /// <summary>
        /// Depth-first: each entry is added before the contents of its folder. With
        /// DirectoryRetrievalDepth 1, folders at depth 0 are expanded and their folders at depth 1
        /// are added but not opened, since 1 &lt; 1 fails.
        /// </summary>
        private void AddItems(gCx<Qlt> entries, int depth = 0)
        {
            foreach (Qlt entry in entries)
            {
                items.Add(entry);
                // Only entries where p() is false are expanded, and only when
                // IncludeSubdirectories is on.
                if (!entry.p() && includeSubdirectories && (maxDepth == -1 || depth < maxDepth))
                    AddItems(inner.ig(entry), depth + 1);
            }
        }
    }

    /// <summary>
    /// Works on local files: ig lists a folder, iB streams a file to the progress object in chunks,
    /// ih deletes, and wS copies with Wv.F.
    /// </summary>
    internal class QMn : Qbz, li
    {
        private readonly Qtj progress;
        private readonly QtP context;
        /// <summary>
        /// Either the context's stream or one opened by iB; vX closes it only when the context did
        /// not supply one.
        /// </summary>
        private Qbt stream = null;
        /// <summary>
        /// Set by oj and checked by Pump before each read, so an abort stops at a chunk boundary.
        /// </summary>
        private bool aborted = false;

        public QMn(QtP w, Qtj y)
        {
            context = w;
            progress = y;
        }

        public QMy ig(Qlt item)
        {
            context.D().r(ni.U, "ListFilesFromLocalFolder");
            try
            {
                string folder = item.r();
                // The separator from PuE.fX() is added first, so every item string is folder plus
                // entry name.
                if (!folder.EndsWith(PuE.fX()))
                    folder += PuE.fX();
                PMC lister = new PMC(null);
                PMP[] entries = lister.nj(folder, "*", "all");
                // No entries from the lister gives an empty list, not an exception.
                if (entries == null)
                    return QtQ.F(context);
                QMy items = QtQ.F(context);
                foreach (PMP entry in entries)
                {
                    string name = entry.C;
                    bool isDirectory = Wv.wq(entry.s, "dir");
                    // Folders get the separator on their item string only; the name keeps entry.C,
                    // and the fourth argument is true only for files.
                    if (isDirectory)
                        name += PuE.fX();
                    items.Add(new Qlt(context.x(), folder + name, entry.C, !isDirectory, entry.cnp));
                }
                return items;
            }
            catch (Exception y)
            {
                throw QtQ.G(y);
            }
        }
        public void iB(Qlt item)
        {
            try
            {
                // A stream already on the context is used instead of opening item.r(), and no
                // local-read entry is logged then.
                if (context.a() != null)
                    stream = context.a();
                else
                {
                    context.D().r(ni.U, "ReadFromLocalFile");
                    QtQ.L(item.r());
                    int scanDepth = Wv.wH(context.H("RowScanDepth"), 1000);
                    // The third argument scales RowScanDepth by 2048: with the default 1000 it is
                    // 2048000.
                    stream = Qbu.Q(item.r(), false, scanDepth * 2048);
                }
                // When oB() holds, wn(0L) runs before pumping, so a supplied stream that was
                // already read from is pumped from offset 0.
                if (stream.oB())
                    stream.wn(0L);
                Pump();
            }
            catch (Exception w)
            {
                throw QtQ.G(w);
            }
        }

        public void oj()
        {
            aborted = true;
            if (progress != null)
                progress.a();
        }

        public bool ih(Qlt item)
        {
            context.D().r(ni.U, "DeleteLocalFile");
            // Wv.aE on the item's r() value picks between the folder delete Wv.aR and the file
            // delete Wv.aK.
            bool isDirectory = Wv.aE(item.r());
            bool deleted;
            if (isDirectory)
                deleted = Wv.aR(item.r());
            else
                deleted = Wv.aK(item.r());
            return deleted;
        }

        public void wS(Qlt source, Qlt target) => Wv.F(source.r(), target.r(), true);

        public void wR(Qlt source, Qlt target) => throw new Wg("The 'MOVE' operation is not supported for this storage.");

        public void wv(Qlt item, Plf file) => throw new Wg("The 'UPLOAD' operation is not supported for this storage.");

        public void vX()
        {
            if (progress != null)
                progress.N();
            // Streams supplied by the context are left for their owner to close; errors from
            // closing this class's own stream are ignored.
            if (context.a() != null || stream == null)
                return;
            try
            {
                stream.vX();
            }
            catch (Exception)
            {
            }
        }

        public static Qll[] Q() => new[] {Qll.oQq, Qll.HC};

        /// <summary>
        /// Passes each chunk with the running total: reads of 10240 and 500 bytes report totals
        /// 10240 and then 10740. h(1) is called after the loop, including after an abort.
        /// </summary>
        private void Pump()
        {
            int read;
            byte[] buffer = new byte[10240];
            long total = 0L;
            while (!aborted && (read = stream.SR(buffer, 0, buffer.Length)) > 0)
            {
                total += read;
                progress.j(1, total, 0, buffer, 0, read);
            }
            progress.h(1);
        }
    }

    /// <summary>
    /// Passes every operation to the wrapped Qbz except wR, which is built from copy and delete.
    /// </summary>
    internal class QMu : Qbz, li
    {
        private readonly Qbz inner;
        public QMu(Qbz k) => inner = k;

        public void iB(Qlt item) => inner.iB(item);

        public QMy ig(Qlt item)
        {
            QMy items = inner.ig(item);
            return items;
        }

        public void oj() => inner.oj();

        public bool ih(Qlt item)
        {
            bool deleted = inner.ih(item);
            return deleted;
        }

        public void wS(Qlt source, Qlt target) => inner.wS(source, target);

        public void wR(Qlt source, Qlt target)
        {
            // The copy runs first, so a copy that throws leaves the source in place; the boolean
            // from ih is not checked, so a failed delete still counts as a finished move.
            wS(source, target);
            ih(source);
        }
        public void wv(Qlt item, Plf file) => inner.wv(item, file);


        public void vX() => inner.vX();
    }
}
