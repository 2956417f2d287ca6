/*
 * Runs parts of a "mirorel:" script engine. KeywordParser turns each "mirorel:" node into a
 * keyword object and stores it on the node. The last, map and match keywords act on a context when
 * DC is called, and run their child keywords in order. ScriptOperation, IncludedScript and
 * InlineInclude run another script with merged inputs, pass its rows on to the calling consumer
 * and, when the script's cache is active, keep copies of the rows for it. JsonpWriter writes the
 * rows it receives as a JSONP payload and needs DF first, Un once per row and DY last;
 * ScriptLogger formats errors into entries for a log sink.
 */
using System;
using System.Text.RegularExpressions;


namespace rpo150X {
    /// <summary>
    /// Writes its output through m.Tb. DF writes "callback({"data":[", each Un adds one row as a
    /// JSON array of quoted, escaped strings, and DY closes the data and adds "columnnames" and
    /// "columntypes". Um instead wraps the base class's error output in the callback call.
    /// </summary>
    internal sealed class JsonpWriter : CaX, Cqa, CqS {
        public Col Input = null;
        /// <summary>
        /// Found in DF, either from the script on bte.d or by the input's "_opname" attribute, and
        /// read only by LoadColumns.
        /// </summary>
        private Caq operation = null;
        /// <summary>
        /// Set when an operation field is "*"; after that each Un adds the row's unseen attribute
        /// names to columns.
        /// </summary>
        private bool allColumns = false;
        /// <summary>
        /// Ordered column names. The order fixes the order of values in every row array and in both
        /// trailing arrays.
        /// </summary>
        private CHM columns = new CHM();
        private CHW columnTypes = new CHW();
        /// <summary>
        /// Keeps the first row from getting a leading comma, so the rows come out as "[...],[...]".
        /// </summary>
        private bool firstRow = true;
        /// <summary>
        /// Writes one value per known column, looked up by name and escaped with k. Example: with
        /// columns [id, name] and a row id=1, name=x, the first call writes ["1","x"] and later
        /// calls write ,["1","x"].
        /// </summary>
        public override void Un(Caa context, Col row) {
            CHM rowColumns;
            int i;
            if (!firstRow) {
                m.Tb(",");
            }

            m.Tb("[");

            // Columns found late are appended, so rows written earlier have shorter arrays than
            // rows written after the discovery.
            if (allColumns) {
                rowColumns = row.UC(null, false);
                for (i = 0; i < rowColumns.N(); i++) {
                    if (!columns.Contains(rowColumns.d(i))) columns.Add(rowColumns.d(i));
                }
            }

            for (i = 0; i < columns.N(); i++) {
                if (i > 0) {
                    m.Tb(",");
                }

                m.Tb("\"");
                m.Tb(k(row.f((string)columns.d(i))));
                m.Tb("\"");
            }

            m.Tb("]");

            firstRow = false;

            V(context);

        }
        /// <summary>
        /// Sets Input, operation and the column list before writing the payload header, because Un
        /// and DY depend on all three.
        /// </summary>
        public override void DF(Caa context) {
            if (Input == null) {
                Input = context.h();
            }

            // When bte.d holds entries, the operation comes from the Coq returned by its k().
            // Otherwise the input's "_opname" value is looked up in bte.a.
            if (context.bte.d.u() > 0) {
                Coq script = (Coq)context.bte.d.k();
                if (script != null) {
                    operation = script.c();
                }
            }
            else {
                string opName = Input.Uo("_opname", false);
                if (opName != null) {
                    operation = (Caq)context.bte.a.a((Object)opName);
                }
            }

            // Must follow the operation lookup, because LoadColumns does nothing while operation
            // is null.
            LoadColumns();

            m.Tb(CallbackName(context.bte.b));
            m.Tb("({\"data\":[");
        }
        /// <summary>
        /// A column with no recorded type is reported as "string". Example: columns [id, name] with
        /// columnTypes {id: "int"} give "columntypes":["int","string"].
        /// </summary>
        public override void DY(Caa context) {
            m.Tb("],");
            m.Tb("\"columnnames\":[");
            int i;
            for (i = 0; i < columns.N(); i++) {
                if (i > 0) {
                    m.Tb(",");
                }

                m.Tb("\"");
                m.Tb(k(columns.d(i).ToString()));
                m.Tb("\"");
            }
            m.Tb("],\"columntypes\":[");

            for (i = 0; i < columns.N(); i++) {
                if (i > 0) {
                    m.Tb(",");
                }

                string typeName = "string";
                string column = (string)columns.d(i);
                if (columnTypes.ContainsKey(column)) {
                    typeName = (string)columnTypes.a(column);
                }

                m.Tb("\"");
                m.Tb(k(typeName));
                m.Tb("\"");
            }
            m.Tb("]})");
            V(context);
        }
        /// <summary>
        /// Error path: the base output goes between "callbackName(" and ")" so the caller still
        /// receives one callback call.
        /// </summary>
        public override void Um(Caa context, CoT error) {

            m.Tb(CallbackName(context.bte.b));
            m.Tb("(");

            base.Um(context, error);

            m.Tb(")");
            V(context);

        }


