/*
 * Carries a connection's HTTP traffic. vj reads the connection context once. The request methods
 * K, H (reached through W and O), B and P each build an hX request, send it through an hN client
 * with this object registered, and wrap any non-TU exception in a CoreException IT. Incoming bytes
 * arrive in L: while resultHandler or chunkHandler is set they go to the UTF-8 decoder, otherwise
 * they collect in dkx for H to return, and decoded characters reach the active handler through od.
 * The static helpers vt, vk, vY and vs build JSON text and map metadata rows, A sends an abort
 * request, and D works out the cloud platform from the current region.
 */
namespace owo230N {
using System;
using System.Text.RegularExpressions;
using EvdeFen.ADO.Drivers.General;
using hjA.fhv;
using hjA.xr02;
using hjA.xr02.gy03;
using hjA.xr02.rc06;
using hjA.xr02.yp03;
using rjC.bra05k;
using rjC.enh7w;
using elD.yx.cp.frm.ahkf;
using elD.yx.cp.frm.twpt;

internal class hXe : hb, wO {
    /// <summary>
    /// Set by B and P only when they receive a handler, and cleared in their finally blocks; while
    /// set it receives the decoded characters and the Content-Type value.
    /// </summary>
    private hXC resultHandler;
    /// <summary>
    /// Set only while K runs; od falls back to it when resultHandler is null.
    /// </summary>
    private hXN chunkHandler;
    private int logVerbosity;
    protected internal string T;
    /// <summary>
    /// Rebuilt by K, and by B and P when they get a handler; otherwise B and P reuse whatever
    /// instance is already here.
    /// </summary>
    private OJ decoder;
    protected internal Jdm dkv;
    protected internal heX E;
    protected internal rlK a;
    protected internal string u;
    protected internal static string y;
    protected internal static string dla;
    public static string[] dlb;
    public static string[] q;
    /// <summary>
    /// Both flags are read from the context in vj.
    /// </summary>
    private bool retryOnS3Timeout = false;
    private bool replaceInvalidUtf8Chars = false;

    /// <summary>
    /// Error caught inside the L callback and parked here instead of being thrown there; K clears
    /// it before sending and rethrows it once the client is closed.
    /// </summary>
    protected internal IT dkw = null;

    /// <summary>
    /// Collects response bytes while no handler is active; H returns its G() text.
    /// </summary>
    protected internal TV dkx = new TV();
    /// <summary>
    /// Set in vj; when true, P sends the body through OK.pg without the gzip header instead of
    /// compressing it.
    /// </summary>
    protected internal bool dky = false;
    protected internal Af dkz = null;
    protected internal IJ g = null;
    /// <summary>
    /// Must run before any instance request method, because a, E and dkz are set only here and K,
    /// H, B, P, A and D all read them.
    /// </summary>
    protected internal void vj(rlK context)
    {
        a = context;
        E = a.gt();
        dkz = (Af)a.sw("connection");
        u = a.sk("connectionId");
        replaceInvalidUtf8Chars = OK.At(a.sk("ReplaceInvalidUTF8Chars"), false);
        retryOnS3Timeout = OK.At(a.sk("RetryOnS3Timeout"), false);
        OK.Of(context.gM(), E, false);
        dky = !OK.ip(E.kL("")) || !OK.ip(E.kL(""));
        T = dkz.Ln("Logfile");
        bool hasLogFile = !OK.ip(T);
        // The logger is taken only when OK.ip(T) is true; otherwise g stays null and every logging
        // block in this class is skipped.
        if (!hasLogFile) {
            this.g = dkz.Lg();
        }
    }

