/*
 * Runs one request's script work and writes its response. ExecutionContext holds the shared state:
 * named item tables, separate stacks of input, format and meta tables and of handlers, response
 * options, sections and named objects. Dispatch and DispatchRequest push any per-call tables and
 * handler, execute the target, then pop the same ones in a finally block. ApplyInputDirectives
 * turns "@" entries of the _input table into response format and action settings. ResponseWriter
 * writes the finished body, or an error text, to the response stream. InfoKeywordHandler builds an
 * info element once, from a parse node's attributes and rendered children.
 */
namespace DataProvider
{
    /// <summary>
    /// Writes the response in one piece. Process and Finish have empty bodies, so tables handed to
    /// this handler one at a time are not written here; only WriteBody and WriteError produce
    /// output.
    /// </summary>
    internal sealed class ResponseWriter : IResponseWriter, IAsyncHandler
    {
        public void Process(ExecutionContext context, CacheTable table)
        {
        }

        public void WriteBody(ExecutionContext context)
        {
            byte[] body = context.Response.Body;
            try
            {
                // A missing stream or a null body is not an error. Nothing is written and no
                // exception is raised.
                bool skip = context.ResponseStream == null || body == null;
                if (!skip)
                {
                    context.ResponseStream.Write(body);
                    // Flushes right after the single write, so the bytes are pushed out before the
                    // call returns.
                    context.ResponseStream.Flush();
                }
            }
            catch (System.IO.IOException ex)
            {
                // Only IOException is wrapped, into a DataAccessException with code
                // "rsb:write_response". Any other exception type leaves the method unchanged.
                throw new DataAccessException("rsb:write_response", "The MelmeTro Engine failed to write to the response because of the following error. " + ErrorMessages2.GetMessage(ex));
            }
        }

        public void WriteError(ExecutionContext context, DataAccessException error)
        {
            try
            {
                // With no stream, or a null error, nothing is written and the method returns
                // quietly.
                bool skip = context.ResponseStream == null || error == null;
                if (!skip)
                {
                    // The error goes out as plain text, "ERROR:" followed by the error's message,
                    // converted to bytes. The response format is ignored. For example, an error
                    // whose message is "bad input" produces the bytes of "ERROR:bad input".
                    context.ResponseStream.Write(StringHelper2.ToBytes("ERROR:" + ErrorMessages2.GetMessage(error)));
                    context.ResponseStream.Flush();
                }
            }
            catch (System.IO.IOException ex)
            {
                throw new DataAccessException("rsb:write_response", "The MelmeTro Engine failed to write to the response because of the following error. " + ErrorMessages2.GetMessage(ex));
            }
        }

        public void Finish(ExecutionContext context)
        {
        }
    }

    /// <summary>
    /// Does all of its work in the constructor. It checks the node name, reads every attribute,
    /// then builds the element text and caches it as a ContentResult. GetResult only hands back
    /// that cached value. If the constructor throws, no instance exists and nothing is cached.
    /// </summary>
    internal sealed class InfoKeywordHandler : IInfoKeyword
    {
        private ParseNode node;
        /// <summary>
        /// Stays null until the constructor has built the element. It is only read back through
        /// GetResult.
        /// </summary>
        private ContentResult result = null;