        /// <summary>
        /// Removes every character that is not a word character, '$' or '.'. For example "cb(1);x"
        /// becomes "cb1x". A null name is returned as null.
        /// </summary>
        private static string CallbackName(string name) {
            if (name == null) {
                return null;
            }
            return Regex.Replace(name, @"[^\w$.]", "");
        }

        /// <summary>
        /// Takes the fields from operation.v when it is non-empty, otherwise from operation.w,
        /// otherwise from an empty list. Names are lower-cased, and a field's type is kept only
        /// when its s value is non-empty.
        /// </summary>
        private void LoadColumns() {
            if (operation != null) {
                CHM fields = new CHM();
                if (operation.v != null && operation.v.N() > 0) {
                    fields = operation.v;
                } else if (operation.w != null) {
                    fields = operation.w;
                }
                for (int i = 0; i < fields.N(); i++) {
                    Cek field = (Cek)fields.d(i);
                    string name = field.F.ToLower();
                    if (name.Equals("*")) {
                        // indicates Select * from, we need to return all columns
                        allColumns = true;
                    } else {
                        columns.Add(name);
                        if (field.s != null && field.s.Length > 0) {
                            columnTypes.a(name, field.s);
                        }
                    }
                }

                // If the first entry of Input.Dj() has "prov:*@type" attributes, they replace the
                // column list completely. A type already taken from the operation fields is kept,
                // because only missing keys are added.
                if (Input.Dj().N() > 0) {
                    Col schema = (Col)Input.Dj().M(0);
                    CHM typeAttributes = schema.V("prov:*@type");
                    if (typeAttributes.N() > 0) {
                        columns.Clear();
                        for (int i = 0; i < typeAttributes.N(); i++) {
                            string attribute = (string)typeAttributes.M(i);
                            // Drops the first five characters and uses length minus five as the
                            // other bound; these are the lengths of "prov:" and "@type".
                            string column = CMo.g(attribute, 5, attribute.Length - 5);
                            columns.Add(column);
                            if (!columnTypes.ContainsKey(column)) {
                                columnTypes.a(column, schema.f(attribute));
                            }
                        }
                    }
                }
            }
        }
    }
    /// <summary>
    /// Maps a "mirorel:" element to its keyword object and caches the result on the node, so
    /// parsing the same node again returns null without building anything new.
    /// </summary>
    internal sealed class KeywordParser {
        public static Cql Parse(CyH node) {
            Cql result = null;
            String keyword = node.e();

            if (node.b == null) {
                // A name without the "mirorel:" prefix throws with the full name Q(). A prefixed
                // name that no branch knows throws with the bare keyword e().
                if (node.Q().StartsWith("mirorel:")) {
                    // Several spellings map to one class: select/switch, equal/equals,
                    // exist/exists/notnull, notexist/notexists/null, notequal/notequals and
                    // validate/assert.
                    if (CMo.N(keyword, "info")) {
                        result = new CaS(node);
                    } else if (CMo.N(keyword, "set")) {
                        result = new Cvr(node);
                    } else if (CMo.N(keyword, "setc")) {
                        result = new CvW(node);
                    } else if (CMo.N(keyword, "setm")) {
                        result = new Cvl(node);
                    } else if (CMo.N(keyword, "call")) {
                        result = new CoC(node);
                    } else if (CMo.N(keyword, "check")) {
                        result = new CSg(node);
                    } else if (CMo.N(keyword, "enum")) {
                        result = new CSv(node);
                    } else if (CMo.N(keyword, "first")) {
                        result = new CSd(node);
                    } else if (CMo.N(keyword, "last")) {
                        result = new LastKeyword(node);
                    } else if (CMo.N(keyword, "unset")) {
                        result = new CvJ(node);
                    } else if (CMo.N(keyword, "restrict")) {
                        result = new CvT(node);
                    } else if (CMo.N(keyword, "include")) {
                        result = new Cae(node);
                    } else if (CMo.N(keyword, "includec")) {
                        result = new CaC(node);
                    } else if (CMo.N(keyword, "map")) {
                        result = new MapKeyword(node);
                    } else if (CMo.N(keyword, "cache")) {
                        result = new Cqf(node);
                    } else if (CMo.N(keyword, "select") || CMo.N(keyword, "switch")) {
                        result = new Cvd(node);
                    } else if (CMo.N(keyword, "case")) {
                        result = new CvX(node);
                    } else if (CMo.N(keyword, "render")) {
                        result = new CvH(node);
                    } else if (CMo.N(keyword, "else")) {
                        result = new CSq(node);
                    } else if (CMo.N(keyword, "equal") || CMo.N(keyword, "equals")) {
                        result = new CSn(node);
                    } else if (CMo.N(keyword, "exist") || CMo.N(keyword, "exists") || CMo.N(keyword, "notnull")) {
                        result = new CSb(node);
                    } else if (CMo.N(keyword, "notexist") || CMo.N(keyword, "notexists") || CMo.N(keyword, "null")) {
                        result = new CSz(node);
                    } else if (CMo.N(keyword, "notequal") || CMo.N(keyword, "notequals")) {
                        result = new CSf(node);
                    } else if (CMo.N(keyword, "if")) {
                        result = new CSJ(node);
                    } else if (CMo.N(keyword, "throw")) {
                        result = new Cvu(node);
                    } else if (CMo.N(keyword, "finally")) {
                        result = new CSi(node);
                    } else if (CMo.N(keyword, "pipe")) {
                        result = new Cvq(node);
                    } else if (CMo.N(keyword, "try")) {
                        result = new Cvp(node);
                    } else if (CMo.N(keyword, "print")) {
                        result = new CvS(node);
                    } else if (CMo.N(keyword, "catch")) {
                        result = new Coe(node);
                    } else if (CMo.N(keyword, "break")) {
                        result = new Cqu(node);
                    } else if (CMo.N(keyword, "push")) {
                        // A push with any attribute whose name starts with "op" in any case, such
                        // as "operation" or "OpName", becomes a CoC with a(true). Otherwise it
                        // becomes a Cvv.
                        bool hasOperation = false;
                        CHi it;
                        for (it = node.clg.g(); it.Do(); ) {
                            Cyv attribute = (Cyv)it.DL();
                            string attributeName = attribute.B();
                            if (attributeName.ToLower().StartsWith("op")) {
                                hasOperation = true;
                                break;
                            }
                        }
                        if (hasOperation) {
                            CoC call = new CoC(node);
                            call.a(true);
                            result = call;
                        }
                        else {
                            result = new Cvv(node);
                        }
                    } else if (CMo.N(keyword, "match")) {
                        result = new MatchKeyword(node);
                    } else if (CMo.N(keyword, "continue")) {
                        result = new CoH(node);
                    } else if (CMo.N(keyword, "default")) {
                        result = new Cvi(node);
                    } else if (CMo.N(keyword, "script")) {
                        result = new Coq(node);
                    } else if (CMo.N(keyword, "connector")) {
                        result = new Coo(node);
                    } else if (CMo.N(keyword, "import")) {
                        result = new Cak(node);
                    } else if (CMo.N(keyword, "validate") || CMo.N(keyword, "assert")) {
                        result = new Cvg(node);
                    } else
                        throw new Coy("mirorel:parse", "Could not recognize the keyword '" + keyword + "'. Please verify the keyword name.", node);
                    // The keyword is stored before the parent is told, because a parent's GU
                    // (MatchKeyword's, for example) reads child.b. The parent is told only if its
                    // own keyword is already built and is a Cok.
                    node.b = result;
                    if (node.a() != null && node.a().b is Cok) {
                        ((Cok)node.a().b).GU(node);
                    }
                } else
                    throw new Coy("mirorel:parse", "Could not recognize the keyword '" + node.Q() + "'. Please verify the keyword name.", node);
            }
            return result;
        }
    }
    /// <summary>
    /// Runs its child keywords in document order when DC is called, and skips children that have no
    /// keyword object.
    /// </summary>
    internal sealed class LastKeyword : Cql {
        private CyH node;
        public LastKeyword(CyH element) {
            node = element;
            // Parses the parent first, so node.a().b is set before the type check. If the parent
            // was already parsed, Parse returns null, but the keyword stored on the parent stays.
            KeywordParser.Parse(node.a());
            if (!(node.a().b is CoC || node.a().b is CSv))
                throw new Coy("mirorel:last", "mirorel:last can only be within mirorel:call or mirorel:enum.", node);

            // A null or empty attribute list both count as no attributes.
            if (!(element.clg == null || element.clg.N() == 0))
                throw new Coy("mirorel:last", "mirorel:last should not have any attributes.", node);
        }
        public void DC(Caa context) {
            context.u();
            context.OX(node.clj);

            // A child with a null b is skipped, not treated as an error.
            CHM children = node.r();
            CHi it;
            for (it = children.g(); it.Do(); ) {
                CyH child = (CyH)it.DL();
                Cql keyword = (Cql)child.b;
                if (keyword != null) {
                    keyword.DC(context);
                }
            }
        }
    }
    /// <summary>
    /// Presents a script as an operation. It can be built from a spec string, which is parsed into
    /// a path and input parameters, or directly from a script node with a fixed operation name.
    /// </summary>
    internal sealed class ScriptOperation : Cqp {
        private string operationName;
        private string scriptPath;
        private lJ scriptNode;
        private string scriptSpec = "";
        private string querySuffix = "";
        private Col inputs = new Col();
        private Caq operation = null;
        /// <summary>
        /// Ceq.O fills inputs from the spec and puts the path in parts[0]; that path is also used
        /// as the operation name.
        /// </summary>
        public ScriptOperation(string spec) {
            this.scriptSpec = spec;
            String[] parts = new String[1];
            Ceq.O(spec, this.inputs, parts);
            scriptPath = parts[0];
            operationName = scriptPath;

        }
        /// <summary>
        /// Built from a node there is no spec, so Up never re-parses parameters for this instance.
        /// </summary>
        public ScriptOperation(lJ node) {
            scriptNode = node;
            scriptPath = Ceq.t(node);
            operationName = "MIRORELOperation";

        }
        /// <summary>
        /// Loads the script node from scriptPath on first use and builds the Caq once, applying the
        /// node's nm() text when it is non-null. Later calls return the same object.
        /// </summary>
        public Caq DZ(Caa context) {
            if (scriptNode == null) {
                scriptNode = context.h(scriptPath);
            }

            if (operation == null) {
                operation = new Caq(operationName);
                string info = scriptNode.nm();
                if (info != null) {
                    operation.O(info);
                }
            }
            return operation;
        }
        /// <summary>
        /// The suffix is appended to the spec only when Up next re-parses the parameters.
        /// </summary>
        public void Dx(string suffix) {
            querySuffix = suffix;
        }
        /// <summary>
        /// The parameters are re-read with the query suffix on every call, before the context
        /// input is merged in Invoke.
        /// </summary>
        public void Up(Caa context, bool merge) {
            // Starts from an empty Col, so parameters from an earlier call or an old suffix are
            // not carried over.
            inputs = new Col();

            if (scriptNode == null) {
                scriptNode = context.h(scriptPath);
            }
            if (scriptSpec.Length > 0) {
                Ceq.O(scriptSpec + querySuffix, this.inputs, null);
            }

            Invoke(scriptNode, context);
        }
        /// <summary>
        /// If Cav.W returns an index other than -1, the rows from Cav.r(index) are copied into the
        /// invocation one by one through DT, CopyFrom and Dq. Otherwise the node runs itself
        /// through mj.
        /// </summary>
        private void Execute(lJ node, Cov invocation) {
            int index = Cav.W(node);
            if (index != -1) {
                CaT output = new Cay(((Cay)invocation.DG()).c().Ui("*", true));
                Cav.g(output, index);
                CaT[] rows = Cav.r(index);
                for (int i = 0; i < rows.Length; i++) {
                    CaT row = invocation.DT();
                    row.CopyFrom(rows[i]);
                    invocation.Dq();
                }

            }
            else {
                node.mj(invocation);
            }
        }

