/*
 * Holds several pieces of a script engine: a writer that renders result rows as a JSONP call, a
 * factory that turns keyword nodes into script elements, the descriptor that matches and names
 * those keywords, the element for the "last" keyword, operations that load and run scripts, and an
 * error logger. The factory stores each element in its node's UserData. Elements and operations
 * later read it back to run or print child nodes. Operations run a script and forward each
 * produced record to the visitor of the calling context, optionally collecting rows for the
 * script's output element to flush afterwards. The logger turns exceptions into "error" and
 * "debug" rows in a data store table.
 */
using System;

namespace QueryEngine
{
	/// <summary>
	/// Output comes from a fixed call order. WriteHeader opens `callback({"data":[`, each
	/// VisitStatement appends one row array, and WriteColumnMetadata closes the data array and
	/// appends the column names and types before `]})`. For two rows over columns a and b the
	/// result is
	/// `cb({"data":[["1","2"],["3","4"]],"columnnames":["a","b"],"columntypes":["string","string"]})`.
	/// </summary>
	internal sealed class JsonpResultWriter : JsonWriterBase, ReporterBase, IStatementVisitor
	{
		public override void VisitStatement(ExecutionContext context, ResultRecord record)
		{
			// A comma goes before every row except the first, using the firstRow flag cleared at
			// the end of this method.
			if (!this.firstRow)
			{
				this.Writer.Write(",");
			}
			this.Writer.Write("[");
			// With "*" in the column definitions, keys first seen in this record are added to the
			// shared column list in key order. Rows already written are not rewritten to include
			// them.
			if (this.includeAllColumns)
			{
				NodeList names = record.GetKeys(null, false);
				for (int i = 0; i < names.Size(); i++)
				{
					if (!this.columns.Contains(names.Get(i)))
					{
						this.columns.Add(names.Get(i));
					}
				}
			}
			bool first = true;
			for (int j = 0; j < this.columns.Size(); j++)
			{
				// A column is skipped only when the filter is non-empty, does not name the column,
				// and has no "*" entry. An empty filter keeps every column.
				if (this.ColumnFilter.Count() > 0 && !this.ColumnFilter.ContainsKey(this.columns.Get(j)) && !this.ColumnFilter.ContainsKey("*"))
				{
					continue;
				}
				if (!first)
				{
					this.Writer.Write(",");
				}
				else
				{
					first = false;
				}
				this.Writer.Write("\"");
				// Every value is written as a quoted, escaped JSON string, whatever its type.
				this.Writer.Write(Escape(record.GetValue((string)this.columns.Get(j))));
				this.Writer.Write("\"");
			}
			this.Writer.Write("]");
			this.firstRow = false;
			// Flushing after each row sends rows out as they are produced rather than at the end.
			this.Flush(context);
		}

		public override void WriteHeader(ExecutionContext context)
		{
			// The active record is marked with a "jsonp" property before the base header is
			// written.
			context.GetActive().SetProperty("jsonp", "true");
			base.WriteHeader(context);
			// Columns must be loaded here, before any row is visited, because VisitStatement and
			// WriteColumnMetadata both iterate the same list.
			this.LoadColumns();
			// A null or empty callback is written as is. Any other value must pass the character
			// check or an ArgumentException ends the header.
			this.Writer.Write(CheckCallback(context.Session.Callback));
			this.Writer.Write("({\"data\":[");
		}

		/// <summary>
		/// Applies the same filter as VisitStatement, so the names and types arrays line up
		/// position by position with the values in each row.
		/// </summary>
		public override void WriteColumnMetadata(ExecutionContext context)
		{
			this.Writer.Write("],");
			this.Writer.Write("\"columnnames\":[");
			bool first = true;
			for (int i = 0; i < this.columns.Size(); i++)
			{
				if (this.ColumnFilter.Count() > 0 && !this.ColumnFilter.ContainsKey(this.columns.Get(i)) && !this.ColumnFilter.ContainsKey("*"))
				{
					continue;
				}
				if (!first)
				{
					this.Writer.Write(",");
				}
				else
				{
					first = false;
				}
				this.Writer.Write("\"");
				// Uses the column's label when GetColumnLabel yields one, otherwise falls back to
				// the raw column name through Coalesce.
				this.Writer.Write(Escape(StringHelper.Coalesce(GetColumnLabel(this.columns.Get(i).ToString()).ToString(), this.columns.Get(i).ToString())));
				this.Writer.Write("\"");
			}
			this.Writer.Write("],\"columntypes\":[");
			bool firstType = true;
			for (int j = 0; j < this.columns.Size(); j++)
			{
				if (this.ColumnFilter.Count() > 0 && !this.ColumnFilter.ContainsKey(this.columns.Get(j)) && !this.ColumnFilter.ContainsKey("*"))
				{
					continue;
				}
				if (!firstType)
				{
					this.Writer.Write(",");
				}
				else
				{
					firstType = false;
				}
				// Columns with no DataType recorded by LoadColumns are reported as "string".
				string type = "string";
				string key = (string)this.columns.Get(j);
				if (this.columnTypes.ContainsKey(key))
				{
					type = (string)this.columnTypes.Get(key);
				}
				this.Writer.Write("\"");
				this.Writer.Write(Escape(type));
				this.Writer.Write("\"");
			}
			this.Writer.Write("]})");
			this.Flush(context);
		}