        public InfoKeywordHandler(ParseNode node)
        {
            this.node = node;
            string description = "";
            string keywords = "";
            string title = "";
            // "list" is the only non-empty default. It is written out even when the node has no
            // treatas attribute.
            string treatAs = "list";
            string url = "";
            string properties = "";
            // Three states: -1 means the attribute was absent and it is left out of the output, 1
            // means the value was "true" in any case, and 0 means any other value.
            int validate = -1;
            string compileOptions = "";
            string connection = "";
            string restrictUser = "";
            string restrictRole = "";
            // Keyed by "other:" plus the attribute name. Replace means a repeated name keeps its
            // last value.
            TypedHashtable<string, string> others = new TypedHashtable<string, string>();
            KeywordProcessor.Check(this.node.GetName());
            ItemEnumerator enumerator = this.node.Attributes.Enumerate();
            while (enumerator.HasNext())
            {
                KeywordAttribute attribute = (KeywordAttribute)enumerator.Next();
                string name = attribute.GetName();
                string value = attribute.GetValue();
                // The desc, title and url tests are case-sensitive prefix tests, run before the
                // lowercased tests. So "description" and "descr" both set the description, and
                // "urlbase" sets the url. "Title" misses the title test, matches no later name,
                // and throws unless its prefix is "other".
                if (name.StartsWith("desc"))
                {
                    description = value;
                }
                else if (name.StartsWith("title"))
                {
                    title = value;
                }
                else if (name.StartsWith("url"))
                {
                    url = value;
                }
                else if (name.ToLower().Equals("treatas"))
                {
                    treatAs = value;
                }
                else if (name.ToLower().Equals("keywords"))
                {
                    keywords = value;
                }
                else if (name.ToLower().StartsWith("prop"))
                {
                    properties = value;
                }
                else if (name.ToLower().Equals("validate"))
                {
                    // Only "true", in any case, gives 1. For example "yes" or "1" give 0 and are
                    // written as validate="false".
                    validate = value.ToLower().Equals("true") ? 1 : 0;
                }
                else if (name.ToLower().Equals("compileoptions"))
                {
                    compileOptions = value;
                }
                else if (name.ToLower().Equals("connection"))
                {
                    connection = value;
                }
                else if (name.ToLower().Equals("restrictuser"))
                {
                    restrictUser = value;
                }
                else if (name.ToLower().Equals("restrictrole"))
                {
                    restrictRole = value;
                }
                else if (attribute.GetPrefix().Equals("other"))
                {
                    others.Replace("other:" + name, value);
                }
                else
                {
                    throw new MelmeTroContextException("rsb:info", "Attribute " + name + " is not recognized by Info keyword.", this.node);
                }
            }
            try
            {
                TextBuilder builder = new TextBuilder();
                // The attribute order is fixed: the ten known attributes, then the "other:"
                // entries in key order, then validate only when it was given. Each Append of a
                // quote-space closes the value before it.
                builder.Append("<rsb:info description=\"").Append(description);
                builder.Append("\" keywords=\"").Append(keywords);
                builder.Append("\" title=\"").Append(title);
                builder.Append("\" treatas=\"").Append(treatAs);
                builder.Append("\" url=\"").Append(url);
                builder.Append("\" properties=\"").Append(properties);
                builder.Append("\" compileoptions=\"").Append(compileOptions);
                builder.Append("\" connection=\"").Append(connection);
                builder.Append("\" restrictuser=\"").Append(restrictUser);
                builder.Append("\" restrictrole=\"").Append(restrictRole);
                ItemEnumerator keys = others.KeyList();
                while (keys.HasNext())
                {
                    string key = (string)keys.Next();
                    builder.Append("\" ").Append(key).Append("=\"").Append(others.Lookup(key));
                }
                // Closes the last value's quote. For example, with restrictrole "admin" and
                // validate 1, the opening tag ends as restrictrole="admin" validate="true" >.
                builder.Append("\" ");
                if (validate != -1)
                {
                    builder.Append("validate=\"").Append(validate == 1 ? "true" : "false").Append("\" ");
                }

                builder.Append(">");
                NodeList children = this.node.GetChildren();
                enumerator = children.Enumerate();
                while (enumerator.HasNext())
                {
                    ParseNode child = (ParseNode)enumerator.Next();
                    // Only children whose handler is an ItemRenderer add content; other children
                    // are skipped. Inline is set before Render, so each child renders in inline
                    // form.
                    if (child.Handler is ItemRenderer)
                    {
                        ItemRenderer renderer = (ItemRenderer)child.Handler;
                        renderer.Inline = true;
                        builder.Append(ItemRenderer.Render(renderer, null));
                    }
                }

                builder.Append("</rsb:info>");
                // The content type is taken from the path of the document that holds the node, not
                // from the element.
                result = new ContentResult(Utilities.ResolveContentType(this.node.Document.Path));
                result.SetContent(builder.ToString());
            }
            catch (DataAccessException ex)
            {
                throw new MelmeTroContextException("rsb:info", ex.GetErrorMessage(), this.node);
            }
        }

        /// <summary>
        /// Flushes pending output through the context's flush handler before the context switches
        /// to this node's mode, so earlier output is completed under the old mode.
        /// </summary>
        public void Prepare(ExecutionContext context)
        {
            context.Flush();
            context.SetMode(this.node.Mode);
        }

        public ContentResult GetResult()
        {
            ContentResult value = result;
            return value;
        }

        public void Execute(IExecutionScope scope)
        {
            // A scope that does not implement IInfoExecutor is told, through
            // Unsupported("rsb:info"), that the keyword cannot run there.
            bool unsupported = !(scope is IInfoExecutor);
            if (!unsupported)
            {
                Describe((IInfoExecutor)scope);
            }
            else
            {
                scope.Unsupported("rsb:info");
            }
        }

        private void Describe(IInfoExecutor executor)
        {
            // The node is written only when it is present. The fixed line of text is written in
            // every case.
            bool missing = this.node == null;
            if (!missing)
            {
                executor.WriteNode(this.node).EndLine();
            }

            executor.WriteText("There is nothing to be done when Info Executes").EndLine();
        }
    }

