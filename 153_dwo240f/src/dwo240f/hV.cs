/*
 * Locates, lists and runs the script files behind a connection's tables and operations. Vg
 * searches up to three sources in a fixed order (a provider from connection.BP(), then a store
 * from BY() or the disk, then the embedded schema manager) and returns a SchemaFile whose r flag
 * records which one answered. Vs builds the RSBContext a script runs in, creating the shared JPJ
 * engine once and binding the connection, data access, logger, statement, query and HTTP method
 * headers to its request. VD, gu and AE then run or wrap a SchemaFile, either by file path or by
 * parsing its inline text, with the last parsed script kept for reuse. syncRoot guards the engine,
 * the schema manager and that cache.
 */
using System;
using MelmeTro;

namespace dwo240f
{
    internal class hV
    {
        /// <summary>
        /// Created by the first Vs call, under syncRoot; every later context comes from it.
        /// </summary>
        private JPJ scriptEngine = null;
        private gu scriptManager;
        /// <summary>
        /// The kL passed in; Vs hands it to scripts instead of connection when
        /// REPLICATION_USEEXECUTIONPLAN is set.
        /// </summary>
        private kL executionConnection;
        /// <summary>
        /// Taken from engine.WZ(); supplies settings, the logger, the script provider and store,
        /// and the folders searched for scripts.
        /// </summary>
        private fk connection;
        private MD dataAccess;
        private string baseDirectory;
        private Ak logger = null;
        /// <summary>
        /// Text of the script held in cachedScript; VD reuses cachedScript only when an item's
        /// inline text equals this string.
        /// </summary>
        private string cachedScriptText = null;
        private JVB cachedScript = null;

        /// <summary>
        /// Guards the lazy creation of scriptEngine and scriptManager and every read and write of
        /// the cached script pair.
        /// </summary>
        private object syncRoot = new object();

        public hV(kL engine, MD dataAccess)
        {
            this.executionConnection = engine;
            this.connection = engine.WZ();
            this.dataAccess = dataAccess;

            // Null when WZ() returns null; each logging call below checks for that and then skips
            // the message.
            this.logger = (this.connection == null) ? null : this.connection.WO();
        }

        /// <summary>
        /// Builds the context for one script run. It binds the shared services and, when op is
        /// given, its statement, query, parameters and behavior, then registers callback as a JOu
        /// listener and applies the HTTP headers. With op null the context carries only the
        /// services and an empty header set.
        /// </summary>
        public RSBContext Vs(hO op, gsD callback)
        {
            RSBContext context = null;
            // Double-checked creation: the unlocked test skips the lock once the engine exists,
            // and the test inside the lock stops two racing callers from building two engines.
            if (this.scriptEngine == null)
            {
                lock (syncRoot)
                {
                    if (this.scriptEngine == null)
                    {
                        // Only the call that creates the engine takes its context from x() and
                        // then clears y; all other calls fall through to c() below.
                        this.scriptEngine = CreateScriptEngine(this.connection);
                        context = this.scriptEngine.x();
                        this.scriptEngine.y = null;
                    }
                }
            }

            if (context == null)
            {
                context = this.scriptEngine.c();
            }

            JWW request = ((JJs)context).j();
            request.cxz.S = true;
            request.cxz.V = true;
            // Scripts see the execution kL only when REPLICATION_USEEXECUTIONPLAN is true; by
            // default they get the object from WZ().
            if (this.connection.JW(DDP.REPLICATION_USEEXECUTIONPLAN, false))
            {
                request.o("connection", this.executionConnection);
            }
            else
            {
                request.o("connection", this.connection);
            }
            request.o("dataaccess", this.dataAccess);
            Ak requestLogger = (this.connection == null) ? null : this.connection.WO();
            request.o("logger", requestLogger);
            request.o("statestore", new gEL(requestLogger));
            if (op != null)
            {
                request.o("statement", op.j());

                DJC declaredQuery = op.i();
                // The query object comes from declaredQuery.BM().uL() and must be a gZr, or the
                // cast throws; with no declared query, query is null and queryid is an empty
                // string.
                gZr query = (declaredQuery != null) ? ((gZr)declaredQuery.BM().uL()) : null;
                request.o("query", query);

                request.o("parameters", op.G());
                request.o("behavior", op.x());
                request.o("queryid", ((declaredQuery != null) ? declaredQuery.BN() : ""));

                JPD.n(request, new fZ[] {
                    new Ig(this.AM()),
                    new IW(query, op.G(), op.x())
                });
            }

            if (callback != null)
            {
                request.XJ(new JOu(callback));
            }

            // When op carries a header object it is used as is, so the method entry added below
            // lands in the caller's own JAC; otherwise a fresh one is made.
            JAC httpHeaders = (op == null) ? null : op.p();
            if (httpHeaders == null)
            {
                httpHeaders = new JAC();
            }
            if (op != null)
            {
                // Maps the op's method code to the @x-http-method header: 0 GET, 1 POST, 2 MERGE,
                // 3 DELETE, 4 GETDELETED. Any other code, such as the -1 that hO.i stores, adds no
                // method header.
                switch (op.R())
                {
                    case 0:
                        httpHeaders.j("@x-http-method", "GET");
                        break;
                    case 1:
                        httpHeaders.j("@x-http-method", "POST");
                        break;
                    case 2:
                        httpHeaders.j("@x-http-method", "MERGE");
                        break;
                    case 3:
                        httpHeaders.j("@x-http-method", "DELETE");
                        break;
                    case 4:
                        httpHeaders.j("@x-http-method", "GETDELETED");
                        break;
                }
            }

            JWO.b(request, httpHeaders);

            return context;
        }

