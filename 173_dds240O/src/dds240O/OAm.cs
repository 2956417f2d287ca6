/*
 * Shared helpers for the DynamoDB JSON API. n(nX), i and F prepare a request in a fixed order:
 * error paths and type names, then the endpoint URL, then the target, date, token headers and
 * signature. The remaining static methods read connection options with defaults, resolve schema
 * columns, choose an index for a query, and build unique names and typed attribute paths. OAU
 * sends a GetItem request and keeps the returned Item in itemAggregate through its pV callback.
 */
using System;
using System.Runtime.Serialization.Json;

namespace dds240O {
    internal class OAm {
        /// <summary>
        /// Tells the request where the API puts its error message and error type, and passes the
        /// six DynamoDB throttling and limit error type names to Cn.
        /// </summary>
        public static Oy n(nX connection) {
            Oy result = sL.ml(connection);
            result.qi("/json/message");
            result.ql("/json/__type");
            string[] temp = {"com.amazonaws.dynamodb.v20120810#ProvisionedThroughputExceededException",
                             "com.amazonaws.dynamodb.v20120810#RequestLimitExceeded",
                             "com.amazonaws.dynamodb.v20120810#LimitExceededException",
                             "com.amazonaws.dynamodb.v20120810#ItemCollectionSizeLimitExceededException",
                             "com.amazonaws.dynamodb.v20120810#ThrottlingException",
                             "com.amazon.coral.availability#ThrottlingException"
                             };
            result.Cn(temp);
            return result;
        }
        /// <summary>
        /// The body passed here goes into the signature, so callers must send the same body string
        /// that they sign. Every caller shown builds body.ToString() once for F and again for
        /// OsF.n.
        /// </summary>
        public static void F(Oy request, nX connection, string method, string body, string operation) {
            OWV settings = LFU.g();
            Oss.Q(settings, connection);
            string accessKey = settings.WH("AccessKey");
            string secretKey = settings.WH("SecretKey");
            string securityToken = settings.WH("SecurityToken");
            string region = OqB.Q(settings.WH("Region"));
            // A non-empty HMACDateTime replaces the current time, which fixes both x-amz-date and
            // the signature.
            kU timestamp = kU.C();
            if (!jd.tP(connection.LM("HMACDateTime"))) {
                timestamp = kU.B(connection.LM("HMACDateTime"));
            }
            request.qs("application/x-amz-json-1.0");
            request.k("x-amz-target", "DynamoDB_20120810." + operation); // API Method
            request.k("x-amz-dynamodb-version", "2012-08-10"); // API Version
            request.k("x-amz-date", timestamp.tA(""));
            if (!jd.tP(securityToken)) {
                request.k("x-amz-security-token", securityToken);
            }
            request.hb().Add("x-amz-security-token");
            string signature = OqB.b("dynamodb", accessKey, secretKey, timestamp, region, method, request.hx(), body, request.KC());
            request.g(signature);
        }
        public static string i(nX connection) {
            string region = connection.LM("AWSRegion");
            string domain = connection.LM("Domain");
            string url = connection.LM("url");
            if (jd.tP(url)) {
                if (jd.tP(domain) || jd.We(domain, "amazonaws.com")) {
                    return "https://dynamodb." + OqB.w(region);
                }
                if (!jd.tP(region)) {
                    region = OqB.Q(region);
                }
                url = "https://dynamodb." + region + "." + domain;
            }
            else if (!url.StartsWith("http://") && !url.StartsWith("https://")) {
                url = "https://" + url;
            }
            return url;
        }
        /// <summary>
        /// Only the first character of SeparatorCharacter is used; when the option is unset, the
        /// separator is '.'.
        /// </summary>
        public static char T(nX connection) {
            char result = '.';
            string separator = connection.LM("SeparatorCharacter");
            if (!jd.tP(separator)) {
                result = separator[0];
            }
            return result;
        }
        public static string n(LzX query, yk schema) {
            string result;
            try {
                OAs builder = new OAs(LyL.F(), schema);
                builder.FN(OAy.dry);
                builder.F(query.C());
                result = builder.P();
            }
            catch (Exception ex) {
                throw new CF(ex);
            }
            return result;
        }
        /// <summary>
        /// The detector first runs on a copy of the query. If it names an index (R), the real query
        /// is rewritten with that index. Otherwise, autodetectindex (true when unset) decides
        /// between guessing an index and using no index. Any failure becomes kR "500".
        /// </summary>
        public static void Y(nX connection, yk schema, LzX query) {
            LCj catalog = connection.x(connection.Oz(), connection.LH(), null);
            char separator = T(connection);
            bool autoDetect = jd.Ws(connection.LM("autodetectindex"), true);
            try {
                LzX copy = query.qu();
                OAy detector = new OAy(catalog, schema, separator, autoDetect, "");
                detector.v(copy);
                if (!jd.tP(detector.R())) {
                    new OAy(catalog, schema, separator, autoDetect, detector.R()).v(query);
                }
                else if (autoDetect) {
                    string indexName = "";
                    gUk<string, int> keyCounts = detector.E();
                    int hashKeyCount = detector.g();
                    // The guess picks the first key whose count equals hashKeyCount. It is skipped
                    // when hashKeyCount is 1 and there are several keys, leaving an empty index
                    // name. For example, hashKeyCount 2 with counts {a:1, b:2} picks b.
                    if (hashKeyCount != 1 || keyCounts.k() <= 1) {
                        Oke keys = keyCounts.l();
                        while (keys.GO()) {
                            string key = (string) keys.GX();
                            if (hashKeyCount.CompareTo(keyCounts.T(key)) == 0) {
                                indexName = key;
                                break;
                            }
                        }
                    }
                    new OAy(catalog, schema, separator, true, indexName).v(query);
                }
                else {
                    new OAy(catalog, schema, separator, false, "").v(query);
                }
            }
            catch (Exception ex) {
                throw new kR("500", jd.wi(ex));
            }
        }
        public static bool h(nX connection) {
            bool v = connection.Xt("FlattenObjects", false);
            return v;
        }
        public static bool d(nX connection) {
            bool v = connection.Xt("FlexibleSchema", true);
            return v;
        }
        public static int C(nX connection) {
            int v = connection.XX("FlattenArrays", 0);
            return v;
        }
        /// <summary>
        /// Returns a two-item list of the resolved name and the matching column, or the input name
        /// and null if no column matches. ApiNameType yields other:fullpath, and any other type
        /// yields other:apiname. An empty attribute falls back to d().
        /// </summary>
        public static OkR n(yk schema, string name, gtU nameType) {
            string resolved = name;
            ggg column = null;
            foreach (ggg candidate in schema.B()) {
                if (jd.We(candidate.d(), resolved)) {
                    if (nameType == gtU.ApiNameType) {
                        resolved = candidate.uj("other:fullpath");
                    }
                    else {
                        resolved = candidate.uj("other:apiname");
                    }
                    if (jd.tP(resolved)) {
                        resolved = candidate.d();
                    }
                    column = candidate;
                    break;
                }
            }
            OkR result = new OkR();
            result.Add(resolved);
            result.Add(column);
            return result;
        }
        /// <summary>
        /// Maps each name to a form that is unique regardless of case. The first pass collects
        /// every lowered name so a suffix never takes a name that appears later in the list.
        /// </summary>
        public static Oky Y(LCd<string> names) {
            Oky result = new Oky();
            Oky used = new Oky();
            Oky lowered = new Oky();
            foreach (string item in names.a()) {
                lowered.T(item.ToLower(), "");
            }
            foreach (string item in names.a()) {
                string lower = item.ToLower();
                if (used.ContainsKey(lower)) {
                    int suffix;
                    // Example: for Users, users, users_2, the name Users keeps itself. users
                    // collides, _2 is taken by users_2 in lowered, so it becomes users_3. users_2
                    // then keeps itself.
                    for (suffix = 2; used.ContainsKey(lower + "_" + suffix) || lowered.ContainsKey(lower + "_" + suffix); suffix++);
                    used.T(lower + "_" + suffix, "");
                    result.T(item, item + "_" + suffix);
                }
                else {
                    used.T(lower, "");
                    result.T(item, item);
                }
            }
            return result;
        }
        /// <summary>
        /// Type 7 maps to Boolean, 8 to Object, and every other value to Double.
        /// </summary>
        public static gtB P(int type) {
            switch (type) {
            case 7:
                return gtB.Boolean;
            case 8:
                return gtB.Object;
            default:
                return gtB.Double;
            }
        }
        /// <summary>
        /// Long, String, Boolean and Object each have their own WC&lt;WH&gt; constant; every other
        /// type, Double included, falls through to aiv.
        /// </summary>
        public static int s(gtB type) {
            int dataType;
            if (type == gtB.Long)
                dataType = WC<WH>.p;
            else if (type == gtB.String)
                dataType = WC<WH>.I;
            else if (type == gtB.Boolean)
                dataType = WC<WH>.V;
            else if (type == gtB.Object)
                dataType = WC<WH>.u;
            else
                dataType = WC<WH>.aiv;
            return dataType;
        }
        /// <summary>
        /// Builds a typed attribute path from the parts jd.IN returns. A part that jd.La accepts
        /// becomes L[n]., or SS[n] when it is last. Other parts get M. before them after the first
        /// part, and the last one gets dataType. For example, parts a, 0, b with type S give
        /// a.L[0].M.b.S.
        /// </summary>
        public static string v(string path, char separator, string dataType) {
            string dot = ".";
            OFj builder = new OFj();
            string[] illegalIndexes = jd.IN(path, separator);
            for (int i = 0; illegalIndexes.Length > i; i++) {
                bool isParsable = false;
                try {
                    jd.La(illegalIndexes[i]);
                    isParsable = true;
                }
                catch (kR) {
                    // do nothing.
                }
                bool isLast = illegalIndexes.Length - 1 == i;
                if (isParsable) {
                    if (isLast)
                        builder.WW("SS").WW("[").WW(illegalIndexes[i]).WW("]");
                    else
                        builder.WW("L").WW("[").WW(illegalIndexes[i]).WW("]").WW(dot);
                }
                else {
                    if (i > 0)
                        builder.WW("M").WW(dot);

                    builder.WW(illegalIndexes[i]).WW(dot);

                    if (isLast)
                        builder.WW(dataType);
                }

            }
            return builder.ToString();
        }
        /// <summary>
        /// MaxThreads wins; if it is unset, ThreadCount is used; if both are unset, 5.
        /// </summary>
        public static int J(nX connection) {
            int v = jd.WU(connection.LM("MaxThreads"), jd.WU(connection.LM("ThreadCount"), 5));
            return v;
        }
        public static int m(nX connection) {
            int v = jd.WU(connection.LM("PageSize"), 2000);
            return v;
        }
        public static bool o(nX connection) {
            bool v = connection.Xt("UseConsistentReads", false);
            return v;
        }
        /// <summary>
        /// True when either of the two HTTP test file options is set.
        /// </summary>
        public static bool F(nX connection) {
            bool v = !jd.tP(connection.LM("HTTPTestFile")) || !jd.tP(connection.LM("GenerateHTTPTestFile"));
            return v;
        }
        public static bool Q(nX connection) {
            bool useBatch = connection.Xt("UseBatchWriteItemOperation", false);
            return useBatch;
        }
        /// <summary>
        /// PartiQL gives 2, SCAN gives 3, and any other mode gives 1.
        /// </summary>
        public static short v(mI connection) {
            string mode = connection.LM("QueryMode");
            if (jd.We(mode, "PartiQL"))
                return 2;
            else if (jd.We(mode, "SCAN"))
                return 3;
            return 1;
        }
    }
    /// <summary>
    /// Fetches one item by key with GetItem. m and l only reflect the value stored by the most
    /// recent pV callback.
    /// </summary>
    internal class OAU : WL {
        public bool m() { return !jd.tP(itemAggregate); }
        public string l() { return itemAggregate; }