    /// <summary>
    /// Turns a flat list into a JSON object, with keys at even positions and their values at the
    /// odd positions after them, and throws when the count is odd. A nested hhJ recurses, a bool
    /// becomes true/false, hXT becomes null, and hXO is inserted unquoted as its W() text. Anything
    /// else is written as a quoted ToString(), and a null value as the quoted word null. Example:
    /// ["a", true, "b", 5] gives {"a":true,"b":"5"}.
    /// </summary>
    public static string vt(hhJ list)
    {
        int count = list.V();
        hhb builder;
        bool isEven = count % 2 == 0;
        if (!isEven) {
            throw new IT("CoreException", "Invalid input data.");
        }
        builder = new hhb();
        builder.kE("{");
        for (int index = 0; index < list.V(); index += 2) {
            if (index > 0) {
                builder.kE(",");
            }
            string key = (string)list.i(index);
            object value = list.i(index + 1);
            builder.kE("\"").kE(key).kE("\"").kE(":");
            if (value is hhJ) {
                builder.kE(vt((hhJ)value));
            } else if (value is bool) {
                builder.kE((bool)value ? "true" : "false");
            } else if (value is hXT) {
                builder.kE("null");
            } else if (value is hXO) {
                builder.kE(((hXO)value).W());
            } else {
                builder.kE("\"").kE(value == null ? "null" : value.ToString()).kE("\"");
            }
        }
        builder.kE("}");
        return builder.ToString();
    }

    /// <summary>
    /// Sends url with the given headers and no body, and streams the decoded response to an hXN
    /// built around handler.
    /// </summary>
    protected internal void K(string url, hmp headers, hXh handler)
    {
        heX settings = a.gt();
        OK.Of(a.gM(), settings, false);
        int timeout = OK.Ax(settings.kL("Timeout"), 60);
        hX request;
        int[] codes;
        string[] headerNames;
        hN client;
        // When Timeout resolves to 0 or RetryOnS3Timeout is on, Timeout is added under
        // platformerrors in these request settings.
        bool keepTimeoutErrors = timeout != 0 && !retryOnS3Timeout;
        if (!keepTimeoutErrors) {
            settings.qr("platformerrors", "Timeout");
        }
        request = new hX(settings, dkz.Lg());
        request.Fx("none");
        request.aH(url);
        // Copies the request's Vg() codes and appends 500 before passing the array to aM; for
        // example [200, 404] becomes [200, 404, 500].
        codes = new int[request.Vg().Length + 1];
        for (int index = 0; index < request.Vg().Length; index++) {
            codes[index] = request.Vg()[index];
        }
        codes[codes.Length - 1] = 500;
        request.aM(codes);
        // Each header in headers is copied onto the request under its own name.
        headerNames = headers.B();
        for (int index = 0; index < headerNames.Length; index++) {
            request.R(headerNames[index], headers.l(headerNames[index]));
        }
        client = new hN(request, true);
        client.i((hb)this);
        chunkHandler = new hXN(handler);
        // With ReplaceInvalidUTF8Chars on, the decoder also receives 4096 and "?"; otherwise it
        // gets only the encoding and this callback object.
        if (replaceInvalidUtf8Chars) {
            decoder = new OJ(4096, "utf-8", "?", (wO)this);
        } else {
            decoder = new OJ("utf-8", (wO)this);
        }
        try {
            try {
                // dkw is cleared first so an error left by an earlier request cannot be rethrown
                // below.
                dkw = null;
                client.w();
                decoder.R();
            } catch (TU) {
                throw;
            } catch (System.Exception ex) {
                throw new IT("CoreException", OK.pz(ex), ex);
            }
        } finally {
            // The client is released and chunkHandler cleared even when sending fails.
            client.R();
            chunkHandler = null;
        }
        // A failure raised inside the L callback surfaces here, only after the client has been
        // closed.
        if (dkw != null) {
            throw new IT("CoreException", OK.pz(dkw), (System.Exception)dkw);
        }
    }

    /// <summary>
    /// W and O are shortcuts into H: W sends no token, and both leave compression requested.
    /// </summary>
    protected internal string W(string url, string body)
    {
        string response = this.O(url, body, null);
        return response;
    }

    protected internal string O(string url, string body, string token)
    {
        string response = H(url, body, token, true);
        return response;
    }