    /// <summary>
    /// Per-request execution state. The constructor seeds the reserved items, the stack bottoms and
    /// the engine. Nested dispatches push and pop tables and handlers on separate stacks. Items are
    /// CacheTables kept in Variables by name.
    /// </summary>
    internal sealed class ExecutionContext
    {
        /// <summary>
        /// Handler stack. PeekHandler and RunHandler use the top. CurrentHandler and
        /// RunCurrentHandler read index 0, the slot InsertHandler writes to.
        /// </summary>
        private ObjectStack handlers;
        private ObjectStack inputs;
        /// <summary>
        /// Maps item names to values, mostly CacheTables. The constructor fills it with the
        /// reserved "_"-prefixed items and the service objects.
        /// </summary>
        internal ColumnConverter Variables;
        internal IScriptHost ScriptHost;
        private ObjectStack metas;
        private ObjectStack formats;
        internal TypeLoader FunctionResolver;
        /// <summary>
        /// Seeded with a single null entry. Its top is passed to ResolveDispatchable in Dispatch as
        /// the base for resolving the name.
        /// </summary>
        internal ObjectStack NameStack;
        private ExecutionHost host = null;
        internal ColumnConverter PendingItems = new ColumnConverter();
        internal ICompletionHandler FlushHandler = null;
        internal string NewLine = "\n";
        public ResponseOptions Response = new ResponseOptions();
        /// <summary>
        /// Keyed by normalized section name. CreateCleanContext hands this same instance to the new
        /// context, so both contexts share one set of sections.
        /// </summary>
        internal ColumnConverter Sections = new ColumnConverter();
        internal int Mode = 0;
        internal bool IsSuppressed = false;
        internal bool IsRunning = false;
        public ColumnValue ResponseStream = null;
        public ServerSettings Configuration = null;
        internal string Label = "";
        internal ColumnValue SourceStream = null;
        internal IDispatcher Dispatcher = null;
        internal ColumnConverter Extensions = new ColumnConverter();
        /// <summary>
        /// Named objects keyed by the upper-cased name, so lookups ignore case. Entries are copied
        /// into each clean context.
        /// </summary>
        private ColumnConverter objects = new ColumnConverter();

        /// <summary>
        /// The host must be non-null because it is read at once. The steps run in order: take
        /// settings, script host and dispatcher from the host; create the stacks; make the reserved
        /// tables; push the stack bottoms; register the root and service items; finally build the
        /// engine, which needs ScriptHost.
        /// </summary>
        public ExecutionContext(ExecutionHost host, IAsyncHandler handler, ColumnValue responseStream, ColumnValue sourceStream)
        {
            this.host = host;
            Configuration = host.GetSettings();
            ScriptHost = host.GetScriptHost();
            Dispatcher = host.GetDispatcher();
            FunctionResolver = new TypeLoader();
            SetSourceStreamValue(sourceStream);
            ResponseStream = responseStream;
            Variables = new ColumnConverter();
            inputs = new ObjectStack();
            this.formats = new ObjectStack();
            metas = new ObjectStack();
            handlers = new ObjectStack();
            NameStack = new ObjectStack();
            NameStack.Push(null);
            // GetOrCreateTable already stores each new table in Variables under its name, so
            // _input, _meta and _output all exist as items after these calls.
            CacheTable input = this.GetOrCreateTable("_input");
            this.GetVariables().Put("_input", input);
            CacheTable meta = this.GetOrCreateTable("_meta");
            CacheTable output = this.GetOrCreateTable("_output");
            // _output starts as a copy of whatever _input holds at this point.
            output.CopyFrom(input);
            this.GetVariables().Put("_output", output);
            // _output, not _input, is the bottom of both the input and the format stacks. Run and
            // CollectResults push on top of it and pop back down to it.
            PushInput(output);
            PushFormat(output);
            PushMeta(meta);
            // The caller's handler is the bottom of the handler stack. It is what PeekHandler
            // returns when no dispatch has pushed another.
            handlers.Push(handler);
            CacheTable root = new RootItem(this);
            this.GetVariables().Put("_", root);
            DataService dataService = new DataService(this);
            this.GetVariables().Put(DataService.Name, dataService);
            AboutService aboutService = new AboutService(this);
            this.GetVariables().Put("_about", aboutService);
            ContextService contextService = new ContextService(this);
            this.GetVariables().Put("_context", contextService);
            ServerService serverService = new ServerService(this);
            this.GetVariables().Put(ServerService.Name, serverService);
            MelmeTroService melmeTroService = new MelmeTroService(this);
            this.GetVariables().Put("_rsb", melmeTroService);
            // Runs last, because the engine needs ScriptHost and the host's store, both set above.
            InitializeEngine();
        }

        public void AddSection(Section section)
        {
            // Adding a section whose normalized name is already present replaces the old entry.
            Sections.Put(Utilities.NormalizeName(section.Name), section);
        }

        public void RemoveSection(Section section)
        {
            // Looks the name up first, so removing a section that is not registered does nothing.
            bool missing = Sections.Get(Utilities.NormalizeName(section.Name)) == null;
            if (!missing)
            {
                Sections.Remove(Utilities.NormalizeName(section.Name));
            }
        }

        public void Dispatch(string name, CacheTable input, IAsyncHandler handler, CacheTable format, CacheTable meta)
        {
            // The name is resolved against the current top of NameStack. At the start that top is
            // the null entry seeded by the constructor.
            IDispatchable dispatchable = Utilities.ResolveDispatchable(this, (string)NameStack.Peek(), name);
            Run(dispatchable, input, handler, format, meta, name);
        }

        public void DispatchRequest(IIdentity identity, CacheTable input, IAsyncHandler handler, CacheTable format, CacheTable meta)
        {
            // Runs the identity through SourceDispatch, and takes the script name from the
            // identity.
            IDispatchable dispatchable = new SourceDispatch(identity);
            Run(dispatchable, input, handler, format, meta, Utilities.GetName(identity));
        }

