/*
 * Supports a Couchbase data provider. Query text is rewritten by substituting bound parameter
 * values; string literals, quoted identifiers and block comments are copied through unchanged. A
 * packet helper builds outgoing key-value frames and parses incoming ones, using one buffer for
 * both. Provider setup stacks metadata wrappers so table listings depend on the configured
 * service. An HTTP request base builds form-encoded requests from connection properties;
 * management commands and a nesting-aware JSON parser build on it.
 */
using System;

namespace ck200r
{
    /// <summary>
    /// Single-use rewriter: position and positionalIndex advance through one pass of g(), so
    /// calling g() again on the same instance returns only the text already built in output. The
    /// three setters must be called before g() to take effect.
    /// </summary>
    internal class paK
    {
        public paK(string query, hnC parameters)
        {
            this.query = query;
            this.position = 0;
            this.positionalIndex = 1;
            this.output = new RJI();
            this.parameters = parameters;
        }

        public void k(bool rawValues)
        {
            this.rawValues = rawValues;
        }

        /// <summary>
        /// Turning validation on creates the reader at once. ValidateJson also creates one lazily,
        /// so the reader can be missing while the flag is true, which is the field's default.
        /// </summary>
        public void i(bool validateJson)
        {
            this.validateJson = validateJson;
            if (validateJson)
            {
                this.jsonReader = new RR();
            }
        }

        public void b(bool backslashEscapes)
        {
            this.backslashEscapes = backslashEscapes;
        }

        /// <summary>
        /// When the parameter collection reports zero entries (e() == 0), the query is returned
        /// unchanged, so '@' and '?' pass through untouched. Otherwise each character either starts
        /// a construct handled by a helper, which advances position itself, or is copied as-is.
        /// </summary>
        public string g()
        {
            string result;
            if (this.parameters.e() == 0)
            {
                result = this.query;
            }
            else
            {
                while (this.position < this.query.Length)
                {
                    char c = this.query[this.position];
                    if (c == '@')
                    {
                        this.ReadNamedParameter();
                    }
                    else if (c == '?')
                    {
                        this.BindPositionalParameter();
                    }
                    else if (c == '\'')
                    {
                        this.CopySingleQuoted();
                    }
                    else if (c == '"')
                    {
                        this.CopyDoubleQuoted();
                    }
                    else if (c == '`')
                    {
                        this.CopyBacktickIdentifier();
                    }
                    else if (c == '/')
                    {
                        this.CopyComment();
                    }
                    else
                    {
                        this.position++;
                        this.output.DA(c);
                    }
                }
                result = this.output.ToString();
            }
            return result;
        }

        /// <summary>
        /// Looks up the first parameter whose name matches by Vb.UN and writes its textual form to
        /// output. A null value h() becomes the literal null. Types in the first case group are
        /// written verbatim, types in the second are passed through Vb.pd, and all other types
        /// depend on rawValues. If no parameter matches, an fD is thrown, so every marker in the
        /// query must have a bound parameter.
        /// </summary>
        private void BindParameter(string name)
        {
            using (hDb<hJz> enumerator = this.parameters.L())
            {
                while (enumerator.MoveNext())
                {
                    hJz parameter = enumerator.Current;
                    if (!Vb.UN(name, parameter.e()))
                    {
                        continue;
                    }
                    if (parameter.h() == null)
                    {
                        this.output.DA("null");
                        return;
                    }
                    switch (parameter.q())
                    {
                        case 2:
                        case 3:
                        case 8:
                        case 10:
                        case 11:
                        case 12:
                        case 15:
                            this.output.DA(parameter.j());
                            return;
                        case 5:
                        case 6:
                        case 17:
                            this.output.DA(Vb.pd(parameter.j()));
                            return;
                        // With rawValues on, which is the default, the text is inserted verbatim
                        // and can therefore be a JSON fragment. It is checked as JSON first when
                        // validateJson is set.
                        default:
                            if (!this.rawValues)
                            {
                                this.output.DA(Vb.pd(parameter.j()));
                                return;
                            }
                            string text = parameter.j();
                            if (this.validateJson)
                            {
                                this.ValidateJson(name, text);
                            }
                            this.output.DA(text);
                            return;
                    }
                }
            }
            throw new fD("Couchbase", "Could not bind parameter " + name + " in passthrough query");
        }

        /// <summary>
        /// Resets and configures the shared reader before each use, so one instance serves every
        /// parameter. Only parse failures of type aVw are turned into an fD that names the
        /// parameter. Any other exception propagates as is.
        /// </summary>
        private void ValidateJson(string name, string value)
        {
            if (this.jsonReader == null)
            {
                this.jsonReader = new RR();
            }
            this.jsonReader.T();
            this.jsonReader.L(false);
            this.jsonReader.g(false);
            // A bare scalar is wrapped so that it parses as a one-element array. For example, 42
            // becomes [42], while {"a":1} or [1,2] is parsed as given. Leading whitespace is
            // trimmed first so the bracket check sees the first real character.
            value = value.Trim();
            if (!value.StartsWith("[") && !value.StartsWith("{"))
            {
                value = "[" + value + "]";
            }
            this.jsonReader.M(value);
            try
            {
                this.jsonReader.H();
                this.jsonReader.r();
            }
            catch (aVw)
            {
                throw new fD("Couchbase", "Could not parse parameter [" + name + "] as JSON value");
            }
        }