    /// <summary>
    /// Posts a JSON body and returns the whole response as collected in dkx, since neither handler
    /// is set on this path.
    /// </summary>
    protected internal string H(string url, string body, string token, bool compress)
    {
        string format;
        string maskedBody;
        hX request;
        hN client;
        string response;
        // Request logging needs logVerbosity of at least 3 and a logger in g; bodies are logged
        // only after MaskPassword.
        bool skipLog = logVerbosity < 3;
        if (!skipLog) {
            format = "[Request]\r\n\r\n{1}";
            maskedBody = MaskPassword(body);
            if (this.g != null) {
                IJ logger = this.g;
                int level = logVerbosity;
                Th category = Th.B.D(u);
                string text = format;
                string[] args = new string[1];
                args[0] = maskedBody;
                logger.r(level, (Tr)category, OK.pW(text, args), new object[0]);
            }
        }
        request = new hX(a.gM(), dkz.Lg());
        request.aH(url);
        request.Fi("application/json");
        request.H("application/json");
        request.FJ(true);
        // The compress argument can only be switched off here, never on; while it stays on, the
        // body goes through Compress and gets a gzip Content-encoding header.
        bool noCompression = OK.ip(E.kL("")) && OK.ip(E.kL(""));
        if (!noCompression) {
            compress = false;
        }
        if (compress) {
            request.FF("Basic");
            request.R("Content-encoding", "gzip");
        } else {
            request.Fx("None");
        }
        // With a token, FF also receives the token authorization string, after any Basic value set
        // above.
        if (!OK.ip(token)) {
            request.FF("Snowflake Token=\"" + token + "\"");
        }
        client = new hN(request, true);
        client.i((hb)this);
        try {
            try {
                if (compress) {
                    client.l(Compress(body));
                } else {
                    client.l(OK.pi(body, "utf-8"));
                }
                client.P();
            } catch (TU) {
                throw;
            } catch (System.Exception ex) {
                throw new IT("CoreException", OK.pz(ex), ex);
            }
        } finally {
            client.R();
        }
        response = dkx.G();
        return response;
    }

    /// <summary>
    /// Sends url without a body. When handler is given it becomes resultHandler with a fresh
    /// decoder, so the response streams to it instead of collecting in dkx.
    /// </summary>
    protected internal void B(string url, string token, hXC handler)
    {
        string format;
        hX request;
        hN client;
        bool skipLog = logVerbosity < 3;
        if (!skipLog) {
            format = "[Request] Get [{1}]";
            if (this.g != null) {
                IJ logger = this.g;
                int level = logVerbosity;
                Th category = Th.B.D(u);
                string text = format;
                string[] args = new string[1];
                args[0] = url;
                logger.r(level, (Tr)category, OK.pW(text, args), new object[0]);
            }
        }
        if (handler != null) {
            resultHandler = handler;
            if (replaceInvalidUtf8Chars) {
                decoder = new OJ(4096, "utf-8", "?", (wO)this);
            } else {
                decoder = new OJ("utf-8", (wO)this);
            }
        }
        request = new hX(a.gM(), dkz.Lg());
        request.aH(url);
        // Without a token the request gets Basic and application/json; with one it gets the token
        // media type and the token string. P does the same.
        if (token == null) {
            request.FF("Basic");
            request.H("application/json");
        } else {
            request.H("application/snowflake");
            request.FF("Snowflake Token=\"" + token + "\"");
        }
        client = new hN(request);
        client.i((hb)this);
        try {
            try {
                client.w();
                decoder.R();
            } catch (TU) {
                throw;
            } catch (System.Exception ex) {
                throw new IT("CoreException", OK.pz(ex), ex);
            }
        } finally {
            client.R();
            // resultHandler is cleared here so later L callbacks fall back to dkx.
            resultHandler = null;
        }
    }