        /// <summary>
        /// Pushes only the arguments that are non-null. The finally block pops exactly those same
        /// stacks, so every stack returns to its earlier depth even when Execute throws. Null
        /// arguments leave the current tops in force for the nested run.
        /// </summary>
        private void Run(IDispatchable dispatchable, CacheTable input, IAsyncHandler handler, CacheTable format, CacheTable meta, string scriptName)
        {
            bool skip;
            try
            {
                skip = input == null;
                if (!skip)
                {
                    PushInput(input);
                }

                skip = format == null;
                if (!skip)
                {
                    PushFormat(format);
                }

                skip = meta == null;
                if (!skip)
                {
                    PushMeta(meta);
                }

                skip = handler == null;
                if (!skip)
                {
                    PushHandler(handler);
                }

                // The script name is set only while it is still null. The first dispatched name
                // stays on the response through every nested dispatch.
                skip = !(Response.ScriptName == null);
                if (!skip)
                {
                    Response.ScriptName = scriptName;
                }

                dispatchable.Execute(this, true);
            }
            finally
            {
                skip = input == null;
                if (!skip)
                {
                    PopInput();
                }

                skip = format == null;
                if (!skip)
                {
                    this.PopFormat();
                }

                skip = meta == null;
                if (!skip)
                {
                    this.PopMeta();
                }

                skip = handler == null;
                if (!skip)
                {
                    PopHandler();
                }
            }
        }

        /// <summary>
        /// Hands the request straight to the dispatcher; no stack of this context is pushed or
        /// popped.
        /// </summary>
        public void Forward(string name, CacheTable input, ReportOptions options, CacheTable format, CacheTable meta)
        {
            Dispatcher.Forward(name, input, options, format, meta);
        }

        public CacheTable CreateTable()
        {
            CacheTable table = new CacheTable();
            return table;
        }

        /// <summary>
        /// Runs a collect request, optionally with a pushed input table. When more than one result
        /// comes back, the first can be merged into target and the rest are returned. For example,
        /// three results give result 0 merged into target (only when output is null and target is
        /// given) and results 1 and 2 in the list. One result, or none, gives an empty list.
        /// </summary>
        public NodeList CollectResults(TaskRequest request, CacheTable input, CacheTable output, CacheTable target)
        {
            NodeList collected = new NodeList();
            request.Kind = TaskRequest.CollectKind;
            bool skip;
            try
            {
                skip = input == null;
                if (!skip)
                {
                    // HasInput records for the request whether an input table was pushed for this
                    // run.
                    request.HasInput = true;
                    PushInput(input);
                }
                else
                {
                    request.HasInput = false;
                }

                // Without an output table the request uses Execute. With one, ExecuteInto writes
                // into that table, and the later merge into target is skipped.
                skip = !(output == null);
                if (!skip)
                {
                    request.Execute(this);
                }
                else
                {
                    request.ExecuteInto(this, output);
                }

                NodeList results = request.GetResults();
                skip = results == null || !(results.Size() > 1);
                if (!skip)
                {
                    skip = output != null || target == null;
                    if (!skip)
                    {
                        // Merge is called with true and receives the first result.
                        target.Merge((CacheTable)results.Element(0), true);
                    }

                    for (int index = 1; index < results.Size(); index++)
                    {
                        collected.Add(results.Get(index));
                    }
                }
            }
            finally
            {
                // Pops only when the method pushed an input, keeping the input stack balanced on
                // both success and failure.
                skip = input == null;
                if (!skip)
                {
                    PopInput();
                }
            }

            NodeList value = collected;
            return value;
        }

        /// <summary>
        /// The DataEngine over the host's store is wrapped in an EngineDecorator. The decorated
        /// engine is what GetDataEngine returns.
        /// </summary>
        private void InitializeEngine()
        {
            ExecutionEngine engine = new DataEngine(ScriptHost, this.host.GetStore());
            ExecutionEngine decorated = new EngineDecorator(engine, ScriptHost);
            Response.Engine = decorated;
        }

        /// <summary>
        /// Reads a value from the host's store by name and turns it into text. The type tests run
        /// in order: byte arrays are converted with FromBytes; ColumnValue and Stream values are
        /// first read fully; any other non-null value uses ToString. A missing host, store or value
        /// gives null.
        /// </summary>
        public string GetValueAsString(string name)
        {
            string text = null;
            bool skip = this.host == null || this.host.GetStore() == null;
            if (!skip)
            {
                object value = this.host.GetStore().Read(name);
                skip = !(value is byte[]);
                if (!skip)
                {
                    text = NameUtil.FromBytes((byte[])value);
                }
                else
                {
                    skip = !(value is ColumnValue);
                    if (!skip)
                    {
                        text = NameUtil.FromBytes(NameUtil.ReadAll((ColumnValue)value));
                    }
                    else
                    {
                        skip = !(value is System.IO.Stream);
                        if (!skip)
                        {
                            // A plain Stream is wrapped in a ColumnValue so that the same ReadAll
                            // path can read it.
                            text = NameUtil.FromBytes(NameUtil.ReadAll(new ColumnValue((System.IO.Stream)value)));
                        }
                        else
                        {
                            skip = value == null;
                            if (!skip)
                            {
                                text = value.ToString();
                            }
                        }
                    }
                }
            }

            string result = text;
            return result;
        }