        public fk AM()
        {
            return (this.connection);
        }

        /// <summary>
        /// Checks, without building anything, that a script manager exists for the schema name AB
        /// would use, and throws RSBException when REPLICATION_REFRESHSCRIPTMANAGER, true by
        /// default, is on and gu.H rejects the name. Once scriptManager is set, the check is
        /// skipped.
        /// </summary>
        public void Au()
        {
            if (this.scriptManager == null)
            {
                string s;

                // Schema name rule, repeated in AB: REPLICATION_USECUSTOMIZEDSCRIPT forces "REST";
                // otherwise the name from WJ() is used, falling back to "REST" when LA.Gh holds
                // for it or LA.NL matches it with the CustomizedDefaultSchemaName setting.
                if (this.connection.js(DDP.REPLICATION_USECUSTOMIZEDSCRIPT))
                {
                    s = "REST";
                }
                else
                {
                    s = this.AM().WJ();
                    if (LA.Gh(s) || LA.NL(s, this.AM().Wu("CustomizedDefaultSchemaName")))
                    {
                        s = "REST";
                    }
                }

                bool refreshScriptManager = executionConnection.JW(DDP.REPLICATION_REFRESHSCRIPTMANAGER, true);
                if (refreshScriptManager && !dwo240f.gu.H(s))
                {
                    throw new MelmeTro.RSBException("CoreEngineContext", LA.EY("Script manager is not registered for schema '{0}'. Please check whether the schema is valid.", s));
                }
            }
        }

        /// <summary>
        /// Returns the script manager, built on first use by gu.B with the same schema name rule as
        /// Au. The unlocked test is the fast path and the locked test keeps two threads from
        /// building it twice; once built it is not replaced, even if the settings change.
        /// </summary>
        public gu AB()
        {
            if (this.scriptManager != null)
            {
                return this.scriptManager;
            }
            lock (syncRoot)
            {
                if (this.scriptManager == null)
                {
                    string s;

                    if (this.connection.js(DDP.REPLICATION_USECUSTOMIZEDSCRIPT))
                    {
                        s = "REST";
                    }
                    else
                    {
                        s = this.AM().WJ();
                        if (LA.Gh(s) || LA.NL(s, this.AM().Wu("CustomizedDefaultSchemaName")))
                        {
                            s = "REST";
                        }
                    }

                    this.scriptManager = dwo240f.gu.B(s);
                }

                return this.scriptManager;
            }
        }