    /// <summary>
    /// Posts body like B does, but with a JSON content type and a body encoding chosen by dky.
    /// </summary>
    protected internal void P(string url, string body, string token, hXC handler)
    {
        string format;
        hX request;
        hN client;
        bool skipLog = logVerbosity < 3;
        if (!skipLog) {
            format = "[Request] Post [{0}]";
            if (this.g != null) {
                IJ logger = this.g;
                int level = logVerbosity;
                Th category = Th.B.D(u);
                string text = format;
                string[] args = new string[1];
                args[0] = MaskPassword(body);
                logger.r(level, (Tr)category, OK.pW(text, args), new object[0]);
            }
        }
        if (handler != null) {
            resultHandler = handler;
            if (replaceInvalidUtf8Chars) {
                decoder = new OJ(4096, "utf-8", "?", (wO)this);
            } else {
                decoder = new OJ("utf-8", (wO)this);
            }
        }
        request = new hX(a.gM(), dkz.Lg());
        request.aH(url);
        request.Fi("application/json");
        // The gzip header and Compress are both chosen from dky, so the header always matches how
        // the body below is encoded.
        if (!dky) {
            request.R("Content-encoding", "gzip");
        }
        if (token == null) {
            request.FF("Basic");
            request.H("application/json");
        } else {
            request.H("application/snowflake");
            request.FF("Snowflake Token=\"" + token + "\"");
        }
        client = new hN(request);
        client.i((hb)this);
        if (dky) {
            client.l(OK.pg(body));
        } else {
            client.l(Compress(body));
        }
        try {
            try {
                client.P();
                decoder.R();
            } catch (TU) {
                throw;
            } catch (System.Exception ex) {
                throw new IT("CoreException", OK.pz(ex), ex);
            }
        } finally {
            client.R();
            resultHandler = null;
        }
    }

    /// <summary>
    /// Asks the server to cancel the statement with requestId. It sends sqlText and requestId as
    /// JSON through O, using the session token from E.
    /// </summary>
    protected internal void A(string requestId, string sqlText)
    {
        hhb builder = new hhb();
        string baseUrl = E.kL("url");
        hhJ payload;
        string body;
        string response;
        rO reader;
        // A slash is added when the url lacks one, so the path appends cleanly.
        bool endsWithSlash = baseUrl[baseUrl.Length - 1] == '/';
        if (!endsWithSlash) {
            baseUrl += "/";
        }
        builder.kE(baseUrl).kE("queries/v1/abort-request").kE("?");
        // The requestId in the query string is a fresh GUID for this abort call; the id being
        // cancelled travels in the body.
        builder.kE("requestId=").kE(System.Guid.NewGuid().ToString());
        payload = new hhJ();
        payload.Add((object)"sqlText");
        payload.Add((object)sqlText);
        payload.Add((object)"requestId");
        payload.Add((object)requestId);
        body = vt(payload);
        response = this.O(builder.ToString(), body, E.kL("_persist_sessiontoken"));
        // Unless OK.At on /json/success is true, the /json/message text is thrown as a
        // CoreException IT.
        reader = new rO();
        reader.v(response);
        reader.x(true);
        reader.i();
        reader.S("/json/success");
        bool success = OK.At(reader.J(), false);
        if (!success) {
            reader.S("/json/message");
            throw new IT("CoreException", reader.J());
        }
        // Success is logged at level 2 whenever a logger exists, whatever logVerbosity is.
        if (this.g != null) {
            IJ logger = this.g;
            int level = 2;
            Th category = Th.B.D(u);
            string text = "Query \'{0}\' has canceled.";
            string[] args = new string[1];
            args[0] = sqlText;
            logger.r(level, (Tr)category, text, (object[])args);
        }
    }