        /// <summary>
        /// Builds the operation the same lazy way as DZ, because Up can reach this point without DZ
        /// having run.
        /// </summary>
        public void Invoke(lJ node, Caa context) {
            if (operation == null) {
                operation = new Caq(operationName);
                string info = node.nm();
                if (info != null) {
                    operation.O(info);
                }
            }

            // When bte.g is "info" the operation only reports through I, and the script is not
            // run.
            if (context.bte.g != null && context.bte.g.Equals("info"))
                operation.I(context);
            else {
                // Adds the context input to the script parameters before the operation turns them
                // into its input. Unless bsv is set, the parameters are then merged into that
                // input as well.
                inputs.Gp(context.kA());

                Col input = operation.g(inputs, context);
                if (!operation.bsv) {
                    input.Gp(this.inputs); /*merge meta data*/
                }
                Cay inputItem = new Cay(input);

                Cay outputItem = new Cay(context.ks());
                Cay metaItem = new Cay(context.kk());
                Col meta = context.kk();
                string outputName = operation.y();
                // The output item is renamed to the operation's output name unless Ceq.a holds for
                // it.
                if (!Ceq.a(outputName)) {
                    outputItem.e(outputName);
                }
                try {
                    // "_path" is set in meta only while the invocation runs; the finally block
                    // clears it whether or not the run throws.
                    meta.nb("_path", (string)context.n.k());
                    Cov invocation = new Cov(context, inputItem, outputItem, metaItem, context.z());
                    Execute(node, invocation);
                }
                catch (System.Exception ex) {
                    if (ex is Coy) {
                        throw (Coy)ex;
                    }
                    if (ex is Cod) {
                        throw (Cod)ex;
                    }
                    if (ex is CoT) {
                        if (((CoT)ex).a() == null || ((CoT)ex).a().Length == 0) {
                            throw new CoT(Ceq.W(scriptPath),
                                ((CoT)ex).M(),
                                ((CoT)ex).h());
                        }
                        throw (CoT)ex;
                    }
                    throw new CoT(Ceq.W(scriptPath), ex.Message, ex.StackTrace);
                }
                finally {
                    meta.nb("_path", (CHM)null);
                }
            }
        }
    }
    /// <summary>
    /// Runs another script in a child context, using this object as the child's consumer. Each row
    /// is passed to the parent's consumer inside outputItem.
    /// </summary>
    internal class IncludedScript : Cqp, CqS {
        protected internal CSX script;
        /// <summary>
        /// Filled by Ceq.O: [0] is the script path, and [1], when non-null, is assigned to the
        /// child's bte.k.
        /// </summary>
        private string[] parsedPath = new string[2];
        private CqS caller = null;
        private Caa context = null;
        private Col inputs = null;
        private Col meta = null;
        private Col outputItem = null;
        /// <summary>
        /// Set once any row has been forwarded; the finally block of Up then calls kL on the parent
        /// context.
        /// </summary>
        private bool rowsReceived = false;
        private string location = "";

