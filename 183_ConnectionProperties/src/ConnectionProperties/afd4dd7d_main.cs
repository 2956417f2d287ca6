/*
 * Handles one scripted request end to end: a response writer that sends bytes or error text to a
 * stream, an Info keyword that checks its attributes and renders them into an element, and a
 * per-request context object. The context owns a map of named items and separate stacks for
 * current input, output, meta and callback items. Each nested script run pushes its non-null
 * arguments onto those stacks and pops them again in a finally block. The context also turns
 * @-prefixed input parameters into output format settings, builds child contexts that share parts
 * of its state, and dispatches reflected function calls, routes and services through its function
 * table.
 */
#pragma warning disable 109


namespace ConnectionProperties {
  /// <summary>
  /// Response callback that writes either the prepared response bytes or an error line to the
  /// context's response stream, flushing after each write.
  /// </summary>
  internal sealed class ResponseWriter : ResponseHandlerBase, IQueueHost {
    public void Write(RequestContext context, AttributeItem item) {
    }
    public void WriteResponse(RequestContext context) {
      // The payload is taken from the context's options rather than passed in, so it must be set
      // on the options before this is called.
      byte[] content = context.Options.ResponseBytes;
      try {
        // A missing stream or missing bytes is treated as nothing to send and returns quietly
        // rather than failing.
        bool skip = context.ResponseStream == null || content == null;
        if (!skip) {
          context.ResponseStream.Write(content);
          context.ResponseStream.Flush();
        }
      } catch(System.IO.IOException ex) {
        throw new QueueException("rsb:write_response", "The MelmeTro Engine failed to write to the response because of the following error. " + MelmeTroException.GetMessage(ex));
      }
    }
    public void WriteError(RequestContext context, QueueException error) {
      try {
        // With no stream or no error nothing is written, so the caller sees no output and no
        // exception.
        bool skip = context.ResponseStream == null || error == null;
        if (!skip) {
          // The error body always begins with the ERROR: marker, before either the generic or the
          // detailed text.
          context.ResponseStream.Write(TextEncoder.GetBytes("ERROR:"));
          // The skip flag is reused with the opposite sense here: it is false when the
          // prevent_error_details option is enabled.
          skip = !AttributeNames.IsOptionEnabled("prevent_error_details", context.Options);
          if (!skip) {
            // With prevent_error_details on, only the generic text is sent and the exception
            // message stays out of the response.
            context.ResponseStream.Write(TextEncoder.GetBytes("Internal Server Error."));
          } else {
            // Otherwise the full message of the caught error follows the marker.
            context.ResponseStream.Write(TextEncoder.GetBytes(MelmeTroException.GetMessage(error)));
          }
          context.ResponseStream.Flush();
        }
      } catch(System.IO.IOException ex) {
        throw new QueueException("rsb:write_response", "The MelmeTro Engine failed to write to the response because of the following error. " + MelmeTroException.GetMessage(ex));
      }
    }
    public void Complete(RequestContext context) {
    }
  }
}