    /// <summary>
    /// Maps one metadata row onto a ColumnInfo. name, database, schema and table each pass through
    /// OK.KQ with a double quote and an empty string.
    /// </summary>
    public static ColumnInfo vY(heX row)
    {
        ColumnInfo column = new ColumnInfo();
        column.n = OK.KQ(row.kL("name"), "\"", "");
        column.K = OK.KQ(row.kL("database"), "\"", "");
        column.V = OK.KQ(row.kL("schema"), "\"", "");
        column.G = OK.KQ(row.kL("table"), "\"", "");
        column.F = row.kL("type");
        string byteLength = row.kL("byteLength");
        string scale;
        string length;
        string nullable;
        string precision;
        // Each optional field is assigned only when OK.ip is false for its text and OK.Ao does not
        // match it to "null"; otherwise ColumnInfo keeps its default. scale and precision stay
        // strings, while byteLength, length and nullable go through OK.Ax or OK.At.
        bool missing = OK.ip(byteLength) || OK.Ao(byteLength, "null");
        if (!missing) {
            column.v = OK.Ax(row.kL("byteLength"), 0);
        }
        scale = row.kL("scale");
        missing = OK.ip(scale) || OK.Ao(scale, "null");
        if (!missing) {
            column.x = row.kL("scale");
        }
        length = row.kL("length");
        missing = OK.ip(length) || OK.Ao(length, "null");
        if (!missing) {
            column.A = OK.Ax(row.kL("length"), 0);
        }
        nullable = row.kL("nullable");
        missing = OK.ip(nullable) || OK.Ao(nullable, "null");
        if (!missing) {
            column.g = OK.At(row.kL("nullable"), true);
        }
        precision = row.kL("precision");
        missing = OK.ip(precision) || OK.Ao(precision, "null");
        if (!missing) {
            column.m = row.kL("precision");
        }
        return column;
    }

    /// <summary>
    /// Builds an hmK chunk descriptor from url, rowCount, compressedSize and uncompressedSize, and
    /// returns null when OK.ip(url) is true, so callers must handle null.
    /// </summary>
    public static hmK vs(heX row)
    {
        hmK chunk, result;
        bool hasUrl = !OK.ip(row.kL("url"));
        if (!hasUrl) {
            result = null;
        } else {
            chunk = new hmK();
            chunk.U = row.kL("url");
            chunk.q = OK.Ax(row.kL("rowCount"), 0);
            chunk.i = OK.Ax(row.kL("compressedSize"), 0);
            chunk.M = OK.Ax(row.kL("uncompressedSize"), 0);
            result = chunk;
        }
        return result;
    }

    /// <summary>
    /// Builds the flat key/value list that vt turns into the query request body.
    /// </summary>
    protected internal hhJ vk(heX parameters)
    {
        hhJ request = new hhJ();
        hhJ bindings = new hhJ();
        hhJ options = new hhJ();
        string sqlText = parameters.kL("sqltext");
        string binding = parameters.kL("binding");
        string stagePath = parameters.kL("stagepath");
        // A binding string is wrapped in hXO, which vt writes verbatim. Otherwise each
        // parametertype/parametervalue pair becomes a positional entry keyed by OK.Az(index + 1),
        // so numbering starts at 1.
        bool hasBinding = !OK.ip(binding);
        if (!hasBinding) {
            int count = parameters.kX("parametertype");
            for (int index = 0; index < count; index++) {
                string type = parameters.qq("parametertype", index);
                string value = parameters.qq("parametervalue", index);
                hhJ entry = new hhJ();
                entry.Add((object)"type");
                entry.Add((object)type);
                // A value matching "null" becomes hXT so that vt writes JSON null rather than a
                // quoted string; for example TEXT/a and FIXED/null give
                // {"type":"TEXT","value":"a"} and {"type":"FIXED","value":null}.
                if (OK.Ao(value, "null")) {
                    entry.Add((object)"value");
                    entry.Add((object)new hXT());
                } else {
                    entry.Add((object)"value");
                    entry.Add((object)value);
                }
                bindings.Add((object)OK.Az(index + 1));
                bindings.Add((object)entry);
            }
            // query_timeout 0 is added only when there are no parametertype entries, and options
            // stay empty on the binding-string path, so parameters is then written as {}.
            if (count <= 0) {
                options.Add((object)"query_timeout");
                options.Add((object)"0");
            }
            if (!OK.ip(stagePath)) {
                options.Add((object)"NEW_SQL_FORMAT");
                options.Add((object)"True");
            }
            // An empty bindings list is sent as null, not {}.
            if (bindings.V() > 0) {
                request.Add((object)"bindings");
                request.Add((object)bindings);
            } else {
                request.Add((object)"bindings");
                request.Add((object)new hXT());
            }
        } else {
            request.Add((object)"bindings");
            request.Add((object)new hXO(binding));
        }
        // describeOnly and sequenceId are added as strings, so vt quotes them, e.g.
        // "describeOnly":"false".
        request.Add((object)"describeOnly");
        if (OK.At(parameters.kL("describeonly"), false)) {
            request.Add((object)"true");
        } else {
            request.Add((object)"false");
        }
        if (!OK.ip(stagePath)) {
            request.Add((object)"bindStage");
            request.Add((object)stagePath);
        }
        request.Add((object)"parameters");
        request.Add((object)options);
        request.Add((object)"describedJobId");
        request.Add((object)new hXT());
        request.Add((object)"sqlText");
        request.Add((object)sqlText);
        request.Add((object)"sequenceId");
        request.Add((object)parameters.kL("sequenceid"));
        return request;
    }