        /// <summary>
        /// Removes a user item by name. Names that start with "_" after normalization are left
        /// alone without an error. A DataAccessException, for example from normalizing the name, is
        /// swallowed and nothing is removed.
        /// </summary>
        public void RemoveItem(string itemName)
        {
            try
            {
                string name = Utilities.NormalizeItemName(itemName);
                bool skip = !(name[0] == '_');
                if (!skip)
                {
                    return;
                }

                CacheTable table = (CacheTable)this.GetVariables().Get(name);
                skip = table == null;
                if (!skip)
                {
                    this.GetVariables().Remove(name);
                    // The removed table's name is cleared after it leaves Variables.
                    table.Name = "";
                }
            }
            catch (DataAccessException)
            {
            }
        }

        public void Flush()
        {
            // With no FlushHandler set, flushing does nothing.
            bool skip = FlushHandler == null;
            if (!skip)
            {
                FlushHandler.Complete(this);
            }
        }

        public IAsyncHandler CurrentHandler()
        {
            IAsyncHandler handler = (IAsyncHandler)handlers.Get(0);
            return handler;
        }

        public CacheTable CurrentMetaTable()
        {
            CacheTable table = (CacheTable)metas.Get(0);
            return table;
        }

        public ColumnConverter GetVariables()
        {
            ColumnConverter variables = Variables;
            return variables;
        }

        /// <summary>
        /// GetFunction, GetFactory, GetProvider, GetSource and GetTemplate all delegate to
        /// FunctionResolver and pass this context along for the lookup.
        /// </summary>
        public FunctionDescriptor GetFunction(string name)
        {
            FunctionDescriptor function = FunctionResolver.ResolveFunction(name, this);
            return function;
        }

        public TypeDescriptor GetFactory(string name)
        {
            TypeDescriptor factory = FunctionResolver.ResolveType(name, this);
            return factory;
        }

        /// <summary>
        /// Resolves a static method and calls it with the string arguments. When the first
        /// parameter is an IDocumentModel, an ISessionState built on this context is passed first
        /// and the strings follow it. For example, a method taking (IDocumentModel, string, string)
        /// with arguments ["a","b"] receives the state, "a" and "b".
        /// </summary>
        public object InvokeMethod(string className, string methodName, string[] arguments)
        {
            object value = null;
            System.Reflection.MethodInfo method;
            System.Reflection.ParameterInfo[] parameters;
            object[] values;
            int offset;
            try
            {
                method = FunctionResolver.ResolveMethod(className, methodName, arguments, this);
                parameters = method.GetParameters();
                values = new object[parameters.Length];
                offset = 0;
                bool skip = parameters.Length < 1 || !(parameters[0].ParameterType == typeof(IDocumentModel));
                if (!skip)
                {
                    values[0] = new ISessionState(this);
                    offset = 1;
                }

                Clock.Copy(arguments, 0, values, offset, arguments.Length);
                // The null target means only static methods can be called this way.
                value = method.Invoke(null, values);
            }
            catch (System.Exception ex)
            {
                string message = "Execute '" + className + "." + methodName + "' function failed: " + ErrorMessages2.GetMessage(ex);
                // MethodInfo.Invoke wraps an exception thrown by the called method in a
                // TargetInvocationException. Adding the inner message keeps the method's own error
                // in the text.
                bool skip = ex.InnerException == null;
                if (!skip)
                {
                    message = message + " " + ErrorMessages2.GetMessage(ex.InnerException);
                }

                // Every failure, including a failed resolution, surfaces as "rsb:invoke_function".
                throw new DataAccessException("rsb:invoke_function", message);
            }

            object result = value;
            return result;
        }

        public CacheTable LookupTable(string itemName)
        {
            CacheTable table = this.FindItem(itemName);
            return table;
        }

        /// <summary>
        /// Returns an existing item under its normalized name, even a reserved one. Only the
        /// creation of a new name that starts with "_" is refused. A new table is stored and named
        /// after the normalized name.
        /// </summary>
        public CacheTable GetOrCreateItem(string itemName)
        {
            string name = Utilities.NormalizeItemName(itemName);
            CacheTable table = (CacheTable)this.GetVariables().Get(name);
            bool exists = !(table == null);
            if (!exists)
            {
                exists = !(name[0] == '_');
                if (!exists)
                {
                    throw new DataAccessException("rsb:create_item", "Item names starting with the character '_' are reserved for internal items.Such items cannot be created.  Item name \"" + name + "\".");
                }

                table = new CacheTable();
                this.GetVariables().Put(name, table);
                table.Name = name;
            }

            CacheTable result = table;
            return result;
        }

        /// <summary>
        /// Unlike GetOrCreateItem, this method neither normalizes the name nor refuses "_" names.
        /// That is how the constructor creates the reserved tables.
        /// </summary>
        public CacheTable GetOrCreateTable(string name)
        {
            CacheTable table = (CacheTable)this.GetVariables().Get(name);
            bool exists = !(table == null);
            if (!exists)
            {
                table = new CacheTable();
                this.GetVariables().Put(name, table);
                table.Name = name;
            }

            CacheTable result = table;
            return result;
        }

