/*
 * Builds and decodes the gRPC exchanges for the BigQuery Storage read calls, and holds several
 * REST list/get operations plus a tree that flattens nested record values into rows. EEh wraps one
 * message: a request wraps Eqt or EqR, and X frames it into an HTTP/2 POST whose method path comes
 * from Q. Its d decodes the reply bytes into ESf or ESq, picked by that same request type. G reads
 * the five-byte gRPC frame prefix, turning error trailers into exceptions through k, and m always
 * throws, preferring the decoded status detail. EEP is filled top-down through T, E, O, N and A,
 * closed bottom-up with m, then written out into rows by k.
 */
namespace dbo230h
{
    using System;

    internal partial class EEh
    {
        /// <summary>
        /// The wrapped message: a request such as Eqt or EqR when built by H or the constructor, or
        /// a decoded ESf/ESq when produced by d.
        /// </summary>
        public readonly Klj t;

        public EEh(Klj request)
        {
            this.t = request;
        }

        /// <summary>
        /// A plain cast, so asking for a type the wrapped message is not raises
        /// InvalidCastException rather than returning null.
        /// </summary>
        public T R<T>() where T : Klj
        {
            var s = (T)this.t;
            return s;
        }

        /// <summary>
        /// Gives the gRPC method name appended to the service path in X; any message other than Eqt
        /// or EqR gives an empty string, which would leave the path ending at the service name.
        /// </summary>
        public string Q()
        {
            string s;
            if (this.t is Eqt)
            {
                s = "CreateReadSession";
            }
            else if (this.t is EqR)
            {
                s = "ReadRows";
            }
            else
            {
                s = "";
            }
            return s;
        }

        /// <summary>
        /// Returns null for a missing status or status "0", meaning no error, so callers must
        /// null-check before throwing. For example status "14" with message "x" gives Nb("GRPC
        /// service reported error: x"); any other nonzero code gives a PP carrying cause.
        /// </summary>
        public static PP k(string message, string status, Exception cause)
        {
            if (status == null || status.Equals("0"))
            {
                return null;
            }
            if (aa.SZ(message))
            {
                message = "Server error detected but no error message available";
            }
            else
            {
                message = "GRPC service reported error: " + message;
            }

            if (status.Equals("14")) // UNAVAILABLE
            {
                return new Nb(message);
            }

            if (status.Equals("16")) // UNAUTHENTICATED
            {
                return new NW("BigQuery", message);
            }

            return new PP("BigQuery", message, cause);
        }

        /// <summary>
        /// Checks the trailers first, then reads the gRPC length-prefixed frame header: byte 0 is
        /// the compressed flag and bytes 1 to 4 are a big-endian payload length. The returned
        /// length counts payload bytes after that five-byte header.
        /// </summary>
        public static int G(byte[] data, KKq headers, Exception cause)
        {
            // An empty body or a nonzero grpc-status header is treated as an error reply; k may
            // still return null here, for example when the body is empty and no status header is
            // present, and then decoding goes on.
            if (data.Length == 0 || (headers.ContainsKey("grpc-status") && !headers.d("grpc-status").Equals("0")))
            {
                if (headers == null)
                {
                    headers = new KKq();
                }
                string message = null, status = null;
                if (headers.ContainsKey("grpc-message"))
                {
                    message = (string)headers.d("grpc-message");
                }
                if (headers.ContainsKey("grpc-status"))
                {
                    status = (string)headers.d("grpc-status");
                }
                var error = k(message, status, cause);
                if (error != null)
                {
                    throw error;
                }
            }

            var length = -1;
            try
            {
                // Only an uncompressed frame (flag 0) can be decoded; a set flag throws whether or
                // not grpc-encoding names a scheme.
                if (data[0] == 1)
                {
                    if (headers == null || !headers.ContainsKey("grpc-encoding"))
                    {
                        throw new PP("BigQuery", "Invalid response, compression flag is set but no method is specified", cause);
                    }
                    else
                    {
                        var encoding = (string)headers.d("grpc-encoding");
                        throw new PP("BigQuery", "Unsupported GRPC compression scheme: " + encoding, cause);
                    }
                }
                // Example: header bytes 00 00 00 01 2C give (1 << 8) | 0x2C = 300. The mask on the
                // top byte is a long, so the OR is done in 64 bits before the cast back to int.
                length = (int)((data[1] << 24 & 0xff000000L) | (data[2] << 16 & 0x00ff0000) |
                    (data[3] << 8 & 0x0000ff00) | (data[4] & 0x000000ff));
            }
            catch (Exception e)
            {
                // Every failure in the block is rewrapped, including the PP thrown for the
                // compression flag and an IndexOutOfRangeException when fewer than five bytes
                // arrived.
                throw new PP("BigQuery", aa.KD(e), cause);
            }

            return length;
        }