        /// <summary>
        /// Searches all three sources; see Vg for the order.
        /// </summary>
        public SchemaFile AO(string path)
        {
            return Vg(path, hV.M | hV.l | hV.w);
        }

        /// <summary>
        /// Finds a script by path in the sources selected by the bit mask, trying the provider (w),
        /// then the store or disk (M), then the embedded manager (l), and returning on the first
        /// hit. For example sources = M | l (3) skips the provider; a name absent from the store
        /// but known to the embedded manager comes back with r = l and its text in V. A path for
        /// which LA.Gh holds, a path Path cannot split, or a miss everywhere yields null.
        /// </summary>
        public SchemaFile Vg(string path, int sources)
        {
            if (LA.Gh(path))
            {
                return (null);
            }

            SchemaFile schemaItem = new SchemaFile();
            try
            {
                string directory = System.IO.Path.GetDirectoryName(path);
                schemaItem.K = System.IO.Path.GetFileName(path);
                // A rooted path keeps its own directory; a relative one is resolved against the
                // cached base directory from GetBaseDirectory.
                if (System.IO.Path.IsPathRooted(path))
                {

                    schemaItem.a = directory;
                }
                else
                {
                    schemaItem.a = LA.K(this.GetBaseDirectory(), directory, false);
                }
            }
            catch (Exception)
            {
                return (null);
            }

            // The provider is asked with the bare file name only; a hit drops the directory, since
            // the text is carried in V.
            if ((sources & hV.w) > 0)
            {
                gC provider = connection.BP();
                if (provider != null)
                {
                    try
                    {
                        string script = provider.D(schemaItem.K);
                        if (!LA.Gh(script))
                        {
                            schemaItem.a = null;
                            schemaItem.r = hV.w;
                            schemaItem.V = script;

                            return (schemaItem);
                        }
                    }
                    catch (Exception ex)
                    {
                        // A provider failure is logged as a warning at level 5 and the search goes
                        // on to the next source.
                        if (logger != null)
                        {
                            logger.L(5, qC.XS.JD("Engine"), hB.Q("Warning: {0}", LA.hx(ex)));
                        }
                    }
                }
            }

            if ((sources & hV.M) > 0)
            {
                gJs store = connection.BY();
                try
                {
                    // A store, when present, replaces the disk: the file is not looked for on disk
                    // in that case, even if the store has no script.
                    if (store != null)
                    {
                        string script = store.Vu(schemaItem.K, false);
                        if (!LA.Gh(script))
                        {
                            schemaItem.H = null;
                            schemaItem.V = script;
                            schemaItem.r = hV.M;

                            return (schemaItem);
                        }
                    }
                    else
                    {
                        // Without a store the file is checked on disk; a hit records its path in H
                        // and leaves V null, so VD later runs it through context.Call(H) instead
                        // of parsing text.
                        string fullPath = LA.LL(schemaItem.a, schemaItem.K);

                        if (LA.Q(fullPath)) {
                            schemaItem.H = fullPath;
                            schemaItem.V = null;
                            schemaItem.r = hV.M;

                            return (schemaItem);
                        }
                    }

                }
                catch (Exception ex)
                {
                    if (logger != null)
                    {
                        logger.L(5, qC.XS.JD("Engine"), hB.Q("Warning: {0}", LA.hx(ex)));
                    }
                }
            }

            if ((sources & hV.l) > 0)
            {
                // Au may throw when the schema has no registered manager; unlike provider and
                // store errors, that exception is not caught here and leaves Vg.
                this.Au();

                gu Schema = this.AB();
                string script = Schema.O(schemaItem.K);
                if (!LA.Gh(script))
                {
                    schemaItem.H = null;
                    schemaItem.V = script;
                    schemaItem.r = hV.l;

                    return (schemaItem);
                }
            }

            if (logger != null)
            {
                string invalidObjectName;
                try
                {
                    // The logged name comes from LA.o; if that throws IOException, the raw file
                    // name is logged instead.
                    invalidObjectName = LA.o(schemaItem.K);
                }
                catch (System.IO.IOException)
                {
                    invalidObjectName = schemaItem.K;
                }

                logger.L(5, qC.XS.JD("Engine"), hB.Q("Invalid object name '{0}'", invalidObjectName));
            }

            return (null);
        }