		/// <summary>
		/// The base payload is wrapped in the same checked callback, giving
		/// `callback(&lt;payload&gt;)`.
		/// </summary>
		public override void WritePayload(ExecutionContext context, ConnectionException error)
		{
			this.Writer.Write(CheckCallback(context.Session.Callback));
			this.Writer.Write("(");
			base.WritePayload(context, error);
			this.Writer.Write(")");
			this.Flush(context);
		}

		/// <summary>
		/// Accepts only letters, digits, '_', '$' and '.'. For example, "app.cb$1" passes and
		/// "a(b)" throws.
		/// </summary>
		private static string CheckCallback(string callback)
		{
			if (string.IsNullOrEmpty(callback))
			{
				return callback;
			}
			foreach (char c in callback)
			{
				if (!(char.IsLetterOrDigit(c) || c == '_' || c == '$' || c == '.'))
				{
					throw new ArgumentException("Invalid JSONP callback name.");
				}
			}
			return callback;
		}

		/// <summary>
		/// Reads the column definition keys in order. "*" only switches on includeAllColumns and is
		/// not itself a column. Other names are appended, and their DataType is kept only when
		/// non-empty.
		/// </summary>
		private void LoadColumns()
		{
			if (this.ColumnDefinitions == null)
			{
				return;
			}
			IValueHolder keys = this.ColumnDefinitions.Keys();
			while (keys.HasNext())
			{
				string name = keys.Next().ToString();
				if (name.Equals("*"))
				{
					this.includeAllColumns = true;
					continue;
				}
				this.columns.Add(name);
				ResponseWriterBase.ColumnInfo info = (ResponseWriterBase.ColumnInfo)this.ColumnDefinitions.Get(name);
				if (!StringHelper.IsNullOrEmpty(info.DataType))
				{
					this.columnTypes.Put(name, info.DataType);
				}
			}
		}

		public ResultRecord Arguments = null;

		private bool includeAllColumns = false;

		/// <summary>
		/// Ordered column names shared by row output and metadata output. With "*", it grows while
		/// rows are visited.
		/// </summary>
		private NodeList columns = new NodeList();

		/// <summary>
		/// Maps column name to declared data type. It is read only when writing column types.
		/// </summary>
		private ConnectionParams columnTypes = new ConnectionParams();