        /// <summary>
        /// Decodes a Kth status message from the given slice; any decoding failure yields null
        /// instead of an exception, which m relies on to fall back to cause.
        /// </summary>
        public static Kth W(byte[] data, int offset, int length)
        {
            try
            {
                var status = new Kth();
                KvP.k(status, data, offset, length);
                return status;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Never returns normally: it always throws, either with the status detail decoded from the
        /// body or, failing that, with cause.
        /// </summary>
        public static void m(byte[] data, KKq headers, Exception cause)
        {
            Kth status = null;
            try
            {
                // The status message starts at offset 5, right after the frame header that G
                // parses; errors G throws are swallowed here so the fallback below can run.
                var length = G(data, headers, cause);
                status = W(data, 5, length);
            }
            catch (Exception)
            {
            }

            // No decodable status: an existing PP cause is rethrown as-is to keep its type, and
            // anything else is wrapped with its text from aa.KD.
            if (status == null)
            {
                var message = aa.KD(cause);
                if (cause is PP)
                {
                    throw (PP)cause;
                }

                throw new PP("GoogleBigQuery", message, cause);
            }

            var detail = status.S;
            throw new PP("GoogleBigQuery", "Received error from service: " + detail, cause);
        }

        /// <summary>
        /// Call this on the request wrapper; the reply type is picked by the wrapped request type,
        /// so calling it on a response wrapper throws PP.
        /// </summary>
        public EEh d(byte[] data, int offset, int length)
        {
            Klj response = null;
            if (this.t is Eqt)
            {
                response = new ESf();
            }
            else if (this.t is EqR)
            {
                response = new ESq();
            }
            else
            {
                throw new PP("GoogleBigQuery", "Could not find decoder for unexpected request type");
            }
            
            // The decoded message is filled in place from the given slice; callers pass offset 5
            // and the length from G to skip the frame header.
            KvP.k(response, data, offset, length);

            var result = new EEh(response);
            return result;
        }

        /// <summary>
        /// Builds a ReadRows request that resumes the stream at the given row offset.
        /// </summary>
        public static EEh H(string streamName, long offset)
        {
            var request = new EqR();
            request.r = streamName;
            request.q = offset;
            var result = new EEh(request);
            return result;
        }

        /// <summary>
        /// Opens the HTTP/2 call for the wrapped request, writes the single request frame and
        /// returns the client with the body already sent; the caller then reads the reply from it.
        /// </summary>
        public KE X(hmx connection, Kqf settings)
        {
            // This value is sent as the x-goog-request-params header set below.
            var requestParams = this.X();
            var accessToken = aa.PJ(settings.Ca("OAuthAccessToken"), "");

            var request = new Kj(settings, jD.TB(connection));
            request.Wt("2.0");
            // Q supplies the method name, so the wrapped message must be an Eqt or EqR for the
            // path to name a real method.
            request.Nk("https://bigquerystorage.googleapis.com:443/google.cloud.bigquery.storage.v1.BigQueryRead/" +
                this.Q());
            request.tv("application/grpc");
            request.tW("Bearer " + accessToken);
            request.Nb("grpc-csharp/3.5");
            request.tU("AllowNTLMFallback=false");
            request.tU("AllowHTTPCompression=false");
            request.tU("HTTP2LocalWindowSize=0x0fffffff");
            // gRPC over HTTP/2 needs te: trailers, and asking only for identity encoding keeps
            // replies uncompressed, which G requires.
            request.F("grpc-accept-encoding", "identity");
            request.F("x-goog-request-params", requestParams);
            request.F("te", "trailers");
            EKh.Q(request, settings.Ca("ApplicationName"), settings.Ca("Edition"));

            var client = new KE(request);
            // The length below comes from this serialization while the bytes written come from a
            // second call, so both calls must yield the same bytes.
            var payload = KvP.U(this.t);
            try
            {
                var writer = new Klq();
                // The leading zero is the uncompressed flag, the same one G checks on replies.
                writer.ap(0);
                writer.ai(payload.Length);
                writer.ey(KvP.U(this.t));
                client.k(writer.LK());
            }
            catch (Exception e)
            {
                throw new PP("GoogleBigQuery", aa.KD(e), e);
            }
            var result = client;
            return result;
        }
    }

    /// <summary>
    /// Lists projects one page at a time, with the page size defaulting to 1000 and a page token
    /// added only when one is supplied.
    /// </summary>
    internal class EEK : EKh, RO
    {
        public string Sp()
        {
            string s = "";
            return s;
        }

        public void ro(hmx s)
        {
            this.egw = s;

            var pageToken = aa.PJ(this.egw.Cq("pageToken"), "");
            var maxResults = aa.PJ(this.egw.Cq("maxResults"), "1000");

            // Example: maxResults "50" and pageToken "abc" give "?maxResults=50&pageToken=abc",
            // each value passed through aa.hh first.
            var url = new KKl().at("?maxResults=").at(aa.hh(maxResults));
            if (!aa.SZ(pageToken))
            {
                url.at("&pageToken=").at(aa.hh(pageToken));
            }

            var request = this.I(url.ToString(), null);
            var connection = new KE(request);
            var client = new KD();
            string response = null;
            try
            {
                response = client.E(connection, "GET");
            }
            finally
            {
                // The connection is closed even when the GET throws, so the parse below runs only
                // after a successful read.
                connection.F();
            }

            var parser = new xh(this.egw);
            var mappings = new KKq();
            mappings.k("/json/kind", "List_Kind");
            mappings.k("/json/etag", "List_Etag");
            mappings.k("/json/nextPageToken", "List_NextPageToken");
            mappings.k("/json/totalItems", "List_TotalItems");
            // Each project under /json/projects becomes a row, and the list-level kind, etag,
            // nextPageToken and totalItems go into the List_ columns through the mappings.
            parser.V(response, mappings, "/json/projects", true);
        }
    }

    /// <summary>
    /// Fetches a single routine and returns its arguments as rows, after resolving and checking the
    /// project, dataset and routine ids.
    /// </summary>
    internal class EEE : EKh, RO
    {
        public string Sp()
        {
            string s = "";
            return s;
        }

        public void ro(hmx t)
        {
            this.egw = t;

            this.d();

            var dataProjectId = aa.PJ(this.egw.Cq("DataProjectId"), "");
            var datasetId = aa.PJ(this.egw.Cq("DatasetId"), "");
            var routineId = aa.PJ(this.egw.Cq("RoutineId"), "");
            var useLegacySql = aa.Pg(this.egw.Cq("UseLegacySQL"), true);

            // EKh.A may split a qualified routine name into project, dataset and routine parts;
            // the three checks below run on those resolved values.
            var parts = EKh.A(dataProjectId, datasetId, routineId, useLegacySql);
            dataProjectId = parts[0];
            datasetId = parts[1];
            routineId = parts[2];

            if (aa.SZ(dataProjectId))
            {
                throw EKN.E("GoogleBigQueryCore", "Could not determine data ProjectId for the operation. " +
                    "Please see the documentation for the ProjectId property.");
            }

            if (aa.SZ(datasetId))
            {
                throw EKN.E("GoogleBigQueryCore", "Could not determine DatasetId for the operation. " +
                    "Please see the documentation for the DatasetId property.");
            }

            if (aa.SZ(routineId))
            {
                throw new PP("GoogleBigQuery", "RoutineId required to get procedure schema");
            }

            var response = "";
            // Example: ids p, d and r give "p/datasets/d/routines/r", each part passed through
            // aa.hh.
            var path = aa.hh(dataProjectId) + "/datasets/" + aa.hh(datasetId) + "/routines/" + aa.hh(routineId);

            var request = this.I(path, null);
            var connection = new KE(request);
            var client = new KD();
            try
            {
                response = client.E(connection, "GET");
            }
            finally
            {
                connection.F();
            }

            var parser = new xh(this.egw);
            var mappings = new KKq();
            // An empty mapping table means only the fields of each entry under /json/arguments
            // become columns.
            parser.V(response, mappings, "/json/arguments", true);
        }
    }

    /// <summary>
    /// Lists the routines of one dataset page by page, with optional pageToken and filter query
    /// parameters added after maxResults.
    /// </summary>
    internal class EEx : EKh, RO
    {
        public string Sp()
        {
            string s = "";
            return s;
        }
        
        public void ro(hmx t)
        {
            this.egw = t;

            this.N();

            this.s();

            var dataProjectId = aa.PJ(this.egw.Cq("DataProjectId"), "");
            var datasetId = aa.PJ(this.egw.Cq("DatasetId"), "");
            var pageToken = aa.PJ(this.egw.Cq("pageToken"), "");
            var maxResults = aa.PJ(this.egw.Cq("maxResults"), "1000");
            var filter = this.egw.Cq("filter");

            // Unlike the single-routine get, the project and dataset ids are used as given here,
            // with no emptiness check.
            var url = new KKl().at(aa.hh(dataProjectId)).at("/datasets/").at(aa.hh(datasetId)).
                at("/routines?maxResults=").at(aa.hh(maxResults));
            if (!aa.SZ(pageToken))
            {
                url.at("&pageToken=").at(aa.hh(pageToken));
            }
            if (!aa.SZ(filter))
            {
                url.at("&filter=").at(aa.hh(filter));
            }

            var request = this.I(url.ToString(), null);
            var connection = new KE(request);
            var client = new KD();
            string response = null;
            try
            {
                response = client.E(connection, "GET");
            }
            finally
            {
                connection.F();
            }

            var parser = new xh(this.egw);
            var mappings = new KKq();
            mappings.k("/json/kind", "List_Kind");
            mappings.k("/json/etag", "List_Etag");
            mappings.k("/json/nextPageToken", "List_NextPageToken");
            mappings.k("/json/totalItems", "List_TotalItems");
            parser.V(response, mappings, "/json/routines", true);
        }
    }

    internal class EEW : jO
    {
        public static long x = -1;

        public void rL()
        {
        }
    }

    /// <summary>
    /// A tree of nested record values: each node keeps its own scalar values by dotted key and, for
    /// each repeated or nested field key, a list of child nodes. Filling goes top-down through T, N
    /// and A, depth is then settled bottom-up by m, and k lays the tree out as rows with parents
    /// repeated beside their children.
    /// </summary>
    internal class EEP
    {
        private readonly EEP parent;
        private readonly string path;
        /// <summary>
        /// Scalar values of this node, keyed by BuildKey, so nested-but-not-repeated fields appear
        /// as dotted names.
        /// </summary>
        private hlD<string, string> values;
        /// <summary>
        /// Number of rows this node needs when laid out; set only by m and at least 1.
        /// </summary>
        private int depth;
        /// <summary>
        /// Size of the longest child list of any key, which sets the grid height in k.
        /// </summary>
        private int maxChildren;
        private hlD<string, SlR<EEP>> children;
        /// <summary>
        /// Child keys in first-use order, so the column order in k follows the order fields were
        /// first seen.
        /// </summary>
        private SlR<string> childKeys;
        private string currentKey;
        /// <summary>
        /// Set by A, so it reflects only the most recent A call on this node.
        /// </summary>
        private bool isNull;
        private KKl prefix;
        /// <summary>
        /// Stack of earlier prefix lengths, so O can cut the prefix back after E appended a
        /// segment.
        /// </summary>
        private PZ prefixLengths;

        /// <summary>
        /// The root has no parent and an empty path, so BuildKey gives its keys without a leading
        /// path.
        /// </summary>
        public static EEP P()
        {
            var s = new EEP(null, "");
            return s;
        }
        
        private EEP(EEP parent, string path)
        {
            this.parent = parent;
            this.path = path;
            this.values = new hlD<string, string>();
            this.children = new hlD<string, SlR<EEP>>();
            this.childKeys = new SlR<string>();
            this.prefix = new KKl();
            this.prefixLengths = new PZ();
        }

        /// <summary>
        /// Selects the child list that later N calls append to, creating it on first use; calling
        /// it again with the same name reuses the list rather than making a duplicate.
        /// </summary>
        public void T(string s)
        {
            var key = this.BuildKey(s);
            if (!this.children.ContainsKey(key))
            {
                this.children.k(key, new SlR<EEP>());
                this.childKeys.Add(key);
            }
            this.currentKey = key;
        }

        public void X()
        {
            this.currentKey = null;
        }

        /// <summary>
        /// Pushes a field-name segment: the current prefix length is saved first so O can restore
        /// it. Example: prefix "a." then E("b") makes it "a.b.".
        /// </summary>
        public void E(string s)
        {
            this.prefixLengths.G(this.prefix.W());
            this.prefix.at(s).at(".");
        }

        /// <summary>
        /// Must pair with the last E; it truncates the prefix back to the saved length.
        /// </summary>
        public void O()
        {
            this.prefix.Y(this.prefixLengths.F());
        }

        /// <summary>
        /// Requires an earlier T, since the child is filed under currentKey and takes that key as
        /// its path.
        /// </summary>
        public EEP N()
        {
            var child = new EEP(this, this.currentKey);
            var list = this.children.k(this.currentKey);
            list.Add(child);
            // Tracks the longest child list so k can size its grid.
            this.maxChildren = Math.Max(this.maxChildren, list.xV());

            return child;
        }

        /// <summary>
        /// A null name stores the value under the node's own path and marks the node null.
        /// </summary>
        public void A(string s, string z)
        {
            this.isNull = s == null;
            this.values.k(this.BuildKey(s), z);
        }


        /// <summary>
        /// Must run on every child before its parent, because it reads each child's depth. A key's
        /// children stack vertically, so their depths add, while different keys sit side by side,
        /// so the largest sum wins. Returns the parent so closing calls chain upward.
        /// </summary>
        public EEP m()
        {
            var maxDepth = 0;
            var keys = this.childKeys.R();
            try
            {
                while (keys.MoveNext())
                {
                    var key = keys.Current;
                    var sum = 0;
                    var items = this.children.k(key).R();
                    try
                    {
                        while (items.MoveNext())
                        {
                            var child = items.Current;
                            sum += child.depth;
                        }
                    }
                    finally
                    {
                        if (items != null)
                        {
                            ((IDisposable)items).Dispose();
                        }
                    }
                    // Example: key a with children of depth 1, 1 and 1 sums to 3, and key b with
                    // one child of depth 2 sums to 2, so this node's depth becomes 3.
                    maxDepth = Math.Max(sum, maxDepth);
                }
            }
            finally
            {
                if (keys != null)
                {
                    ((IDisposable)keys).Dispose();
                }
            }

            this.depth = maxDepth;
            // A node with no children still takes one row.
            if (this.depth == 0)
            {
                this.depth++;
            }

            var result = this.parent;
            return result;
        }

        /// <summary>
        /// Builds the dotted key from this node's path, the current prefix and the name; the root
        /// leaves out the path, so it has no leading dot.
        /// </summary>
        private string BuildKey(string name)
        {
            if (name == null)
            {
                // Example: path "rec" with prefix "a." gives "rec.a.", and the trailing dot is cut
                // to give "rec.a".
                var key = this.path + "." + this.prefix.ToString();
                if (key.EndsWith("."))
                {
                    return KKa.I(key, 0, key.Length - 1);
                }

                return key;
            }

            if (this.parent == null)
            {
                return this.prefix.ToString() + name;
            }

            // Example: path "items", prefix "x." and name "y" give "items.x.y".
            return this.path + "." + this.prefix.ToString() + name;
        }

        /// <summary>
        /// Writes this node and its subtree into rows starting at row index level and returns the
        /// first row index after the rows used. A maxLevel of -1 means no cap, and the rows list is
        /// grown first so every index written later exists.
        /// </summary>
        public int k(SlR<KhD> rows, KKq columns, int level, int maxLevel)
        {
            int limit = maxLevel == -1 ? level + this.depth : Math.Min(maxLevel, level + this.depth);
            if (rows.xV() < limit) // Add any new levels
            {
                var missing = limit - rows.xV();

                for (var i = 0; i < missing; i++)
                {
                    var row = new KhD();
                    row.Y(columns.P());
                    rows.Add(row);
                }
            }

            if (level == maxLevel) // If we hit the specified max level we stop right here
            {
                return level;
            }

            // Deal with the data at this level
            var names = new string[this.values.Y()];
            var indexes = new int[this.values.Y()];
            var entries = aa.Eh(this.values);
            var count = 0;

            while (entries.en())
            {
                var name = (string)entries.eD();
                names[count] = name;

                // These two internal names are mapped to the partition pseudo-column names before
                // looking up the column.
                if (name.Equals("_evdefen_PartitionDate"))
                {
                    name = "_PARTITIONDATE";
                }
                else if (name.Equals("_evdefen_PartitionTime"))
                {
                    name = "_PARTITIONTIME";
                }

                // Column lookup uses the lower-cased name; a field with no matching column gets -1
                // and is skipped when values are written.
                indexes[count] = columns.ContainsKey(name.ToLower()) ? (int)columns.d(name.ToLower()) : -1;
                count++;
            }

            // Figure out which items are NULL at the next level down
            var nullChildren = new bool[this.childKeys.xV()];
            // Grid of children laid out as maxChildren rows by one column per key, read row-major
            // in the layout loop below.
            var grid = new EEP[this.maxChildren * this.children.Y()];
            var column = 0;
            var keys = this.childKeys.R();
            try
            {
                while (keys.MoveNext())
                {
                    var key = keys.Current;
                    var position = 0;

                    var items = this.children.k(key).R();
                    try
                    {
                        while (items.MoveNext())
                        {
                            var child = items.Current;
                            // A key whose list holds a null child is flagged, and grid filling for
                            // that key stops at that child.
                            if (child.isNull)
                            {
                                nullChildren[column] = true;
                                break;
                            }

                            // Cell index is position * keyCount + column. Example: with 2 keys,
                            // the second child (position 1) of the first key goes to cell 2.
                            grid[position * this.children.Y() + column] = child;
                            position++;
                        }
                    }
                    finally
                    {
                        if (items != null)
                        {
                            ((IDisposable)items).Dispose();
                        }
                    }

                    column++;
                }
            }
            finally
            {
                if (keys != null)
                {
                    ((IDisposable)keys).Dispose();
                }
            }

            // Recurse through the next level down
            var nullLevel = level + 1;

            for (var i = 0; i < this.childKeys.xV(); i++)
            {
                if (!nullChildren[i])
                {
                    continue;
                }

                var childLevel = level;
                var items = this.children.k(this.childKeys.nj(i)).R();
                try
                {
                    while (items.MoveNext())
                    {
                        var child = items.Current;
                        // Each child of a flagged key starts where the previous one ended, so they
                        // take consecutive row ranges.
                        childLevel = child.k(rows, columns, childLevel, maxLevel);
                    }
                }
                finally
                {
                    if (items != null)
                    {
                        ((IDisposable)items).Dispose();
                    }
                }

                nullLevel = Math.Max(nullLevel, childLevel);
            }
            
            var cell = 0;
            var current = level;
            var next = level + 1;
            // Children at the same position under different keys share rows, and each position
            // starts below the tallest result of the one before. Example: key a with two leaf
            // children and key b with one, starting at level 0: position 0 gives a0 and b0 on row
            // 0, then a1 goes on row 1, returning 2.
            for (var i = 0; i < this.maxChildren && current != maxLevel; i++)
            {
                var found = false;

                for (var j = 0; j < this.children.Y(); j++)
                {
                    var child = grid[cell];
                    if (child != null)
                    {
                        found = true;
                        next = Math.Max(next, child.k(rows, columns, current, maxLevel));
                    }
                    cell++;
                }

                if (found)
                {
                    // Even when children return early, each grid position that held a child moves
                    // down at least one row.
                    next = Math.Max(current + 1, next);
                }
                current = next;
            }

            // The end row also covers the rows used by null-flagged children.
            next = Math.Max(next, nullLevel);

            for (var i = 0; i < names.Length; i++)
            {
                var index = indexes[i];
                var name = names[i];
                string value = this.values.k(name);

                if (indexes[i] == -1)
                {
                    continue;
                }

                // The node's own values repeat on every row its subtree covers, from level up to
                // next - 1.
                for (var row = level; row < next; row++)
                {
                    rows.nj(row).T(index, value);
                }
            }
            
            return next;
        }
    }

    internal class EEN : EKh, RO
    {
        public string Sp()
        {
            string s = "";
            return s;
        }
    }
}