        /// <summary>
        /// Lists scripts from all three sources.
        /// </summary>
        public gEA<RSBItem> AN()
        {
            return AA(hV.M | hV.l | hV.w);
        }

        /// <summary>
        /// Gathers every name accepted by IsScriptFile from the selected sources into one
        /// collection keyed by file name. Each item carries rsb:filename and rsb:fullpath, the
        /// latter set only for files found on disk. Sources are visited in the same order as in Vg.
        /// </summary>
        public gEA<RSBItem> AA(int sources)
        {
            gEI<RSBItem> items = new gEI<RSBItem>();

            if ((sources & hV.w) != 0)
            {
                gC provider = connection.BP();
                if (provider != null)
                {
                    using (JAf<string> names = provider.q().H())
                    {
                        while (names.MoveNext())
                        {
                            string fileName = names.Current;
                            if (IsScriptFile(fileName))
                            {
                                RSBItem item = gqf.Q();
                                item.SetAttr("rsb:fullpath", null);
                                item.SetAttr("rsb:filename", fileName);
                                items.n(fileName, item);
                            }
                        }
                    }
                }
            }

            if ((sources & hV.M) != 0)
            {
                string directory = null;
                gJs store = connection.BY();
                // With a store present, directory stays null, so the disk scan below is skipped.
                if (store != null)
                {
                    using (JAf<string> names = store.EP().H())
                    {
                        while (names.MoveNext())
                        {
                            string fileName = names.Current;
                            if (IsScriptFile(fileName))
                            {
                                RSBItem item = gqf.Q();
                                item.SetAttr("rsb:fullpath", null);
                                item.SetAttr("rsb:filename", fileName);
                                items.n(fileName, item);
                            }
                        }
                    }
                }
                else
                {
                    // Without a store the folder comes from Bg() when LA.Gh is false for Bz(),
                    // otherwise from BR(); a folder that does not exist lists nothing.
                    string location = connection.Bz();
                    if (!LA.Gh(location))
                    {
                        directory = LA.jp(connection.Bg());
                    }
                    else
                    {
                        directory = LA.jp(connection.BR());
                    }
                }
                if (!LA.Gh(directory))
                {
                    System.IO.DirectoryInfo folder = new System.IO.DirectoryInfo(directory);
                    if (folder.Exists)
                    {
                        System.IO.FileInfo[] files = folder.GetFiles("*.*");
                        int i = 0;
                        while (i < files.Length)
                        {

                            System.IO.FileInfo file = files[i];
                            string fileName = file.Name;
                            if (IsScriptFile(fileName))
                            {
                                RSBItem item = gqf.Q();
                                item.SetAttr("rsb:fullpath", file.FullName);
                                item.SetAttr("rsb:filename", fileName);
                                items.n(fileName, item);
                            }
                            i++;
                        }
                    }
                }
            }

            if ((sources & hV.l) != 0)
            {
                // Embedded scripts are left out when the ExcludeEmbeddedSchemas setting is true;
                // its default is false.
                if (!connection.Jg("ExcludeEmbeddedSchemas", false))
                {
                    gu Schema = this.AB();
                    string[] embeddedNames = Schema.j();
                    int index = 0;
                    while (index < embeddedNames.Length)
                    {
                        string fileName = embeddedNames[index];

                        if (IsScriptFile(fileName))
                        {
                            RSBItem item = gqf.Q();
                            item.SetAttr("rsb:fullpath", null);
                            item.SetAttr("rsb:filename", fileName);
                            items.n(fileName, item);
                        }
                        index++;
                    }
                }
            }

            return items.v();
        }

        public gEA<RSBItem> Aq(SchemaFile SchemaItem)
        {
            JAC headers = new JAC();
            headers.j("@info", "1");
            gsD collector = new gsD();
            RSBContext context = this.Vs(hO.i(null, headers), collector);
            this.VD(context, SchemaItem);

            return (collector.H());
        }