    /// <summary>
    /// Returns true for date, time, timestamp_ntz, timestamp_ltz and timestamp_tz as matched by
    /// OK.Ao, and false for any other name.
    /// </summary>
    protected internal bool vg(string typeName)
    {
        bool result;
        bool notDateTime = !OK.Ao(typeName, "date") && !OK.Ao(typeName, "timestamp_ntz")
                && !OK.Ao(typeName, "timestamp_ltz")
                && !OK.Ao(typeName, "timestamp_tz")
                && !OK.Ao(typeName, "time");
        if (!notDateTime) {
            result = true;
        } else {
            result = false;
        }
        return result;
    }

    /// <summary>
    /// Normalises a type name, its length and its scale into a display name and an internal type,
    /// and asks the connection's nX() factory for a data type. It then writes name, size, scale,
    /// precision and internal type into row at the slots columns.f gives for the lower-cased column
    /// names.
    /// </summary>
    protected internal void c(string typeName, string length, string scale, hrp row, hhN columns)
    {
        string internalType = typeName;
        int size = OK.Ax(length, 0);
        int digits = OK.Ax(scale, 0);
        gYS dataType;
        int typeCode;
        Af connection;
        bf typeFactory;
        // NUMBER/FIXED throws if OK.ip is true for length or scale. A nonzero scale gives DECIMAL;
        // with scale 0 the length decides: up to 3 TINYINT, up to 5 SMALLINT, up to 10 INT, up to
        // 19 BIGINT, above 19 DECIMAL. Example: length 8 and scale 0 pass the first two tests and
        // land on INT; internalType becomes FIXED either way.
        bool flag = !OK.Ao(typeName, "NUMBER") && !OK.Ao(typeName, "FIXED");
        if (!flag) {
            flag = !OK.ip(length) && !OK.ip(scale);
            if (!flag) {
                throw new IT("CoreException", "Invalid numeric type.");
            }
            flag = !(digits == 0);
            if (!flag) {
                flag = size > 3;
                if (!flag) {
                    typeName = "TINYINT";
                } else {
                    flag = size > 5;
                    if (!flag) {
                        typeName = "SMALLINT";
                    } else {
                        flag = size <= 5 || size > 10;
                        if (!flag) {
                            typeName = "INT";
                        } else {
                            flag = size <= 10 || size > 19;
                            if (!flag) {
                                typeName = "BIGINT";
                            } else {
                                flag = size <= 19;
                                if (!flag) {
                                    typeName = "DECIMAL";
                                }
                            }
                        }
                    }
                }
            } else {
                typeName = "DECIMAL";
            }
            internalType = "FIXED";
        } else {
            // Names matched by OK.KX against FLOAT or DOUBLE, and REAL, become DOUBLE.
            flag = !OK.KX(typeName, "FLOAT", true) && !OK.KX(typeName, "DOUBLE", true) && !OK.Ao(typeName, "REAL");
            if (!flag) {
                typeName = "DOUBLE";
            } else {
                // VARCHAR and TEXT set internalType to TEXT. When OK.ip(length) is true the length
                // becomes 16777216, and a length of 1 renames the type CHAR; BINARY does the same
                // with 8388608.
                flag = !OK.Ao(typeName, "VARCHAR") && !OK.Ao(typeName, "TEXT");
                if (!flag) {
                    internalType = "TEXT";
                    flag = !OK.ip(length);
                    if (!flag) {
                        length = string.Concat((object)16777216);
                    } else {
                        flag = !(size == 1);
                        if (!flag) {
                            typeName = "CHAR";
                        }
                    }
                } else {
                    flag = !OK.Ao(typeName, "BINARY");
                    if (!flag) {
                        flag = !OK.ip(length);
                        if (!flag) {
                            length = string.Concat((object)8388608);
                        } else {
                            flag = !(size == 1);
                            if (!flag) {
                                typeName = "CHAR";
                            }
                        }
                    } else {
                        // Names matching TIMESTAMP collapse to TIMESTAMP, and DATE, TIME and
                        // BOOLEAN keep their names. Anything else becomes STRING, with 8388608 as
                        // the length when OK.ip(length) is true.
                        flag = !OK.KX(typeName, "TIMESTAMP", true);
                        if (!flag) {
                            typeName = "TIMESTAMP";
                        } else {
                            flag = !OK.Ao(typeName, "DATE") && !OK.Ao(typeName, "TIME") && !OK.Ao(typeName, "BOOLEAN");
                            if (flag) {
                                typeName = "STRING";
                                if (OK.ip(length)) {
                                    length = string.Concat((object)8388608);
                                }
                            }
                        }
                    }
                }
            }
        }
        dataType = null;
        typeCode = gTT.R(typeName);
        connection = (Af)a.sw("connection");
        typeFactory = connection.nX();
        try {
            // Type codes 16 and 1 pass length as the second factory argument, and every other code
            // passes it as the third; factory failures become a CoreException IT.
            flag = typeCode != 16 && typeCode != 1 && typeCode != 1 && !(typeCode == 1);
            if (!flag) {
                dataType = typeFactory.D(typeCode, length, null, scale);
            } else {
                dataType = typeFactory.D(typeCode, null, length, scale);
            }
        } catch (System.Exception ex) {
            throw new IT("CoreException", OK.pz(ex), ex);
        }
        // Everything is written as strings, including the numeric q, F and S read from the factory
        // result.
        row.i((int)columns.f("DataTypeName".ToLower()), (object)typeName);
        row.i((int)columns.f("ColumnSize".ToLower()), (object)string.Concat((object)dataType.q));
        row.i((int)columns.f("NumericScale".ToLower()), (object)string.Concat((object)dataType.F));
        row.i((int)columns.f("NumericPrecision".ToLower()), (object)string.Concat((object)dataType.S));
        row.i((int)columns.f("internaltype".ToLower()), (object)internalType);
    }