        public ProviderInfo GetProvider(string name)
        {
            ProviderInfo provider = FunctionResolver.ResolveProvider(name, this);
            return provider;
        }

        /// <summary>
        /// A name that fails normalization gives null instead of an exception. LookupTable returns
        /// the same result.
        /// </summary>
        public CacheTable FindItem(string itemName)
        {
            try
            {
                string name = Utilities.NormalizeItemName(itemName);
                CacheTable table = (CacheTable)this.GetVariables().Get(name);
                return table;
            }
            catch (DataAccessException)
            {
                return null;
            }
        }

        /// <summary>
        /// Uses the name exactly as given, with no normalization.
        /// </summary>
        public CacheTable GetItem(string name)
        {
            CacheTable table = (CacheTable)this.GetVariables().Get(name);
            return table;
        }

        public ExecutionEngine GetDataEngine()
        {
            ExecutionEngine engine = Response.Engine;
            return engine;
        }

        public IIdentity GetSource(string name)
        {
            IIdentity source = FunctionResolver.ResolveSource(name, this);
            return source;
        }

        public TemplateInfo GetTemplate(string name)
        {
            TemplateInfo template = FunctionResolver.ResolveTemplate(name, this);
            return template;
        }

        public ColumnValue GetStream()
        {
            ColumnValue stream = this.GetBaseStream();
            return stream;
        }

        /// <summary>
        /// Tries prefix1, prefix2 and so on until GetItem finds no item under the name. For
        /// example, with prefix "tmp" and "tmp1" taken, it returns "tmp2". A null or empty prefix
        /// becomes "_default". The name is not reserved by this method.
        /// </summary>
        public string GenerateUniqueName(string prefix)
        {
            string name;
            bool valid = prefix != null && !prefix.Equals("");
            if (!valid)
            {
                prefix = "_default";
            }

            lock (this)
            {
                int index = 1;
                bool exists;
                do
                {
                    name = prefix + index;
                    index++;
                    exists = !(GetItem(name) == null);
                } while (exists);
            }

            return name;
        }

        /// <summary>
        /// Builds a fresh context on the same host with its own stacks and items. It takes over
        /// this context's current meta table, shares Sections, and copies the named objects. A null
        /// handler is refused with "newCleanContext".
        /// </summary>
        public ExecutionContext CreateCleanContext(IAsyncHandler handler, ColumnValue responseStream, ColumnValue sourceStream)
        {
            bool valid = !(handler == null);
            if (!valid)
            {
                throw new DataAccessException("newCleanContext", "Callback can't be null.");
            }

            ExecutionContext context = new ExecutionContext(this.host, handler, responseStream, sourceStream);
            CacheTable meta = PeekMeta();
            // The new context's own _meta is replaced in Variables. It is then popped off its meta
            // stack and this context's meta is pushed in its place, so both the item and the stack
            // top point at the shared table.
            context.Variables.Put("_meta", meta);
            context.PopMeta();
            context.PushMeta(meta);
            context.Sections = Sections;
            // The entries are copied one by one into the new context's own map. Later SetObject
            // calls in either context do not change the other.
            ItemEnumerator keys = objects.Keys();
            while (keys.HasNext())
            {
                object key = keys.Next();
                context.objects.Put(key, objects.Get(key));
            }

            ExecutionContext result = context;
            return result;
        }

        /// <summary>
        /// Matching is exact and case-sensitive. Each call returns a new service instance. A null
        /// or unknown name gives null.
        /// </summary>
        public object GetService(string name)
        {
            bool valid = !(name == null);
            if (!valid)
            {
                return null;
            }

            valid = !name.Equals("file.service");
            if (!valid)
            {
                return new FileService(this);
            }

            valid = !name.Equals("language.service");
            if (!valid)
            {
                return new LanguageService(this);
            }

            valid = !name.Equals("log.service");
            if (!valid)
            {
                return new LogService(this);
            }

            return null;
        }

        public IAsyncHandler PeekHandler()
        {
            IAsyncHandler handler = (IAsyncHandler)handlers.Peek();
            return handler;
        }

        public CacheTable PeekInput()
        {
            CacheTable table = (CacheTable)inputs.Peek();
            return table;
        }

        public CacheTable PeekMeta()
        {
            CacheTable table = (CacheTable)metas.Peek();
            return table;
        }

        public CacheTable PeekFormat()
        {
            CacheTable table = (CacheTable)this.formats.Peek();
            return table;
        }

        /// <summary>
        /// The four Pop methods swallow any exception from their stack and return null in that
        /// case.
        /// </summary>
        public IAsyncHandler PopHandler()
        {
            try
            {
                IAsyncHandler handler = (IAsyncHandler)handlers.Pop();
                return handler;
            }
            catch (System.Exception)
            {
            }

            return null;
        }