namespace ConnectionProperties {
  /// <summary>
  /// Script keyword that does no work when it runs; its constructor validates the tag's attributes
  /// and prebuilds an element describing them, which GetOutput returns.
  /// </summary>
  internal sealed class InfoDirective : ScriptKeyword {
    private CommandContext command;
    /// <summary>
    /// Resolved once from the static Descriptor for this command and used as the tag name in every
    /// rendered line.
    /// </summary>
    private string elementName = null;
    /// <summary>
    /// Filled in by the constructor, so GetOutput returns an element for any successfully built
    /// instance.
    /// </summary>
    private ElementOutput output = null;
    public InfoDirective(CommandContext command) {
      {
        this.command = command;
        elementName = Descriptor.GetName(command);
        string description = "";
        string keywords = "";
        string title = "";
        // Defaults to list when no treatas attribute is present; every other recognized attribute
        // defaults to an empty value.
        string treatAs = "list";
        string url = "";
        string properties = "";
        // Three-state flag: -1 means no validate attribute was given, 1 means true and 0 means any
        // other value.
        int validate = -1;
        string compileOptions = "";
        string connection = "";
        string restrictUser = "";
        string restrictRole = "";
        // Collects attributes in the other prefix so they can be echoed after the fixed ones in
        // the opening tag.
        ContextVariables<string, string> otherAttributes = new ContextVariables<string, string>();
        // The node is validated before any attribute is read, so a node rejected there never
        // reaches the matching loop.
        KeywordValidator.Validate(this.command.GetNode());
        ChildIterator attributes = this.command.Attributes.GetIterator();
        while (attributes.HasNext()) {
          ScopedAttribute attribute = (ScopedAttribute)(attributes.Next());
          string name = attribute.GetName();
          string value = attribute.GetValue();
          // Checks run in this order and the first match wins. The desc, title and url checks are
          // case-sensitive prefix tests on the raw name, so description and descr both set the
          // description, while Title falls through to the later checks.
          bool matched = name.StartsWith("desc");
          if (matched) {
            description = value;
          } else {
            matched = name.StartsWith("title");
            if (matched) {
              title = value;
            } else {
              matched = name.StartsWith("url");
              if (matched) {
                url = value;
              } else {
                // From here most names are lowercased and compared exactly, so TreatAs and TREATAS
                // both match.
                matched = name.ToLower().Equals("treatas");
                if (matched) {
                  treatAs = value;
                } else {
                  matched = name.ToLower().Equals("keywords");
                  if (matched) {
                    keywords = value;
                  } else {
                    // A prefix test, so properties, props and prop all set the same value.
                    matched = name.ToLower().StartsWith("prop");
                    if (matched) {
                      properties = value;
                    } else {
                      matched = name.ToLower().Equals("validate");
                      if (matched) {
                        // Any casing of true gives 1; every other value, including an empty one,
                        // gives 0 rather than leaving the flag unset.
                        validate = value.ToLower().Equals("true") ? 1 : 0;
                      } else {
                        matched = name.ToLower().Equals("compileoptions");
                        if (matched) {
                          compileOptions = value;
                        } else {
                          matched = name.ToLower().Equals("connection");
                          if (matched) {
                            connection = value;
                          } else {
                            matched = name.ToLower().Equals("restrictuser");
                            if (matched) {
                              restrictUser = value;
                            } else {
                              matched = name.ToLower().Equals("restrictrole");
                              if (matched) {
                                restrictRole = value;
                              } else {
                                // An unmatched name is accepted only when its prefix is other, and
                                // it is stored under a key that puts other: back in front of the
                                // local name.
                                matched = attribute.GetPrefix().Equals("other");
                                if (matched) {
                                  otherAttributes.Add("other:" + name, value);
                                } else {
                                  // Any other attribute name aborts construction with a
                                  // ScriptException naming this keyword.
                                  throw new ScriptException(GetElementName(), "Attribute " + name + " is not recognized by Info keyword.", this.command);
                                }
                              }
                            }
                          }
                        }
                      }
                    }
                  }
                }
              }
            }
          }
        }
        // Builds the opening tag, and each step closes the previous attribute's quote before
        // opening the next, e.g. description="x" keywords="" title="" ... ending with a trailing
        // quote and space.
        SqlTextBuilder builder = new SqlTextBuilder();
        builder.Append("<").Append(GetElementName()).Append(" description=\"").Append(description);
        builder.Append("\" keywords=\"").Append(keywords);
        builder.Append("\" title=\"").Append(title);
        builder.Append("\" treatas=\"").Append(treatAs);
        builder.Append("\" url=\"").Append(url);
        builder.Append("\" properties=\"").Append(properties);
        builder.Append("\" compileoptions=\"").Append(compileOptions);
        builder.Append("\" connection=\"").Append(connection);
        builder.Append("\" restrictuser=\"").Append(restrictUser);
        builder.Append("\" restrictrole=\"").Append(restrictRole);
        // Extra attributes follow the fixed ones in the order the map's key iterator returns them.
        ChildIterator keys = otherAttributes.GetKeys();
        while (keys.HasNext()) {
          string key = (string)(keys.Next());
          builder.Append("\" ").Append(key).Append("=\"").Append(otherAttributes.Get(key));
        }
        builder.Append("\" ");
        // The validate attribute appears only when it was given, so output for -1 omits it and 0
        // or 1 render as false or true.
        bool noValidate = validate == -1;
        if (!noValidate) {
          builder.Append("validate=\"").Append(validate == 1 ? "true" : "false").Append("\" ");
        }
        builder.Append(">");
        // The element is tagged with the keyword name and the normalized path of the script source
        // the command came from.
        this.output = new ElementOutput(GetElementName(), AttributeNames.NormalizePath(this.command.Source.Path));
        ElementOutput target = this.output;
        string[] parts = new string[5];
        parts[0] = builder.ToString();
        // A missing or zero-length body is stored as null, so the element gets the opening tag and
        // closing parts without body text between them.
        parts[1] = this.command.Body != null && this.command.Body.GetLength() > 0 ?  this.command.Body.ToString() : null;
        parts[2] = "</";
        parts[3] = GetElementName();
        parts[4] = ">";
        target.SetLines(parts);
      }
    }
    public void Accept(RequestContext context) {
      {
        // Running the keyword only records the command's stage on the context and fires enter and
        // leave notifications back to back; nothing else happens.
        context.SetStage(this.command.Stage);
        context.NotifyEnter(this);
        context.NotifyLeave(this);
      }
    }
    public ElementOutput GetOutput() {
      {
        ElementOutput result = this.output;
        return result;
      }
    }
    public string GetElementName() {
      {
        string result = elementName;
        return result;
      }
    }
    public void Visit(ScriptOutput output) {
      {
        // Script writers get the command plus an explanatory comment; any other output receives
        // just the element name.
        bool notWriter = !(output is ScriptWriter);
        if (!notWriter) {
          WriteDescription((ScriptWriter)(output));
        } else {
          output.Write(GetElementName());
        }
      }
    }
    private void WriteDescription(ScriptWriter writer) {
      {
        // The command line is written only when a command is present, but the trailing comment is
        // written in either case.
        bool noCommand = this.command == null;
        if (!noCommand) {
          writer.WriteCommand(this.command).EndLine();
        }
        writer.WriteComment("There is nothing to be done when Info Executes").EndLine();
      }
    }
    /// <summary>
    /// Shared definition that registers the keyword under the info name together with its prefixed
    /// aliases and an empty extra-name list.
    /// </summary>
    internal static KeywordDefinition Descriptor = new KeywordDefinition("info", "rsb:info", "api:info", "arc:info", new string[0]);
  }
}