        /// <summary>
        /// Entered with position on '@'. An '@' at the end of the text, or one followed by another
        /// '@' or by whitespace, is emitted literally. In those cases position is left on the
        /// following character, which the main loop then processes.
        /// </summary>
        private void ReadNamedParameter()
        {
            this.position++;
            if (this.position == this.query.Length)
            {
                this.output.DA('@');
            }
            else
            {
                char c = this.query[this.position];
                if (c == '@' || char.IsWhiteSpace(c))
                {
                    this.output.DA('@');
                }
                else
                {
                    // The name is the longest run of letters and digits. For "@id, x", the name is
                    // "id" and scanning stops at the comma, which the main loop then copies.
                    RJI name = new RJI();
                    while (this.position < this.query.Length)
                    {
                        c = this.query[this.position];
                        if (!char.IsLetterOrDigit(c))
                        {
                            break;
                        }
                        name.DA(c);
                        this.position++;
                    }
                    this.BindParameter(name.ToString());
                }
            }
        }

        /// <summary>
        /// Each '?' is bound to the parameter named by its 1-based position. In "a=? AND b=?", the
        /// first marker binds "1" and the second binds "2".
        /// </summary>
        private void BindPositionalParameter()
        {
            this.position++;
            this.BindParameter(this.positionalIndex.ToString());
            this.positionalIndex++;
        }