        public CacheTable PopInput()
        {
            try
            {
                CacheTable table = (CacheTable)inputs.Pop();
                return table;
            }
            catch (System.Exception)
            {
            }

            return null;
        }

        public CacheTable PopMeta()
        {
            try
            {
                CacheTable table = (CacheTable)metas.Pop();
                return table;
            }
            catch (System.Exception)
            {
            }

            return null;
        }

        public CacheTable PopFormat()
        {
            try
            {
                CacheTable table = (CacheTable)this.formats.Pop();
                return table;
            }
            catch (System.Exception)
            {
            }

            return null;
        }

        /// <summary>
        /// Scans every key of the _input item, not the current top of the input stack. Only keys
        /// that start with "@" are acted on, and only each key's first value is used. Later keys
        /// overwrite Format and Action set by earlier ones. The key list is read once, before the
        /// loop changes the table.
        /// </summary>
        public void ApplyInputDirectives()
        {
            CacheTable input = this.GetOrCreateTable("_input");
            CacheTable meta = PeekMeta();
            NodeList keys = input.GetKeys("*");
            bool isFormat = false;
            int index = 0;
            while (index < keys.Size())
            {
                string key = (string)keys.Get(index);
                string value = (string)input.GetValues(key, true).Get(0);
                if (key.StartsWith("@"))
                {
                    // "@format" with value v is treated as "@" plus v. For example "@format=json"
                    // acts as "@json". An unknown value falls through to the last branch and
                    // becomes the format name as given.
                    if (key.Equals("@format"))
                    {
                        isFormat = true;
                        key = "@" + value;
                    }

                    if (key.Equals("@html"))
                    {
                        Response.Format = "html";
                    }
                    else if (key.Equals("@html-x"))
                    {
                        Response.Format = "html";
                        Utilities.ApplyOptions("ex_non_rss", Response);
                    }
                    else if (key.Equals("@info"))
                    {
                        Response.Action = "info";
                    }
                    else if (key.Equals("@info-j"))
                    {
                        Response.Format = "info-j";
                        Response.Action = "info";
                    }
                    else if (key.Equals("@x-http-method"))
                    {
                        string method = meta.GetString("", false);
                        if (method == null || ColumnDefinitionBuilder.EqualsIgnoreCase(method, "post") || ColumnDefinitionBuilder.EqualsIgnoreCase(method, "get"))
                        {
                            meta.Set("data:httpmethod", value.ToLower());
                        }
                    }
                    else if (key.Equals("@odata"))
                    {
                        Response.Format = "odata";
                    }
                    else if (key.Equals("@odataj"))
                    {
                        Response.Format = "odata_json";
                    }
                    else if (key.Equals("@infoxml"))
                    {
                        Response.Format = "infoxml";
                        Response.Action = "info";
                    }
                    else if (key.Equals("@json"))
                    {
                        Response.Format = "json";
                    }
                    else if (key.Equals("@json-x"))
                    {
                        Response.Format = "json";
                        Utilities.ApplyOptions("ex_non_rss", Response);
                    }
                    else if (key.Equals("@jsonp") || key.Equals("@callback"))
                    {
                        // The callback name comes from the directive's value, then the first
                        // "callback" input, then the first "jsonp" input, then "jsonpResponse".
                        // For example, an empty "@jsonp" with callback=cb gives Callback "cb".
                        Response.Format = "jsonp";
                        if (Utilities.IsEmpty(value))
                        {
                            NodeList values = input.GetValues("callback", true);
                            if (values != null)
                            {
                                value = (string)values.Get(0);
                            }
                        }

                        if (Utilities.IsEmpty(value))
                        {
                            NodeList values = input.GetValues("jsonp", true);
                            if (values != null)
                            {
                                value = (string)values.Get(0);
                            }
                        }

                        if (Utilities.IsEmpty(value))
                        {
                            value = "jsonpResponse";
                        }

                        Response.Callback = value;
                    }
                    else if (key.Equals("@rss"))
                    {
                        Response.Format = "rss";
                    }
                    else if (key.Equals("@csv"))
                    {
                        Response.Format = "csv";
                    }
                    else if (key.Equals("@console"))
                    {
                        Response.Format = "console";
                    }
                    else if (key.Equals("@csv-x"))
                    {
                        Response.Format = "csv";
                        Utilities.ApplyOptions("ex_non_rss", Response);
                    }
                    else if (key.Equals("@tsv"))
                    {
                        Response.Format = "tsv";
                    }
                    else if (key.Equals("@tsv-x"))
                    {
                        Response.Format = "tsv";
                        Utilities.ApplyOptions("ex_non_rss", Response);
                    }
                    else if (key.Equals("@ctable"))
                    {
                        Response.CompactTable = true;
                    }
                    else if (key.Equals("@infocon"))
                    {
                        Response.Action = "info";
                        Response.Format = "infocon";
                    }
                    else if (key.Equals("@igoogle"))
                    {
                        // Only the value "info" switches to the info action; any other value marks
                        // the response as embedded.
                        if (value.Equals("info"))
                        {
                            Response.Action = "info";
                            Response.Format = "googlegadgetinfo";
                        }
                        else
                        {
                            Response.Embedded = true;
                        }
                    }
                    else if (key.Equals("@xls"))
                    {
                        Response.Format = "iqy";
                        Response.Action = "info";
                    }
                    else if (key.Equals("@xls-x"))
                    {
                        Response.Format = "iqy";
                        Response.Action = "info";
                        Utilities.ApplyOptions("ex_non_rss", Response);
                    }
                    else if (key.Equals("@atom"))
                    {
                        Response.Format = "atom";
                    }
                    else if (key.Equals("@csize"))
                    {
                        Response.ChunkSize = value;
                    }
                    else if (key.Equals("@soap"))
                    {
                        Response.Format = "soap";
                    }
                    else if (key.Equals("@fmtoptions"))
                    {
                        Utilities.ApplyOptions(value, Response);
                    }
                    else if (key.Equals("@wsdl"))
                    {
                        Response.Action = "info";
                        Response.Format = "wsdl";
                    }
                    else if (key.StartsWith("@odata"))
                    {
                        Response.Format = "odata";
                    }
                    else if (key.StartsWith("@dsdefault"))
                    {
                        Response.Format = "dsdefault";
                    }
                    else if (key.Equals("@phone"))
                    {
                        Response.Format = "phone";
                    }
                    else if (key.Equals("@phoneinfo"))
                    {
                        Response.Format = "phoneinfo";
                        Response.Action = "info";
                    }
                    else if (key.Equals("@" + ConstantNames.Parameter))
                    {
                        Response.Parameter = value;
                    }
                    else
                    {
                        if (isFormat)
                        {
                            Response.Format = value;
                        }
                        else if (key.StartsWith("@ns:"))
                        {
                            NamespaceDeclaration declaration = new NamespaceDeclaration();
                            // Dropping the "@" and prefixing "xml" means "@ns:p" with value u is
                            // parsed as the declaration xmlns:p=u. "@xmlns:p" gives the same
                            // result below.
                            declaration.Parse("xml" + ColumnDefinitionBuilder.Substring(key, 1) + "=" + value);
                            if (declaration.Prefix != null)
                            {
                                input.AddNamespace(declaration.Prefix, declaration.Uri);
                            }
                        }
                        else if (key.StartsWith("@xmlns:"))
                        {
                            NamespaceDeclaration declaration = new NamespaceDeclaration();
                            declaration.Parse(ColumnDefinitionBuilder.Substring(key, 1) + "=" + value);
                            if (declaration.Prefix != null)
                            {
                                input.AddNamespace(declaration.Prefix, declaration.Uri);
                            }
                        }
                        else
                        {
                            // Any other "@" key, when no "@format" was seen, has its entry in
                            // _input set to a null list.
                            input.Set(key, (NodeList)null);
                        }
                    }
                }

                index++;
            }
        }