        protected internal CHM cacheRows = new CHM();
        protected internal Col parameters = new Col();

        public IncludedScript(string path) {
            bool embedded = false;
            if (path.StartsWith("resource://")) {
                location = CMo.X(path, "resource://".Length);
                embedded = true;
            }
            else if (path.StartsWith("jar://")) {
                location = CMo.X(path, "jar://".Length);
                embedded = true;
            }
            else {
                location = path;
            }

            Ceq.O(location, parameters, parsedPath);

            if (!embedded) {
                script = new CSX(parsedPath[0]);
                script.a();
            }
            else {
                script = new CSX((string)null);
                script.Y(null, parsedPath[0], Ceq.Q(parsedPath[0]), null, null);
            }

        }
        /// <summary>
        /// Replaces the parameters with ones parsed from location plus suffix; parsedPath is left
        /// as it was.
        /// </summary>
        public void Dx(string suffix) {
            parameters = new Col();
            Ceq.O(location + suffix, parameters, null);
        }
        /// <summary>
        /// Saves the parent's output, input, consumer and meta, pushes script.k onto bte.d, then
        /// builds a child context that shares bte. The child gets "_meta" and copies of the
        /// parent's variables named in bte.M that are non-null.
        /// </summary>
        public virtual void Up(Caa parent, bool shareState) {
            Cqg inheritedState = null;
            Cqg inheritedOutput = null;


            outputItem = parent.ks();
            this.inputs = parent.kA();

            caller = parent.z();
            meta = parent.kk();

            context = parent;

            context.bte.d.X(script.k);

            // With shareState the child starts from the parent's btj and ko(), and both are copied
            // back in the finally block.
            if (shareState) {
                inheritedState = parent.btj;
                inheritedOutput = parent.ko();
            }

            Caa child = context.Q(this, inheritedState, inheritedOutput);
            child.bte = context.bte;

            child.Y.a("_meta", meta);

            for (int i = 0; i < context.bte.M.N(); i++) {
                string name = (string)context.bte.M.d(i);
                if (context.Y.a(name) != null) {
                    child.Y.a(name, context.Y.a(name));
                }
            }

            child.kL();

            child.ON(meta);

            if (parsedPath[1] != null) {
                child.bte.k = parsedPath[1];
            }

            // Merges the include's parameters into the child's "_input" first, then the parent's
            // input.
            Col input = child.r("_input");
            input.Gp(parameters);
            input.Gp(this.inputs);

            child.kR();

            child.bti = parent.bti;

            // Reset for each run. Rows collected by Un go to the cache's t only if the script
            // finishes without throwing.
            cacheRows = new CHM();
            try {
                script.u(child);
                if (cacheRows != null && cacheRows.N() > 0) {
                    script.k.M().t(parent, cacheRows);
                }
            }
            finally {
                if (rowsReceived) {
                    context.kL();
                }

                // Sits in finally, so it runs after the script whether or not the script throws.
                context.bte.d.B();
                if (shareState) {
                    parent.btj = child.btj;
                    parent.OP(child.ko());
                }
            }



        }
        /// <summary>
        /// Clears outputItem, copies the row into it, merges the child's meta into its current item
        /// when the two are different objects, then passes the item to the saved caller using the
        /// parent context. outputItem is cleared again afterwards.
        /// </summary>
        public virtual void Un(Caa child, Col row) {
            outputItem.Gq(null);
            outputItem.UE(row, false);
            Col current = child.h();
            Col childMeta = child.kk();
            if (current != childMeta) {
                current.Gp(childMeta);
            }

            context.ON(current);

            rowsReceived = true;

            caller.Un(context, outputItem);

            outputItem.Gq(null);

            // When the script has a cache for which g() is false and bpj is true, the first saved
            // entry is a copy of meta, followed by a copy of each row.
            if (script.k != null && script.k.M() != null) {
                Cqf cache = script.k.M();
                if (!cache.g() && cache.bpj) {
                    if (cacheRows.N() == 0) {
                        cacheRows.Add(Col.d(meta, false));
                    }
                    cacheRows.Add(Col.d(row, false));
                }
            }
        }
        public Caq DZ(Caa context) {
            Caq operation = script.k.c();
            return operation;
        }
    }
    /// <summary>
    /// Runs the script directly in the caller's context instead of a child context. It makes itself
    /// the consumer with f(this) for the run and calls kW in finally.
    /// </summary>
    internal sealed class InlineInclude : IncludedScript {
        private CqS outerCaller = null;
        public InlineInclude(string path) : base(path) {
        }
        public override void Up(Caa context, bool shareState) {
            // Only the include's parameters are merged into "_input"; the context's existing input
            // is used as it is.
            context.bte.d.X(script.k);
            Col input = context.r("_input");
            input.Gp(parameters);

            cacheRows = new CHM();
            try {
                // The current consumer is saved before f(this), so Un can still pass rows to it.
                outerCaller = context.z();
                context.f(this);
                script.u(context);
                if (cacheRows != null && cacheRows.N() > 0) {
                    script.k.M().t(context, cacheRows);
                }
            }
            finally {
                context.kW();
                context.bte.d.B();
            }

        }
        /// <summary>
        /// Passes each row unchanged to the saved consumer. When caching applies, the first saved
        /// entry is a copy of the context's kk() meta.
        /// </summary>
        public override void Un(Caa context, Col row) {
            if (outerCaller != null) {
                outerCaller.Un(context, row);
            }
            if (script.k != null && script.k.M() != null) {
                Cqf cache = script.k.M();
                if (!cache.g() && cache.bpj) {
                    if (cacheRows.N() == 0) {
                        cacheRows.Add(Col.d(context.kk(), false));
                    }
                    cacheRows.Add(Col.d(row, false));
                }
            }
        }
    }
    /// <summary>
    /// Builds log entries with script, type, message and timestamp fields and passes them to the
    /// sink as "log".
    /// </summary>
    internal sealed class ScriptLogger {
        private Cvf sink = null;
        internal ScriptLogger(Cvf target) {
            sink = target;
        }
        public void LogError(string message, System.Exception error) {
            LogError("", message, error);
        }
        /// <summary>
        /// Cor errors produce no entry at all. For other errors the text is the message and " \n",
        /// then the error details. Example: message "failed" with a CoT whose a() is "s" and M() is
        /// "bad" gives "failed \ns: bad".
        /// </summary>
        public void LogError(string scriptName, string message, System.Exception error) {
            string text = "";

            if (message != null) {
                text = text + message + " \n";
            }

            if (error is Cor) {
                return;
            }
            else if (error is Coy) {
                Coy parseError = (Coy)error;
                // Parse errors also append h() on a new line after the name and message.
                text = text + parseError.a() + ": " + parseError.M() + " \n" + parseError.h();
            }
            else if (error is CoT) {
                CoT scriptError = (CoT)error;
                text = text + scriptError.a() + ": " + scriptError.M();
            }
            else {
                text += Cyk.u(error);
            }
            this.Log(scriptName, "error", text);
        }
        /// <summary>
        /// Empty or null messages are dropped. When CHH(scriptName).S() holds, the name goes
        /// through Hn, backslashes become slashes, and the result is rooted at "~". Example: "a\b"
        /// becomes "~/a/b" and "/a" becomes "~/a", provided Hn leaves them unchanged.
        /// </summary>
        public void Log(string scriptName, string type, string message) {
            if (message != null && message.Length > 0) {
                if (new CHH(scriptName).S()) {
                    scriptName = Ceq.Hn(scriptName);
                    scriptName = scriptName.Replace("\\", "/");
                    if (scriptName.StartsWith("/")) {
                        scriptName = "~" + scriptName;
                    }
                    if (!scriptName.StartsWith("~")) {
                        scriptName = "~/" + scriptName;
                    }
                }

                Col entry = new Col();
                entry.nb("script", scriptName);
                entry.nb("type", type);
                entry.nb("message", message);
                entry.nb("timestamp", Timestamp());

                // With no sink the entry is built and then discarded.
                if (sink != null) {
                    sink.d("log", entry, null);
                }
            }
        }
        public static string Timestamp() {
            string now = new CXo().Lw("yyyy-MM-dd'T'HH:mm:ss.fff zzzz");
            return now;
        }

