/*
 * Operation classes that each take a drp exchange in PY, keep it in the inherited C, build a dBA
 * parameter set from its inputs and issue requests to Twitter REST 1.1 endpoints for media upload,
 * following, follower and friend id lists, user lookup, user search, user show and unfollowing.
 * Each request goes through a JW request wrapped in a dh handler, and the response string plus
 * handler.K() is passed to the inherited t or p. Classes that also implement JC define FC, which
 * takes one row at a time: JKE uses it to collect media ids, and the id-list and search classes
 * use it to write paging values. PY must run first in every class, because every later step reads
 * the exchange through C.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
#pragma warning disable 1574 // XML comment has cref attribute that could not be resolved
namespace rto200H {
    /// <summary>
    /// Uploads the files named by the MediaFilePath inputs and writes their media ids to the output
    /// row. Images go up in one multipart POST and mp4 files through the INIT, APPEND and FINALIZE
    /// sequence. SendUpload, FC and both upload methods share state through the fields below.
    /// </summary>
    internal class JKE : JJi, TK, JC {
        private const string UploadBaseUrl = "https://upload.twitter.com/1.1/";
        /// <summary>
        /// Upper limit on a video's byte length, checked before INIT: 15 × 1048576 = 15728640
        /// bytes.
        /// </summary>
        private const int MaxVideoBytes = 1024 * 1024 * 15; // 15 MBytes
        /// <summary>
        /// Read buffer size for APPEND chunks, 2 × 1048576 = 2097152 bytes, unless the whole video
        /// fits in one buffer.
        /// </summary>
        private const int ChunkBytes = 1024 * 1024 * 2;  // 2 MBytes
        private const string CommandInit = "INIT";
        private const string CommandAppend = "APPEND";
        private const string CommandFinalize = "FINALIZE";
        /// <summary>
        /// Query parameters that SendUpload sends on every call; UploadVideo replaces them before
        /// INIT, before each APPEND and before FINALIZE.
        /// </summary>
        dBA uploadParams = new dBA();
        /// <summary>
        /// Boundary for video multipart bodies, set at the start of UploadVideo and used both
        /// inside each body and in its Content-Type header.
        /// </summary>
        private string videoBoundary;
        /// <summary>
        /// Gate for FC: PY sets it true so the first upload response adds a media id, and
        /// UploadVideo clears it before APPEND and FINALIZE so those responses add nothing.
        /// </summary>
        bool captureMediaId;
        /// <summary>
        /// Media ids in the order FC added them; PY writes them out as MediaId#1, MediaId#2 and so
        /// on.
        /// </summary>
        ENX<string> mediaIds;
        /// <summary>
        /// Gathers all MediaFilePath values, validates them as one set, uploads each file in input
        /// order, then resets the output row and writes one MediaId#n column per collected id.
        /// </summary>
        public void PY(drp exchange) {
            base.C = exchange;
            YT connection = (YT)exchange.AG("connection");
            connection.Q("insert", "UploadMedia");
            // Reset on every call so ids from an earlier run are not written out again.
            mediaIds = new ENX<string>();
            captureMediaId = true;
            ENX<string> paths = new ENX<string>();
            for (int i = 0; i < base.C.Ad("MediaFilePath"); i++) { paths.Add(base.C.TH("MediaFilePath", i)); }
            // Validation covers the whole list before any upload, so a rejected fourth file stops
            // the call with nothing sent.
            ValidateFiles(paths);
            for (int i = 0; i < paths.JA(); i++) {
                string path = paths.uV(i);
                dBB file = new dBB(path);
                // With image set to true, GetMediaType returns the extension text unchanged; oA.PS
                // tests it against mp4 to choose between the chunked video path and the single
                // image post.
                if (oA.PS("mp4", GetMediaType(file.h(), true))) {
                    UploadVideo(file);
                } else {
                    UploadImage(file);
                }
            }
            exchange.dY().IT("*");
            for (int i = 0; i < mediaIds.JA(); i++) {
                // Column names count from 1, so the first id becomes MediaId#1.
                exchange.dY().uq("MediaId#" + (i + 1), mediaIds.uV(i));
            }
            exchange.du();
        }
        /// <summary>
        /// Reads the whole file into memory and sends it as one multipart/form-data POST with a
        /// single part named media, through the same SendUpload used for video.
        /// </summary>
        private void UploadImage(dBB file) {
            // Fixed boundary; the {0} format returns the literal unchanged, and UploadVideo uses
            // the same value.
            string boundary = string.Format("{0}", "XUlPV_AtI1-uGU0dtt-ebGl0zL9pZudYnaI8t6v");
            dGY stream = new dGY();
            dGB fileStream = null;
            Byte[] fileBytes = new byte[file.E()];
            try {
                fileStream = new dGB(file);
                fileStream.AL(fileBytes);
            } catch (System.IO.FileNotFoundException) {
                throw JNA.s("500", "File not found.");
            } catch (System.IO.IOException) {
                throw JNA.s("500", "Could not read the file.");
            }
            // Part header: leading CRLF, boundary delimiter, Content-Disposition naming the field,
            // Content-Type, then the blank line that separates the headers from the file bytes.
            string formdataTemplate = "\r\n--{0}\r\nContent-Disposition: form-data; name=\"{1}\"; \r\nContent-Type: {2}\r\n\r\n";
            string body = string.Format(formdataTemplate, boundary, "media", "application/octet-stream");
            // The boundary followed by two dashes closes the multipart body.
            string trailer = "\r\n--" + boundary + "--\r\n";
            byte[] bodyBytes = System.Text.Encoding.UTF8.GetBytes(body);
            byte[] trailerBytes = System.Text.Encoding.UTF8.GetBytes(trailer);
            // The order matters: part header, raw file bytes, closing delimiter, joined into one
            // buffer by stream.x().
            stream.BW(bodyBytes, 0, bodyBytes.Length);
            stream.BW(fileBytes, 0, fileBytes.Length);
            stream.BW(trailerBytes, 0, trailerBytes.Length);
            byte[] postBytes = stream.x();
            JW webRequest = new JW(base.C.dB());
            // The boundary in this header has to match the one written into the body.
            webRequest.NG("multipart/form-data; boundary = " + boundary);
            dh handler = new dh(webRequest);
            handler.w(postBytes);
            SendUpload(handler, webRequest);
        }

        /// <summary>
        /// Sends INIT with the media type and total size, then one APPEND per chunk read from the
        /// file, each a multipart body carrying command, media_id, segment_index and the bytes,
        /// then FINALIZE with the media id. All three phases reuse one JW request and one dh
        /// handler.
        /// </summary>
        private void UploadVideo(dBB file) {
            videoBoundary = string.Format("{0}", "XUlPV_AtI1-uGU0dtt-ebGl0zL9pZudYnaI8t6v");
            string name = file.h();
            dGY stream = new dGY();
            dGB fileStream = null;
            Byte[] fileBytes = new byte[file.E()];
            long TotalBytes = fileBytes.Length;
            // A file of 20971520 bytes exceeds 15728640 and is rejected before any request; the
            // message prints 15728640 / 1048576 = 15.
            if (TotalBytes > MaxVideoBytes) { throw JNA.s("500", "Video file can't be longer than: " + (MaxVideoBytes/1048576) + "MBytes"); }
            try {
                fileStream = new dGB(file);
            } catch (System.IO.FileNotFoundException) {
                throw JNA.s("500", "File not found.");
            }
            string filetype = GetMediaType(file.h(), false);
            dYB current = base.C.dT();
            oA.Cu(base.C.dB(), current, false);
            uploadParams = new dBA();
            uploadParams.x("command", CommandInit);
            uploadParams.x("media_type", filetype);
            uploadParams.x("total_bytes", "" + TotalBytes);
            JW webRequest = new JW(base.C.dB());
            dh handler0 = new dh(webRequest);
            // INIT runs while captureMediaId is still true from PY, so FC stores the
            // media_id_string from this response.
            SendUpload(handler0, webRequest);//INIT
            int index = 0;
            int fileleft = 0;
            int TotalLeft = 0;
            // ValidateFiles allows an mp4 only as the sole file, so index 0 holds the id FC stored
            // from this INIT.
            string mediaid = mediaIds.uV(0);
            // fileleft and TotalLeft are both 0 at this point, so the test below compares the
            // whole file size with ChunkBytes.
            TotalLeft = TotalLeft + fileleft;
            long chunkSize = ChunkBytes;
            // A 1000000-byte video gets a single 1000000-byte buffer; a 5242880-byte video gets
            // 2097152-byte buffers.
            if (TotalBytes - TotalLeft <= ChunkBytes) { chunkSize = TotalBytes; }
            byte[] data = new byte[chunkSize];
            try {
               // Each pass sends one APPEND. The value AL returns is the number of buffer bytes
               // written into the part, and the loop ends once it is 0 or less.
               while ((fileleft=fileStream.AL(data)) > 0) {
                stream = new dGY();
                // APPEND carries its fields in the multipart body, so the query parameters are
                // emptied.
                uploadParams = new dBA();
                // APPEND responses must not add entries to mediaIds.
                captureMediaId = false;
                // Builds the form fields command=APPEND, media_id and segment_index, then the
                // media part header with the file name; each field is a delimiter, a
                // Content-Disposition line, a blank line and the value.
                string body = string.Format("--{0}\r\nContent-Disposition: form-data; name=\"{1}\"", videoBoundary, "command");
                body = body + string.Format("\r\n\r\nAPPEND\r\n--{0}\r\nContent-Disposition: form-data; name=\"{1}\"", videoBoundary, "media_id");
                body = body + string.Format("\r\n\r\n{0}\r\n--{1}\r\nContent-Disposition: form-data; name=\"{2}\"", mediaid, videoBoundary, "segment_index");
                // segment_index is 0 for the first chunk and rises by one after each APPEND.
                body = body + string.Format("\r\n\r\n{0}\r\n--{1}\r\nContent-Disposition: form-data; name=\"{2}\"; filename=\"{3}\"; \r\nContent-Type: {4}\r\n\r\n", index + "", videoBoundary, "media", name, "application/octet-stream");
                string trailer = "\r\n--" + videoBoundary + "--\r\n";
                byte[] bodyBytes = System.Text.Encoding.UTF8.GetBytes(body);
                byte[] trailerBytes = System.Text.Encoding.UTF8.GetBytes(trailer);
                stream.BW(bodyBytes, 0, bodyBytes.Length);
                // Only the first fileleft bytes go into the part, so a short final read adds no
                // padding.
                stream.BW(data, 0, fileleft);
                stream.BW(trailerBytes, 0, trailerBytes.Length);
                byte[] postBytes = stream.x();
                // The same handler receives a new body on each pass, with the content type set
                // again to this boundary.
                handler0.w(postBytes);
                webRequest.NG("multipart/form-data; boundary = " + videoBoundary);
                data = new byte[chunkSize];
                index += 1;
                SendUpload(handler0, webRequest);//APPEND
               }
            } catch (Exception e) { throw new oS(oA.ah(e)); }
            // Passes null for the body and content type that the last APPEND set, so FINALIZE
            // carries its command and media_id through uploadParams only.
            handler0.w((byte[])null);
            webRequest.NG(null);
            uploadParams = new dBA();
            uploadParams.x("command", CommandFinalize);
            uploadParams.x("media_id", mediaid);
            captureMediaId = false;
            SendUpload(handler0, webRequest);
        }

        /// <summary>
        /// Posts to media/upload.json with whatever uploadParams holds at the time, then hands the
        /// response string, handler.K() and this object to t. Any exception is wrapped in oS.
        /// </summary>
        private void SendUpload(dh handler, JW webRequest) {
            try {
                string url = (UploadBaseUrl + "media/upload.json");
                c();
                string responseStr = crt.H(handler, webRequest, base.C.dB(), "POST", url, uploadParams, base.C, false, null, true);
                t(responseStr, "/json", handler.K(), this);
            } catch(Exception e) { throw new oS(oA.ah(e)); }
        }

        /// <summary>
        /// Returns null here, while the other operations in this file return an empty string.
        /// </summary>
        public string PG() {
            string url = null;
            return url;
        }

        /// <summary>
        /// Adds media_id_string from the given row to mediaIds while captureMediaId is set;
        /// otherwise the row is ignored.
        /// </summary>
        public void FC(drp exchange) {
            if (!captureMediaId) { return; }
            dYB row = exchange.dY();
            mediaIds.Add(row.IB("media_id_string"));
            return;
        }

        public void FB(ENX<dYB> rows) {
        }

        /// <summary>
        /// With image set to true, returns the text after the last dot. Otherwise returns video/mp4
        /// for an mp4 extension and image/ followed by the extension for anything else. For
        /// clip.mp4, LastIndexOf gives 4 and the cut starts at index 5.
        /// </summary>
        private string GetMediaType(string filename, bool image) {
            string extension = "";
            int i = filename.LastIndexOf('.');
            // i > 0 leaves the extension empty when there is no dot (-1) or when the only dot is
            // the first character (0).
            if (i > 0) { extension = dGq.r(filename, (i + 1)); }
            if (image) { return extension; }
            string[] formats = { "mp4", "JPG", "PNG", "GIF", "WEBP" };
            for (int j = 0; j < formats.Length; j++) {
                if (oA.PS(extension, "mp4")) { return "video/mp4"; }
            }
            return "image/" + extension;
        }
        /// <summary>
        /// Takes the extension the same way as GetMediaType and returns true at the first supported
        /// entry that oA.PS accepts against it, false when none does.
        /// </summary>
        private bool IsSupported(string filename) {
            string extension = "";
            int i = filename.LastIndexOf('.');
            if (i > 0) {
                extension = dGq.r(filename, (i + 1));
            }
            string[] supported = { "JPG", "PNG", "GIF", "WEBP", "mp4" };
            for (int j = 0; j < supported.Length; j++) {
                if (oA.PS(supported[j], extension)) { return true; }
            }
            return false;
        }
        /// <summary>
        /// Zero paths pass unchecked. One path must have a supported extension. Two to four paths
        /// must each be supported, and none may be mp4 or GIF. More than four are rejected before
        /// any file is examined.
        /// </summary>
        private void ValidateFiles(ENX<string> paths) {
            string type = "";
            if (paths.JA() == 1) {
                if (!IsSupported(paths.uV(0))) { throw JNA.s("500", "Only JPG, PNG, GIF, WEBP, MP4 format are supported!"); }
            } else if (paths.JA() > 1) {
                if (!(paths.JA() <= 4)) { throw JNA.s("500", "Provide up to four images or only one video!"); }
                for (int i = 0; i < paths.JA(); i++) {
                    if (!IsSupported(paths.uV(i))) { throw JNA.s("500", "Only JPG, PNG, GIF, WEBP, MP4 format are supported!"); }
                    type = GetMediaType(paths.uV(i), true);
                    if (oA.PS(type, "mp4") || oA.PS(type, "GIF")) {
                        throw JNA.s("500", "You may include up to 4 photos or 1 animated GIF or 1 video in a Tweet!");
                    }
                }
            }
        }
    }

    /// <summary>
    /// Sends a POST to friendships/create for the user named by the id or screen_name input.
    /// </summary>
    internal class JKd : JJi, TK {
        public void PY(drp exchange) {
            C = exchange;
            try {
                FollowUser(base.C.dB());
            } catch(Exception e) { throw new oS(oA.ah(e)); }
        }

        private void FollowUser(dYB settings) {
            c();
            string target = (x("id"));
            string screen_name = (x("screen_name"));
            // follow is read through oA.PP with false as the fallback argument and is sent only
            // when true.
            bool follow = oA.PP(x("follow"), false);
            string apiURL = "https://api.twitter.com/1.1/friendships/create.json";
            dBA parameters = new dBA();
            // id and screen_name are each added only when oA.GK is false for them, and the id
            // input is sent as user_id; when oA.GK holds for both, the call throws before any
            // request.
            if (!oA.GK(target) || !oA.GK(screen_name)) {if (!oA.GK(target)) {parameters.x("user_id",target);} if (!oA.GK(screen_name)) {parameters.x("screen_name", screen_name);} if (follow){parameters.x("follow", follow);}} else {throw JNA.s("User Follow", "The user_id or screen_name must be specified.");}
            JW webRequest = new JW(settings);
            dh handler = new dh(webRequest);
            string response = W(handler, webRequest, settings, "POST", apiURL, parameters, null);
            p(response, "/json", handler.K());
        }

        public string PG() {
            string url = "";
            return url;
        }
    }

    internal partial class JKJ : JJi, TK, JC {
        /// <summary>
        /// Phase flag read by FC: ctf (0) treats the row as the ids and cursor response, and p (1)
        /// writes one output row per user. w resets it to ctf before its request.
        /// </summary>
        private int Q = ctf;
        /// <summary>
        /// Next-page cursor that FC saves in phase ctf and copies onto each row in phase p.
        /// </summary>
        private string O = null;
        /// <summary>
        /// Ids split from the comma-separated ids field; starts as a one-element array holding an
        /// empty string.
        /// </summary>
        private string[] R = new string[]{""};
        private const int ctf = 0;
        private const int p = 1;
        public void PY(drp exchange) {
            C = exchange;
            try {
                w(base.C.dB());
            } catch(Exception e) { throw new oS(oA.ah(e)); }
        }

        public string PG() {
            string url = "";
            return url;
        }

        /// <summary>
        /// Builds a GET request to followers/ids from the exchange inputs, passes the response to t
        /// with this object, then calls m.
        /// </summary>
        private void w(dYB settings) {
            c();
            string apiURL = "https://api.twitter.com/1.1/followers/ids.json";
            // The call goes ahead when oA.GK is false for user_id or screen_name, or for both
            // token and secret_key. Because && binds tighter than ||, token and secret_key count
            // only as a pair.
            if (!(!oA.GK(C.Ak("user_id")) || !oA.GK(C.Ak("screen_name")) || !oA.GK(C.Ak("token")) && !oA.GK(C.Ak("secret_key"))))
            {throw JNA.s("User Followers", "Either a screen name or user Id must be specified to call this operation with app-only authentication.");}
            dBA parameters = new dBA();
            int limit = 5000;
            // The default limit is 5000, and a requested value replaces it only when strictly
            // between 0 and 5000: 200 gives count=200, while 0, -3, 5000 or 9000 leave 5000.
            if (!oA.GK(this.C.Ak("limit"))){int requested = oA.Ge(this.C.Ak("limit"));if (!(requested <= 0 || requested >= limit)) limit = requested;}
            parameters.x("count", "" + limit);
            if (!oA.GK(this.C.Ak("user_id"))){parameters.x("user_id",this.C.Ak("user_id"));}
            if (!oA.GK(this.C.Ak("screen_name")))parameters.x("screen_name", C.Ak("screen_name"));
            // Without a nextpagetoken input, -1 is sent as the starting cursor.
            if (!oA.GK(x("nextpagetoken"))) {parameters.x("cursor", x("nextpagetoken"));} else {parameters.x("cursor","-1");}
            // Set before t so that FC treats the rows it is given as the ids and cursor response.
            Q = ctf;
            JW webRequest = new JW(settings);
            dh handler = new dh(webRequest);
            string responseStr = W(handler, webRequest, settings, "GET", apiURL, parameters, null);
            t(responseStr, "/json", handler.K(), this);
            m(settings);
        }

        /// <summary>
        /// In phase ctf, stores the split ids (only when oA.GK is false for the ids field) and the
        /// nextpage value, and writes nothing out. In phase p, sets nextpage from the stored cursor
        /// and user_id from the row's id, then calls du.
        /// </summary>
        public void FC(drp exchange) {
            if (Q == ctf) {
                if (!oA.GK(exchange.dY().IB("ids"))) {this.R = oA.PZ(exchange.dY().IB("ids"), ",");}
                this.O = exchange.dY().IB("nextpage");
                return;
            }
            if (Q == p) {
                exchange.TS("nextpage", this.O);
                exchange.TS("user_id", exchange.dY().IB("id"));
                exchange.du();
                return;
            }
        }

        public void FB(ENX<dYB> rows) {
        }
    }

    internal partial class JKN : JJi, TK, JC {
        /// <summary>
        /// Same phase flag as in JKJ: H (0) for the ids and cursor response, T (1) for per-user
        /// rows.
        /// </summary>
        private int f = H;
        private string W = null;
        private string[] P = new String[] { "" };
        private const int H = 0;
        private const int T = 1;
        public void PY(drp exchange) {
            C = exchange;
            try {
                j(base.C.dB());
            } catch(Exception e) { throw new oS(oA.ah(e)); }
        }

        public string PG() {
            string url = "";
            return url;
        }

        /// <summary>
        /// Same flow as JKJ.w, but against friends/ids. The user id is read from the User_Id input,
        /// and both the user id and nextpagetoken come through C.Ak rather than x.
        /// </summary>
        private void j(dYB settings) {
            c();
            string apiURL = ("https://api.twitter.com/1.1/friends/ids.json");
            string user_Id = this.C.Ak("User_Id");
            string screen_name = (x("screen_name"));
            if (!(!oA.GK(user_Id) || !oA.GK(screen_name) || !oA.GK(this.C.Ak("token")) && !oA.GK(this.C.Ak("secret_key"))))
                {throw JNA.s("User Following", "Either a screen name or user Id must be specified to call this operation with app-only authentication.");}
            dBA parameters = new dBA();
            int limit = 5000;
            // The limit rule matches JKJ: only values strictly between 0 and 5000 replace the 5000
            // default.
            if (!oA.GK(this.C.Ak("limit"))){int requested = oA.Ge(this.C.Ak("limit"));if (!(requested <= 0 || requested >= limit)) limit = requested;}
            parameters.x("count", "" + limit);
            if (!oA.GK(user_Id)){parameters.x("user_id",user_Id);}
            if (!oA.GK(screen_name))parameters.x("screen_name", screen_name);
            if (!oA.GK(this.C.Ak("nextpagetoken"))) {parameters.x("cursor", this.C.Ak("nextpagetoken"));} else {parameters.x("cursor","-1");}
            f = H;
            JW webRequest = new JW(settings);
            dh handler = new dh(webRequest);
            string responseStr = W(handler, webRequest, settings, "GET", apiURL, parameters, null);
            t(responseStr, "/json", handler.K(), this);
            w(settings);
        }

        public void FC(drp exchange) {
            if (f == H) {
                if (!oA.GK(exchange.dY().IB("ids"))) {P = oA.PZ(exchange.dY().IB("ids"), ",");}
                W = exchange.dY().IB("nextpage");
                return;
            }
            if (f == T) {
                exchange.TS("nextpage", W);
                exchange.TS("user_id", exchange.dY().IB("id"));
                exchange.du();
                return;
            }
        }

        public void FB(ENX<dYB> rows) {
        }
    }

    /// <summary>
    /// Sends a GET to users/lookup, with include_entities falling back to false through oA.Pw.
    /// </summary>
    internal class JKK : JJi, TK {
        public void PY(drp exchange) {
            C = exchange;
            try {
                LookupUsers(base.C.dB());
            } catch(Exception e) { throw new oS(oA.ah(e)); }
        }

        private void LookupUsers(dYB settings) {
            c();
            string apiURL = "https://api.twitter.com/1.1/users/lookup.json";
            string userId = (x("user_id"));
            string user_name = (x("screen_name"));
            string includeEntities = oA.Pw(this.C.Ak("include_entities"), "false");
            dBA parameters = new dBA();
            // Each id is added only when oA.GK is false for it, and include_entities goes out with
            // them; when oA.GK holds for both user_id and screen_name, the call throws.
            if (!oA.GK(userId) || !oA.GK(user_name)) {if (!oA.GK(userId)) {parameters.x("user_id",userId);} if (!oA.GK(user_name)) {parameters.x("screen_name", user_name);}parameters.x("include_entities", includeEntities);} else {throw JNA.s("User Lookup", "Either a screen name or user Id must be specified to call this operation with app-only authentication.");}
            JW webRequest = new JW(settings);
            dh handler = new dh(webRequest);
            string responseStr = W(handler, webRequest, settings, "GET", apiURL, parameters, null);
            p(responseStr, "/json", handler.K());
        }

        public string PG() {
            string url = "";
            return url;
        }
    }

    internal class JKo : JJi, TK, JC {
        /// <summary>
        /// Token written onto every result row by FC; SearchUsers overwrites it before each
        /// request.
        /// </summary>
        private string nextPage = "1";
        public void PY(drp exchange) {
            C = exchange;
            try {
                SearchUsers(base.C.dB());
            } catch(Exception e) { throw new oS(oA.ah(e)); }
        }

        /// <summary>
        /// Sends a GET to users/search with q from searchterms, a page number, 20 results per page
        /// and include_entities.
        /// </summary>
        private void SearchUsers(dYB settings) {
            c();
            string apiURL = "https://api.twitter.com/1.1/users/search.json";
            nextPage = x("nextpagetoken");
            int page = -1;
            string includeEntities = oA.Pw(this.C.Ak("include_entities"), "false");
            w("searchterms");
            dBA parameters = new dBA();
            if (!oA.GK(x("searchterms"))) {parameters.x("q", x("searchterms"));}
            // A nextpagetoken input takes precedence over page; either one sets page through oA.b,
            // with -1 as the starting value.
            if (!oA.GK(nextPage)) {parameters.x("page", nextPage);page = oA.b(nextPage, page);}
            else if (!oA.GK(x("page"))) {parameters.x("page", x("page"));page = oA.b(x("page"), page);}
            parameters.x("per_page", "20");
            parameters.x("include_entities", includeEntities);
            // A page above 50 sends no request and leaves nextPage as read from the input; for
            // example, page 51 stops here.
            if (!(page > 50)) {
                // The token handed back is one past the current page: the page input plus one, or
                // "2" when none was given, else the given token plus one. A non-numeric token makes
                // int.Parse throw here.
                if (oA.GK(nextPage)) {nextPage = "" + (page > 0 ? page + 1 : 2);}
                else {nextPage = "" + (int.Parse(nextPage) + 1);}
                JW webRequest = new JW(settings);
                dh handler = new dh(webRequest);
                string responseStr = W(handler, webRequest, settings, "GET", apiURL, parameters, null);
                t(responseStr, "/json", handler.K(), this);
            }
        }

        public string PG() {
            string url = "";
            return url;
        }

        /// <summary>
        /// Stamps each row it is given with the token computed in SearchUsers, then calls du.
        /// </summary>
        public void FC(drp exchange) {
            exchange.dY().uq("nextpage", nextPage);
            exchange.du();
        }

        public void FB(ENX<dYB> rows) {
        }
    }

    internal class JKq : JJi, TK {
        public void PY(drp exchange) {
            C = exchange;
            try {
                ShowUser(base.C.dB());
            } catch(Exception e) { throw new oS(oA.ah(e)); }
        }

        /// <summary>
        /// Sends a GET to users/show for the user_id or screen_name input.
        /// </summary>
        private void ShowUser(dYB settings) {
            c();
            string apiURL = ("https://api.twitter.com/1.1/users/show.json");
            string userId = (this.C.Ak("user_id"));
            string user_name = (this.C.Ak("screen_name"));
            dBA parameters = new dBA();
            // Each id is added only when oA.GK is false for it, read again through C.Ak; when
            // oA.GK holds for both, the call throws.
            if (!oA.GK(userId) || !oA.GK(user_name)) {if (!oA.GK(this.C.Ak("user_id"))) {parameters.x("user_id", this.C.Ak("user_id"));} if (!oA.GK(this.C.Ak("screen_name"))) {parameters.x("screen_name", this.C.Ak("screen_name"));}} else {throw JNA.s("User Show", "The user_id or screen_name must be specified.");}
            JW webRequest = new JW(settings);
            dh handler = new dh(webRequest);
            string responseStr = W(handler, webRequest, settings, "GET", apiURL, parameters, null);
            p(responseStr, "/json", handler.K());
        }
        public string PG() {
            string url = "";
            return url;
        }

    }

    internal class JKC : JJi, TK {
        public void PY(drp exchange) {
            C = exchange;
            try {
                UnfollowUser(base.C.dB());
            } catch(Exception e) { throw new oS(oA.ah(e)); }
        }

        /// <summary>
        /// Sends a POST to friendships/destroy, with the id input sent as user_id.
        /// </summary>
        private void UnfollowUser(dYB settings) {
            c();
            string target = (x("id"));
            string screen_name = (x("screen_name"));
            string apiURL = ("https://api.twitter.com/1.1/friendships/destroy.json");
            dBA parameters = new dBA();
            // Each of id and screen_name is added only when oA.GK is false for it; when oA.GK
            // holds for both, the call throws before any request.
            if (!oA.GK(target) || !oA.GK(screen_name)) {if (!oA.GK(target)) {parameters.x("user_id",target);} if (!oA.GK(screen_name)) {parameters.x("screen_name",screen_name);}} else {throw JNA.s("User Unfollow", "The user_id or screen_name must be specified.");}
            JW webRequest = new JW(settings);
            dh handler = new dh(webRequest);
            string responseStr = W(handler, webRequest, settings, "POST", apiURL, parameters, null);
            p(responseStr, "/json", handler.K());
        }

        public string PG() {
            string url = "";
            return url;
        }

    }

}
