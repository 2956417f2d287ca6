/*
 * Turns streamed responses and query results into output rows of a request context. Most
 * OutputWriter subclasses follow one call pattern: Initialize builds or reuses a stream parser and
 * reads path settings, AttachTarget hooks up a sink when its type fits, BeginWrite hands over
 * repeat and element paths, WriteChars forwards each chunk, and Finish flushes or closes the
 * parser. The OAuth handlers build a request signer from the context, then run a grant or build an
 * authorization URL, and push the tokens or the URL as one output row. ConnectionHelpers keeps
 * per-connection values in a row cache and stacks statement builders. PagedQueryWriter and
 * BatchResultWriter collect records from an inner command before pushing them.
 */
using System;
using System.IO;
using System.Data;
using System.ComponentModel;
using System.Web;
using System.Windows.Forms;
using System.Drawing.Design;
using System.Xml.Schema;
using System.Xml.XPath;
using System.Timers;
using System.Transactions;
using System.Management;

namespace DataProvider {
	/// <summary>
	/// Response listener whose callbacks do nothing except two: OnData passes raw bytes to the
	/// decoder, and ProcessBuffer passes decoded characters to the JSON writer.
	/// </summary>
	class RecordWriter: IResponseListener, IEventWriter, ICharWriter {
		ChunkDecoder decoder;
		IJsonWriter writer;
		DetailedException error;
		public void WriteNumbered(int code, string text) {
		}
		public void WriteText(string text, int code, string value) {
		}
		public void SendHeader(int code, string text) {
		}
		public void OnStep(int step) {
		}
		public void RecordMessage(int code, string message) {
		}
		public void OnStatusUpdate(string status, string detail) {
		}
		public void WriteTriple(int code, string first, string second) {
		}
		public void SetFlags(string name, bool[] flags) {
		}
		public void WriteHeader(string first, string second, string third, string fourth, string fifth, bool flag) {
		}
		public void HandleSslData(byte[] data, string subject, string issuer, string status, bool[] accept) {
		}
		public void LogConnectionMessage(string message) {
		}
		public void OnProgress(int percent) {
		}
		public void WriteEncoded(string text, int code, string encoding) {
		}
		public void OnData(int kind, long position, int length, byte[] data) {
			// Only data of kind 1 is decoded. Once a failure has been stored, every later chunk is
			// ignored, so the field keeps the first error rather than the last.
			bool skip = kind != 1 || this.error != null;
			if (!skip) {
				try {
					decoder.Decode(data, 0, data.Length);
				} catch (System.Exception ex) {
					// A DetailedException is kept unchanged and any other exception is wrapped in
					// a ParseException, so the stored error is always a DetailedException.
					this.error = ex is DetailedException ? (DetailedException) ex : new ParseException(ex);
				}
			}
		}
		public void ProcessBuffer(char[] buffer, int offset, int count) {
			this.writer.WriteChunk(buffer, offset, count);
		}
	}
	class ConnectionHelpers {
		/// <summary>
		/// Static switch shared by every BuildChain call. When it is true, the finished chain is
		/// wrapped in a TableListProvider.
		/// </summary>
		static public bool EnableSink = false;
		/// <summary>
		/// Reads a named value from the row cache of the request's connection; see ReadValue for
		/// the missing case.
		/// </summary>
		static public Object GetConnectionValue(RequestContext context, string name) {
			ICacheEntry cache = GetConnection(context);
			Object value = ReadValue(cache, name);
			return value;
		}
		/// <summary>
		/// Returns null both when nothing is stored under the name and when the stored holder
		/// contains null, so callers cannot tell those cases apart. Any entry stored under the name
		/// must be a ValueHolder, or the cast throws InvalidCastException.
		/// </summary>
		static public Object ReadValue(ICacheEntry cache, string name) {
			ConnectionHelpers.ValueHolder holder = (ConnectionHelpers.ValueHolder) cache.Fetch(name);
			Object value = null;
			bool found = holder != null;
			if (found) {
				value = holder.Value;
			} else {
				value = null;
			}
			return value;
		}
		static public void SetConnectionValue(RequestContext context, string name, Object value) {
			WriteValue(GetConnection(context), name, value);
		}
		/// <summary>
		/// If a holder already exists for the name, its Value is overwritten in place. Otherwise a
		/// new holder is created. Either way the holder is stored again under the same name.
		/// </summary>
		static public void WriteValue(ICacheEntry cache, string name, Object value) {
			ConnectionHelpers.ValueHolder holder = (ConnectionHelpers.ValueHolder) cache.Fetch(name);
			bool missing = holder == null;
			if (missing) {
				holder = new ConnectionHelpers.ValueHolder();
			}
			holder.Value = value;
			cache.Store(name, holder);
		}
		static public ICacheEntry GetConnection(RequestContext context) {
			// The context object registered as "connection" must be a ConnectionContext, or the
			// cast throws.
			ConnectionContext connection = (ConnectionContext) context.GetObject("connection");
			ICacheEntry cache = connection.GetRowCache2();
			return cache;
		}
		/// <summary>
		/// Writes one schema-description row and pushes it. The output names come from the getters
		/// as shown: GetUsername fills TableName, GetPassword fills ColumnName, GetCharset fills
		/// Description, AllowBatch fills IsKey and TrackChanges fills IsNullable.
		/// </summary>
		static public void AddSchemaColumn(RequestContext context, ConnectionSettings5 column) {
			AttributeCollection2 output = context.GetOutput();
			output.SetValue("@isschema", "true");
			// CatalogName and SchemaName are set only when their values are non-empty. All the
			// later fields are set even when empty.
			bool empty = StringUtil.IsNullOrEmpty(column.GetHost());
			if (!empty) {
				output.SetValue("CatalogName", column.GetHost());
			}
			empty = StringUtil.IsNullOrEmpty(column.GetDatabase());
			if (!empty) {
				output.SetValue("SchemaName", column.GetDatabase());
			}
			output.SetValue("TableName", column.GetUsername());
			output.SetValue("ColumnName", column.GetPassword());
			output.SetValue("DataTypeName", column.GetDataTypeName());
			output.SetValue("Description", column.GetCharset());
			output.SetValue("IsKey", column.AllowBatch() ? "true" : "false");
			output.SetValue("IsNullable", column.TrackChanges() ? "true" : "false");
			// The numeric id becomes text, so an id of 3 gives "3".
			output.SetValue("Ordinal", "" + column.GetId());
			context.PushOutput();
		}
		/// <summary>
		/// Copies every name and each of its indexed values into the target. The target is detached
		/// from any parent and takes over the source's replace flag first. Only names present in
		/// the source are written.
		/// </summary>
		static public void CopyRecord(AttributeCollection2 source, AttributeCollection2 target) {
			target.SetParent(null);
			target.SetReplace(source.GetReplace());
			string name;
			int index;
			string[] names = source.GetNames();
			for (var i = 0; i < names.Length; ++i) {
 				name = names[i];
				for (index = 0; index < source.GetCount(name); ++index) {
 					target.SetValueAt(name, source.GetValueAt(name, index), index);
				}
			}
		}
		/// <summary>
		/// Same as BuildChain with QueryOptions2.DefaultOptions.
		/// </summary>
		static public IStatementBuilder CreateWrapper(IDatabase database, TypeTag tag, IStatementBuilder custom) {
			IStatementBuilder chain = BuildChain(database, tag, QueryOptions2.DefaultOptions, custom);
			return chain;
		}
		/// <summary>
		/// Builds the chain from the inside out: DatabaseHandle, then CachedSchemaProvider, then
		/// QueryExecModel (only for TypeTag.One), then DelegatingDatabaseHandle, then
		/// RetryingContext (only when the Retry format option is non-empty). A custom builder type
		/// and the sink wrapper come last. For example, TypeTag.One with no retry, no custom
		/// builder and EnableSink off gives DelegatingDatabaseHandle over QueryExecModel over
		/// CachedSchemaProvider over DatabaseHandle.
		/// </summary>
		static public IStatementBuilder BuildChain(IDatabase database, TypeTag tag, QueryOptions2 options, IStatementBuilder custom) {
			bool useRetry = !StringUtil.IsNullOrEmpty(OperationRegistry.FormatOptions.GetValue(ConnectionOption.Retry));
			bool useExecModel = tag == TypeTag.One;
			IStatementBuilder handle = new DatabaseHandle(database, null);
			IStatementBuilder cached = new CachedSchemaProvider(database, handle);
			IStatementBuilder model = useExecModel ? new QueryExecModel(database, cached, options) : cached;
			IStatementBuilder delegating = new DelegatingDatabaseHandle(database, model);
			IStatementBuilder wrapped = useRetry ? new RetryingContext(database, delegating) : delegating;
			IStatementBuilder chain = wrapped;
			bool flag = custom != null;
			if (flag) {
				// Only the runtime type of custom is used; a fresh instance is built, so custom's
				// own state is not carried over. The type needs a public constructor accepting
				// (database, wrapped), otherwise Activator.CreateInstance throws
				// MissingMethodException.
				System.Type type = custom.GetType();
				Object[] args = new Object[]{database, wrapped};
				chain = (IStatementBuilder) Activator.CreateInstance(type, args);
			}
			flag = EnableSink;
			IStatementBuilder result;
			if (flag) {
				result = new TableListProvider(database, chain);
			} else {
				result = chain;
			}
			return result;
		}
		/// <summary>
		/// Runs a query text parsed as a single statement and returns one record per row. Each
		/// column becomes a name/value pair, with null values turned into "". Any exception,
		/// including a parse failure, comes out as a ParseException.
		/// </summary>
		static public AttributeCollection2[] ReadAllRecords(string query, ConnectionContext connection) {
			ResultSet results;
			try {
				results = connection.GetHeaderInfo().CreateTable(new QueryHandleBase(connection, new NamedItem(ParsedStatement.ParseSingle(query), 1)), new TypedValueList(), 0);
				try {
					RecordList2<AttributeCollection2> records = new RecordList2<AttributeCollection2>();
					while (results.Read()) {
						AttributeCollection2 record = ReaderFactory.Create();
						// The column list is fetched again for each row. Each value is looked up
						// by the column id and stored under the column's GetPassword name.
						ConnectionSettings5[] columns = results.GetColumns();
						ConnectionSettings5 column;
						Object value;
						for (var i = 0; i < columns.Length; ++i) {
 							column = columns[i];
							value = results.GetValue(column.GetId());
							record.SetValue(column.GetPassword(), value == null ? "" : value.ToString());
						}
						records.Add(record);
					}
					return records.ToArray();
				}
				finally {
					results.Close();
				}
			} catch (System.Exception ex) {
				throw new ParseException(ex);
			}
		}
		/// <summary>
		/// Needs a public parameterless constructor. Without one, GetConstructor returns null and
		/// the Invoke call throws NullReferenceException. That exception, like a failing
		/// constructor, is reported as a DetailedException with code "500".
		/// </summary>
		static public Object CreateInstance(Type type) {
			try {
				return type.GetConstructor(new Type[0]).Invoke(new Object[0]);
			} catch (System.Exception ex) {
				throw new DetailedException("500", StringUtil.GetExceptionMessage(ex));
			}
		}
		/// <summary>
		/// Matches on the exact runtime type only; an instance of a derived type does not count.
		/// The loop stops at the first match.
		/// </summary>
		static public bool ContainsType(Object[] items, Type type) {
			bool found = false;
			for (var i = 0; i < items.Length; ++i) {
 				bool differs = !items[i].GetType().Equals(type);
				if (!differs) {
					found = true;
					break;
				}
			}
			return found;
		}
		/// <summary>
		/// Mutable box stored in the row cache, so WriteValue can replace the value without
		/// swapping the cache entry. ClearValue is the IResettable hook that empties it.
		/// </summary>
		public class ValueHolder : IResettable {
			public Object Value;
			public void ClearValue() {
				Value = null;
			}
		}
	}
	/// <summary>
	/// Runs an OAuth token grant and writes the resulting tokens. The subclass hooks
	/// OnBeforeAuthorize, HandleError and WriteTokens are called in that order within Accept.
	/// </summary>
	class OAuthAuthorizer : IIdentified {
		protected internal string authMode;
		protected internal RequestSigner oauthClient;
		public void Accept(RequestContext context) {
			oauthClient = RequestSigner.FromContext(context);
			bool flag = !StringUtil.IsNullOrEmpty(context.GetSetting("scope"));
			if (flag) {
				oauthClient.GetParameters().Set("scope", context.GetSetting("scope"));
			}
			// AuthMode is kept in a field so that subclasses can read it after Accept has started.
			authMode = context.GetSetting("AuthMode");
			OnBeforeAuthorize(context, oauthClient);
			try {
				// Mode 0 is used only when AuthMode equals "WEB" ignoring case, so "web" gives 0.
				// An empty or any other value gives 1.
				flag = StringUtil.IsNullOrEmpty(authMode) || !StringUtil.EqualsIgnoreCase(authMode, "WEB");
				if (!flag) {
					OAuthFlow.DispatchGrant(oauthClient, context, true, 0);
				} else {
					OAuthFlow.DispatchGrant(oauthClient, context, true, 1);
				}
			} catch (DetailedException ex) {
				HandleError(ex);
			}
			// Reached only when HandleError returns. The base HandleError throws on every path, so
			// with it the tokens are written only after a successful grant.
			WriteTokens(context, oauthClient);
		}
		public virtual void OnBeforeAuthorize(RequestContext context, RequestSigner client) {
		}
		public virtual void WriteTokens(RequestContext context, RequestSigner client) {
			context.SetOutputValue("OAuthAccessToken", client.GetAccessToken());
			context.SetOutputValue("OAuthRefreshToken", client.GetRefreshToken());
			context.SetOutputValue("ExpiresIn", "" + client.GetExpiresIn());
			context.PushOutput();
		}
		/// <summary>
		/// Turns a failed grant into the most specific error available and always throws. An
		/// "error" parameter in the OAuth response wins, unless a verifier is present. Next, the
		/// exact timeout message is replaced with a longer explanation. Anything else is rethrown
		/// unchanged.
		/// </summary>
		public virtual void HandleError(DetailedException ex) {
			CookieJar response = oauthClient.GetResponseParameters();
			// The description parameter name is configurable and falls back to "error_description".
			string descriptionName = StringUtil.DefaultIfEmpty(oauthClient.GetContext().GetSetting("errorDescriptionParameterName"), "error_description");
			string message = (string) response.Get("error");
			// URL-decoding of the error text and description is applied only when the OAuth server
			// URL matches this one fixed address, ignoring case.
			bool ownServer = StringUtil.EqualsIgnoreCase(oauthClient.GetOAuthServerUrl(), "https://oauth.evdefen.example/oauth/");
			string description = null;
			// Both error parts are skipped when the response has no "error" value or when the
			// client already holds a verifier.
			bool flag = StringUtil.IsNullOrEmpty(message) || !StringUtil.IsNullOrEmpty(oauthClient.GetVerifier());
			if (!flag) {
				flag = !ownServer;
				if (!flag) {
					message = StringUtil.UrlDecode(message);
				}
				// With error "invalid_grant" and description "bad code", the thrown message
				// becomes "invalid_grant : bad code". Without a description, it is just
				// "invalid_grant".
				description = (string) response.Get(descriptionName);
				flag = StringUtil.IsNullOrEmpty(description);
				if (!flag) {
					flag = !ownServer;
					if (!flag) {
						message = message + " : " + StringUtil.UrlDecode(description);
					} else {
						message = message + " : " + description;
					}
				}
				throw ErrorFactory2.CreateError("500", message);
			}
			// Case-sensitive exact comparison, so any other wording falls through to the rethrow.
			flag = !ex.GetMessage().Equals("Timeout. Please try again.");
			if (!flag) {
				throw ErrorFactory2.CreateError("500", "Request timed out. Either there is a server issue, or you've entered wrong credentials or wrong callback url.");
			}
			throw ex;
		}
		public string GetIdentifier() {
			string id = "";
			return id;
		}
	}
	/// <summary>
	/// Builds the OAuth authorization URL from the context settings and pushes it as the "url"
	/// output value. The scope setting is copied onto the client first, and OnBeforeRedirect can
	/// change the client before the URL is built.
	/// </summary>
	class OAuthRedirector : IIdentified {
		public string GetIdentifier() {
			string id = "";
			return id;
		}
		public void Accept(RequestContext context) {
			RequestSigner client = RequestSigner.FromContext(context);
			bool flag = !StringUtil.IsNullOrEmpty(context.GetSetting("scope"));
			if (flag) {
				client.GetParameters().Set("scope", context.GetSetting("scope"));
			}
			OnBeforeRedirect(context, client);
			string url;
			try {
				url = OAuthFlow.BuildAuthorizationUrl(client, context, true);
				WriteRedirectUrl(context, url);
			} catch (DetailedException ex) {
				// The base ThrowError rethrows. An override that returns instead leaves the
				// request with no url output.
				ThrowError(ex);
			}
		}
		public virtual void OnBeforeRedirect(RequestContext context, RequestSigner client) {
		}
		public virtual void ThrowError(DetailedException ex) {
			throw ex;
		}
		public virtual void WriteRedirectUrl(RequestContext context, string url) {
			context.SetOutputValue("url", url);
			context.PushOutput();
		}
	}
	/// <summary>
	/// Feeds response characters into a PagedJsonHandler. CreateCursor and OnContentType use
	/// Writer, so Writer must exist before they run, either created by Initialize or assigned
	/// beforehand.
	/// </summary>
	class TextWriteCommand: OutputWriter {
		public PagedJsonHandler Writer;
		public TextWriteCommand() {
		}
		public TextWriteCommand(RequestContext context): base(context) {
		}
		public TextWriteCommand(RequestContext context, bool flag): base(context, flag) {
		}
		public override void CreateCursor() {
			base.CreateCursor();
			// The cursor built by the base class must implement IEnvelopeWriter, or this cast
			// throws.
			Writer.SetEnvelopeWriter((IEnvelopeWriter)Cursor);
		}
		public override void OnContentType(string contentType) {
			Writer.SetContentType(contentType);
		}
		/// <summary>
		/// A Writer assigned before Initialize is kept and reconfigured. It is always enabled and
		/// set to non-strict.
		/// </summary>
		public override void Initialize(RequestContext context) {
			bool flag = Writer == null;
			if (flag) {
				Writer = new PagedJsonHandler(context);
			}
			Writer.SetEnabled(true);
			Writer.SetStrict(false);
			LoadSettings(context);
			// Exactly one sub-repeat path uses the single-path setter. Zero or several paths are
			// passed as a list.
			flag = SubRepeatElementPaths.Length() == 1;
			if (!flag) {
				Writer.SetRepeatPaths(SubRepeatElementPaths);
			} else {
				Writer.SetRepeatPath(SubRepeatElementPaths.GetAt(0));
			}
			Writer.SetAggregates(AggregateMap);
			Writer.SetDelimited(DelimitedMap);
		}
		public override void AttachTarget(Object target) {
			// Only IPageLoader targets are attached; null or any other type is ignored without an
			// error.
			bool skip = target == null || !(target is IPageLoader);
			if (!skip) {
				Writer.SetPageLoader((IPageLoader) target);
			}
		}
		public override void BeginWrite() {
			// The same one-versus-many choice as in Initialize, this time for the main repeat
			// paths together with the element map.
			bool single = this.RepeatElementPaths.Length() == 1;
			if (!single) {
				Writer.BeginMultiple(this.ElementMap, this.RepeatElementPaths, true);
			} else {
				Writer.BeginSingle(this.ElementMap, this.RepeatElementPaths.GetAt(0), true);
			}
		}
		public override void WriteChars(char[] buffer, int offset, int count) {
			Writer.Write(buffer, offset, count);
		}
		public override void Finish() {
			// The handler state is copied into State before Close, so it holds the value reached
			// at the end of the stream.
			State = Writer.GetState();
			bool exists = Writer != null;
			if (exists) {
				Writer.Close();
			}
		}
	}
	/// <summary>
	/// Parses JSON chunks with JsonStreamAggregates. Sub-repeat paths are added to the main repeat
	/// paths, and aggregate paths are merged into the element map before parsing begins.
	/// </summary>
	class TableWriteCommand: OutputWriter {
		public JsonStreamAggregates Writer;
		public TableWriteCommand() {
		}
		public TableWriteCommand(RequestContext context): base(context) {
		}
		public override void CreateCursor() {
			base.CreateCursor();
			this.Writer.SetListener(Cursor);
		}
		public override void OnContentType(string contentType) {
			this.Writer.SetContentType(contentType);
		}
		public override void Initialize(RequestContext context) {
			LoadSettings(context);
			bool missing = this.Writer == null;
			if (missing) {
				this.Writer = new JsonStreamAggregates(context);
			}
			// AddAll appends to the existing list, so the parser sees the main and sub-repeat
			// paths together.
			this.RepeatElementPaths.AddAll(SubRepeatElementPaths);
		}
		public override void AttachTarget(Object target) {
			// Only IOutputSink targets are attached; anything else, including null, leaves the
			// writer without a sink.
			bool skip = target == null || !(target is IOutputSink);
			if (!skip) {
				this.Writer.SetSink((IOutputSink) target);
			}
		}
		public override void BeginWrite() {
			this.Writer.SetPaths(this.RepeatElementPaths);
			// Each aggregate key/value pair is set into ElementMap, so the expected paths passed
			// next include the aggregate paths as well as the element paths.
			bool hasAggregates = AggregateMap.Count() > 0;
			if (hasAggregates) {
				ConnectionStringEnumerator keys = AggregateMap.GetKeyEnumerator();
				string key;
				string value;
				while (keys.HasNext()) {
 					key = (string) keys.Next();
					value = (string) AggregateMap.Get(key);
					this.ElementMap.Set(key, value);
				}
			}
			this.Writer.SetExpectedPaths(this.ElementMap);
		}
		public override void WriteChars(char[] buffer, int offset, int count) {
			this.Writer.ParseChunk(buffer, offset, count);
		}
		public override void Finish() {
			bool exists = this.Writer != null;
			if (exists) {
				((JsonStream) this.Writer).Flush();
			}
		}
		/// <summary>
		/// The output name is whatever value the parser saw last.
		/// </summary>
		public override string GetOutputName()
		{
			string name = this.Writer.GetLastValue();
			return name;
		}
	}
	/// <summary>
	/// Parses JSON chunks with a JsonStream. A plain stream is used when there are no aggregates,
	/// and JsonStreamAggregates otherwise. Subclasses may assign Writer before calling
	/// base.Initialize, and the null check keeps their choice.
	/// </summary>
	class CommandWriter: OutputWriter {
		public JsonStream Writer = null;
		public CommandWriter() {
		}
		public CommandWriter(RequestContext context): base(context) {
		}
		public override void CreateCursor() {
			base.CreateCursor();
			Writer.SetListener(Cursor);
		}
		public override void OnContentType(string contentType) {
			this.Writer.SetContentType(contentType);
		}
		public override void Initialize(RequestContext context) {
			LoadSettings(context);
			bool flag = Writer == null;
			if (flag) {
				// With AggregateMap empty, for example, a plain JsonStream is created. One or more
				// aggregates select JsonStreamAggregates.
				Writer = AggregateMap.Count() == 0 ? new JsonStream(context) : new JsonStreamAggregates(context);
			}
			this.RepeatElementPaths.AddAll(SubRepeatElementPaths);
			flag = AggregateMap.Count() > 0;
			if (flag) {
				// The aggregate paths are set as expected paths here. BeginWrite calls
				// SetExpectedPaths again with ElementMap.
				this.Writer.SetExpectedPaths(AggregateMap);
			}
			// The PushRepeatPath setting controls flattening; it is false when the setting is
			// missing or not a boolean.
			this.Writer.SetFlatten(StringUtil.ToBool(context.GetSetting("PushRepeatPath"), false));
		}
		public override void AttachTarget(Object target) {
			bool skip = target == null || !(target is IOutputSink);
			if (!skip) {
				this.Writer.SetSink((IOutputSink) target);
			}
		}
		public override void BeginWrite() {
			this.Writer.SetPaths(this.RepeatElementPaths);
			this.Writer.SetExpectedPaths(this.ElementMap);
		}
		public override void WriteChars(char[] buffer, int offset, int count) {
			Writer.ParseChunk(buffer, offset, count);
		}
		public override void Finish() {
			bool exists = this.Writer != null;
			if (exists) {
				this.Writer.Flush();
			}
		}
		public override string GetOutputName()
		{
			string name = Writer.GetLastValue();
			return name;
		}
	}
	/// <summary>
	/// Always replaces Writer with a JsonStreamFlatten before the base setup runs, so the base null
	/// check keeps it. BeginWrite passes only the repeat paths and never sets the element map as
	/// expected paths.
	/// </summary>
	class LocalCommandWriter: CommandWriter {
		public LocalCommandWriter(RequestContext context): base(context) {
		}
		public override void Initialize(RequestContext context) {
			Writer = new JsonStreamFlatten(context);
			base.Initialize(context);
		}
		public override void BeginWrite() {
			this.Writer.SetPaths(this.RepeatElementPaths);
		}
	}
	/// <summary>
	/// Same as LocalCommandWriter, except that it uses a JsonStreamIndexed.
	/// </summary>
	class ReplicaCommandWriter: CommandWriter {
		public ReplicaCommandWriter(RequestContext context): base(context) {
		}
		public override void Initialize(RequestContext context) {
			Writer = new JsonStreamIndexed(context);
			base.Initialize(context);
		}
		public override void BeginWrite() {
			this.Writer.SetPaths(this.RepeatElementPaths);
		}
	}
	/// <summary>
	/// Request description for a query. LoadFromRecord fills each field from a record only while
	/// that field is still empty, so values set earlier through setters take precedence. The three
	/// maps are keyed by path, with the name as the value.
	/// </summary>
	class QueryState: HttpRequest2 {
		string requestType = "";
		string baseUrl = "";
		string postData = "";
		bool useTransformSink = false;
		ConnectionProperties<string, string> elementNames = new ConnectionProperties<string, string>();
		ConnectionProperties<string, string> aggregateNames = new ConnectionProperties<string, string>();
		ConnectionProperties<string, string> delimitedNames = new ConnectionProperties<string, string>();
		RecordList2<string> subRepeatElements = new RecordList2<string>();
		RecordList2<string> repeatElements = new RecordList2<string>();
		protected internal OutputFormat format = OutputFormat.Default;
		public QueryState() {
		}
		/// <summary>
		/// Returns the request type, despite the accessor's name.
		/// </summary>
		public string GetResponseHeaders() {
			string value = requestType;
			return value;
		}
		public void SetRequestType(string value) {
			requestType = value;
		}
		public ConnectionProperties<string, string> GetElementNames() {
			ConnectionProperties<string, string> value = elementNames;
			return value;
		}
		/// <summary>
		/// The arguments are stored in reverse order, as path → name.
		/// </summary>
		public void AddElementName(string name, string path) {
			elementNames.Put(path, name);
		}
		/// <summary>
		/// Returns the aggregate map, keyed by path.
		/// </summary>
		public ConnectionProperties<string, string> GetInternalConfigLines() {
			ConnectionProperties<string, string> value = aggregateNames;
			return value;
		}
		public void AddAggregateName(string name, string path) {
			aggregateNames.Put(path, name);
		}
		/// <summary>
		/// Returns the delimited-name map, keyed by path.
		/// </summary>
		public ConnectionProperties<string, string> HasManagedSecurityApi() {
			ConnectionProperties<string, string> value = delimitedNames;
			return value;
		}
		public void AddDelimitedName(string name, string path) {
			delimitedNames.Put(path, name);
		}
		public RecordList2<string> GetSubRepeatElements() {
			RecordList2<string> value = subRepeatElements;
			return value;
		}
		/// <summary>
		/// Returns the main repeat-element paths.
		/// </summary>
		public RecordList2<string> GetConnectionPoolKey() {
			RecordList2<string> value = repeatElements;
			return value;
		}
		public void AddRepeatElement(string path) {
			repeatElements.Add(path);
		}
		/// <summary>
		/// Returns the post data.
		/// </summary>
		public string GetContentEncoding() {
			string value = postData;
			return value;
		}
		public void SetPostData(string value) {
			postData = value;
		}
		/// <summary>
		/// Returns the use-transform-sink flag.
		/// </summary>
		public bool GetAuthorization() {
			bool value = useTransformSink;
			return value;
		}
		public OutputFormat GetFormat() {
			OutputFormat value = format;
			return value;
		}
		public void SetFormat(OutputFormat value) {
			format = value;
		}
		public void LoadFromRecord(AttributeCollection2 record) {
			// If requestType is "" and the record has requesttype "POST", requestType becomes
			// "POST". If requestType is already "GET", it stays "GET" whatever the record holds.
			bool flag = !StringUtil.IsNullOrEmpty(requestType) || StringUtil.IsNullOrEmpty(record.GetValue("requesttype"));
			if (!flag) {
				requestType = record.GetValue("requesttype");
			}
			flag = !StringUtil.IsNullOrEmpty(postData) || StringUtil.IsNullOrEmpty(record.GetValue("postdata"));
			if (!flag) {
				postData = record.GetValue("postdata");
			}
			flag = !StringUtil.IsNullOrEmpty(baseUrl) || StringUtil.IsNullOrEmpty(record.GetValue("baseurl"));
			if (!flag) {
				baseUrl = record.GetValue("baseurl");
			}
			flag = !StringUtil.IsNullOrEmpty(this.url) || StringUtil.IsNullOrEmpty(record.GetValue("url"));
			if (!flag) {
				this.url = record.GetValue("url");
			}
			// Only a false flag is replaced from the record, so a flag that is already true stays
			// true. The text is parsed with a default of false.
			flag = useTransformSink || StringUtil.IsNullOrEmpty(record.GetValue("usetransformsink"));
			if (!flag) {
				useTransformSink = StringUtil.ParseBool(record.GetValue("usetransformsink"), false);
			}
			// Each list and map is loaded all or nothing. It is filled from the record only when
			// it is still empty, and then with every value the record holds.
			flag = repeatElements.Length() != 0;
			if (!flag) {
				for (var i = 0; i < record.GetCount("repeatelementxpath"); ++i) {
 					repeatElements.Add(record.GetValueAt("repeatelementxpath", i));
				}
			}
			flag = subRepeatElements.Length() != 0;
			if (!flag) {
				for (var i = 0; i < record.GetCount("subrepeatelement"); ++i) {
 					subRepeatElements.Add(record.GetValueAt("subrepeatelement", i));
				}
			}
			flag = elementNames.GetCount() != 0;
			if (!flag) {
				// The loop runs over the count of "elementname" and reads "elementpath" at the
				// same index, so the two attribute lists pair up by position.
				for (var i = 0; i < record.GetCount("elementname"); ++i) {
 					elementNames.Put(record.GetValueAt("elementpath", i), record.GetValueAt("elementname", i));
				}
			}
			flag = aggregateNames.GetCount() != 0;
			if (!flag) {
				// This loop is driven by the count of "aggregatepath", unlike the element-name
				// loop above, which is driven by the names.
				for (var i = 0; i < record.GetCount("aggregatepath"); ++i) {
 					aggregateNames.Put(record.GetValueAt("aggregatepath", i), record.GetValueAt("aggregatename", i));
				}
			}
			flag = delimitedNames.GetCount() != 0;
			if (!flag) {
				for (var i = 0; i < record.GetCount("delimitedpath"); ++i) {
 					// Like the other maps, delimited entries are keyed by path with the name as
 					// the value.
 					delimitedNames.Put(record.GetValueAt("delimitedpath", i), record.GetValueAt("delimitedname", i));
				}
			}
		}
	}
	partial class RawResponseWriter: OutputWriter {
		/// <summary>
		/// Chosen once from a setting when the writer is constructed: Base64 or HTML.
		/// </summary>
		readonly RawResponseWriter.ResponseEncoding encoding;
		readonly string responseAttribute;
		/// <summary>
		/// Collects every chunk until Finish, so the whole response is held in memory.
		/// </summary>
		protected internal ByteBuilder buffer = new ByteBuilder();
		bool writeResponse = true;
		public RawResponseWriter(RequestContext context): base(context) {
			encoding = ParseEncoding(context.GetSetting("RawResponseDialect_Encoding_Option"));
			// The output attribute name comes from a setting, falling back to
			// DefaultResponseAttribute ("response") when the setting is empty.
			responseAttribute = StringUtil.IsNullOrEmpty(context.GetSetting("RawResponseDialect_Response_Attr_Option")) ? DefaultResponseAttribute : context.GetSetting("RawResponseDialect_Response_Attr_Option");
		}
		public void SetWriteResponse(bool value) {
			writeResponse = value;
		}
		public override void OnContentType(string contentType) {
		}
		public override void Initialize(RequestContext context) {
		}
		public override void AttachTarget(Object target) {
		}
		public override void BeginWrite() {
		}
		public override void WriteChars(char[] chars, int offset, int count) {
			buffer.AppendString(new string(chars, offset, count));
		}
		public override void Finish() {
			// When SetWriteResponse(false) has been called, the buffered text is kept and nothing
			// is pushed.
			bool write = writeResponse;
			if (write) {
				// Replace mode is set before writing, and the collected response becomes the
				// single attribute of one pushed row.
				Context.GetOutput().SetReplace(true);
				Context.SetOutputValue(responseAttribute, GetResponseText());
				Context.PushOutput();
			}
		}
		string GetResponseText() {
			// Base64 mode encodes the buffered text, and HTML mode returns it as it is.
			string text = encoding == RawResponseWriter.ResponseEncoding.Base64 ? StringUtil.ToBase64(buffer.TakeCompleteUtf8Tail()) : buffer.TakeCompleteUtf8Tail();
			return text;
		}
		RawResponseWriter.ResponseEncoding ParseEncoding(string value) {
			RawResponseWriter.ResponseEncoding result;
			// Only "Base64", in any letter case, selects Base64. Null, empty or any other text
			// gives HTML.
			bool isBase64 = StringUtil.EqualsIgnoreCase(value, "Base64");
			if (isBase64) {
				result = RawResponseWriter.ResponseEncoding.Base64;
			} else {
				result = RawResponseWriter.ResponseEncoding.HTML;
			}
			return result;
		}
		/// <summary>
		/// Static, public and mutable. Changing it affects every writer constructed afterwards
		/// whose attribute setting is empty.
		/// </summary>
		public static string DefaultResponseAttribute = "response";
	}
	/// <summary>
	/// Runs an inner command and collects the records it reports, since this object is passed as
	/// the event sink. It then pushes a row with the affected-row count, followed by one row for
	/// each collected record. The input copy is marked with FromRecordsAffected before the inner
	/// command runs.
	/// </summary>
	class BatchResultWriter: IIdentified, IEventSink {
		readonly bool reportOneWhenEmpty;
		IIdentified inner;
		RecordList2<AttributeCollection2> records;
		public void Accept(RequestContext context) {
			AttributeCollection2 input = ReaderFactory.Create();
			StringUtil.CopyAttributes(context.GetInput(), input, false);
			input.SetValue("FromRecordsAffected", "true");
			context.Invoke(inner, input, this);
			// With reportOneWhenEmpty set and no records, the count reported is 1. With three
			// records it is 3, whatever the flag.
			bool flag = !reportOneWhenEmpty || records.Length() != 0;
			if (!flag) {
				WriteAffectedCount(context, 1);
			} else {
				WriteAffectedCount(context, records.Length());
			}
			WriteRecords(context, records);
		}
		static public void WriteRecords(RequestContext context, RecordList2<AttributeCollection2> records) {
			// Each record is copied into the context's single output object and pushed, so the
			// output holds the last record's values afterwards.
			foreach (AttributeCollection2 record in records) {
				ConnectionHelpers.CopyRecord(record, context.GetOutput());
				context.PushOutput();
			}
		}
		static public void WriteAffectedCount(RequestContext context, int count) {
			AttributeCollection2 output = context.GetOutput();
			output.SetValue("@affectedrows", "" + count);
			context.PushOutput();
		}
		public string GetIdentifier() {
			string id = null;
			return id;
		}
		/// <summary>
		/// Called by the inner command once for each result record. Records are only buffered here
		/// and written after the inner command returns.
		/// </summary>
		public void Track(AttributeCollection2 record) {
			records.Add(record);
		}
	}
	/// <summary>
	/// Refreshes an OAuth token. The grant type is set to "refresh" before OnBeforeRefresh, so a
	/// subclass can still change it.
	/// </summary>
	class TokenRefresher: IIdentified {
		protected internal RequestSigner client;
		public string GetIdentifier() {
			string id = null;
			return id;
		}
		public void Accept(RequestContext context) {
			this.client = RequestSigner.FromContext(context);
			this.client.SetGrantType("refresh");
			OnBeforeRefresh(context, this.client);
			try {
				OAuthFlow.DispatchGrant(this.client, context, true, 0);
				// Inside the try, so tokens are written only when the grant succeeds. A failure
				// goes to ThrowError, which rethrows by default.
				WriteTokens(context, this.client);
			} catch (DetailedException ex) {
				ThrowError(ex);
			}
		}
		public virtual void OnBeforeRefresh(RequestContext context, RequestSigner client) {
		}
		public virtual void ThrowError(DetailedException ex) {
			throw ex;
		}
		public virtual void WriteTokens(RequestContext context, RequestSigner client) {
			context.SetOutputValue("OAuthAccessToken", client.GetAccessToken());
			context.SetOutputValue("OAuthRefreshToken", client.GetRefreshToken());
			context.SetOutputValue("ExpiresIn", "" + client.GetExpiresIn());
			context.PushOutput();
		}
	}
	/// <summary>
	/// Streams the inner command's records as output rows, and first pushes schema rows inferred
	/// from a leading page of records. Up to PageSize records (default 100) are buffered. They are
	/// used to infer column types and lengths, then written, and every later record is written
	/// straight away.
	/// </summary>
	abstract class PagedQueryWriter: IIdentified, IEventSink {
		RecordList2<AttributeCollection2> pending;
		int pageSize;
		int count;
		RequestContext context;
		bool schemaWritten;
		string tableName;
		public abstract IIdentified CreateInnerCommand();
		public void Accept(RequestContext context) {
			ParsedStatement query = (ParsedStatement) context.GetObject("query");
			ConnectionContext connection = (ConnectionContext) context.GetObject("connection");
			// The table name comes from the parsed query's node when there is a query, and from
			// the TableName setting otherwise.
			tableName = query == null ? context.GetSetting("TableName") : query.GetNode().GetName();
			schemaWritten = false;
			this.context = context;
			pending = new RecordList2<AttributeCollection2>();
			pageSize = connection.GetIntValue("PageSize", 100);
			// With a rows@next setting, count starts above pageSize, so the first Track flushes an
			// empty buffer: the schema pass has no buffered records to scan, and each record is
			// written directly. No final flush follows this branch.
			bool hasNext = !StringUtil.IsNullOrEmpty(context.GetSetting("rows@next"));
			if (hasNext) {
				count = pageSize + 1;
				context.Execute(this.CreateInnerCommand(), context.GetInput(), this, (AttributeCollection2) null);
			} else {
				count = 0;
				context.Execute(this.CreateInnerCommand(), context.GetInput(), this, (AttributeCollection2) null);
				// Covers result sets of pageSize records or fewer. With pageSize 100 and 40
				// records, all 40 stay buffered until this point, so the schema is inferred from
				// those 40 rows before they are written.
				FlushPage();
			}
		}
		public string GetIdentifier() {
			string id = null;
			return id;
		}
		public void Track(AttributeCollection2 record) {
			// With pageSize 100 and 250 records, records 1–100 are buffered. Record 101 flushes
			// the schema and those 100, then is written itself. Records 102–250 go straight out,
			// because the flush finds the schema written and the buffer empty.
			bool buffering = count < pageSize;
			if (!buffering) {
				FlushPage();
				WriteRecord(record);
			} else {
				pending.Add(record);
			}
			count++;
		}
		/// <summary>
		/// Runs its scan only once, because schemaWritten is set even when no columns were found.
		/// Column types and lengths come from the values seen in the buffered records only.
		/// </summary>
		void WriteSchema() {
			bool flag = schemaWritten;
			if (!flag) {
				ConfigCache cache = new ConfigCache();
				foreach (AttributeCollection2 record in pending) {
					string[] names = record.GetNames();
					for (var i = 0; i < names.Length; ++i) {
						string name = names[i];
						cache.Resolve(name, (string) record.GetValue(name));
					}
				}
				int ordinal = 0;
				foreach (string column in cache.GetNames()) {
					// The rows@next column is left out of the schema, and ordinals are counted
					// only over the columns kept, starting at 0.
					flag = StringUtil.EqualsIgnoreCase(column, "rows@next");
					if (!flag) {
						ConnectionHelpers.AddSchemaColumn(context, new ConnectionSettings5(ordinal++, tableName, tableName, column, column, DataTypeNames.InferTypeName(cache.GetText(column)), cache.GetLength(column)));
					}
				}
			}
			schemaWritten = true;
		}
		void FlushPage() {
			this.WriteSchema();
			WritePending();
		}
		void WritePending() {
			foreach (AttributeCollection2 record in pending) {
				WriteRecord(record);
			}
			pending.Clear();
		}
		/// <summary>
		/// Each record replaces the whole output: the parent is cleared, replace mode is set, and
		/// the record's name and value lists are assigned directly before the push.
		/// </summary>
		void WriteRecord(AttributeCollection2 record) {
			context.GetOutput().SetParent(null);
			context.GetOutput().SetReplace(true);
			context.GetOutput().SetNameList(record.GetNameList());
			context.GetOutput().SetValueList(record.GetValueList());
			context.PushOutput();
		}
	}
	class NullWriter {
	}
	/// <summary>
	/// Answers table and schema listings from static arrays instead of the inner connection. The
	/// arrays are empty unless assigned elsewhere, and they are shared by every instance.
	/// </summary>
	class TableListProvider : DelegatingConnection {
		static public ColumnKey[] Tables = new ColumnKey[0];
		static public ColumnKey[] Views = new ColumnKey[0];
		static public FieldGroup[] Procedures = new FieldGroup[0];
		public TableListProvider(IDatabase database, IStatementBuilder inner): base(database, inner) {
		}
		public override ColumnKey[] GetTables(string catalog, string schema, string table, string[] types) {
			ColumnKey[] result = new ColumnKey[0];
			ColumnKey[] tables;
			// Each requested type adds its list again, so a repeated type gives duplicate entries;
			// types other than "view" and "table" add nothing.
			for (var i = 0; i < types.Length; ++i) {
				bool flag = !StringUtil.EqualsIgnoreCase(types[i], "view");
				if (!flag) {
					result = Concat(result, Views);
				} else {
					flag = !StringUtil.EqualsIgnoreCase(types[i], "table");
					if (!flag) {
						result = Concat(result, Tables);
					}
				}
			}
			// For types ["table", "view"], the result holds all of Tables followed by all of
			// Views. An empty types array gives an empty result.
			tables = result;
			return tables;
		}
		/// <summary>
		/// Builds a new array of the combined length, with first's items followed by second's;
		/// neither input is modified.
		/// </summary>
		ColumnKey[] Concat(ColumnKey[] first, ColumnKey[] second) {
			ColumnKey[] combined = new ColumnKey[first.Length + second.Length];
			Clock.Copy(first, 0, combined, 0, first.Length);
			Clock.Copy(second, 0, combined, first.Length, second.Length);
			ColumnKey[] result = combined;
			return result;
		}
		/// <summary>
		/// Ignores the catalog and returns the shared Procedures array itself, so a caller that
		/// changes the array changes it for every later call.
		/// </summary>
		public override FieldGroup[] GetSchemas(string catalog) {
			FieldGroup[] schemas = Procedures;
			return schemas;
		}
	}
	/// <summary>
	/// Appends query parameters to a base URL. Each name can hold several values, which are either
	/// repeated or comma-joined, and only values, never names, are URL-encoded when encodeValues is
	/// set.
	/// </summary>
	class UrlQueryBuilder {
		readonly string baseUrl;
		bool encodeValues;
		bool joinValues;
		ConnectionProperties<string, RecordList2<string>> parameters;
		/// <summary>
		/// The first flag only controls the leading "&amp;"; the "?" or "&amp;" after the base URL
		/// is added once by ToString.
		/// </summary>
		void AppendParameter(SqlBuilder builder, string name, string value, bool first) {
			bool isFirst = first;
			if (!isFirst) {
				builder.Append("&");
			}
			builder.Append(name);
			builder.Append("=");
			builder.Append(encodeValues ? StringUtil.UrlEncode(value) : value);
		}
		public override string ToString() {
			string result = null;
			bool flag = parameters.GetCount() == 0;
			if (!flag) {
				SqlBuilder builder = new SqlBuilder(baseUrl);
				ConnectionStringEnumerator keys = parameters.GetEntryEnumerator();
				// The separator after the base is "?" when the base has no "?", and "&" when it
				// already has a query string.
				bool first = !baseUrl.Contains("?");
				builder.Append(first ? "?" : "&");
				first = true;
				while (keys.HasNext()) {
					string name = (string) keys.Next();
					flag = !joinValues;
					// For base "/items" with a=[1,2] and b=[x]: joined mode gives
					// "/items?a=1,2&b=x", and repeat mode gives "/items?a=1&a=2&b=x". In joined
					// mode the encoding applies to the whole joined string.
					if (!flag) {
						string value = StringUtil.Join(",", parameters.GetList(name));
						AppendParameter(builder, name, value, first);
						first = false;
					} else {
						foreach (string value in parameters.GetList(name)) {
							AppendParameter(builder, name, value, first);
							first = false;
						}
					}
				}
				result = builder.ToString();
			} else {
				// With no parameters at all, the base URL is returned unchanged, without a "?".
				result = baseUrl;
			}
			return result;
		}
	}
	/// <summary>
	/// Same pattern as TextWriteCommand, but it always creates a fresh DocumentStream in
	/// Initialize. It attaches only IRowSink targets and turns each chunk into a string before
	/// writing it.
	/// </summary>
	class DocumentWriteCommand: OutputWriter {
		public DocumentStream Writer;
		public DocumentWriteCommand() {
		}
		public DocumentWriteCommand(RequestContext context): base(context) {
		}
		public override void Initialize(RequestContext context) {
			Writer = new DocumentStream(context);
			Writer.SetEnabled(true);
			Writer.SetStrict(false);
			LoadSettings(context);
			bool single = SubRepeatElementPaths.Length() == 1;
			if (!single) {
				Writer.SetRepeatPaths(SubRepeatElementPaths);
			} else {
				Writer.SetRepeatPath(SubRepeatElementPaths.GetAt(0));
			}
			Writer.SetAggregates(AggregateMap);
			Writer.SetDelimited(DelimitedMap);
		}
		public override void AttachTarget(Object target) {
			bool skip = target == null || !(target is IRowSink);
			if (!skip) {
				Writer.SetRowSink((IRowSink) target);
			}
		}
		public override void OnContentType(string contentType) {
			Writer.SetContentType(contentType);
		}
		public override void BeginWrite() {
			bool single = this.RepeatElementPaths.Length() == 1;
			if (!single) {
				Writer.BeginMultiple(this.ElementMap, this.RepeatElementPaths, true);
			} else {
				Writer.BeginSingle(this.ElementMap, this.RepeatElementPaths.GetAt(0), true);
			}
		}
		public override void WriteChars(char[] buffer, int offset, int count) {
			Writer.Write(new string(buffer, offset, count));
		}
		public override void Finish() {
			State = Writer.GetState();
			bool exists = Writer != null;
			if (exists) {
				Writer.Close();
			}
		}
	}
	/// <summary>
	/// XML request-builder writer that is also an output sink itself. Unlike ChunkWriteCommand, it
	/// adds the sub-repeat paths to the repeat paths in BeginWrite rather than in Initialize.
	/// </summary>
	class BufferedWriteCommand: OutputWriter, IOutputSink {
		public RequestBuilder Writer;
		public BufferedWriteCommand() {
		}
		public BufferedWriteCommand(RequestContext context): base(context) {
		}
		public override void OnContentType(string contentType) {
			((XmlStreamBase) Writer).SetContentType(contentType);
		}
		public override void Initialize(RequestContext context) {
			Writer = new RequestBuilder(context);
			LoadSettings(context);
		}
		public override void AttachTarget(Object target) {
			bool skip = target == null || !(target is IOutputSink);
			if (!skip) {
				Writer.SetResultSink((IOutputSink) target);
			}
		}
		public override void BeginWrite() {
			this.RepeatElementPaths.AddAll(SubRepeatElementPaths);
			Writer.SetAggregatePaths(AggregateMap);
			Writer.BeginPaths(this.ElementMap);
			// A single repeat path becomes the root path; zero or several paths configure the
			// builder as a list.
			bool single = this.RepeatElementPaths.Length() == 1;
			if (!single) {
				Writer.ConfigureFromPaths(this.RepeatElementPaths);
			} else {
				Writer.SetRootPath(this.RepeatElementPaths.GetAt(0));
			}
		}
		public override void WriteChars(char[] buffer, int offset, int count) {
			Writer.WriteString(new string(buffer, offset, count));
		}
		public override void Finish() {
			bool exists = Writer != null;
			if (exists) {
				Writer.FlushOutput();
			}
		}
		/// <summary>
		/// Sink callback: each flushed response increments State and pushes the current output row,
		/// so State counts the rows pushed this way.
		/// </summary>
		public void FlushResponse(RequestContext context) {
			State++;
			context.PushOutput();
		}
	}
	/// <summary>
	/// Streams XML chunks through an XmlStream into an IOutputSink. A Writer assigned before
	/// Initialize is kept, which lets the binary and flattening subclasses install their own stream
	/// before calling the base.
	/// </summary>
	class ChunkWriteCommand: OutputWriter {
		public XmlStream Writer;
		public ChunkWriteCommand() {
		}
		public ChunkWriteCommand(RequestContext context): base(context) {
		}
		public ChunkWriteCommand(RequestContext context, bool flag): base(context, flag) {
		}
		public override void CreateCursor() {
			base.CreateCursor();
		}
		public override void OnContentType(string contentType) {
			((XmlStreamBase) Writer).SetContentType(contentType);
		}
		public override void Initialize(RequestContext context) {
			LoadSettings(context);
			// Sub-repeat paths are added during Initialize, so BeginWrite configures the stream
			// with both sets.
			this.RepeatElementPaths.AddAll(SubRepeatElementPaths);
			bool missing = Writer == null;
			if (missing) {
				Writer = new XmlStream(context);
			}
		}
		public override void AttachTarget(Object target) {
			bool skip = target == null || !(target is IOutputSink);
			if (!skip) {
				Writer.SetResultSink((IOutputSink) target);
			}
		}
		public override void BeginWrite() {
			Writer.ConfigureFromPaths(this.RepeatElementPaths);
			Writer.BeginPaths(this.ElementMap);
		}
		public override void WriteChars(char[] buffer, int offset, int count) {
			Writer.WriteChars(buffer, offset, count);
		}
		public override void Finish() {
			bool exists = Writer != null;
			if (exists) {
				Writer.FlushOutput();
			}
		}
	}
	/// <summary>
	/// Uses a BinaryXmlStream. BeginWrite configures only the repeat paths and does not pass the
	/// element map.
	/// </summary>
	class BinaryWriteCommand: ChunkWriteCommand {
		static internal Byte[] BinaryBuffer;
		public BinaryWriteCommand() {
		}
		public override void Initialize(RequestContext context) {
			bool missing = Writer == null;
			if (missing) {
				Writer = new BinaryXmlStream(context);
			}
			base.Initialize(context);
		}
		public override void BeginWrite() {
			Writer.ConfigureFromPaths(this.RepeatElementPaths);
		}
	}
	/// <summary>
	/// Uses an XmlStreamFlatten. As in the binary variant, BeginWrite configures only the repeat
	/// paths.
	/// </summary>
	class ValueWriteCommand: ChunkWriteCommand {
		public ValueWriteCommand() {
		}
		public override void Initialize(RequestContext context) {
			bool missing = Writer == null;
			if (missing) {
				Writer = new XmlStreamFlatten(context);
			}
			base.Initialize(context);
		}
		public override void BeginWrite() {
			Writer.ConfigureFromPaths(this.RepeatElementPaths);
		}
	}
	/// <summary>
	/// Holds a name, a comparison mode, a transform source, an alias and a column filter, with get
	/// and set accessors for the first three.
	/// </summary>
	class ConnectionSettings {
		string name;
		string alias;
		QualifiedName transformSource;
		ComparisonKind mode;
		RecordList2<string> columnFilter = null;
		public ConnectionSettings() {
		}
		public string GetName() {
			string value = name;
			return value;
		}
		public void SetName(string value) {
			name = value;
		}
		public ComparisonKind GetMode() {
			ComparisonKind value = mode;
			return value;
		}
		public void SetMode(ComparisonKind value) {
			mode = value;
		}
		public void SetAlias(string value) {
			this.alias = value;
		}
		public QualifiedName GetTransformSource() {
			QualifiedName value = transformSource;
			return value;
		}
		public void SetTransformSource(QualifiedName value) {
			transformSource = value;
		}
		public void SetColumnFilter(RecordList2<string> value) {
			columnFilter = value;
		}
	}
	/// <summary>
	/// Base record step. Subclasses must implement ProcessRecord, and the other hooks default to
	/// doing nothing. ShouldContinue always returns true unless overridden. The include-deleted and
	/// include-hidden flags are fixed at construction and default to false.
	/// </summary>
	abstract class RecordProcessor: IOperationStep {
		bool includeDeleted = false;
		bool includeHidden = false;
		public abstract void ProcessRecord(AttributeCollection2 record);
		public RecordProcessor(): this(false, false) {
		}
		public RecordProcessor(bool includeDeleted, bool includeHidden) {
			this.includeDeleted = includeDeleted;
			this.includeHidden = includeHidden;
		}
		public virtual void OnStart(RequestContext context) {
		}
		public virtual void OnInitialize(RequestContext context) {
		}
		public virtual void OnRecord(AttributeCollection2 record) {
		}
		public virtual bool ShouldContinue() {
			bool value = true;
			return value;
		}
		public virtual bool IncludesDeleted() {
			bool value = includeDeleted;
			return value;
		}
		public virtual bool IncludesHidden() {
			bool value = this.includeHidden;
			return value;
		}
	}
	/// <summary>
	/// Mirrors incoming records into the columns of the table named by the "transform:tableName"
	/// setting. The name-to-column mapping is built from the first record only and reused for every
	/// later record, whose values are copied by index.
	/// </summary>
	class MirrorTransformProcessor: RecordProcessor {
		ColumnInfoCollection columns = new ColumnInfoCollection();
		CookieJar values;
		bool initialized;
		ParsedStatement query;
		public override void OnInitialize(RequestContext context) {
			string tableName = context.GetSetting("transform:tableName");
			query = (ParsedStatement) context.GetObject("query");
			this.columns = ConnectionHelper.GetTable(context, tableName);
			values = new CookieJar();
			// Resetting the flag here means a new run rebuilds the mapping from its own first
			// record.
			initialized = false;
		}
		public override void ProcessRecord(AttributeCollection2 record) {
			bool done = initialized;
			if (!done) {
				// The record's name list must be a CookieJar and its value list a TypeMappingList,
				// or these casts throw.
				ConnectionHelper.MapColumnsToValues((CookieJar) record.GetNameList(), this.columns, query.GetNode(), values, "other:mirror");
				initialized = true;
			}
			ConnectionHelper.CopyIndexedValues((CookieJar) record.GetNameList(), (TypeMappingList) record.GetValueList(), values);
		}
	}
}