		/// <summary>
		/// True until the first row has been written. It controls the comma between row arrays.
		/// </summary>
		private bool firstRow = true;
	}
	/// <summary>
	/// Picks the element class by testing the node's keyword against each descriptor in a fixed
	/// order, so the first match wins. The new element is stored in the node's UserData.
	/// </summary>
	internal sealed class ElementFactory
	{
		public static ScriptElement Create(NavigatorNode node)
		{
			ScriptElement element = null;
			string keyword = node.GetBaseUri();
			// A node that already has an element yields null. Callers that need the element read
			// node.UserData instead, as LastElement does for its parent.
			if (node.UserData != null)
			{
				return null;
			}
			// Only namespaces starting with "rsb:", "api:" or "arc:" are accepted. Any other
			// namespace falls through to the exception at the end.
			if (KeywordDescriptor.HasKnownPrefix(node.GetNamespaceUri()))
			{
				if (ValueElement.Keyword.Matches(keyword))
				{
					element = new ValueElement(node);
				}
				else if (MatchElement.Keyword.Matches(keyword))
				{
					element = new MatchElement(node);
				}
				else if (SelectElement.Keyword.Matches(keyword))
				{
					element = new SelectElement(node);
				}
				else if (TestElement.Keyword.Matches(keyword))
				{
					element = new TestElement(node);
				}
				else if (CallOperation.CallKeyword.Matches(keyword))
				{
					element = new CallOperation(node);
				}
				else if (CheckRule.Keyword2.Matches(keyword))
				{
					element = new CheckRule(node);
				}
				else if (EnumElement.Keyword.Matches(keyword))
				{
					element = new EnumElement(node);
				}
				else if (FirstElement.Definition.Matches(keyword))
				{
					element = new FirstElement(node);
				}
				else if (LastElement.Descriptor.Matches(keyword))
				{
					element = new LastElement(node);
				}
				else if (ThrowElement.Keyword.Matches(keyword))
				{
					element = new ThrowElement(node);
				}
				else if (RestrictStatement.KeywordDefinition.Matches(keyword))
				{
					element = new RestrictStatement(node);
				}
				else if (IncludeDirective.IncludeKeywords.Matches(keyword))
				{
					element = new IncludeDirective(node);
				}
				else if (IncludeCDirective.IncludeCKeywords.Matches(keyword))
				{
					element = new IncludeCDirective(node);
				}
				else if (MessageElement.Keyword.Matches(keyword))
				{
					element = new MessageElement(node);
				}
				else if (OutputElement.Keyword.Matches(keyword))
				{
					element = new OutputElement(node);
				}
				else if (LoopElement.Keyword.Matches(keyword))
				{
					element = new LoopElement(node);
				}
				else if (CaseRule.Keyword.Matches(keyword))
				{
					element = new CaseRule(node);
				}
				else if (ControlElement.Keyword.Matches(keyword))
				{
					element = new ControlElement(node);
				}
				else if (ElseSectionType.Keyword.Matches(keyword))
				{
					element = new ElseSectionType(node);
				}
				else if (EqualsElement.Definition.Matches(keyword))
				{
					element = new EqualsElement(node);
				}
				else if (ExistElement.Definition.Matches(keyword))
				{
					element = new ExistElement(node);
				}
				else if (ActionAttributeDirective.Keywords.Matches(keyword))
				{
					element = new ActionAttributeDirective(node);
				}
				else if (NotEqualsElement.Definition.Matches(keyword))
				{
					element = new NotEqualsElement(node);
				}
				else if (IfRule.Keyword.Matches(keyword))
				{
					element = new IfRule(node);
				}
				else if (ExpressionElement.Keyword.Matches(keyword))
				{
					element = new ExpressionElement(node);
				}
				else if (FinallyElement.Definition.Matches(keyword))
				{
					element = new FinallyElement(node);
				}
				else if (ListElement.Keyword.Matches(keyword))
				{
					element = new ListElement(node);
				}
				else if (TextNode.Keyword.Matches(keyword))
				{
					element = new TextNode(node);
				}
				else if (CatchRule.Keyword.Matches(keyword))
				{
					element = new CatchRule(node);
				}
				else if (ContinueElement.Keyword.Matches(keyword))
				{
					element = new ContinueElement(node);
				}
				else if (SetElement.Keyword.Matches(keyword))
				{
					// A set node with any attribute whose local name starts with "op",
					// case-insensitively, becomes a CallOperation with exposed values instead of a
					// SetElement. For example, "op" or "Operation" both trigger this.
					bool hasOperation = false;
					IValueHolder attributes = node.Attributes.GetIterator();
					while (attributes.HasNext())
					{
						QualifiedAttribute attribute = (QualifiedAttribute)attributes.Next();
						if (attribute.GetLocalName().ToLower().StartsWith("op"))
						{
							hasOperation = true;
							break;
						}
					}
					if (hasOperation)
					{
						CallOperation call = new CallOperation(node);
						call.SetExposeValues(true);
						element = call;
					}
					else
					{
						element = new SetElement(node);
					}
				}
				else if (BreakElement.Keyword.Matches(keyword))
				{
					element = new BreakElement(node);
				}
				else if (ValidateElement.Keyword.Matches(keyword))
				{
					element = new ValidateElement(node);
				}
				else if (InfoElement.Keyword.Matches(keyword))
				{
					element = new InfoElement(node);
				}
				else if (RootElement.Keyword.Matches(keyword))
				{
					element = new RootElement(node);
				}
				else if (ImportDirective.ImportKeywords.Matches(keyword))
				{
					element = new ImportDirective(node);
				}
				else if (MetaElement.Keyword.Matches(keyword))
				{
					element = new MetaElement(node);
				}
				else
				{
					// Keywords with no built-in descriptor are accepted only when listed in
					// AuthMode's keyword table. They then become a CustomKeywordElement.
					if (!AuthMode.GetKeywords().ContainsKey(keyword))
					{
						throw new RuleCompileException("rsb:parse", "Could not recognize the keyword '" + keyword + "'. Please verify the keyword name.", node);
					}
					element = new CustomKeywordElement(node);
				}
				// Storing the element here makes later Create calls on this node return null and
				// lets parents find it when running or writing children.
				node.UserData = element;
				// A parent element that is ICompilable is told about this node through
				// AttachElseBlock right after the child is created.
				if (node.GetParent() != null && node.GetParent().UserData is ICompilable)
				{
					((ICompilable)node.GetParent().UserData).AttachElseBlock(node);
				}
				return element;
			}
			throw new RuleCompileException("rsb:parse", "Could not recognize the keyword '" + node.GetNamespaceUri() + "'. Please verify the keyword name.", node);
		}
	}
	/// <summary>
	/// Describes one keyword: its bare name, the display name used under each of the "rsb", "api"
	/// and "arc" prefixes, and extra aliases accepted by Matches.
	/// </summary>
	internal sealed class KeywordDescriptor
	{
		public KeywordDescriptor(string name, string rsbName, string apiName, string arcName, params string[] aliases)
		{
			this.name = name;
			this.rsbName = rsbName;
			this.apiName = apiName;
			this.arcName = arcName;
			this.aliases = aliases;
		}

		/// <summary>
		/// The prefix comes from the node's local name and defaults to "rsb". For the "last"
		/// descriptor, prefix "api" gives "api:last", and prefix "x" gives "x:last". An empty
		/// mapped name falls back to prefix plus the node's base URI.
		/// </summary>
		public string ResolveName(NavigatorNode node)
		{
			string prefix = "rsb";
			if (node != null && !StringHelper.IsNullOrEmpty(node.GetLocalName()))
			{
				prefix = node.GetLocalName();
			}
			string result = null;
			if ("rsb".Equals(prefix))
			{
				result = rsbName;
			}
			else if ("api".Equals(prefix))
			{
				result = apiName;
			}
			else if ("arc".Equals(prefix))
			{
				result = arcName;
			}
			else
			{
				result = prefix + ":" + name;
			}
			if (StringHelper.IsNullOrEmpty(result))
			{
				result = prefix + ":" + ((node == null) ? name : node.GetBaseUri());
			}
			return result;
		}

		/// <summary>
		/// Same mapping as ResolveName, but the prefix is taken from a qualified string. There is
		/// no fallback when the mapped name is empty.
		/// </summary>
		public string QualifyName(string qualifiedName)
		{
			string prefix = KeywordDescriptor.GetPrefix(qualifiedName);
			string result = null;
			if ("rsb".Equals(prefix))
			{
				result = rsbName;
			}
			else if ("api".Equals(prefix))
			{
				result = apiName;
			}
			else if ("arc".Equals(prefix))
			{
				result = arcName;
			}
			else
			{
				result = prefix + ":" + name;
			}
			return result;
		}