        public void PushHandler(IAsyncHandler handler)
        {
            handlers.Push(handler);
        }

        public void PushInput(CacheTable table)
        {
            inputs.Push(table);
        }

        public void RunHandler(CacheTable table)
        {
            IAsyncHandler handler = this.PeekHandler();
            handler.Process(this, table);
        }

        public void RunCurrentHandler(CacheTable table)
        {
            // Index 0 of the handler stack, which InsertHandler fills. It is not necessarily the
            // handler that RunHandler's Peek returns.
            IAsyncHandler handler = (IAsyncHandler)handlers.Get(0);
            handler.Process(this, table);
        }

        public void PushMeta(CacheTable table)
        {
            metas.Push(table);
        }

        public void PushFormat(CacheTable table)
        {
            this.formats.Push(table);
        }

        public void InsertHandler(IAsyncHandler handler)
        {
            handlers.Insert(handler, 0);
        }

        public void SetMode(int mode)
        {
            Mode = mode;
        }

        public void SetSourceStreamValue(ColumnValue stream)
        {
            SourceStream = stream;
        }

        public ColumnValue GetBaseStream()
        {
            ColumnValue stream = SourceStream;
            return stream;
        }

        public ResponseOptions GetResponse()
        {
            ResponseOptions options = Response;
            return options;
        }

        public object GetObject(string objName)
        {
            bool missing = objName == null;
            if (!missing)
            {
                // Names are upper-cased, so "Foo" and "FOO" reach the same object. A null name
                // gives null.
                string key = objName.ToUpper();
                missing = !objects.ContainsKey(key);
                if (!missing)
                {
                    object value = objects.Get(key);
                    return value;
                }
            }

            object result = null;
            return result;
        }

        /// <summary>
        /// A null value removes the entry when it exists, and any other value replaces it. A null
        /// name is refused with "rsb:setObject".
        /// </summary>
        public void SetObject(string objName, object value)
        {
            bool missing = objName == null;
            if (!missing)
            {
                string key = objName.ToUpper();
                missing = value == null;
                if (!missing)
                {
                    objects.Put(key, value);
                }
                else
                {
                    missing = !objects.ContainsKey(key);
                    if (!missing)
                    {
                        objects.Remove(key);
                    }
                }
            }
            else
            {
                throw new DataAccessException("rsb:setObject", "The 'objName' can not be null.");
            }
        }
    }
}