        public static string Source = CpH.q;
    }
    /// <summary>
    /// Copies attribute values from the "from" item to the "to" item as laid out by a map string. A
    /// pair with '*' in the source copies every matching attribute.
    /// </summary>
    internal sealed class MapKeyword : Cql {
        private CSS fromExpr;
        private CSS mapExpr;
        private CyH node;
        private CSS toExpr;
        internal Col inputItem = null;
        internal CHW mappings = null;
        internal String mapString = null;
        internal Col outputItem = null;
        /// <summary>
        /// "from", or any name starting with "in", sets the source; "to", or any name starting with
        /// "out", sets the target. So "input" and "output" are accepted too. Any other attribute
        /// throws, and all three expressions are required.
        /// </summary>
        public MapKeyword(CyH element) {
            node = element;
            CHi it;
            for (it = node.clg.g(); it.Do(); ) {
                Cyv attribute = (Cyv)it.DL();
                string name = attribute.B();
                string value = attribute.g();

                if (name.Equals("from") || name.StartsWith("in")) {
                    fromExpr = new CSS(value, node);
                }
                else if (name.Equals("to") || name.StartsWith("out")) {
                    toExpr = new CSS(value, node);
                }
                else if (name.Equals("map")) {
                    mapExpr = new CSS(value, node);
                }
                else {
                    throw new Coy("mirorel:map", "Unknown attribute \"" + name + "\".", node);
                }
            }

            if (fromExpr == null || toExpr == null || mapExpr == null) {
                throw new Coy("mirorel:map", "The \"from\", \"to\" and \"map\" attributes must be specified.", node);
            }
        }
        /// <summary>
        /// Writes the i-th value of source as target#i, counting from 1, into the outputItem field.
        /// Example: values ["a","b"] for target "x" give x#1="a" and x#2="b". Nothing is written
        /// when UL returns null.
        /// </summary>
        private void CopyValues(string source, string target, Col input, Col output) {
            CHM values = input.UL(source, true);
            if (values == null) {
                return;
            }
            for (int i = 0; i < values.N(); i++) {
                outputItem.UZ(target + "#" + (i + 1), (string)values.M(i));
            }
        }
        public void DC(Caa context) {
            context.u();
            context.OX(node.clj);
            inputItem = context.a(fromExpr.Q(context));
            if (inputItem == null) {
                throw new Coy("mirorel:map", "The input item " + fromExpr.Q(context) + " could not be found.", node);
            }
            outputItem = context.t(toExpr.Q(context));
            // The map string is parsed on the first run and reused, unless mapExpr.M() is true.
            if (mapString == null || mapExpr.M()) {
                mapString = mapExpr.Q(context);
                mappings = new CHW();
                string key = null;
                string token = "";
                int expectKey = 1;
                int expectValue = 2;
                int state = 1;
                // Letters, digits and ':', '@', '#', '_', '*' form tokens; every other character
                // ends a token. Tokens alternate key and value. Example: "t:a -> s:b" gives key
                // "t:a" and value "s:b", because '-', '>' and the spaces only separate.
                for (int i = 0; i < mapString.Length; i++) {
                    char ch = mapString[i];
                    if ((ch >= 'A' && ch <= 'Z') || (ch >= 'a' && ch <= 'z') || (ch >= '0' && ch <= '9') || ch == ':' || ch == '@' || ch == '#' || ch == '_' || ch == '*') {
                        token += ch;
                    }
                    else {
                        if (!token.Equals("")) {
                            if (state == expectKey) {
                                state = expectValue;
                                key = token.ToString();
                                token = "";
                            }
                            else {
                                state = expectKey;
                                mappings.a((Object)key, (Object)token);
                                token = "";
                            }
                        }
                    }
                }
                // A key left without a value throws. "t:a" alone fails, and so does "t:a s:b c".
                if (!token.Equals("")) {
                    if (state != expectValue) {
                        throw new Coy("mirorel:map", "Invalid map string.", node);
                    }
                    mappings.a((Object)key, (Object)token);
                }
                else {
                    if (state == expectValue) {
                        throw new Coy("mirorel:map", "Invalid map string.", node);
                    }
                }
            }
            // Once a mapping whose source has '*' has been handled, the next mapping in iteration
            // order throws. Mappings iterated before it are not checked.
            bool aggregate = false;
            CHi it;
            for (it = mappings.M(); it.Do(); ) {
                if (aggregate) {
                    throw new Coy("mirorel:map", "The map can have only one mapping if an aggregate map (foo:* -> bar:*) is used.", node);
                }

                // Each key is the target and its stored value is the source, so the first token of
                // each pair receives the data.
                string target = (string)it.DL();
                string source = (string)mappings.a((Object)target);
                int targetStar = target.IndexOf('*');
                int sourceStar = source.IndexOf('*');
                if (sourceStar != -1) {
                    aggregate = true;
                    if (targetStar == -1) {
                        throw new Coy("mirorel:map", "If the source maps to more than one attribute, the destination cannot be a single attribute.", node);
                    }
                    // Each matching attribute keeps its text from the source's '*' position,
                    // placed after the target's text before '*'. Example: target "bar:*", source
                    // "foo:*" and attribute "foo:id" give "bar:id".
                    CHM attributes = inputItem.V(source);
                    for (int i = 0; i < attributes.N(); i++) {
                        string name = "";
                        name += CMo.g(target, 0, targetStar);
                        string attribute = (string)attributes.M(i);
                        name += CMo.X(attribute, sourceStar);
                        CopyValues(attribute, name, inputItem, outputItem);
                    }
                }
                else {
                    CopyValues(source, target, inputItem, outputItem);
                }
            }
        }
    }
    /// <summary>
    /// Runs its child keywords when the value matches the pattern. Otherwise it runs the else
    /// keyword registered through GU, if there is one.
    /// </summary>
    internal sealed class MatchKeyword : Cql, Cok {
        private Cql elseKeyword;
        private CyH node;
        private CSS patternExpr;
        private System.Text.RegularExpressions.Regex regex;
        private CSS valueExpr;
        /// <summary>
        /// 0 for exact, 1 for glob and 2 for regex, taken from the "type" attribute. The default is
        /// exact.
        /// </summary>
        private int matchType = 0;
        private string typeName = "exact";