        /// <summary>
        /// Copies from the opening quote through the closing quote. Unterminated text is copied to
        /// the end of the query.
        /// </summary>
        private void CopySingleQuoted()
        {
            this.position++;
            this.output.DA('\'');
            // With backslash escapes, a character after a backslash never closes the literal, so
            // 'it\'s' stays one literal. closing is computed before escaped is updated so that the
            // escaped quote itself is still copied.
            if (this.backslashEscapes)
            {
                bool escaped = false;
                while (this.position < this.query.Length)
                {
                    char c = this.query[this.position];
                    bool closing = !escaped && c == '\'';
                    if (escaped)
                    {
                        escaped = false;
                    }
                    else if (c == '\\')
                    {
                        escaped = true;
                    }
                    this.output.DA(c);
                    this.position++;
                    if (closing)
                    {
                        break;
                    }
                }
            }
            else
            {
                // Without escapes the first quote ends the literal. A doubled quote, as in
                // 'it''s', then simply reopens a new literal on the next loop pass and is still
                // copied verbatim.
                while (this.position < this.query.Length)
                {
                    char c = this.query[this.position];
                    this.output.DA(c);
                    this.position++;
                    if (c == '\'')
                    {
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Backslash escaping always applies here, whatever backslashEscapes says. An escaped \" is
        /// copied without ending the string.
        /// </summary>
        private void CopyDoubleQuoted()
        {
            this.position++;
            this.output.DA('"');
            bool escaped = false;
            while (this.position < this.query.Length)
            {
                char c = this.query[this.position];
                bool closing = !escaped && c == '"';
                if (escaped)
                {
                    escaped = false;
                }
                else if (c == '\\')
                {
                    escaped = true;
                }
                this.output.DA(c);
                this.position++;
                if (closing)
                {
                    break;
                }
            }
        }

        /// <summary>
        /// A doubled backtick is an escaped backtick inside the identifier. For `a``b`, the first
        /// backtick of the pair is copied in the loop, the second is emitted and skipped, and the
        /// final backtick ends the identifier. A backtick that is the last character of the query
        /// ends the loop because position reaches the length.
        /// </summary>
        private void CopyBacktickIdentifier()
        {
            this.position++;
            this.output.DA('`');
            while (this.position < this.query.Length)
            {
                char c = this.query[this.position];
                this.output.DA(c);
                this.position++;
                if (c == '`' && this.position < this.query.Length && this.query[this.position] != '`')
                {
                    break;
                }
                else if (c == '`' && this.position < this.query.Length)
                {
                    this.output.DA('`');
                    this.position++;
                }
            }
        }

        private void CopyComment()
        {
            this.position++;
            this.output.DA('/');
            if (this.position == this.query.Length || this.query[this.position] != '*')
            {
                return;
            }
            bool afterStar = false;
            while (this.position < this.query.Length)
            {
                char c = this.query[this.position];
                this.output.DA(c);
                this.position++;
                if (c == '*')
                {
                    afterStar = true;
                }
                else
                {
                    if (afterStar && c == '/')
                    {
                        break;
                    }
                    afterStar = false;
                }
            }
        }

        private string query;

        private int position;

        private int positionalIndex;

        private RJI output;

        private hnC parameters;

        private RR jsonReader;

        private bool backslashEscapes = false;

        private bool rawValues = true;

        private bool validateJson = true;
    }
}
namespace ck200r
{
    /// <summary>
    /// Connection test operation. It runs the base setup e(context), forces the "Timeout" setting
    /// in K to "5", and then hands K to context.GF together with a new pfh.
    /// </summary>
    internal class paJ : ppK, nf
    {
        public string IY()
        {
            return "";
        }

        public void IB(ROO context)
        {
            this.e(context);
            this.K.SE("Timeout", "5");
            context.GF(new pfh(), this.K);
        }
    }
}
namespace ck200r
{
    /// <summary>
    /// Uses one pVh buffer both to assemble requests, which e() sends and then clears, and to
    /// accumulate incoming bytes. state 1 waits for a header, state 2 waits for the body, and state
    /// 3 marks a complete packet whose status and value are then readable.
    /// </summary>
    internal sealed class paQ
    {
        internal paQ(pVh buffer)
        {
            this.buffer = buffer;
            this.state = 1;
        }

        internal bool W()
        {
            return this.state == 3;
        }

        internal int d()
        {
            return this.status;
        }

        internal byte[] h()
        {
            return this.value;
        }

        /// <summary>
        /// Feeding more data after the packet is complete throws. Otherwise the bytes are appended
        /// and the state machine advances as far as the buffered data allows.
        /// </summary>
        internal void V(byte[] data, int offset, int count)
        {
            if (this.W())
            {
                throw new fD("Couchbase", "Attempting to feed data into already full KV packet");
            }
            this.buffer.JT(data, offset, count);
            this.b();
        }

        /// <summary>
        /// Header parsing needs at least 24 buffered bytes. The whole buffer is taken and cleared,
        /// and any bytes past the header are put back so they count toward the body.
        /// </summary>
        internal void b()
        {
            switch (this.state)
            {
                case 1:
                    {
                        if (this.buffer.XK() < 24)
                        {
                            break;
                        }
                        byte[] header = this.buffer.XY();
                        this.buffer.XN();
                        pfy reader = new pfy(header);
                        // After skipping leading bytes, the reader yields key length, extras
                        // length, status and total body length. The value length is what remains
                        // of the total. For example, a total of 10 with a key of 3 and extras of 4
                        // leaves a value of 3, and bodyLength is 10.
                        reader.Tl(2);
                        this.keyLength = reader.Xw();
                        this.extrasLength = reader.XI();
                        reader.Tl(1);
                        this.status = reader.Xw();
                        this.valueLength = reader.XE() - (this.keyLength + this.extrasLength);
                        this.bodyLength = this.keyLength + this.extrasLength + this.valueLength;
                        if (header.Length > 24)
                        {
                            this.buffer.JT(header, 24, header.Length - 24);
                        }
                        this.state = 2;
                        // Recurses straight into the body state when the body is empty or already
                        // fully buffered. Otherwise it waits for a later V call.
                        if (this.bodyLength == 0 || this.buffer.XK() >= this.bodyLength)
                        {
                            this.b();
                        }
                        break;
                    }
                case 2:
                    {
                        if (this.buffer.XK() < this.bodyLength)
                        {
                            break;
                        }
                        // The body is laid out as key, then extras, then value. Extras are skipped
                        // and not kept. Zero-length parts reuse the shared empty array E instead
                        // of allocating.
                        byte[] body = this.buffer.XY();
                        int offset = 0;
                        if (this.keyLength == 0)
                        {
                            this.key = paQ.E;
                        }
                        else
                        {
                            this.key = new byte[this.keyLength];
                            RKu.O(body, offset, this.key, 0, this.keyLength);
                            offset += this.keyLength;
                        }
                        offset += this.extrasLength;
                        if (this.valueLength == 0)
                        {
                            this.value = paQ.E;
                        }
                        else
                        {
                            this.value = new byte[this.valueLength];
                            RKu.O(body, offset, this.value, 0, this.valueLength);
                        }
                        this.state = 3;
                        break;
                    }
            }
        }

        /// <summary>
        /// Sends whatever is buffered, typically a frame just built by b(opcode, ...), and then
        /// clears the buffer so it can receive the reply.
        /// </summary>
        internal void e(pVf target)
        {
            byte[] data = this.buffer.XY();
            target.q(data);
            this.buffer.XN();
        }

        /// <summary>
        /// Writes a request frame into the buffer: header fields including the opcode, the key
        /// length and a body length equal to key plus value, then the key and value bytes. For a
        /// 5-byte key and a 10-byte value, the body length written is 15.
        /// </summary>
        internal void b(int opcode, byte[] key, byte[] value)
        {
            int totalBodyLength = key.Length + value.Length;
            this.buffer.Tw(128);
            this.buffer.Tw(opcode);
            this.buffer.TF(key.Length);
            this.buffer.Tw(0);
            this.buffer.Tw(0);
            this.buffer.TF(0);
            this.buffer.TK(totalBodyLength);
            this.buffer.TK(1);
            this.buffer.TY(0L);
            this.buffer.TZ(key);
            this.buffer.TZ(value);
        }

        /// <summary>
        /// Each helper below builds one fixed request with its opcode and payload and sends it at
        /// once. Afterwards the caller must feed the reply through V and check W, d and h.
        /// </summary>
        internal void y(pVf target)
        {
            this.b(31, paQ.ClientName, paQ.HelloFeatures);
            this.e(target);
        }

        internal void n(pVf target)
        {
            this.b(32, paQ.E, paQ.E);
            this.e(target);
        }

        internal void a(pVf target, byte[] mechanism, byte[] payload)
        {
            this.b(33, mechanism, payload);
            this.e(target);
        }

        internal void x(pVf target, byte[] mechanism, byte[] payload)
        {
            this.b(33, mechanism, payload);
            this.e(target);
        }

        internal void t(pVf target)
        {
            this.b(181, paQ.E, paQ.E);
            this.e(target);
        }

        internal void r(pVf target)
        {
            this.b(7, paQ.E, paQ.E);
            this.e(target);
        }

        private pVh buffer;

        private int state;

        private int bodyLength;

        private int keyLength;

        private int valueLength;

        private int extrasLength;

        private int status;

        private byte[] key;

        private byte[] value;

        /// <summary>
        /// Shared empty array for absent keys and values. Callers compare against or reuse it, so
        /// it must stay zero-length.
        /// </summary>
        public static byte[] E = new byte[0];

        private static byte[] ClientName = new byte[]
        {
            83,
            97,
            109,
            112,
            108,
            101,
            32,
            67,
            111,
            117,
            99,
            104,
            98,
            97,
            115,
            101,
            32,
            68,
            97,
            116,
            97,
            32,
            80,
            114,
            111,
            118,
            105,
            100,
            101,
            114
        };

        private static byte[] HelloFeatures = new byte[]
        {
            0,
            12
        };

        public static byte[] p = new byte[]
        {
            80,
            76,
            65,
            73,
            78
        };

        public static byte[] X = new byte[]
        {
            83,
            67,
            82,
            65,
            77,
            45,
            83,
            72,
            65,
            49
        };
    }
}
namespace ck200r
{
    /// <summary>
    /// Metadata wrapper that exposes tables or views depending on the service. With "n1ql", only
    /// requests that include the TABLE type get results. Otherwise, only requests that include VIEW
    /// get results. In both cases the entries are relabelled with that single type.
    /// </summary>
    internal class paE : Iu
    {
        static paE()
        {
            paE.NoTables = new hnX[0];
            string[] array = new string[1];
            array[0] = "TABLE";
            paE.TableTypes = array;
            array = new string[1];
            array[0] = "VIEW";
            paE.ViewTypes = array;
        }

        public paE(MQ connection, DX inner) : base(connection, inner)
        {
            string service = connection.JB("CouchbaseService");
            // Read once at construction, so a later change to CouchbaseService does not affect
            // this instance.
            this.isN1ql = Vb.UN(service, "n1ql");
        }

        private bool ContainsView(string[] types)
        {
            foreach (string type in types)
            {
                if (Vb.UN(type, "VIEW"))
                {
                    return true;
                }
            }
            return false;
        }

        private bool ContainsTable(string[] types)
        {
            foreach (string type in types)
            {
                if (Vb.UN(type, "TABLE"))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Rebuilds the entry through hnX.q with every other field copied and only the type
        /// replaced. An entry whose type already matches is returned as the same object.
        /// </summary>
        private hnX WithTableType(hnX table, string tableType)
        {
            hnX result;
            if (!Vb.UN(table.h(), tableType))
            {
                result = hnX.q(table, table.f(), table.g(), table.r(), tableType, table.x(), table.V(), table.i());
            }
            else
            {
                result = table;
            }
            return result;
        }

        /// <summary>
        /// Asks the inner provider for views and then for tables and merges the two lists.
        /// Duplicates are detected by r() compared case-insensitively. Views are listed first, so
        /// when a name appears in both lists the view entry is the one kept.
        /// </summary>
        private hnX[] ListTablesAs(string catalog, string schema, string tableName, string tableType)
        {
            hnX[] views = base.S(catalog, schema, tableName, paE.ViewTypes);
            hnX[] tables = base.S(catalog, schema, tableName, paE.TableTypes);
            RRC<string, hnX> seen = new RRC<string, hnX>();
            hab<hnX> result = new hab<hnX>();
            foreach (hnX view in views)
            {
                string key = view.r().ToLower();
                if (!seen.ContainsKey(key))
                {
                    seen.L(key, view);
                    result.Add(this.WithTableType(view, tableType));
                }
            }
            foreach (hnX table in tables)
            {
                string key = table.r().ToLower();
                if (!seen.ContainsKey(key))
                {
                    seen.L(key, table);
                    result.Add(this.WithTableType(table, tableType));
                }
            }
            return result.V();
        }

        public override hnX[] S(string catalog, string schema, string tableName, string[] types)
        {
            hnX[] result;
            if (this.isN1ql && !this.ContainsTable(types))
            {
                result = paE.NoTables;
            }
            else if (!this.isN1ql && !this.ContainsView(types))
            {
                result = paE.NoTables;
            }
            else if (this.isN1ql)
            {
                result = this.ListTablesAs(catalog, schema, tableName, "TABLE");
            }
            else
            {
                result = this.ListTablesAs(catalog, schema, tableName, "VIEW");
            }
            return result;
        }

        /// <summary>
        /// Shared empty result returned when the requested types exclude the type this service
        /// exposes.
        /// </summary>
        private static hnX[] NoTables;

        private static string[] TableTypes;

        private static string[] ViewTypes;

        private bool isN1ql;
    }
}
namespace ck200r
{
    internal class paL
    {
        /// <summary>
        /// Builds the provider chain from the inside out: haV, then pab, then hap, then Rpu only
        /// when mode is hJD.B, then bC, with paE outermost. Each wrapper receives the previous one,
        /// so paE sees the combined results of the whole chain.
        /// </summary>
        public static DX c(MQ connection, hJD mode)
        {
            DX provider = new haV(connection, null);
            provider = new pab(connection, provider);
            provider = new hap(connection, provider);
            if (mode == hJD.B)
            {
                provider = new Rpu(connection, provider);
            }
            provider = new bC(connection, provider);
            provider = new paE(connection, provider);
            return provider;
        }

        /// <summary>
        /// Registers one uC for every name in paf.W, built from that entry's l, P, b and Q fields.
        /// </summary>
        private static void RegisterDataTypes()
        {
            foreach (string name in paf.W.e())
            {
                paa type = paf.W.e(name);
                bM.L(new uC(type.l, type.P, type.b, type.Q));
            }
        }

        /// <summary>
        /// Runs once per process. It fills the dialect capabilities in C, registers the DOCUMENT
        /// type and then the catalog types, and maps operation names to their implementing types in
        /// L. T is left null.
        /// </summary>
        static paL()
        {
            paL.L = new RRC<string, Type>();
            paL.T = null;
            paL.C = new hJO();
            paL.C.e(hJt.Dialect, hVy.bvw);
            paL.C.e(hJt.SupportsJoins, true);
            paL.C.e(hJt.SupportsOffset, true);
            paL.C.e(hJt.ParenthesesMode, "WithPrecedence");
            paL.C.e(hJt.AggregateFunctions, new string[]
            {
                "AVG",
                "COUNT",
                "COUNT_DISTINCT",
                "DISTINCT",
                "MAX",
                "MIN",
                "SUM",
                "CAST"
            });
            paL.C.e(hJt.IsNullFunction, "IFNULL");
            paL.C.e(hJt.SupportsGroupBy, true);
            paL.C.e(hJt.SupportsOrderBy, true);
            paL.C.e(hJt.SupportsSubqueries, true);
            paL.C.e(hJt.FunctionFormatter, typeof(pps));
            paL.C.e(hJt.SupportsLimit, true);
            paL.C.e(hJt.IdentifierQuoteSuffix, "`");
            paL.C.e(hJt.IdentifierQuotePrefix, "`");
            paL.C.e(hJt.SupportsDistinct, true);
            paL.C.e(hJt.RequiredProperties, new string[]
            {
                "Server",
                "User"
            });
            paL.C.e(hJt.MetadataProvider, typeof(pay));
            bM.L(new uC("DOCUMENT", 16, 1, 1));
            paL.RegisterDataTypes();
            paL.L.L("MELMETRO.COUCHBASEADOOPS.TESTCONNECTION", typeof(paJ));
            paL.L.L("MELMETRO.COUCHBASEADOOPS.EXECUTEREQUEST", typeof(paR));
            paL.L.L("MELMETRO.COUCHBASEADOOPS.LISTTABLES", typeof(paX));
            paL.L.L("MELMETRO.COUCHBASEADOOPS.LISTCOLUMNS", typeof(paV));
            paL.L.L("MELMETRO.COUCHBASEADOOPS.CREATESCHEMA", typeof(ppb));
            paL.L.L("MELMETRO.COUCHBASEADOOPS.EXECUTEOPERATION", typeof(paC));
            paL.L.L("MELMETRO.COUCHBASEADOOPS.CREATETABLE", typeof(ppE));
            paL.L.L("MELMETRO.COUCHBASEADOOPS.DROPTABLE", typeof(ppz));
        }

        public static RRC<string, Type> L;

        public static RRC<string, Type> T;

        public static hJO C;
    }
}
namespace ck200r
{
    /// <summary>
    /// Shared base for HTTP operations. L must be called before f or W, because both read
    /// connection properties from X. dhw carries an exception recorded while a request runs, and it
    /// is rethrown after the request completes.
    /// </summary>
    internal class pfC
    {
        protected internal void L(ROO context)
        {
            this.X = context;
            this.J = Vb.UM(context.EJ("TestMode"), false);
        }

        /// <summary>
        /// Sends a form-encoded request to the management port, which defaults to 18091 with SSL or
        /// 8091 without when WebConsolePort is unset. names and values are parallel lists read by
        /// index, so both must have the same length whenever names is non-null.
        /// </summary>
        protected internal void f(string method, string path, hab<string> names, hab<string> values, pff response)
        {
            bool useSsl = Vb.UM(this.X.EJ("UseSSL"), false);
            bool isGet = Vb.UN(method, "get");
            int port = Vb.UH(this.X.EJ("WebConsolePort"), -1);
            if (port == -1)
            {
                port = (useSsl ? 18091 : 8091);
            }
            RJI body = new RJI();
            if (names != null)
            {
                int index = 0;
                while (index < names.QX())
                {
                    if (body.f() > 0)
                    {
                        body.DA("&");
                    }
                    body.DA(names.SN(index));
                    body.DA("=");
                    body.DA(Vb.pY(values.SN(index)));
                    index++;
                }
            }
            string url = string.Concat(new object[]
            {
                useSsl ? "https" : "http",
                "://",
                this.X.EJ("server"),
                ":",
                port,
                path
            });
            RL request = new RL(this.X.Dw());
            if (!isGet)
            {
                request.xu("application/x-www-form-urlencoded");
            }
            request.Ba(url);
            request.TL(false);
            string user = this.X.EJ("user");
            string credentialsFile = this.X.EJ("CredentialsFile");
            // Credentials come from the file only when no user is configured and CredentialsFile
            // is set. The loaded o and F are applied only when both are non-empty.
            if (Vb.hA(user) && !Vb.hA(credentialsFile))
            {
                string content = Vb.k(credentialsFile);
                pfR credentials = new pfR();
                pQ loader = new pQ(this.X);
                loader.M(credentials);
                loader.e(true);
                loader.i("/");
                loader.u(content);
                loader.M();
                this.X.DH().EF("*");
                if (!Vb.hA(credentials.o) && !Vb.hA(credentials.F))
                {
                    request.BY(credentials.o);
                    request.TK(credentials.F);
                }
            }
            // Below verbosity 3, the request is limited to LowVerbosityLimit, which is 2048.
            int verbosity = Vb.UH(this.X.EJ("verbosity"), 0);
            if (verbosity < 3)
            {
                request.BV(pfC.LowVerbosityLimit);
            }
            RO client = new RO(request);
            client.m(response);
            // In test mode the whole body is lowercased, parameter names and values alike.
            if (this.J)
            {
                client.P(body.ToString().ToLower());
            }
            else
            {
                client.P(body.ToString());
            }
            // Cleared before the call so that only an error recorded during this request is
            // rethrown.
            this.dhw = null;
            try
            {
                if (isGet)
                {
                    client.L();
                }
                else if (Vb.UN(method, "post"))
                {
                    client.V();
                }
                else if (Vb.UN(method, "put"))
                {
                    client.r();
                }
                else if (Vb.UN(method, "delete"))
                {
                    client.h();
                }
            }
            finally
            {
                response.h();
                client.k();
                if (this.dhw != null)
                {
                    if (this.dhw is fD)
                    {
                        throw (fD)this.dhw;
                    }
                    throw new fD("Couchbase", "Error when contacting server: " + Vb.FG(this.dhw), this.dhw);
                }
            }
        }

        /// <summary>
        /// POSTs a statement to the query or analytics service chosen by CouchbaseService. The port
        /// property overrides the default of 8093 or 8095, or 18093 or 18095 with SSL. The results
        /// are streamed to handler.
        /// </summary>
        protected internal void W(string statement, Rw handler)
        {
            bool useSsl = Vb.UM(this.X.EJ("UseSSL"), false);
            string service = this.X.EJ("CouchbaseService");
            string port = null;
            string defaultPort = null;
            string servicePath = null;
            bool supportsPretty = Vb.UM(this.X.EJ("ServerSupportsPretty"), true);
            if (Vb.UN(service, "n1ql"))
            {
                port = this.X.EJ("N1QLPort");
                defaultPort = (useSsl ? "18093" : "8093");
                servicePath = "/query/service";
            }
            else if (Vb.UN(service, "analytics"))
            {
                port = this.X.EJ("AnalyticsPort");
                defaultPort = (useSsl ? "18095" : "8095");
                servicePath = "/analytics/service";
            }
            if (Vb.hA(port))
            {
                port = defaultPort;
            }
            // For statement "SELECT 1" with no credentials file and no timeout, the body is
            // pretty=false&signature=false&metrics=false&statement= followed by the encoded
            // statement. ServerSupportsPretty=false drops the first pair.
            RJI body = new RJI();
            if (supportsPretty)
            {
                body.DA("pretty=false&");
            }
            body.DA("signature=false&metrics=false&");
            string credentialsFile = this.X.EJ("CredentialsFile");
            // The credentials file's content is sent encoded as the creds field.
            if (!Vb.hA(credentialsFile))
            {
                string credentials = Vb.pY(Vb.k(credentialsFile));
                body.DA("creds=").DA(credentials).DA("&");
            }
            string timeout = this.X.EJ("QueryExecutionTimeout");
            // A timeout value of -1 means no timeout field is sent.
            if (!Vb.hA(timeout) && !timeout.Equals("-1"))
            {
                body.DA("timeout=").DA(Vb.pY(timeout)).DA("&");
            }
            body.DA("statement=").DA(Vb.pY(statement));
            string url = string.Concat(new string[]
            {
                useSsl ? "https" : "http",
                "://",
                this.X.EJ("server"),
                ":",
                port,
                servicePath
            });
            RL request = new RL(this.X.Dw());
            request.xu("application/x-www-form-urlencoded");
            request.Ba(url);
            int verbosity = Vb.UH(this.X.EJ("verbosity"), 0);
            if (verbosity < 3)
            {
                request.BV(pfC.LowVerbosityLimit);
            }
            request.TL(false);
            RO client = new RO(request);
            client.j(handler);
            if (this.J)
            {
                client.P(body.ToString().ToLower());
            }
            else
            {
                client.P(body.ToString());
            }
            this.dhw = null;
            try
            {
                client.V();
            }
            finally
            {
                client.k();
                if (this.dhw != null)
                {
                    if (this.dhw is fD)
                    {
                        throw (fD)this.dhw;
                    }
                    throw new fD("Couchbase", "Error when contacting server: " + Vb.FG(this.dhw), this.dhw);
                }
            }
        }

        /// <summary>
        /// Throws when the named connection property is empty. For example, u("CreateScope",
        /// "bucket") reports "CreateScope requires a bucket".
        /// </summary>
        protected internal void u(string operation, string property)
        {
            if (Vb.hA(this.X.EJ(property)))
            {
                throw new fD("Couchbase", operation + " requires a " + property);
            }
        }

        /// <summary>
        /// Encodes with Vb.pY, the same encoding f and W apply to form values.
        /// </summary>
        public static string n(string value)
        {
            return Vb.pY(value);
        }

        /// <summary>
        /// Returns the Vb.hz result. If hz throws an fD, the input is returned unchanged.
        /// </summary>
        public static string h(string value)
        {
            string result;
            try
            {
                result = Vb.hz(value);
            }
            catch (fD)
            {
                result = value;
            }
            return result;
        }

        /// <summary>
        /// Removes the last element. An empty list is left unchanged.
        /// </summary>
        public static void e<D>(hab<D> list)
        {
            if (list.QX() != 0)
            {
                list.RemoveAt(list.QX() - 1);
            }
        }

        /// <summary>
        /// Joins items with separator. A separator is added only after the result already has text,
        /// so a leading item that renders as empty gets no separator after it.
        /// </summary>
        public static string r(hab<object> items, string separator)
        {
            RJI result = new RJI();
            using (RJh<object> enumerator = items.b())
            {
                while (enumerator.MoveNext())
                {
                    object current = enumerator.Current;
                    if (result.f() > 0)
                    {
                        result.DA(separator);
                    }
                    result.DA(current);
                }
            }
            return result.ToString();
        }

        /// <summary>
        /// Strips one pair of surrounding double quotes. "\"abc\"" becomes abc, while a value
        /// shorter than two characters, or one not quoted at both ends, is returned unchanged.
        /// </summary>
        public static string k(string value)
        {
            string result;
            if (value.Length < 2)
            {
                result = value;
            }
            else if (value[0] == '"' && value[value.Length - 1] == '"')
            {
                result = RJX.r(value, 1, value.Length - 1);
            }
            else
            {
                result = value;
            }
            return result;
        }

        /// <summary>
        /// Shortens names longer than maxLength by keeping a prefix and appending "_" plus the
        /// original length. A 30-character name with maxLength 20 gets the suffix "_30", keeping 17
        /// characters and giving 20 in total. A maxLength of zero or less disables shortening.
        /// </summary>
        public static string x(string name, int maxLength)
        {
            string result;
            if (maxLength <= 0)
            {
                result = name;
            }
            else if (name.Length <= maxLength)
            {
                result = name;
            }
            else
            {
                string suffix = "_" + name.Length;
                result = RJX.r(name, 0, maxLength - suffix.Length) + suffix;
            }
            return result;
        }

        protected internal ROO X;

        protected internal bool J;

        protected internal Exception dhw;

        public static readonly string A = "other:FlavorExpr";

        public static readonly string c = "other:FlavorValue";

        public static readonly string P = "other:Field";

        public static readonly string w = "other:PathSpec";

        public static readonly string V = "@ischildtable";

        public static readonly string m = "other:ChildPath";

        public static readonly string j = "other:IsArray";

        private static readonly int LowVerbosityLimit = 2048;
    }
}
namespace ck200r
{
    /// <summary>
    /// Credential holder filled by the loader in pfC.f. BC replaces both values from the "user" and
    /// "pass" entries of context.DH() when either one is empty.
    /// </summary>
    internal sealed class pfR : pD
    {
        public void BC(ROO context)
        {
            if (Vb.hA(this.o) || Vb.hA(this.F))
            {
                this.o = context.DH().ET("user");
                this.F = context.DH().ET("pass");
            }
        }

        public string o;

        public string F;
    }
}
namespace ck200r
{
    /// <summary>
    /// JSON parser that records, for each column, the bracket nesting it was found under, and the
    /// child paths below the root ams.q(). When skipChildPaths is set, values at recorded child
    /// paths are not emitted. A server error message is raised as an fD.
    /// </summary>
    internal class pfV : pE
    {
        internal pfV(ROO context, string separator, bool skipChildPaths) : base(context)
        {
            this.errorState = 0;
            this.separator = separator;
            this.nesting = "";
            this.nestingByColumn = new RRC<string, string>();
            this.childPaths = new RRC<string, paz>();
            this.skipChildPaths = skipChildPaths;
        }

        public string O(string column)
        {
            string result;
            if (this.nestingByColumn.ContainsKey(column))
            {
                result = this.nestingByColumn.e(column);
            }
            else
            {
                result = "";
            }
            return result;
        }

        public RRC<string, paz> g()
        {
            return this.childPaths;
        }

        /// <summary>
        /// errorState moves to 1 when the "errors" token appears while amu.f() is 12, and to 2 when
        /// "msg" follows. From then on, the next value handled by Bo or N throws.
        /// </summary>
        public override void K(string token)
        {
            pg parser = this;
            if (parser.p == null)
            {
                base.K(token);
                int state = this.amu.f();
                if (state == 12 && token.Equals("errors"))
                {
                    this.errorState = 1;
                }
                else if (this.errorState == 1 && token.Equals("msg"))
                {
                    this.errorState = 2;
                }
                // Only containers opened below the root path are tracked. Each '{' or '[' is
                // appended to nesting, so an object inside an array shows "[{" at the end.
                if (this.ams.e())
                {
                    if (this.amu.f() > this.ams.q().Length)
                    {
                        if (token.Equals("{") || token.Equals("["))
                        {
                            this.nesting += token;
                            string path = this.amu.ToString();
                            bool known = this.childPaths.ContainsKey(path);
                            bool isArray = known && this.childPaths.e(path).j;
                            // A newly seen array path is recorded with its own nesting and flagged
                            // as an array. The child path is the part after the root prefix with
                            // '/' replaced by separator. With root "/results" and separator ".",
                            // the path "/results/a/b" gives "a.b".
                            if (!known && token.Equals("["))
                            {
                                int start = this.ams.q().Length + 1;
                                string childPath = RJX.t(path, start).Replace("/", this.separator);
                                this.childPaths.L(path, new paz(childPath, this.nesting, true));
                            }
                            else if ((!known || isArray) && this.nesting.EndsWith("[{"))
                            {
                                int start = this.ams.q().Length + 1;
                                string childPath = RJX.t(path, start).Replace("/", this.separator);
                                string currentNesting = this.nesting;
                                this.childPaths.L(path, new paz(childPath, RJX.r(currentNesting, 0, this.nesting.Length - 2), false));
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Closing brackets below the root pop one character from nesting before the base parser
        /// handles the token, keeping nesting in step with the matching open token.
        /// </summary>
        public override void p(string token)
        {
            pg parser = this;
            if (parser.p == null)
            {
                bool belowRoot = this.amu.f() > this.ams.q().Length;
                if (this.ams.e() && belowRoot)
                {
                    if (token.Equals("]") || token.Equals("}"))
                    {
                        string currentNesting = this.nesting;
                        this.nesting = RJX.r(currentNesting, 0, this.nesting.Length - 1);
                    }
                }
                base.p(token);
            }
        }

        /// <summary>
        /// Checks for a pending server error before anything else, so the message held in amt is
        /// reported instead of being stored as data.
        /// </summary>
        protected internal override void Bo(string token)
        {
            if (this.errorState == 2)
            {
                throw new fD("Couchbase", "Received error from server: " + this.amt.ToString());
            }
            if (!(this.skipChildPaths && this.childPaths.ContainsKey(this.amu.ToString())))
            {
                base.Bo(token);
                if (this.ams.e() && this.C.e())
                {
                    this.nestingByColumn.L(this.ams.L(this.amu.ToString()), this.nesting);
                }
            }
        }

        /// <summary>
        /// Same rules as Bo for scalar values: raise a pending error, skip recorded child paths
        /// when requested, and otherwise store the value and its nesting under the column name from
        /// ams.L(path).
        /// </summary>
        protected internal override void N(string path, string value)
        {
            if (this.errorState == 2)
            {
                throw new fD("Couchbase", "Received error from server: " + value);
            }
            if (!(this.skipChildPaths && this.childPaths.ContainsKey(path)))
            {
                base.N(path, value);
                this.nestingByColumn.L(this.ams.L(path), this.nesting);
            }
        }

        private int errorState;

        private string nesting;

        private RRC<string, string> nestingByColumn;

        private RRC<string, paz> childPaths;

        private string separator;

        private bool skipChildPaths;
    }
}
namespace ck200r
{
    /// <summary>
    /// Creates a bucket with one POST to the management API. Required parameters are checked in
    /// order, and the first empty one aborts before any request is sent. Optional ones are sent
    /// only when set.
    /// </summary>
    internal class pfD : pfC, nf
    {
        public string IY()
        {
            return "";
        }

        public void IB(ROO context)
        {
            this.L(context);
            pff response = new pff(context);
            hab<string> names = new hab<string>();
            hab<string> values = new hab<string>();
            foreach (string name in pfD.RequiredParameters)
            {
                this.u("CreateBucket", name);
                names.Add(name);
                values.Add(context.EJ(name));
            }
            string authType = context.EJ("authType");
            // An authType of exactly "sasl" sends saslPassword when one is given. Any other value
            // sends the bucketProxyPort property under the form name "proxyPort" instead.
            if (authType.Equals("sasl"))
            {
                string saslPassword = context.EJ("saslPassword");
                if (!Vb.hA(saslPassword))
                {
                    names.Add("saslPassword");
                    values.Add(saslPassword);
                }
            }
            else
            {
                string proxyPort = context.EJ("bucketProxyPort");
                if (!Vb.hA(proxyPort))
                {
                    names.Add("proxyPort");
                    values.Add(proxyPort);
                }
            }
            foreach (string name in pfD.OptionalParameters)
            {
                string value = context.EJ(name);
                if (!Vb.hA(value))
                {
                    names.Add(name);
                    values.Add(value);
                }
            }
            // Reports success only when f returns, because f throws on any recorded error.
            this.f("POST", "/pools/default/buckets", names, values, response);
            context.GX("success", "true");
            context.DT();
        }

        static pfD()
        {
            pfD.RequiredParameters = new string[]
            {
                "name",
                "authType",
                "bucketType",
                "ramQuotaMB"
            };
            pfD.OptionalParameters = new string[]
            {
                "evictionPolicy",
                "flushEnabled",
                "parallelDBAndViewCompaction",
                "replicaIndex",
                "replicaNumber",
                "threadsNumber",
                "compressionMode",
                "conflictResolutionType"
            };
        }

        private static string[] RequiredParameters;

        private static string[] OptionalParameters;
    }
}
namespace ck200r
{
    /// <summary>
    /// Creates a collection by POSTing its name to the collections path of the given bucket and
    /// scope. All three properties must be set. Bucket and scope are encoded before being placed in
    /// the path.
    /// </summary>
    internal class pfX : pfC, nf
    {
        public string IY()
        {
            return "";
        }

        public void IB(ROO context)
        {
            this.L(context);
            this.u("CreateCollection", "bucket");
            this.u("CreateCollection", "scope");
            this.u("CreateCollection", "name");
            pff response = new pff(context);
            string bucket = context.EJ("bucket");
            string scope = context.EJ("scope");
            string name = context.EJ("name");
            string path = "/pools/default/buckets/" + Vb.pY(bucket) + "/collections/" + Vb.pY(scope);
            hab<string> names = new hab<string>();
            names.Add("name");
            hab<string> values = new hab<string>();
            values.Add(name);
            this.f("POST", path, names, values, response);
            context.GX("success", "true");
            context.DT();
        }
    }
}
namespace ck200r
{
    /// <summary>
    /// Creates a scope by POSTing its name to the bucket's collections path. The trailing slash is
    /// part of the path sent, and the bucket name is encoded first.
    /// </summary>
    internal class pfM : pfC, nf
    {
        public string IY()
        {
            return "";
        }

        public void IB(ROO context)
        {
            this.L(context);
            this.u("CreateScope", "bucket");
            this.u("CreateScope", "name");
            pff response = new pff(context);
            string bucket = context.EJ("bucket");
            string name = context.EJ("name");
            string path = "/pools/default/buckets/" + Vb.pY(bucket) + "/collections/";
            hab<string> names = new hab<string>();
            names.Add("name");
            hab<string> values = new hab<string>();
            values.Add(name);
            this.f("POST", path, names, values, response);
            context.GX("success", "true");
            context.DT();
        }
    }
}