namespace ConnectionProperties {
  /// <summary>
  /// Per-request state for script execution: named items, parallel stacks for input, output, meta
  /// and callbacks, option flags, registrations and a case-insensitive object store.
  /// </summary>
  internal sealed class RequestContext {
    /// <summary>
    /// Stack of response callbacks; the constructor pushes the first one, and each Run with a
    /// callback pushes another and pops it when the run ends.
    /// </summary>
    private ObjectStack callbacks;
    /// <summary>
    /// Stack of current input items, seeded with _output by the constructor and extended by Run and
    /// Process.
    /// </summary>
    private ObjectStack itemStack;
    internal PropertyMap Items;
    internal NameResolver Resolver;
    private ObjectStack metaStack;
    private ObjectStack outputStack;
    internal FunctionTable FunctionRegistry;
    /// <summary>
    /// Stack of default script locations whose base entry is null; RunNamed loads scripts relative
    /// to its top.
    /// </summary>
    internal ObjectStack DefaultScope;
    private ScriptEngine scriptEngine = null;
    /// <summary>
    /// Separate property maps for extra items, registrations and cache values; each context starts
    /// with empty ones, although an isolated child shares its parent's registrations.
    /// </summary>
    internal PropertyMap ExtraItems = new PropertyMap();
    internal IContextListener Listener = null;
    internal string LineBreak = "\n";
    public FeatureFlags Options = new FeatureFlags();
    internal PropertyMap Registrations = new PropertyMap();
    internal int Stage = 0;
    internal bool IsEnabled = false;
    internal bool IsReadOnly = false;
    public StreamValue ResponseStream = null;
    public ClockHelper Engine = null;
    internal string Tag = "";
    internal StreamValue stream = null;
    internal EventQueue Dispatcher = null;
    internal PropertyMap Cache = new PropertyMap();
    /// <summary>
    /// Keys are stored upper-cased, so GetObject and SetObject treat names without regard to case.
    /// </summary>
    private PropertyMap objects = new PropertyMap();
    private EventContext eventContext = null;
    /// <summary>
    /// Mode number compared exactly by IsMode; mode 8 skips HTTP setup and mode 7 adds the
    /// _settings item.
    /// </summary>
    private int mode = 8;
    public RequestContext(ScriptEngine scriptEngine, IQueueHost callback, StreamValue responseStream, StreamValue inputStream, EventContext eventContext, int mode) {
      {
        this.scriptEngine = scriptEngine;
        this.eventContext = eventContext;
        this.mode = mode;
        // Clock, resolver and dispatcher come from the engine, so contexts made from one engine
        // share them while each gets its own function table.
        Engine = scriptEngine.GetClock();
        Resolver = scriptEngine.GetResolver();
        Dispatcher = scriptEngine.GetDispatcher();
        FunctionRegistry = new FunctionTable();
        SetStream(inputStream);
        ResponseStream = responseStream;
        Items = new PropertyMap();
        itemStack = new ObjectStack();
        this.outputStack = new ObjectStack();
        this.metaStack = new ObjectStack();
        callbacks = new ObjectStack();
        DefaultScope = new ObjectStack();
        // A null base entry, so DefaultScope.Peek returns null unless a root path is pushed below.
        DefaultScope.Push(null);
        // EnsureItem creates _input if missing; it skips the reserved-name check, which is why
        // these underscore items can be created here.
        AttributeItem input = EnsureItem("_input");
        GetItems().Set("_input", input);
        AttributeItem meta = EnsureItem("_meta");
        AttributeItem output = EnsureItem("_output");
        // _input is attached as a child of _output, so the output item carries the request input
        // with it.
        output.AddChild(input);
        GetItems().Set("_output", output);
        // _output starts as both the current item and the current output, and _meta starts as the
        // current meta, so Peek calls work before any Run.
        this.PushItem(output);
        PushOutput(output);
        PushMeta(meta);
        callbacks.Push(callback);
        // The root item is registered under the single-underscore name.
        AttributeItem root = new RootItem(this);
        GetItems().Set("_", root);
        // Mode 8 skips all HTTP setup and the root path push, leaving null as the only default
        // scope.
        bool skip = IsMode(8);
        if (!skip) {
          HttpContextAdapter http = HttpContextProvider.GetCurrent();
          bool noHttp = http == null;
          if (!noHttp) {
            // Inside a web request, line breaks become HTML breaks and request, response, header
            // and cookie items are added; _session is added only when a session exists.
            LineBreak = "<br/>";
            GetItems().Set("_httpheaders", http.CreateItem("_httpheaders", this));
            GetItems().Set("_request", http.CreateItem("_request", this));
            GetItems().Set("_response", http.CreateItem("_response", this));
            GetItems().Set("_cookies", http.CreateItem("_cookies", this));
            bool noSession = http.GetSession() == null;
            if (!noSession) {
              GetItems().Set("_session", http.CreateItem("_session", this));
            }
            // The default scope becomes the web application's mapped root, or the engine's root
            // path when there is no HTTP context.
            DefaultScope.Push(http.MapPath("~"));
          } else {
            DefaultScope.Push(scriptEngine.GetRootPath());
          }
        }
        LogItem logItem = new LogItem(this);
        GetItems().Set(LogItem.LogItemName, logItem);
        AboutItem aboutItem = new AboutItem(this);
        GetItems().Set("_about", aboutItem);
        ContextItem contextItem = new ContextItem(this);
        GetItems().Set("_context", contextItem);
        ProfileItem profileItem = new ProfileItem(this);
        GetItems().Set(ProfileItem.ProfileItemName, profileItem);
        EngineItem engineItem = new EngineItem(this);
        GetItems().Set("_rsb", engineItem);
        // The _settings item is registered only when the mode is exactly 7.
        skip = !IsMode(7);
        if (!skip) {
          SettingsItem settingsItem = new SettingsItem(this);
          GetItems().Set("_settings", settingsItem);
        }
        // Runs last because the formatter chain needs the resolver and event context assigned
        // above.
        this.InitializeFormatter();
      }
    }
    public void Register(Registration registration) {
      {
        // The key is normalized first, so registering another registration whose name normalizes
        // the same replaces the earlier one.
        Registrations.Set(AttributeNames.NormalizeKey(registration.Name), registration);
      }
    }
    public void Unregister(Registration registration) {
      {
        // Unregistering looks up by the registration's name only; any registration stored under
        // that normalized name is removed, and a missing one is ignored.
        bool missing = Registrations.Get(AttributeNames.NormalizeKey(registration.Name)) == null;
        if (!missing) {
          Registrations.Remove(AttributeNames.NormalizeKey(registration.Name));
        }
      }
    }
    public bool IsMode(int value) {
      {
        bool result = mode == value;
        return result;
      }
    }
    public void RunNamed(string name, AttributeItem input, IQueueHost callback, AttributeItem output, AttributeItem meta) {
      {
        // The script is loaded relative to the current top of DefaultScope, which is null in mode
        // 8 unless something was pushed since.
        IScript script = AttributeNames.LoadScript(this, (string)DefaultScope.Peek(), name);
        Run(script, input, callback, output, meta, name);
      }
    }
    public void RunRoute(CallDefinition definition, AttributeItem input, IQueueHost callback, AttributeItem output, AttributeItem meta) {
      {
        IScript script = new CommandScript(definition);
        // Route scripts are wrapped from the call definition and named by the command name derived
        // from it.
        Run(script, input, callback, output, meta, AttributeNames.GetCommandName(definition));
      }
    }
    private void Run(IScript script, AttributeItem input, IQueueHost callback, AttributeItem output, AttributeItem meta, string scriptName) {
      {
        try {
          // Each non-null argument is pushed onto its own stack; null arguments leave the current
          // top in place, so the script inherits the caller's item, output, meta or callback.
          bool present = input != null;
          if (!present) {
          } else {
            this.PushItem(input);
          }
          present = output != null;
          if (!present) {
          } else {
            PushOutput(output);
          }
          present = meta != null;
          if (!present) {
          } else {
            PushMeta(meta);
          }
          present = callback != null;
          if (!present) {
          } else {
            this.PushCallback(callback);
          }
          // The script name is recorded only if none is set yet, so in nested runs the first
          // script's name is kept.
          present = Options.ScriptName == null;
          if (!present) {
          } else {
            Options.ScriptName = scriptName;
          }
          // The second argument is passed as true on every run started through this method.
          script.Execute(this, true);
        } finally {
          // The finally block pops exactly the stacks that were pushed, using the same null tests,
          // so the stacks stay balanced even when the script throws.
          bool pushed = input != null;
          if (!pushed) {
          } else {
            this.PopItem();
          }
          pushed = output != null;
          if (!pushed) {
          } else {
            PopOutput();
          }
          pushed = meta != null;
          if (!pushed) {
          } else {
            this.PopMeta();
          }
          pushed = callback != null;
          if (!pushed) {
          } else {
            PopCallback();
          }
        }
      }
    }
    public void Dispatch(string name, AttributeItem input, ILinkVisitor visitor, AttributeItem output, AttributeItem meta) {
      {
        // Queued rather than run here; the dispatcher receives this context's event context along
        // with the arguments.
        Dispatcher.EnqueueWithContext(name, input, visitor, output, meta, eventContext);
      }
    }
    public AttributeItem NewItem() {
      {
        AttributeItem item = new AttributeItem();
        return item;
      }
    }
    public ItemList Process(FeedReader reader, AttributeItem input, AttributeItem feed, AttributeItem header) {
      {
        ItemList results = new ItemList();
        // The reader's mode is reset to the default for every call.
        reader.ReadMode = FeedReader.ModeDefault;
        try {
          // Query values are included only when an input item is given, and that input is pushed
          // as the current item while reading.
          bool hasInput = input != null;
          if (!hasInput) {
            reader.IncludeQuery = false;
          } else {
            reader.IncludeQuery = true;
            this.PushItem(input);
          }
          bool noFeed = feed == null;
          if (!noFeed) {
            // With a feed item the reader parses that feed; otherwise it reads through this
            // context.
            reader.ReadFeed(this, feed);
          } else {
            reader.Read(this);
          }
          ItemList items = reader.GetItems();
          // The reader's first entry is a header row, so a list of size 1 or less produces an
          // empty result. With 4 entries, entry 0 is the header and entries 1 to 3 become the
          // results.
          bool hasItems = items != null && items.Size() > 1;
          if (!hasItems) {
          } else {
            // The header row is copied into the caller's header item only when reading without a
            // feed and a header item was supplied.
            bool skipHeader = feed != null || header == null;
            if (!skipHeader) {
              header.CopyFrom((AttributeItem)items.GetAt(0), true);
            }
            for (int index = 1; index < items.Size(); index++) {
              results.Add(items.ValueAt(index));
            }
          }
        } finally {
          // Matches the push above so the item stack stays balanced if reading throws.
          bool hasInput = input != null;
          if (!hasInput) {
          } else {
            this.PopItem();
          }
        }
        ItemList result = results;
        return result;
      }
    }
    private void InitializeFormatter() {
      {
        // The event-context formatter is wrapped by a resolving formatter, and the outer one
        // becomes the options' formatter.
        IFormatter eventFormatter = new EventContextFormatter(Resolver, eventContext);
        IFormatter formatter = new ResolvingFormatter(eventFormatter, Resolver);
        Options.Formatter = formatter;
      }
    }
    public string RenderValue(string name) {
      {
        // Returns null when there is no event context or no value. Byte arrays, stream values and
        // plain streams are read fully and converted to text; any other object uses ToString.
        string text = null;
        bool hasContext = eventContext != null;
        if (!hasContext) {
        } else {
          object value = eventContext.GetValue(name);
          bool isBytes = value is byte[];
          if (!isBytes) {
            bool isStreamValue = value is StreamValue;
            if (!isStreamValue) {
              bool isStream = value is System.IO.Stream;
              if (!isStream) {
                bool hasValue = value != null;
                if (!hasValue) {
                } else {
                  text = value.ToString();
                }
              } else {
                // Raw streams are wrapped in a StreamValue first so the same read-all helper
                // serves both stream cases.
                text = PropertyNameValidator.ToText(PropertyNameValidator.ReadAll(new StreamValue((System.IO.Stream)(value))));
              }
            } else {
              text = PropertyNameValidator.ToText(PropertyNameValidator.ReadAll((StreamValue)(value)));
            }
          } else {
            text = PropertyNameValidator.ToText((byte[])(value));
          }
        }
        string result = text;
        return result;
      }
    }
    public StreamValue GetStreamFor(string name) {
      {
        bool hasContext = eventContext != null;
        if (!hasContext) {
        } else {
          // Mirrors RenderValue but returns a stream: existing StreamValue objects are returned as
          // is, raw streams and byte arrays are wrapped, and other objects become a binary value
          // of their text bytes.
          object value = eventContext.GetValue(name);
          bool isBytes = value is byte[];
          if (!isBytes) {
            bool isStreamValue = value is StreamValue;
            if (!isStreamValue) {
              bool isStream = value is System.IO.Stream;
              if (!isStream) {
                bool hasValue = value != null;
                if (!hasValue) {
                } else {
                  StreamValue textValue = new BinaryValue(PropertyNameValidator.ToBytes(value.ToString()));
                  return textValue;
                }
              } else {
                StreamValue wrapped = new StreamValue((System.IO.Stream)(value));
                return wrapped;
              }
            } else {
              StreamValue existing = (StreamValue)(value);
              return existing;
            }
          } else {
            StreamValue binary = new BinaryValue((byte[])(value));
            return binary;
          }
        }
        // Reached when there is no event context or the value is null.
        return null;
      }
    }
    public void RemoveItem(string name) {
      {
        try {
          string itemName = AttributeNames.NormalizeItemName(name);
          // Names starting with an underscore are internal and are silently kept.
          bool removable = !(itemName[0] == '_');
          if (!removable) {
          } else {
            AttributeItem item = (AttributeItem)GetItems().Get(itemName);
            bool found = item != null;
            if (!found) {
            } else {
              GetItems().Remove(itemName);
              // The removed item's name is cleared so it no longer identifies itself as a
              // registered item.
              item.Name = "";
            }
          }
        } catch(QueueException) {
        }
      }
    }
    public void NotifyEnter(ScriptKeyword keyword) {
      {
        // Listener notifications are optional; with no listener set each notify call does nothing.
        bool hasListener = Listener != null;
        if (!hasListener) {
        } else {
          Listener.OnEnter(this, keyword);
        }
      }
    }
    public void NotifyLeave(ScriptKeyword keyword) {
      {
        bool hasListener = Listener != null;
        if (!hasListener) {
        } else {
          Listener.OnLeave(this, keyword);
        }
      }
    }
    public void NotifyFail(ScriptKeyword keyword, QueueException error) {
      {
        bool hasListener = Listener != null;
        if (!hasListener) {
        } else {
          Listener.OnFail(this, keyword, error);
        }
      }
    }
    public AttributeItem PeekMetaItem() {
      {
        // Reads the meta stack's element at index 0 rather than using Peek.
        AttributeItem item = (AttributeItem)this.metaStack.ElementAt(0);
        return item;
      }
    }
    public PropertyMap GetItems() {
      {
        PropertyMap items = Items;
        return items;
      }
    }
    public Binding ResolveBinding(string name) {
      {
        Binding binding = FunctionRegistry.GetBinding(name, this);
        return binding;
      }
    }
    public ActionHandler ResolveAction(string name) {
      {
        ActionHandler action = FunctionRegistry.GetAction(name, this);
        return action;
      }
    }
    public object InvokeFunction(string target, string function, string[] arguments) {
      {
        object result = null;
        try {
          System.Reflection.MethodInfo method = FunctionRegistry.GetMethod(target, function, arguments, this);
          System.Reflection.ParameterInfo[] parameters = method.GetParameters();
          object[] values = new object[parameters.Length];
          int offset = 0;
          // A target method whose first parameter is a ContextHandle gets a CallBuilder for this
          // context in slot 0, and the string arguments move up one slot. For a method taking a
          // ContextHandle and two strings with two arguments, values has length 3 and the
          // arguments land in slots 1 and 2.
          bool takesContext = parameters.Length >= 1 && parameters[(0)].ParameterType == typeof(ContextHandle);
          if (!takesContext) {
          } else {
            values[(0)] = new CallBuilder(this);
            offset = 1;
          }
          Clock.Copy(arguments, 0, values, offset, arguments.Length);
          // Invoked with a null target, so only static methods can be called this way.
          result = method.Invoke(null, values);
        } catch(System.Exception ex) {
          string[] parts = new string[6];
          parts[0] = "Execute '";
          parts[1] = target;
          parts[2] = ".";
          parts[3] = function;
          parts[4] = "' function failed: ";
          parts[5] = MelmeTroException.GetMessage(ex);
          string message = string.Concat(parts);
          bool hasInner = ex.InnerException != null;
          if (!hasInner) {
          } else {
            message += " " + MelmeTroException.GetMessage(ex.InnerException);
          }
          throw new QueueException("rsb:invoke_function", message);
        }
        object value = result;
        return value;
      }
    }
    public AttributeItem FindItem(string name) {
      {
        AttributeItem item = TryGetItem(name);
        return item;
      }
    }
    public AttributeItem GetOrCreateItem(string name) {
      {
        // Names are normalized before lookup, so differently written forms of one item name
        // resolve to the same item.
        string itemName = AttributeNames.NormalizeItemName(name);
        AttributeItem item = (AttributeItem)GetItems().Get(itemName);
        bool missing = item == null;
        if (!missing) {
        } else {
          // The reserved-name rule applies only when FeatureFlags.IsSet(0) returns false, and only
          // when a new item must be created; existing underscore items are still returned.
          bool allowReserved = FeatureFlags.IsSet(0);
          if (!allowReserved) {
            bool reserved = itemName[0] == '_';
            if (!reserved) {
            } else {
              throw new QueueException("rsb:create_item", "Item names starting with the character '_' are reserved for internal items.Such items cannot be created.  Item name \"" + itemName + "\".");
            }
          }
          // A new item is registered and named with the normalized name, so later lookups find it.
          item = new AttributeItem();
          GetItems().Set(itemName, item);
          item.Name = itemName;
        }
        AttributeItem result = item;
        return result;
      }
    }
    public AttributeItem EnsureItem(string name) {
      {
        // Uses the name exactly as given, with no normalization or reserved-name check; the
        // constructor relies on this for the underscore items.
        AttributeItem item = (AttributeItem)GetItems().Get(name);
        bool exists = item != null;
        if (!exists) {
          item = new AttributeItem();
          GetItems().Set(name, item);
          item.Name = name;
        }
        AttributeItem result = item;
        return result;
      }
    }
    public ValueReference ResolveValue(string name) {
      {
        ValueReference value = FunctionRegistry.GetValue(name, this);
        return value;
      }
    }
    public AttributeItem TryGetItem(string name) {
      {
        // Returns null instead of throwing when normalization rejects the name.
        try {
          string itemName = AttributeNames.NormalizeItemName(name);
          return (AttributeItem)GetItems().Get(itemName);
        } catch(QueueException) {
          return null;
        }
      }
    }
    public AttributeItem LookupItem(string name) {
      {
        // A raw lookup without normalization, which GenerateUniqueName uses to test candidates.
        AttributeItem item = (AttributeItem)GetItems().Get(name);
        return item;
      }
    }
    public IFormatter GetFormatter() {
      {
        IFormatter formatter = Options.Formatter;
        return formatter;
      }
    }
    public CallDefinition ResolveRoute(string name) {
      {
        CallDefinition route = FunctionRegistry.GetRoute(name, this);
        return route;
      }
    }
    public Template ResolveTemplate(string name) {
      {
        Template template = FunctionRegistry.GetTemplate(name, this);
        return template;
      }
    }
    public StreamValue GetOutputStream() {
      {
        StreamValue current = CurrentStream();
        return current;
      }
    }
    public string GenerateUniqueName(string prefix) {
      {
        // Null or empty prefixes fall back to _default.
        bool useDefault = prefix == null || prefix.Equals("");
        if (!useDefault) {
        } else {
          prefix = "_default";
        }
        int counter;
        bool lockTaken = false;
        string candidate;
        try {
          // The lock on this context serializes concurrent callers of this method, but the name is
          // not reserved, so an item with it still has to be created by the caller.
          System.Threading.Monitor.Enter((object)(this), ref lockTaken);
          counter = 1;
          // Counts up from 1 until no item has the name: with prefix row and items row1 and row2
          // present, the result is row3.
          do {
            candidate = prefix + counter++;
            bool free = this.LookupItem(candidate) == null;
            if (!free) {
              continue;
            } else {
              break;
            }
          } while (true);
        } finally {
          bool notLocked = !lockTaken;
          if (!notLocked) {
            System.Threading.Monitor.Exit((object)(this));
          }
        }
        string result = candidate;
        return result;
      }
    }
    public RequestContext CreateChildContext(IQueueHost callback, StreamValue responseStream, StreamValue inputStream, AttributeItem meta) {
      {
        bool hasCallback = callback != null;
        if (!hasCallback) {
          throw new QueueException("newCleanContext", "Callback can't be null.");
        }
        // The child is built from the same engine, event context and mode, and so gets its own
        // fresh items, stacks and options.
        RequestContext child = new RequestContext(scriptEngine, callback, responseStream, inputStream, eventContext, mode);
        bool hasMeta = meta != null;
        if (!hasMeta) {
        } else {
          // The given meta's contents are copied into the child's own _meta item, so later changes
          // on either side stay separate.
          child.PeekMeta().CopyFrom(meta, true);
        }
        // The object map is copied key by key; the child gets its own map holding the same object
        // references.
        ChildIterator keys = objects.KeyIterator();
        while (keys.HasNext()) {
          object key = keys.Next();
          child.objects.Set(key, objects.Get(key));
        }
        // Listener is shared, so enter, leave and fail notifications from the child reach the same
        // listener.
        child.Listener = Listener;
        RequestContext result = child;
        return result;
      }
    }
    public RequestContext CreateIsolatedContext(IQueueHost callback, StreamValue responseStream, StreamValue inputStream) {
      {
        bool hasCallback = callback != null;
        if (!hasCallback) {
          throw new QueueException("newCleanContext", "Callback can't be null.");
        }
        RequestContext child = new RequestContext(scriptEngine, callback, responseStream, inputStream, eventContext, mode);
        // Unlike CreateChildContext, the child shares the parent's current meta item itself: it
        // replaces the child's _meta entry and its initial meta stack entry.
        AttributeItem meta = PeekMeta();
        child.Items.Set("_meta", meta);
        child.PopMeta();
        child.PushMeta(meta);
        // The registrations map is shared by reference, so registering in either context is
        // visible to both.
        child.Registrations = Registrations;
        ChildIterator keys = objects.KeyIterator();
        while (keys.HasNext()) {
          object key = keys.Next();
          child.objects.Set(key, objects.Get(key));
        }
        child.Listener = Listener;
        RequestContext result = child;
        return result;
      }
    }
    public object GetService(string name) {
      {
        bool missing = name == null;
        if (!missing) {
        } else {
          object none = null;
          return none;
        }
        // Each call returns a new service instance for file.service, language.service or
        // log.service; names are matched exactly and unknown or null names return null.
        bool isFile = name.Equals("file.service");
        if (!isFile) {
        } else {
          FileService fileService = new FileService(this);
          FileService fileResult = fileService;
          return fileResult;
        }
        bool isLanguage = name.Equals("language.service");
        if (!isLanguage) {
        } else {
          LanguageService languageService = new LanguageService(this);
          LanguageService languageResult = languageService;
          return languageResult;
        }
        bool isLog = name.Equals("log.service");
        if (!isLog) {
        } else {
          LogService logService = new LogService(this);
          LogService logResult = logService;
          return logResult;
        }
        object result = null;
        return result;
      }
    }
    public IQueueHost PeekCallback() {
      {
        // Returns the innermost callback, i.e. the one pushed by the nearest Run that supplied a
        // callback.
        IQueueHost callback = (IQueueHost)callbacks.Peek();
        return callback;
      }
    }
    public AttributeItem PeekItem() {
      {
        AttributeItem item = (AttributeItem)itemStack.Peek();
        return item;
      }
    }
    public AttributeItem PeekMeta() {
      {
        AttributeItem item = (AttributeItem)(this.metaStack.Peek());
        return item;
      }
    }
    public AttributeItem PeekOutput() {
      {
        AttributeItem item = (AttributeItem)(this.outputStack.Peek());
        return item;
      }
    }
    public IQueueHost PopCallback() {
      {
        // Pop failures are swallowed and reported as null, so popping an empty stack never throws;
        // the other Pop methods behave the same way.
        try {
          IQueueHost callback = (IQueueHost)(callbacks.Pop());
          return callback;
        } catch(System.Exception) {
        }
        return null;
      }
    }
    public AttributeItem PopItem() {
      {
        try {
          AttributeItem item = (AttributeItem)(itemStack.Pop());
          return item;
        } catch(System.Exception) {
        }
        return null;
      }
    }
    public AttributeItem PopMeta() {
      {
        try {
          AttributeItem item = (AttributeItem)(this.metaStack.Pop());
          return item;
        } catch(System.Exception) {
        }
        return null;
      }
    }
    public AttributeItem PopOutput() {
      {
        try {
          AttributeItem item = (AttributeItem)(this.outputStack.Pop());
          return item;
        } catch(System.Exception) {
        }
        return null;
      }
    }
    public void ApplyFormatParameters() {
      {
        // Scans the _input item for names starting with @ and maps them onto format and view
        // options; parameters without @ are left untouched.
        AttributeItem input = EnsureItem("_input");
        AttributeItem meta = PeekMeta();
        ItemList names = input.Query("*");
        bool formatGiven = false;
        for (int index = 0; index < names.Size(); index++) {
          string name = (string)names.ValueAt(index);
          // Only the first value of each parameter is used.
          string value = (string)input.FindValues(name, true).ValueAt(0);
          bool notParameter = !name.StartsWith("@");
          if (!notParameter) {
            // @format is resolved through its value: @format=json is handled exactly like @json,
            // and a value matching no known name is set directly as the format further down.
            bool notFormat = !name.Equals("@format");
            if (!notFormat) {
              formatGiven = true;
              name = "@" + value;
            }
            bool notHtml = !name.Equals("@html");
            if (!notHtml) {
              Options.Format = "html";
              continue;
            }
            bool notHtmlX = !name.Equals("@html-x");
            if (!notHtmlX) {
              Options.Format = "html";
              AttributeNames.EnableOption("ex_non_rss", Options);
              continue;
            }
            bool notInfo = !name.Equals("@info");
            if (!notInfo) {
              Options.ViewMode = "info";
              continue;
            }
            bool notInfoJ = !name.Equals("@info-j");
            if (!notInfoJ) {
              Options.Format = "info-j";
              Options.ViewMode = "info";
              continue;
            }
            bool notHttpMethod = !name.Equals("@x-http-method");
            if (!notHttpMethod) {
              string method = meta.TryGetAttr("", false);
              // The method stored in meta is kept only when it is present and is neither post nor
              // get; otherwise the override's value, lowercased, is stored as data:httpmethod.
              bool keepMethod = method != null && !StringHelper.EqualsIgnoreCase(method, "post") && !StringHelper.EqualsIgnoreCase(method, "get");
              if (!keepMethod) {
                meta.SetAttribute("data:httpmethod", value.ToLower());
              }
              continue;
            }
            bool notOData = !name.Equals("@odata");
            if (!notOData) {
              Options.Format = "odata";
              continue;
            }
            bool notODataJ = !name.Equals("@odataj");
            if (!notODataJ) {
              Options.Format = "odata_json";
              continue;
            }
            bool notInfoXml = !name.Equals("@infoxml");
            if (!notInfoXml) {
              Options.Format = "infoxml";
              Options.ViewMode = "info";
              continue;
            }
            bool notJson = !name.Equals("@json");
            if (!notJson) {
              Options.Format = "json";
              continue;
            }
            bool notJsonX = !name.Equals("@json-x");
            if (!notJsonX) {
              Options.Format = "json";
              AttributeNames.EnableOption("ex_non_rss", Options);
              continue;
            }
            // @jsonp and @callback both select jsonp; an empty value falls back to the first
            // callback parameter, then the first jsonp parameter, and finally to jsonpResponse.
            bool notJsonp = !name.Equals("@jsonp") && !name.Equals("@callback");
            if (!notJsonp) {
              Options.Format = "jsonp";
              bool hasCallbackValue = !AttributeNames.IsEmpty(value);
              if (!hasCallbackValue) {
                ItemList callbackValues = input.FindValues("callback", true);
                bool noCallbackValues = callbackValues != null;
                if (!noCallbackValues) {
                } else {
                  value = (string)(callbackValues.ValueAt(0));
                }
              }
              hasCallbackValue = !AttributeNames.IsEmpty(value);
              if (!hasCallbackValue) {
                ItemList jsonpValues = input.FindValues("jsonp", true);
                bool noJsonpValues = jsonpValues != null;
                if (!noJsonpValues) {
                } else {
                  value = (string)(jsonpValues.ValueAt(0));
                }
              }
              hasCallbackValue = !AttributeNames.IsEmpty(value);
              if (!hasCallbackValue) {
                value = "jsonpResponse";
              }
              Options.JsonpCallback = value;
              continue;
            }
            bool notRss = !name.Equals("@rss");
            if (!notRss) {
              Options.Format = "rss";
              continue;
            }
            bool notCsv = !name.Equals("@csv");
            if (!notCsv) {
              Options.Format = "csv";
              continue;
            }
            bool notConsole = !name.Equals("@console");
            if (!notConsole) {
              Options.Format = "console";
              continue;
            }
            bool notCsvX = !name.Equals("@csv-x");
            if (!notCsvX) {
              Options.Format = "csv";
              AttributeNames.EnableOption("ex_non_rss", Options);
              continue;
            }
            bool notTsv = !name.Equals("@tsv");
            if (!notTsv) {
              Options.Format = "tsv";
              continue;
            }
            bool notTsvX = !name.Equals("@tsv-x");
            if (!notTsvX) {
              Options.Format = "tsv";
              AttributeNames.EnableOption("ex_non_rss", Options);
              continue;
            }
            bool notCTable = !name.Equals("@ctable");
            if (!notCTable) {
              Options.CompactTable = true;
              continue;
            }
            bool notInfoCon = !name.Equals("@infocon");
            if (!notInfoCon) {
              Options.ViewMode = "info";
              Options.Format = "infocon";
              continue;
            }
            bool notGadget = !name.Equals("@igoogle");
            if (!notGadget) {
              // @igoogle=info selects the gadget info format; any other value keeps the format and
              // only marks the request as a gadget.
              bool notGadgetInfo = !value.Equals("info");
              if (!notGadgetInfo) {
                Options.ViewMode = "info";
                Options.Format = "googlegadgetinfo";
              } else {
                Options.IsGadget = true;
              }
              continue;
            }
            bool notXls = !name.Equals("@xls");
            if (!notXls) {
              Options.Format = "iqy";
              Options.ViewMode = "info";
              continue;
            }
            bool notXlsX = !name.Equals("@xls-x");
            if (!notXlsX) {
              Options.Format = "iqy";
              Options.ViewMode = "info";
              AttributeNames.EnableOption("ex_non_rss", Options);
              continue;
            }
            bool notAtom = !name.Equals("@atom");
            if (!notAtom) {
              Options.Format = "atom";
              continue;
            }
            bool notChunkSize = !name.Equals("@csize");
            if (!notChunkSize) {
              // The chunk size is stored as the raw string value without parsing.
              Options.ChunkSize = value;
              continue;
            }
            bool notSoap = !name.Equals("@soap");
            if (!notSoap) {
              Options.Format = "soap";
              continue;
            }
            bool notFormatOptions = !name.Equals("@fmtoptions");
            if (!notFormatOptions) {
              // The value is treated as an option name and enabled on the options.
              AttributeNames.EnableOption(value, Options);
              continue;
            }
            bool notWsdl = !name.Equals("@wsdl");
            if (!notWsdl) {
              Options.ViewMode = "info";
              Options.Format = "wsdl";
              continue;
            }
            // Prefix tests follow the exact matches, so @odata and @odataj are handled above and
            // names such as @odatav4 fall back to the odata format here.
            bool notODataPrefix = !name.StartsWith("@odata");
            if (!notODataPrefix) {
              Options.Format = "odata";
              continue;
            }
            bool notDsDefault = !name.StartsWith("@dsdefault");
            if (!notDsDefault) {
              Options.Format = "dsdefault";
              continue;
            }
            bool notPhone = !name.Equals("@phone");
            if (!notPhone) {
              Options.Format = "phone";
              continue;
            }
            bool notPhoneInfo = !name.Equals("@phoneinfo");
            if (!notPhoneInfo) {
              Options.Format = "phoneinfo";
              Options.ViewMode = "info";
              continue;
            }
            // The custom option's value is stored as given.
            bool notCustom = !name.Equals("@" + OptionNames.Custom);
            if (!notCustom) {
              Options.CustomOption = value;
              continue;
            }
            // Reached when an @format value named no known parameter, so that value itself becomes
            // the format.
            bool notGivenFormat = !formatGiven;
            if (!notGivenFormat) {
              Options.Format = value;
              continue;
            }
            bool notNs = !name.StartsWith("@ns:");
            if (!notNs) {
              NamespaceDeclaration declaration = new NamespaceDeclaration();
              // Rebuilds an xmlns declaration from the name: @ns:foo=uri becomes xmlns:foo=uri,
              // and a parsed prefix is stored on the input as a setting mapping it to its URI.
              declaration.Parse("xml" + StringHelper.Substring(name, 1) + "=" + value);
              bool hasPrefix = declaration.Prefix != null;
              if (!hasPrefix) {
              } else {
                input.SetSetting(declaration.Prefix, declaration.Uri);
              }
              continue;
            }
            bool notXmlns = !name.StartsWith("@xmlns:");
            if (!notXmlns) {
              NamespaceDeclaration declaration = new NamespaceDeclaration();
              // Here only the leading @ is dropped: @xmlns:foo=uri parses as xmlns:foo=uri.
              declaration.Parse(StringHelper.Substring(name, 1) + "=" + value);
              bool hasPrefix = declaration.Prefix != null;
              if (!hasPrefix) {
              } else {
                input.SetSetting(declaration.Prefix, declaration.Uri);
              }
              continue;
            }
            // Any other @ parameter is handed to SetAttrValues with a null value.
            input.SetAttrValues(name, null);
          }
        }
      }
    }
    public void PushCallback(IQueueHost callback) {
      {
        callbacks.Push(callback);
      }
    }
    public void PushItem(AttributeItem item) {
      {
        itemStack.Push(item);
      }
    }
    public void InvokeCallback(AttributeItem item) {
      {
        // Writes through the innermost callback, so items go to the callback of the nearest Run
        // that supplied one.
        IQueueHost callback = this.PeekCallback();
        callback.Write(this, item);
      }
    }
    public void InvokeRootCallback(AttributeItem item) {
      {
        // Uses the element at index 0 of the callback stack instead of Peek.
        IQueueHost callback = (IQueueHost)(callbacks.ElementAt(0));
        callback.Write(this, item);
      }
    }
    public void PushMeta(AttributeItem item) {
      {
        this.metaStack.Push(item);
      }
    }
    public void PushOutput(AttributeItem item) {
      {
        this.outputStack.Push(item);
      }
    }
    public void RemoveCallback(IQueueHost callback) {
      {
        callbacks.RemoveFrom(callback, 0);
      }
    }
    public void SetStage(int stage) {
      {
        Stage = stage;
      }
    }
    public void SetStream(StreamValue value) {
      {
        this.stream = value;
      }
    }
    public StreamValue CurrentStream() {
      {
        // Returns the stream set by SetStream, which the constructor sets to the input stream;
        // GetOutputStream returns the same value.
        StreamValue current = this.stream;
        return current;
      }
    }
    public FeatureFlags GetOptions() {
      {
        FeatureFlags options = Options;
        return options;
      }
    }
    public ItemList GetObjectNames() {
      {
        ItemList names = new ItemList();
        ChildIterator keys = objects.KeyIterator();
        while (keys.HasNext()) {
          // Keys are returned in their stored upper-cased form.
          string key = (string)(keys.Next());
          names.Add(key);
        }
        ItemList result = names;
        return result;
      }
    }
    public object GetObject(string name) {
      {
        bool hasName = !(name == null);
        if (!hasName) {
        } else {
          // Lookups upper-case the name to match SetObject, so foo and FOO find the same object; a
          // null name returns null.
          string key = name.ToUpper();
          bool known = objects.ContainsKey(key);
          if (!known) {
          } else {
            object value = objects.Get(key);
            object found = value;
            return found;
          }
        }
        object result = null;
        return result;
      }
    }
    public void SetObject(string name, object value) {
      {
        bool hasName = !(name == null);
        if (!hasName) {
          throw new QueueException("rsb:setObject", "The 'objName' can not be null.");
        } else {
          // A null value removes the entry when one exists, while a null name throws.
          string key = name.ToUpper();
          bool hasValue = !(value == null);
          if (!hasValue) {
            bool unknown = !objects.ContainsKey(key);
            if (!unknown) {
              objects.Remove(key);
            }
          } else {
            objects.Set(key, value);
          }
        }
      }
    }
  }
}
#pragma warning restore 109