    /// <summary>
    /// y is the masked replacement and dla the pattern that MaskPassword uses; dlb and q hold the
    /// JSON paths for message and code.
    /// </summary>
    static hXe() {
        y = "\"PASSWORD\": \"******\"";
        dla = "\"{1}PASSWORD\"{1}\\s*:{1}\\s*\"{1}.+\"{1}(?=\\s*[,}])";
        string[] paths = new string[1];
        paths[0] = "/json/message";
        dlb = paths;
        paths = new string[1];
        paths[0] = "/json/code";
        q = paths;
    }

    /// <summary>
    /// dkv is created on first use and reset with O() afterwards, so one instance serves every
    /// call. The text is encoded with OK.pg, written through dkv into a fresh hhA, and read back
    /// with G() after dkv.K().
    /// </summary>
    private byte[] Compress(string text)
    {
        byte[] data;
        hhA output;
        byte[] result;
        if (dkv == null) {
            dkv = new Jdm();
        } else {
            dkv.O();
        }
        data = OK.pg(text);
        output = new hhA();
        dkv.D(4);
        dkv.N(0);
        dkv.m((System.IO.Stream)(rpS)output);
        dkv.rY(data, 0, data.Length);
        dkv.K();
        result = output.G();
        return result;
    }

    /// <summary>
    /// Replaces each "PASSWORD": "..." pair followed by a comma or closing brace, in any letter
    /// case, with y. For example {"password": "abc"} becomes {"PASSWORD": "******"}, so the key
    /// case changes too.
    /// </summary>
    private string MaskPassword(string text)
    {
        System.Text.RegularExpressions.Regex pattern = new System.Text.RegularExpressions.Regex(dla, System.Text.RegularExpressions.RegexOptions.IgnoreCase);
        string result = pattern.Replace(text, y);
        return result;
    }