        public void a(OOg context, Oky keys) {
            string tableName = ((LzX) context.qe("query")).C().s();
            nX connection = (nX) context.qe("connection");
            yk schema = sL.U(connection, tableName);

            WA body = new WA();
            body.T(false);
            body.k("$json.TableName", tableName, Wk.T);

            Oke keyNames = keys.C();
            while (keyNames.GO()) {
                string keyName = (string) keyNames.GX();
                string value = (string) keys.l(keyName);
                // Each key is placed under its column's other:dynamodatatype, giving a
                // Key.<name>.<type> entry.
                string dataType = schema.XV(keyName, "other:dynamodatatype");
                body.k("$json.Key." + keyName + "." + dataType, value, Wk.T);
            }

            /* Create Request */
            Oy request = OAm.n(connection);
            request.Cg(OAm.i(connection));
            OAm.F(request, connection, "post", body.ToString(), "GetItem");

            /* Create Response */
            Wq response = new Wq(context);
            response.U("/json");

            Oky map = new Oky();
            // The Item object is exposed to pV under the name itemaggregate.
            map.T("/json/Item", "itemaggregate");
            response.tH(map);
            response.a(this);

            OsF result = new OsF(request, response);
            result.n(body.ToString());
            result.T("POST");
        }
        public void pV(OOg context) {
            itemAggregate = context.eM().WH("itemaggregate");
        }

        private string itemAggregate = null;
    }
}