        /// <summary>
        /// Attribute names are compared with CMo.N. An unknown name throws, value and pattern are
        /// required, and the type is checked here so DC never sees an invalid one.
        /// </summary>
        public MatchKeyword(CyH element) {
            node = element;
            elseKeyword = null;
            CHi it;
            for (it = node.clg.g(); it.Do(); ) {
                Cyv attribute = (Cyv)it.DL();
                string name = attribute.B();
                string value = attribute.g();
                if (CMo.N(name, "pattern")) {
                    patternExpr = new CSS(value, node);
                }
                else if (CMo.N(name, "type")) {
                    typeName = value;
                }
                else if (CMo.N(name, "value")) {
                    this.valueExpr = new CSS(value, node);
                }
                else {
                    throw new Coy("mirorel:match", "Unknown attribute " + name + ".", node);
                }
            }
            if (this.valueExpr == null || patternExpr == null) {
                throw new Coy("mirorel:match", "The attribute 'value' & 'pattern' must be specified for a mirorel:match.", node);
            }
            if (typeName.Equals("exact")) {
                matchType = 0;
            }
            else if (typeName.Equals("glob")) {
                matchType = 1;
            }
            else if (typeName.Equals("regex")) {
                matchType = 2;
            }
            else {
                throw new Coy("mirorel:match", "The attribute 'type' can only be 'exact', 'glob' or 'regex'.", node);
            }
        }
        public void DC(Caa context) {
            context.u();
            context.OX(node.clj);
            bool matched = false;
            // Both expressions are evaluated again on every run.
            string value = this.valueExpr.Q(context);
            string pattern = patternExpr.Q(context);
            switch (matchType) {
                case 0: {
                    // Exact match uses string.Equals, so case and every character must be the
                    // same.
                    if (pattern.Equals(value)) {
                        matched = true;
                    }
                    break;
                }
                case 1: {
                    if (CXH.W(value, pattern)) {
                        matched = true;
                    }
                    break;
                }
                case 2: {
                    // The regex is compiled on the first run and reused unless patternExpr.M() is
                    // true. Match searches anywhere in the value, so the pattern "b" matches
                    // "abc".
                    if (regex == null || patternExpr.M()) {
                        regex = new System.Text.RegularExpressions.Regex(pattern);
                    }

                    System.Text.RegularExpressions.Match match = regex.Match(value);
                    if (match.Success) {
                        matched = true;
                    }
                    break;
                }
            }
            if (matched) {
                CHM children = node.r();
                CHi it;
                for (it = children.g(); it.Do(); ) {
                    CyH child = (CyH)it.DL();
                    Cql keyword = (Cql)child.b;
                    if (keyword != null) {
                        keyword.DC(context);
                    }
                }
            }
            else if (elseKeyword != null) {
                elseKeyword.DC(context);
            }
        }
        /// <summary>
        /// KeywordParser calls this for each parsed child. Only else children (CSq) are kept, and a
        /// later one replaces an earlier one.
        /// </summary>
        public void GU(CyH child) {
            if (child.b is CSq) {
                node.S(child);
                elseKeyword = (CSq)child.b;
            }
        }
    }
}