        /// <summary>
        /// Runs a schema in an existing context. Items with no inline text are run by file path
        /// through context.Call(H); inline text is parsed into a JVB, reusing the cached parse when
        /// the text matches.
        /// </summary>
        public void VD(RSBContext context, SchemaFile SchemaItem)
        {
            if (LA.Gh(SchemaItem.V))
            {
                context.Call(SchemaItem.H);

                return;
            }

            JWW request = ((JJs)context).j();

            JVB script = null;
            lock (syncRoot)
            {
                // The cached script is taken out of the slot, not shared: while one call runs it,
                // a concurrent call with the same text finds the slot empty and parses its own
                // copy.
                if (cachedScriptText != null && cachedScriptText.Equals(SchemaItem.V))
                {
                    script = cachedScript;
                    cachedScript = null;
                    cachedScriptText = null;
                }
            }

            try
            {
                if (script == null)
                {
                    JVB parsed = new JVB(null);
                    parsed.H(SchemaItem.a, SchemaItem.K, SchemaItem.V, null, null);
                    script = parsed;
                }

                script.Pq(request);
            }
            finally
            {
                // The slot is refilled only if still empty, so with two parallel runs of equal
                // text the first to finish puts its script back. If parsing threw, script is null
                // and the slot stays empty; a script that throws during Pq is still cached.
                lock (syncRoot)
                {
                    if (cachedScript == null)
                    {
                        if (script != null)
                        {
                            cachedScript = script;
                            cachedScriptText = SchemaItem.V;
                        }
                        else {
                            cachedScript = null;
                            cachedScriptText = null;
                        }
                    }
                }
            }
        }

        public void VJ(RSBContext context, RSBOperation operation)
        {
            context.Call(operation);
        }

        /// <summary>
        /// Applies the extra headers to the context's request before running the schema; null
        /// headers leave the request as Vs built it.
        /// </summary>
        public void DZ(RSBContext context, SchemaFile SchemaItem, JAC httpHeaders)
        {
            if (httpHeaders != null)
            {
                JWO.b(((JJs)context).j(), httpHeaders);
            }

            VD(context, SchemaItem);
        }

        /// <summary>
        /// Same as DZ, but runs an RSBOperation through VJ.
        /// </summary>
        public void Js(RSBContext context, RSBOperation operation, JAC httpHeaders)
        {
            if (httpHeaders != null)
            {
                JWO.b(((JJs)context).j(), httpHeaders);
            }

            VJ(context, operation);
        }

        /// <summary>
        /// Builds a JWE over the schema without running it: a file-based JVB from H when LA.Gh
        /// holds for V, otherwise a JVB parsed from the inline text. Unlike VD, this path does not
        /// use the cached script.
        /// </summary>
        internal JWE gu(RSBContext context, SchemaFile schemaItem, JAC httpHeaders, gOu listener)
        {
            JJs scriptContext = (JJs)context;
            if (LA.Gh(schemaItem.V))
            {
                JVB script = new JVB(schemaItem.H);
                script.i();

                return (JWE.y(scriptContext, (object)script, null, httpHeaders, listener, true));
            }

            JVB inlineScript = new JVB(null);
            inlineScript.H(schemaItem.a, schemaItem.K, schemaItem.V, null, null);

            return (JWE.y(scriptContext, (object)inlineScript, null, httpHeaders, listener, true));
        }

        internal JWE gB(RSBContext context, RSBOperation operation, JAC httpHeaders, gOu listener)
        {
            return (JWE.y((JJs)context, operation, null, httpHeaders, listener, true));
        }

        /// <summary>
        /// Builds a JVB without running it, preferring inline text over a file path. V is tested
        /// against null only, so an empty V still takes the inline path here; a null item, or one
        /// with neither field set, yields null.
        /// </summary>
        internal JVB AE(SchemaFile SchemaItem)
        {
            JVB script = null;
            if (SchemaItem != null)
            {
                if (SchemaItem.V != null)
                {
                    script = new JVB(null);
                    script.H(SchemaItem.a, SchemaItem.K, SchemaItem.V, null, null);
                    return script;
                }

                if (SchemaItem.H != null)
                {
                    script = new JVB(SchemaItem.H);
                    script.i();
                }
            }

            return (script);
        }