		/// <summary>
		/// Compares case-insensitively against the name and then each alias. A null keyword never
		/// matches.
		/// </summary>
		public bool Matches(string keyword)
		{
			if (keyword == null)
			{
				return false;
			}
			if (StringHelper.EqualsIgnoreCase(keyword, name))
			{
				return true;
			}
			if (aliases != null)
			{
				for (int i = 0; i < aliases.Length; i++)
				{
					if (StringHelper.EqualsIgnoreCase(keyword, aliases[i]))
					{
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Returns the text before the first colon only when the colon is not the first character.
		/// "api:call" gives "api", while "call" and ":call" both give "rsb".
		/// </summary>
		public static string GetPrefix(string qualifiedName)
		{
			string result = "rsb";
			if (!StringHelper.IsNullOrEmpty(qualifiedName))
			{
				int index = qualifiedName.IndexOf(':');
				if (index > 0)
				{
					result = TextUtil.Substring(qualifiedName, 0, index);
				}
			}
			return result;
		}

		/// <summary>
		/// The check is case-sensitive and needs the colon, so "RSB:x" and "rsb" are both rejected.
		/// </summary>
		public static bool HasKnownPrefix(string qualifiedName)
		{
			return qualifiedName != null && (qualifiedName.StartsWith("rsb:") || qualifiedName.StartsWith("api:") || qualifiedName.StartsWith("arc:"));
		}

		/// <summary>
		/// Moves the prefix of one name onto another. ("arc:last", "call") gives "arc:call". A null
		/// or empty local name is returned unchanged.
		/// </summary>
		public static string EnsurePrefix(string qualifiedName, string localName)
		{
			string result;
			if (StringHelper.IsNullOrEmpty(localName))
			{
				result = localName;
			}
			else
			{
				result = KeywordDescriptor.GetPrefix(qualifiedName) + ":" + localName;
			}
			return result;
		}

		public static void RegisterPrefixes(DocumentContext document)
		{
			if (document == null)
			{
				return;
			}
			document.RegisterPrefix("rsb:");
			document.RegisterPrefix("api:");
			document.RegisterPrefix("arc:");
		}

		private string name = null;

		private string rsbName = null;

		private string apiName = null;

		private string arcName = null;

		private string[] aliases = null;
	}
	/// <summary>
	/// Element for the "last" keyword. Its constructor enforces that it sits directly inside a call
	/// or enum element and carries no attributes.
	/// </summary>
	internal sealed class LastElement : ScriptElement
	{
		public LastElement(NavigatorNode node)
		{
			this.node = node;
			this.displayName = LastElement.Descriptor.ResolveName(node);
			// Building the parent first makes sure its UserData exists before the type check
			// below. If the parent was already built, Create returns null and the stored element
			// is used.
			ElementFactory.Create(this.node.GetParent());
			if (!(this.node.GetParent().UserData is CallOperation || this.node.GetParent().UserData is EnumElement))
			{
				string location = this.GetDisplayName();
				// Builds a message like "rsb:last can only be within rsb:call or rsb:enum.", with
				// each prefix copied from this element's display name.
				string[] parts = new string[6];
				parts[0] = this.GetDisplayName();
				parts[1] = " can only be within ";
				parts[2] = KeywordDescriptor.EnsurePrefix(this.GetDisplayName(), "call");
				parts[3] = " or ";
				parts[4] = KeywordDescriptor.EnsurePrefix(this.GetDisplayName(), "enum");
				parts[5] = ".";
				throw new RuleCompileException(location, string.Concat(parts), this.node);
			}
			if (node.Attributes != null && node.Attributes.Size() != 0)
			{
				throw new RuleCompileException(this.GetDisplayName(), this.GetDisplayName() + " should not have any attributes.", this.node);
			}
		}

		/// <summary>
		/// Runs child elements in document order and skips child nodes that have no element. A
		/// ConnectionException is reported to the context and rethrown. Leave always runs, so Enter
		/// and Leave stay paired.
		/// </summary>
		public void ApplyTo(ExecutionContext context)
		{
			context.SetPosition(this.node.Ordinal);
			context.Enter(this);
			try
			{
				IValueHolder children = this.node.GetChildren().GetIterator();
				while (children.HasNext())
				{
					NavigatorNode child = (NavigatorNode)children.Next();
					ScriptElement element = (ScriptElement)child.UserData;
					if (element != null)
					{
						element.ApplyTo(context);
					}
				}
			}
			catch (ConnectionException e)
			{
				context.HandleError(this, e);
				throw;
			}
			finally
			{
				context.Leave(this);
			}
		}

		public string GetDisplayName()
		{
			return this.displayName;
		}

		/// <summary>
		/// A CodeWriter gets the name line followed by every child's output. Any other writer
		/// receives only the display name.
		/// </summary>
		public void WriteTo(ICodeWriter writer)
		{
			if (writer is CodeWriter)
			{
				this.WriteBlock((CodeWriter)writer);
				return;
			}
			writer.Write(this.GetDisplayName());
		}

		private void WriteBlock(CodeWriter writer)
		{
			writer.Append(this.GetDisplayName()).NewLine();
			IValueHolder children = this.node.GetChildren().GetIterator();
			while (children.HasNext())
			{
				NavigatorNode child = (NavigatorNode)children.Next();
				ScriptElement element = (ScriptElement)child.UserData;
				if (element != null)
				{
					element.WriteTo(writer);
				}
			}
		}

		private NavigatorNode node;

		private string displayName = null;

		/// <summary>
		/// The "last" keyword has the same name under every prefix and no aliases.
		/// </summary>
		internal static KeywordDescriptor Descriptor = new KeywordDescriptor("last", "rsb:last", "api:last", "arc:last", new string[0]);
	}
	/// <summary>
	/// Runs a script through an IStatementBuilder and relays its records to the calling context's
	/// visitor. Built from a path, it resolves the builder by script name on first use. Built from
	/// a builder, it has an empty path and uses the fixed operation name "RSBOperation".
	/// </summary>
	internal sealed class ParsedOperation : FeedSource, IStatementVisitor
	{
		public ParsedOperation(string path)
		{
			this.path = path;
			this.scriptName = PathResolver.ParsePath(path, this.parameters);
			this.operationName = this.scriptName;
		}

		public ParsedOperation(IStatementBuilder builder)
		{
			this.builder = builder;
			this.scriptName = PathResolver.GetName(builder);
			this.operationName = "RSBOperation";
		}

		/// <summary>
		/// Resolves the builder and loads operation info from its statement on first call. The info
		/// is then cached and shared with Run.
		/// </summary>
		public OperationInfo GetInfo(ExecutionContext context)
		{
			if (this.builder == null)
			{
				this.builder = context.GetStatementBuilder(this.scriptName);
			}
			if (this.info == null)
			{
				this.info = new OperationInfo(null, this.operationName);
				string statement = this.builder.GetStatement();
				if (statement != null)
				{
					this.info.Load(statement);
				}
			}
			return this.info;
		}

		public void SetPathSuffix(string suffix)
		{
			this.pathSuffix = suffix;
		}

		public void ReadFeed(ExecutionContext context, bool useStreams)
		{
			// Parameters are rebuilt on each read, and path parameters, including the suffix, are
			// parsed again each time.
			this.parameters = new ResultRecord();
			if (this.builder == null)
			{
				this.builder = context.GetStatementBuilder(this.scriptName);
			}
			// Only the path constructor sets a path, so builder-based operations skip path
			// parsing.
			if (this.path.Length > 0)
			{
				PathResolver.ParsePath(this.path + this.pathSuffix, this.parameters);
			}
			this.Run(this.builder, context);
		}

		/// <summary>
		/// When AuthMode has an index for this builder, the client's parameters are stored under
		/// that index. The stored entries are copied into new client entries, and the builder
		/// itself is not called. Otherwise the builder writes its statement to the client.
		/// </summary>
		private void Dispatch(IStatementBuilder builder, ApiClient client)
		{
			int index = AuthMode.FindIndex(builder);
			if (index != -1)
			{
				BagAdapter bag = new BagAdapter(((BagAdapter)client.GetParameters()).GetRecord().Select("*", true));
				AuthMode.Store(bag, index);
				IEntry[] entries = AuthMode.GetEntries(index);
				for (int i = 0; i < entries.Length; i++)
				{
					IEntry entry = client.NewEntry();
					entry.CopyFrom(entries[i]);
					client.AddEntry();
				}
				return;
			}
			builder.SetStatement(client);
		}

		/// <summary>
		/// Loads info if needed. Info mode only answers the info request. Otherwise the context
		/// input is merged into the path parameters and the operation item is built from them;
		/// unless the info is strict, every parameter is merged into the item too.
		/// </summary>
		public void Run(IStatementBuilder builder, ExecutionContext context)
		{
			if (this.info == null)
			{
				this.info = new OperationInfo(null, this.operationName);
				string statement = builder.GetStatement();
				if (statement != null)
				{
					this.info.Load(statement);
				}
			}
			if (context.Session.Mode != null && context.Session.Mode.Equals("info"))
			{
				this.info.HandleRequest(context);
				return;
			}
			this.parameters.Merge(context.GetInput());
			ResultRecord item = this.info.BuildOperationItem(this.parameters, context);
			if (!this.info.Strict)
			{
				item.Merge(this.parameters);
			}
			BagAdapter inputBag = new BagAdapter(item);
			BagAdapter outputBag = new BagAdapter(context.GetOutput());
			BagAdapter currentBag = new BagAdapter(context.GetCurrent());
			ResultRecord current = context.GetCurrent();
			string prefix = this.info.GetDefaultPrefix();
			// Captured so VisitStatement can forward the records produced during Dispatch.
			this.visitor = context.GetVisitor();
			if (!PathResolver.IsEmpty(prefix))
			{
				outputBag.SetDefaultPrefix(prefix);
			}
			try
			{
				// "_path" holds the top of the path stack only while dispatching. The finally
				// block clears it even on failure.
				current.Set("_path", (string)context.PathStack.Peek());
				ApiClient client = new ApiClient(context, inputBag, outputBag, currentBag, this);
				this.Dispatch(builder, client);
			}
			catch (Exception ex)
			{
				if (ex is RuleCompileException)
				{
					throw;
				}
				if (ex is HandledException)
				{
					throw;
				}
				if (ex is ConnectionException)
				{
					if (((ConnectionException)ex).GetCode() == null || ((ConnectionException)ex).GetCode().Length == 0)
					{
						throw new ConnectionException(PathResolver.GetErrorCode(this.scriptName), ((ConnectionException)ex).GetDetail(), ex);
					}
					throw;
				}
				else
				{
					throw new ConnectionException(PathResolver.GetErrorCode(this.scriptName), ex.Message, ex);
				}
			}
			finally
			{
				current.Set("_path", (NodeList)null);
			}
		}

		/// <summary>
		/// Before forwarding, the current record is merged into the active record when they differ.
		/// Nothing is forwarded before Run has captured a visitor.
		/// </summary>
		public void VisitStatement(ExecutionContext context, ResultRecord record)
		{
			if (this.visitor != null)
			{
				ResultRecord active = context.GetActive();
				ResultRecord current = context.GetCurrent();
				if (active != current)
				{
					active.Merge(current);
				}
				this.visitor.VisitStatement(context, record);
			}
		}

		private string operationName;

		private string scriptName;

		private IStatementBuilder builder;

		private string path = "";

		private string pathSuffix = "";

		private ResultRecord parameters = new ResultRecord();

		private OperationInfo info = null;

		private IStatementVisitor visitor = null;
	}
	internal class SourceOperation : FeedSource, IStatementVisitor
	{
		public SourceOperation(ExecutionContext context, string source, string basePath)
		{
			bool isResource = false;
			bool isCompiled = false;
			bool isDatabase = false;
			bool isTemplate = false;
			if (source.StartsWith("resource://"))
			{
				this.path = TextUtil.Substring(source, "resource://".Length);
				isResource = true;
			}
			else if (source.StartsWith("jar://"))
			{
				this.path = TextUtil.Substring(source, "jar://".Length);
			}
			else if (source.StartsWith("compiled://"))
			{
				this.path = TextUtil.Substring(source, "compiled://".Length);
				isCompiled = true;
			}
			else if (source.StartsWith("database://"))
			{
				this.path = TextUtil.Substring(source, "database://".Length);
				isDatabase = true;
			}
			else if (source.StartsWith("template://"))
			{
				this.path = TextUtil.Substring(source, "template://".Length);
				isTemplate = true;
			}
			else
			{
				this.path = source;
			}
			// Query-style parameters in the path are parsed into inputs, and the remaining script
			// path is what each branch loads.
			this.scriptPath = PathResolver.ParsePath(this.path, this.inputs);
			if (!isTemplate && this.scriptPath != null && this.scriptPath.EndsWith(".xlsx"))
			{
				isTemplate = true;
			}
			if (isCompiled)
			{
				this.innerOperation = new NamedOperation(this.scriptPath, basePath);
			}
			else if (isDatabase)
			{
				this.innerOperation = new RsbScriptParser(null);
				((RsbScriptParser)this.innerOperation).Initialize(null, this.scriptPath, PathResolver.LoadFromDatabase(context, this.path), null, null);
			}
			else if (isTemplate)
			{
				this.innerOperation = new TemplateScript(this.scriptPath, basePath);
				((TemplateScript)this.innerOperation).Load();
			}
			else if (isResource)
			{
				// Resource sources are tried in order: a context resource, an existing file, a
				// cached compiled class named by namespace and class name, and finally parsing
				// from the path.
				string resource = (context == null) ? null : context.GetResource(this.scriptPath);
				if (resource != null)
				{
					string parentPath = new ConfigFile(this.scriptPath).GetParent();
					this.innerOperation = new RsbScriptParser(null);
					((RsbScriptParser)this.innerOperation).Initialize(parentPath, this.scriptPath, resource, null, null);
				}
				else if (new ConfigFile(this.scriptPath).Exists())
				{
					this.innerOperation = (PathResolver.IsEmpty(basePath) ? new RsbScriptParser(this.scriptPath) : new RsbScriptParser(this.scriptPath, basePath));
					((RsbScriptParser)this.innerOperation).Load();
				}
				else
				{
					string normalizedPath = PathResolver.NormalizePath(this.scriptPath);
					if (context != null && context.GetCache().Find(ICodeWriter.GetNamespace(normalizedPath) + "." + ICodeWriter.GetClassName(normalizedPath), 5) != null)
					{
						this.innerOperation = new NamedOperation(normalizedPath, basePath);
					}
					else
					{
						this.innerOperation = (PathResolver.IsEmpty(basePath) ? new RsbScriptParser(this.scriptPath) : new RsbScriptParser(this.scriptPath, basePath));
						((RsbScriptParser)this.innerOperation).Load();
					}
				}
			}
			else
			{
				this.innerOperation = new RsbScriptParser(null);
				((RsbScriptParser)this.innerOperation).Initialize(null, this.scriptPath, PathResolver.ReadFile(this.scriptPath), null, null);
			}
		}

		public SourceOperation(ExecutionContext context, string source) : this(context, source, null)
		{
		}

		/// <summary>
		/// Reparses the stored path with the suffix appended into a fresh inputs record, replacing
		/// any earlier path parameters.
		/// </summary>
		public void SetPathSuffix(string suffix)
		{
			this.inputs = new ResultRecord();
			PathResolver.ParsePath(this.path + suffix, this.inputs);
		}

		/// <summary>
		/// Runs the script in a child context that shares the session. Shared variables are copied
		/// only when the parent has a non-null value. Path inputs and then the caller's input are
		/// merged into the child's "_input" item. Rows collected by VisitStatement are flushed to
		/// the script's output element after a successful run.
		/// </summary>
		public virtual void ReadFeed(ExecutionContext context, bool useStreams)
		{
			this.EnsureLoaded(context);
			ByteStreamBase inputStream = null;
			ByteStreamBase outputStream = null;
			this.output = context.GetOutput();
			this.input = context.GetInput();
			this.visitor = context.GetVisitor();
			this.current = context.GetCurrent();
			this.parentContext = context;
			// The push here is matched by the pop in the finally block, so the script stack stays
			// balanced on failure.
			this.parentContext.Session.ScriptStack.Push(this.innerOperation.GetResult());
			if (useStreams)
			{
				inputStream = context.InputStream;
				outputStream = context.GetOutputStream();
			}
			ExecutionContext child = this.parentContext.CreateChild(this, inputStream, outputStream);
			child.Session = this.parentContext.Session;
			for (int i = 0; i < child.Session.SharedKeys.Size(); i++)
			{
				string key = (string)this.parentContext.Session.SharedKeys.Get(i);
				if (this.parentContext.Variables.Get(key) != null)
				{
					child.Variables.Put(key, this.parentContext.Variables.Get(key));
				}
			}
			ResultRecord inputItem = child.GetItem("_input");
			inputItem.Merge(this.inputs);
			inputItem.Merge(this.input);
			child.Begin();
			child.Settings = context.Settings;
			this.rows = new NodeList();
			try
			{
				this.innerOperation.Run(child);
				if (this.rows != null && this.rows.Size() > 0)
				{
					this.innerOperation.GetResult().GetOutput().Flush(context, this.rows);
				}
			}
			finally
			{
				// The parent context is ended only if at least one record was visited.
				if (this.visited)
				{
					this.parentContext.End();
				}
				this.parentContext.Session.ScriptStack.Pop();
				// Streams used by the child are handed back to the caller's context, so later
				// steps see how far the child read or wrote.
				if (useStreams)
				{
					context.InputStream = child.InputStream;
					context.SetOutputStream(child.GetOutputStream());
				}
			}
		}

		/// <summary>
		/// Copies the record into the parent's output, merges current into active when they differ,
		/// and forwards to the parent's visitor. The output is cleared afterwards. When the
		/// script's output element collects rows, the first collected entry is a clone of the
		/// current record captured in ReadFeed, followed by each visited record.
		/// </summary>
		public virtual void VisitStatement(ExecutionContext context, ResultRecord record)
		{
			this.output.Reset(null);
			this.output.CopyFrom(record, false);
			ResultRecord active = context.GetActive();
			ResultRecord current = context.GetCurrent();
			if (active != current)
			{
				active.Merge(current);
			}
			this.parentContext.SetCurrent(active);
			this.visited = true;
			this.visitor.VisitStatement(this.parentContext, this.output);
			this.output.Reset(null);
			if (this.innerOperation.GetResult() != null && this.innerOperation.GetResult().GetOutput() != null)
			{
				OutputElement outputElement = this.innerOperation.GetResult().GetOutput();
				if (!outputElement.IsDisabled() && outputElement.CollectRows)
				{
					if (this.rows.Size() == 0)
					{
						this.rows.Add(ResultRecord.Clone(this.current, false));
					}
					this.rows.Add(ResultRecord.Clone(record, false));
				}
			}
		}

		public OperationInfo GetInfo(ExecutionContext context)
		{
			this.EnsureLoaded(context);
			return this.innerOperation.GetResult().GetInfo();
		}

		/// <summary>
		/// Only NamedOperation needs loading here, and only once. Other script kinds are ready
		/// after construction.
		/// </summary>
		protected internal void EnsureLoaded(ExecutionContext context)
		{
			if (this.innerOperation is NamedOperation)
			{
				NamedOperation namedOperation = (NamedOperation)this.innerOperation;
				if (!namedOperation.IsLoaded())
				{
					namedOperation.Load(context);
				}
			}
		}

		protected internal CompiledScript innerOperation;

		private string scriptPath = null;

		private IStatementVisitor visitor = null;

		private ExecutionContext parentContext = null;

		private ResultRecord input = null;

		private ResultRecord current = null;

		private ResultRecord output = null;

		private bool visited = false;

		private string path = "";

		protected internal NodeList rows = new NodeList();

		protected internal ResultRecord inputs = new ResultRecord();
	}
	internal sealed class InfoSourceOperation : SourceOperation
	{
		public InfoSourceOperation(ExecutionContext context, string source, string basePath) : base(context, source, basePath)
		{
		}

		public InfoSourceOperation(ExecutionContext context, string source) : base(context, source)
		{
		}

		public override void ReadFeed(ExecutionContext context, bool useStreams)
		{
			this.EnsureLoaded(context);
			context.Session.ScriptStack.Push(this.innerOperation.GetResult());
			ResultRecord inputItem = context.GetItem("_input");
			inputItem.Merge(this.inputs);
			this.rows = new NodeList();
			try
			{
				this.parentVisitor = context.GetVisitor();
				context.PushVisitor(this);
				if (context.GetInput() != null && context.GetInput().GetValue("@info") != null)
				{
					context.Session.Mode = "info";
				}
				this.innerOperation.Run(context);
				if (this.rows != null && this.rows.Size() > 0)
				{
					this.innerOperation.GetResult().GetOutput().Flush(context, this.rows);
				}
			}
			finally
			{
				context.PopVisitor();
				context.Session.ScriptStack.Pop();
			}
		}

		/// <summary>
		/// Counts and forwards each record to the visitor that was active before this one. It
		/// collects rows like SourceOperation, but clones the context's current record at the time
		/// of the first collected row.
		/// </summary>
		public override void VisitStatement(ExecutionContext context, ResultRecord record)
		{
			this.recordCount++;
			if (this.parentVisitor != null)
			{
				this.parentVisitor.VisitStatement(context, record);
			}
			if (this.innerOperation.GetResult() != null && this.innerOperation.GetResult().GetOutput() != null)
			{
				OutputElement outputElement = this.innerOperation.GetResult().GetOutput();
				if (!outputElement.IsDisabled() && outputElement.CollectRows)
				{
					if (this.rows.Size() == 0)
					{
						this.rows.Add(ResultRecord.Clone(context.GetCurrent(), false));
					}
					this.rows.Add(ResultRecord.Clone(record, false));
				}
			}
		}

		private int recordCount = 0;

		private IStatementVisitor parentVisitor = null;
	}
	/// <summary>
	/// Wraps a precompiled script found by namespace and class name. Load must run before GetResult
	/// or Run, since both use the compiled script it fetches.
	/// </summary>
	internal sealed class NamedOperation : CompiledScript
	{
		public NamedOperation(string path, string basePath)
		{
			this.path = path;
			this.basePath = basePath;
			this.scriptName = ICodeWriter.GetNamespace(path) + "." + ICodeWriter.GetClassName(path);
		}

		public bool IsLoaded()
		{
			return this.compiled != null;
		}

		public void Load(ExecutionContext context)
		{
			this.compiled = context.GetCompiledScript(this.scriptName);
			NamedOperation.ApplyPaths(context, this.compiled, this.basePath, this.path);
		}

		public RootElement GetResult()
		{
			return this.compiled.GetResult();
		}

		public void Run(ExecutionContext context)
		{
			this.compiled.Run(context);
		}

		/// <summary>
		/// Resolves and canonicalizes the path, then takes everything before the last '/' as the
		/// base path. "/a/b/c.rsb" gives "/a/b", while "c.rsb" and "/c.rsb" give "". If resolution
		/// throws, the exception is dropped and the path values held at that point are applied.
		/// </summary>
		public static void ApplyPaths(ExecutionContext context, CompiledScript script, string basePath, string path)
		{
			try
			{
				path = PathResolver.CanonicalizePath(PathResolver.Resolve(context, basePath, path));
				int index = path.LastIndexOf('/');
				if (index > 0)
				{
					basePath = TextUtil.Substring(path, 0, index);
				}
				else
				{
					basePath = "";
				}
			}
			catch (Exception)
			{
			}
			script.GetResult().SetBasePath(basePath);
			script.GetResult().SetScriptPath(path);
		}

		private string scriptName;

		private string path;

		private string basePath;

		private CompiledScript compiled = null;
	}
	/// <summary>
	/// Writes log rows with script, type, message and timestamp into the table named by
	/// AuthMode.ErrorLogTable.
	/// </summary>
	internal sealed class ErrorLogger
	{
		internal ErrorLogger(DataStore store)
		{
			this.store = store;
		}

		public void LogError(string message, Exception exception)
		{
			this.Log("", message, exception);
		}

		/// <summary>
		/// A SilentException produces no entries. Otherwise, an "error" entry holds the message
		/// plus the exception's code and detail (compile exceptions also add their location), and a
		/// "debug" entry holds the stack traces.
		/// </summary>
		public void Log(string script, string message, Exception exception)
		{
			string text = "";
			if (message != null)
			{
				text = text + message + " \n";
			}
			if (exception is SilentException)
			{
				return;
			}
			if (exception is RuleCompileException)
			{
				RuleCompileException compileException = (RuleCompileException)exception;
				text = string.Concat(new string[]
				{
					text,
					compileException.GetCode(),
					": ",
					compileException.GetDetail(),
					" \n",
					compileException.GetLocation()
				});
			}
			else if (exception is ConnectionException)
			{
				ConnectionException connectionException = (ConnectionException)exception;
				text = text + connectionException.GetCode() + ": " + connectionException.GetDetail();
			}
			else
			{
				text += CryptoException.Format(exception);
			}
			this.LogEntry(script, "error", text);
			string stackTrace = PathResolver.GetStackTrace(exception);
			Exception innerException = exception;
			// Walks the whole InnerException chain, adding each inner message and stack trace
			// after the outer one.
			while (innerException.InnerException != null)
			{
				innerException = innerException.InnerException;
				stackTrace += Environment.NewLine;
				stackTrace = stackTrace + "InnerException: " + innerException.Message + Environment.NewLine;
				stackTrace += PathResolver.GetStackTrace(innerException);
			}
			this.LogEntry(script, "debug", "StackTrace: " + stackTrace);
		}

		/// <summary>
		/// Empty messages are dropped. The script path is normalized and its backslashes become
		/// slashes. It then gets a "~" root, so "/a.rsb" becomes "~/a.rsb" and "a.rsb" becomes
		/// "~/a.rsb". Nothing is stored without a store and a non-empty table name.
		/// </summary>
		public void LogEntry(string script, string type, string message)
		{
			if (message != null && message.Length > 0)
			{
				script = PathResolver.NormalizePath(script);
				script = script.Replace("\\", "/");
				if (script.StartsWith("/"))
				{
					script = "~" + script;
				}
				if (!script.StartsWith("~"))
				{
					script = "~/" + script;
				}
				if (this.store != null && !StringHelper.IsNullOrEmpty(AuthMode.ErrorLogTable))
				{
					ResultRecord entry = new ResultRecord();
					entry.Set("script", script);
					entry.Set("type", type);
					entry.Set("message", message);
					entry.Set("timestamp", ErrorLogger.Timestamp());
					if (this.store != null)
					{
						this.store.Insert(AuthMode.ErrorLogTable, entry, null);
					}
				}
			}
		}

		/// <summary>
		/// Formats year-month-day, a literal T, then hours, minutes, seconds and three-digit
		/// milliseconds.
		/// </summary>
		public static string Timestamp()
		{
			return new DateTimeValue().Format("yyyy-MM-dd'T'HH:mm:ss.fff");
		}

		private DataStore store = null;

		public static string DefaultValue = ReaderFactory.DefaultName;
	}
}