    /// <summary>
    /// Runs SELECT CURRENT_REGION() through a.LY with settings copied from E, and returns azure,
    /// aws or gcp from the first row, or null when no row comes back or no prefix matches.
    /// </summary>
    protected internal string D()
    {
        string platform = null;
        string query = "SELECT CURRENT_REGION() AS REGION";
        heX settings = a.gt();
        OK.Of(E, settings, false);
        settings.qr("sqltext", query);
        hXK collector = new hXK();
        a.LY((pp)new hXb(), settings, (ggr)collector);
        gCg<heX> rows = collector.G();
        string regionName;
        heX firstRow;
        string region;
        string[] regionParts;
        bool noRows = rows == null || !(rows.Ms() > 0);
        if (!noRows) {
            regionName = null;
            firstRow = rows.qk(0);
            region = firstRow.kL("REGION").ToLower();
            // When OK.KU with "." yields two parts, the second is tested (parts x and
            // aws_us_west_2 give aws); otherwise the whole lower-cased value is tested.
            regionParts = OK.KU(region, true, ".");
            if (regionParts.Length == 2) {
                regionName = regionParts[1];
            } else {
                regionName = region;
            }
            if (regionName.StartsWith("azure")) {
                platform = "azure";
            } else if (regionName.StartsWith("aws")) {
                platform = "aws";
            } else if (OK.KB(regionName, "gcp", true)) {
                platform = "gcp";
            }
        }
        return platform;
    }

    /// <summary>
    /// Only oU, L(int, byte[], int, int) and od(char[], int, int) act; the other callbacks are
    /// empty.
    /// </summary>
    public void od(int code, string text) { }
    public void Y(string name, int code, string text) { }
    public void oo(int code, string text) { }
    public void b(int code) { }
    public void oh(int code, string text) { }
    /// <summary>
    /// Forwards the Content-Type value to resultHandler.e, so only B and P calls made with a
    /// handler see it.
    /// </summary>
    public void oU(string name, string value)
    {
        bool isContentType = OK.Ao(name, "Content-Type");
        if (isContentType) {
            if (resultHandler != null) {
                resultHandler.e(value);
            }
        }
    }

    public void s(int code, string name, string value) { }
    public void oL(string text, bool[] flags) { }
    public void L(byte[] data, string name, string value, string extra, bool[] flags) { }
    public void z(string text) { }
    public void h(string first, string second, string third, string fourth, string fifth, bool flag) { }
    public void od(int code) { }
    public void k(string name, int code, string text) { }
    /// <summary>
    /// Only kind 1 blocks are used. Exceptions are stored in dkw rather than thrown back through
    /// the client: an IT is kept as is, and anything else is wrapped with code 4500.
    /// </summary>
    public void L(int kind, byte[] buffer, int offset, int count)
    {
        if (kind == 1) {
            try {
                bool noHandler = resultHandler == null && chunkHandler == null;
                if (!noHandler) {
                    decoder.K(buffer, offset, count);
                } else {
                    dkx.A(buffer, offset, count);
                }
            } catch (IT ex) {
                dkw = ex;
            } catch (System.Exception ex) {
                dkw = new IT("4500", OK.pz(ex), ex);
            }
        }
    }

    /// <summary>
    /// resultHandler wins when both handlers are set; with neither set, decoded characters are
    /// dropped.
    /// </summary>
    public void od(char[] chars, int offset, int count)
    {
        if (resultHandler != null) {
            resultHandler.u(chars, offset, count);
        } else if (chunkHandler != null) {
            chunkHandler.S(chars, offset, count);
        }
    }

}
}