        /// <summary>
        /// Computed from connection.Bg() through LA.Tg on first use and kept for the life of this
        /// object.
        /// </summary>
        private string GetBaseDirectory()
        {
            if (this.baseDirectory == null)
            {
                this.baseDirectory = LA.Tg(this.connection.Bg(), false);
            }
            return (this.baseDirectory);
        }

        /// <summary>
        /// Accepts names that pass LA.oo for .rsd or .rsb and are not flagged by gWf.Er; for
        /// example, a .txt name is rejected before gWf.Er is consulted.
        /// </summary>
        private static bool IsScriptFile(string fileName)
        {
            if (!(LA.oo(fileName, ".rsd", true) || LA.oo(fileName, ".rsb", true)))
            {
                return (false);
            }

            if (gWf.Er(fileName))
            {
                return (false);
            }

            return (true);
        }

        /// <summary>
        /// Builds the shared script engine from connection settings: REPLICATION_ENABLEFEATURES
        /// names set JsT options, the folder from BR() or its bin subfolder supplies assemblies,
        /// and REPLICATION_DATAMODELCLASS picks the data model.
        /// </summary>
        private static JPJ CreateScriptEngine(fk connection)
        {
            string[] features = connection.jG(DDP.REPLICATION_ENABLEFEATURES);
            if (features != null)
            {
                foreach (string feature in features)
                {
                    // Two feature names are recognised, each calling JsT.p with false; any other
                    // name is ignored.
                    if (feature.Equals("ITERATOR_SHALLOW_CLONE_RESULTS"))
                    {
                        JsT.p(40, false);
                    }
                    else if (feature.Equals("COMPLEX_RSBSCRIPT"))
                    {
                        JsT.p(41, false);
                    }
                }
            }

            string assemblyDirectory = null;
            try
            {
                // The folder itself is used if it holds any .dll, else its bin subfolder if that
                // exists and holds one; otherwise assemblyDirectory stays null. Errors while
                // probing are swallowed and also leave it null.
                string directory = LA.jp(connection.BR());
                if (!LA.Gh(directory))
                {
                    string binDirectory = LA.LL(directory, "bin");
                    if (LA.LB(directory, "*.dll").Length != 0)
                    {
                        assemblyDirectory = directory;
                    }
                    else if (LA.jR(binDirectory) && LA.LB(binDirectory, "*.dll").Length != 0)
                    {
                        assemblyDirectory = binDirectory;
                    }
                }
            }
            catch (System.Exception)
            {
            }

            gJf dataModel = null;
            System.Type modelType = (System.Type)connection.WN(DDP.REPLICATION_DATAMODELCLASS);
            if (modelType != null)
            {
                try
                {
                    // A configured type needs a public parameterless constructor and must
                    // implement gJf; any failure here, including the cast, is rethrown as
                    // RSBException with the original as inner exception.
                    dataModel = (gJf)System.Activator.CreateInstance(modelType);
                }
                catch (Exception ex)
                {
                    throw new RSBException("", LA.hx(ex), ex);
                }
            }
            else
            {
                dataModel = CreateDefaultDataModel();
            }

            // Models of type ggZ receive the connection before the engine is built.
            if (dataModel is ggZ)
            {
                ((ggZ)dataModel).qA(connection);
            }

            JPJ engine = new JPJ(null, assemblyDirectory, dataModel, 8);
            return engine;
        }

        private static gJf CreateDefaultDataModel()
        {
            return gJI.m();
        }

        /// <summary>
        /// Source flags for Vg and AA: M is the store or disk, l the embedded manager, w the
        /// provider. They are distinct bits, so M | l | w = 7 selects all three.
        /// </summary>
        public static readonly int M = 1;
        public static readonly int l = 2;
        public static readonly int w = 4;
        public static readonly int I = 1;
    }
}
