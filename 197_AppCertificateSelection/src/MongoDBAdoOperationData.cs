/*
 * Sets up a MongoDB-style data provider and carries out its aggregate operation. The static
 * constructor of ProviderConfig passes a factory, four option strings, aggregate function
 * definitions and command-name-to-type pairs to ProviderRegistry.q, ConnectionOptions.A,
 * FunctionRegistry.U and CommandTypes.e. ConnectionBase keeps one process-wide cache of
 * ServerSession objects keyed by connection name, plus per-instance log buffering, option parsing
 * and server response checks. AggregateCommand builds an aggregate command from indexed pipeline
 * stages, runs it on a cached session and emits one output row per result document, formatting
 * each value through the numeric-type helpers in BsonValue. Log and FlushLog do nothing until
 * InitializeLogging has turned logging on.
 */
using System;

namespace App.CertificateSelection
{
    internal sealed class MongoProviderFactory : ProviderFactoryBase
    {
        /// <summary>
        /// Each call returns a new DelegatingSchemaProvider, so no connection object is shared
        /// between callers of this factory.
        /// </summary>
        public override Connection CreateConnection()
        {
            Connection connection = new DelegatingSchemaProvider();
            return connection;
        }
    }

	internal class ProviderConfig
	{
		/// <summary>
		/// These static fields are set by their initializers before the static constructor below
		/// runs, so CommandTypes and ConnectionOptions are already non-null when it calls into
		/// them.
		/// </summary>
		public static bool EnableLogging = false;
		public static bool IsEnabled = true;

		public static KeyedCache<string, Type> CommandTypes = new KeyedCache<string, Type>();
		/// <summary>
		/// Nothing in this class assigns ProcedureTypes, so it stays null unless it is assigned
		/// from outside.
		/// </summary>
		public static KeyedCache<string, Type> ProcedureTypes = null;

		/// <summary>
		/// Holds exactly the five names SUM, AVG, MIN, MAX and COUNT. All five also get an
		/// AggregateFunction in the static constructor.
		/// </summary>
		public static string[] AggregateNames = new string[] { "SUM", "AVG", "MIN", "MAX", "COUNT" };
		/// <summary>
		/// Nothing in this class assigns ReservedWords, so it stays null unless it is assigned from
		/// outside.
		/// </summary>
		public static string[] ReservedWords = null;

		public static OptionList ConnectionOptions = new OptionList();

		/// <summary>
		/// Runs once, before the first use of any static member of ProviderConfig. Every
		/// AggregateFunction created here passes true for both lookup and isGroupable.
		/// </summary>
		static ProviderConfig()
		{
			ProviderRegistry.q(new MongoProviderFactory());
			ConnectionOptions.A("AllowNonKeyColumnInWhereClause=true");
			ConnectionOptions.A("AllowUpdateWithoutKey=true");
			ConnectionOptions.A("SupportHierarchyColumns=true");
			ConnectionOptions.A("PseudoColumns=DOCUMENT");

			FunctionRegistry.U(new AggregateFunction("COUNT", "int", 1, 1, true, true));
			FunctionRegistry.U(new AggregateFunction("COUNT_DISTINCT", "int", 1, 1, true, true));

			FunctionRegistry.U(new AggregateFunction("SUM", "double", 1, 1, true, true));
			FunctionRegistry.U(new AggregateFunction("AVG", "double", 1, 1, true, true));
			FunctionRegistry.U(new AggregateFunction("MIN", "double", 1, 1, true, true));
			FunctionRegistry.U(new AggregateFunction("MAX", "double", 1, 1, true, true));

			FunctionRegistry.U(new DocumentPseudoColumn());

			// Each key is an upper-case command name paired with the command class that handles
			// it. The close-connection name maps to EmptyOperation.
			CommandTypes.e("MELMETRO.MONGODBADOOPS.EXECUTESELECT", typeof(SelectCommand));
			CommandTypes.e("MELMETRO.MONGODBADOOPS.EXECUTEPOST", typeof(InsertCommand2));
			CommandTypes.e("MELMETRO.MONGODBADOOPS.EXECUTEMERGE", typeof(UpdateCommand));
			CommandTypes.e("MELMETRO.MONGODBADOOPS.EXECUTEDELETE", typeof(DeleteCommand2));
			CommandTypes.e("MELMETRO.MONGODBADOOPS.LISTCOLUMNS", typeof(ColumnsCommand));
			CommandTypes.e("MELMETRO.MONGODBADOOPS.LISTTABLES", typeof(TablesCommand));
			CommandTypes.e("MELMETRO.MONGODBADOOPS.CREATETABLE", typeof(MongoCreateTable));
			CommandTypes.e("MELMETRO.MONGODBADOOPS.DROPTABLE", typeof(DropTableCommand));
			CommandTypes.e("MELMETRO.MONGODBADOOPS.CLOSECONNECTION", typeof(EmptyOperation));
		}
	}

	/// <summary>
	/// Function definition whose value is taken from the operation parameters instead of being
	/// computed. The two flags are fixed at construction and only reported back by IsGroupable and
	/// RequiresLookup.
	/// </summary>
	internal class AggregateFunction : FunctionDefinition
	{
		private bool requiresLookup;
		private bool groupable;

		public AggregateFunction(string name, string returnType, int minArgs, int maxArgs, bool lookup, bool isGroupable): base(name, returnType, minArgs, maxArgs)
		{
			this.requiresLookup = lookup;
			groupable = isGroupable;
		}

		/// <summary>
		/// In lookup mode the key comes from TypeMapper.k(column), and it is lowercased only when
		/// parameters.gS() is true and the key is non-null. Without lookup the key is column.X
		/// lowercased. In both cases the result is whatever parameters.gc returns for that key. The
		/// arguments and values arrays are not read.
		/// </summary>
		public override string ResolveValue(OperationParams parameters, ColumnInfo column, string[] arguments, string[] values)
		{
			string columnName;
			string result;

			if (this.requiresLookup)
			{
				columnName = TypeMapper.k(column);
				if (parameters.gS() && columnName != null)
				{
					columnName = columnName.ToLower();
				}
				result = parameters.gc(columnName);
			}
			else
			{
				result = parameters.gc(column.X.ToLower());
			}
			return result;
		}

		public override bool IsGroupable()
		{
			bool result = groupable;
			return result;
		}

		public override bool RequiresLookup()
		{
			bool result = requiresLookup;
			return result;
		}
	}

	/// <summary>
	/// Pseudo-column registered under the name DOCUMENT, matching the "PseudoColumns=DOCUMENT"
	/// connection option.
	/// </summary>
	internal sealed class DocumentPseudoColumn : AggregateFunction
	{
		public DocumentPseudoColumn() : base("DOCUMENT", "String", 1, 1, true, true)
		{
		}

		/// <summary>
		/// Ignores the column and the arguments and always reads the "_document" entry.
		/// </summary>
		public override string ResolveValue(OperationParams parameters, ColumnInfo column, string[] arguments, string[] values)
		{
			string result = parameters.gc("_document");
			return result;
		}
	}

	/// <summary>
	/// Base class for operations. The logging fields belong to each instance, while the session
	/// cache at the bottom of the class is static and shared by every instance in the process.
	/// </summary>
	internal class ConnectionBase
	{
		/// <summary>
		/// Stays null until InitializeLogging creates it. Log only touches it when IsLogging is
		/// true, and only InitializeLogging sets that.
		/// </summary>
		protected internal PathBuilder LogBuffer = null;

		protected internal string LogFile = null;

		protected internal int LogLevel = 0;

		protected internal bool IsLogging = false;

		/// <summary>
		/// Builds an XML input descriptor by plain concatenation. The attributes text is inserted
		/// verbatim before the closing "/&gt;".
		/// </summary>
		public static string BuildSelectorXml(string operation, string attributes)
		{
			string result = "<input name='selector' desc='The selector document for the '" + operation + "'operation.' " + attributes + " />";
			return result;
		}

		public static string BuildSuccessXml(string operation)
		{
			string result = "<output name='success' desc='Indicates whether the '" + operation + "' operation succeeded or not' />";
			return result;
		}

		public static bool IsNullOrEmpty(string value)
		{
			// Treats null and a zero-length string alike. Whitespace-only strings count as
			// non-empty.
			bool result = (value == null || value.Length <= 0);
			return result;
		}

		/// <summary>
		/// A null or empty option yields defaultValue. For example, CreateSession gets 27017 when
		/// no "port" value is given.
		/// </summary>
		public static int GetIntOption(ExecutionContext context, string name, int defaultValue)
		{
			string value = context.Of(name);
			int result;
			if (value == null || value.Length <= 0)
			{
				result = defaultValue;
			}
			else
			{
				result = BoolParser.V(value);
			}
			return result;
		}

		public static bool GetBoolOption(ExecutionContext context, string name, bool defaultValue)
		{
			string value = context.Of(name);
			bool result;
			if (value == null || value.Length <= 0)
			{
				result = defaultValue;
			}
			else
			{
				result = BoolParser.F(value);
			}
			return result;
		}

		/// <summary>
		/// The comparison is exact and case-sensitive. Only the five listed mode names pass, so
		/// "Primary" throws. A null argument would fail on the method call itself, so callers check
		/// for an empty value first.
		/// </summary>
		public static void ValidateReadPreference(string readPreference)
		{
			bool valid = readPreference.Equals("primary") || readPreference.Equals("primaryPreferred") || readPreference.Equals("secondary") || readPreference.Equals("secondaryPreferred") || readPreference.Equals("nearest");
			if (!valid)
			{
				throw new MongoBsonException(ErrorMessages.InvalidReadPreference);
			}
		}

		/// <summary>
		/// Expects comma-separated "key=depth" items, for example "tags=2,items=1", which gives two
		/// entries. An item without "=", or whose text after "=" makes MongoHelper.t throw, stops
		/// the loop and raises the same error that an empty list raises.
		/// </summary>
		public static ElementDictionary ParseFlattenArrayOptions(string value)
		{
			string[] items = MongoHelper.BM(value, ",");
			bool empty = (items == null || items.Length == 0);
			if (empty)
			{
				throw new MongoBsonException("The value of Flatten Array connection property is invalid");
			}

			bool invalid = false;
			ElementDictionary result = new ElementDictionary();
			foreach (string item in items)
			{
				int index = item.IndexOf("=");
				if (index != -1)
				{
					string key = StringUtil.B(item, 0, index);
					string depth = StringUtil.e(item, index + 1);
					// check the value
					try
					{
						int parsed = MongoHelper.t(depth, 0);
						result.C(key, depth);
					}
					catch (Exception)
					{
						invalid = true;
						break;
					}
				}
				else
				{
					invalid = true;
					break;
				}
			}
			if (invalid)
			{
				throw new MongoBsonException("The value of Flatten Array connection property is invalid");
			}

			return result;
		}

		/// <summary>
		/// Server, port and database fix the session address. Options from the context are applied
		/// next. User name and password are set only when they are non-empty, so anonymous
		/// connections leave both unset.
		/// </summary>
		private ServerSession CreateSession(ExecutionContext context)
		{
			string server = context.Of("server");
			int port = GetIntOption(context, "port", 27017);
			string database = context.Of("database");
			ServerSession session = new ServerSession(server, port, database);

			session.SetOptions(context);

			string user = context.Of("user");
			if (!IsNullOrEmpty(user))
			{
				session.SetUserName(user);
			}

			string password = context.Of("password");
			if (!IsNullOrEmpty(password))
			{
				session.SetPassword(password);
			}

			return session;
		}

		/// <summary>
		/// Joins the caller's message and the inner exception text with a single "." and no space.
		/// The original exception is not kept as an inner exception.
		/// </summary>
		protected internal void ThrowError(OperationException exception, string message)
		{
			string detail = exception.Message;
			throw new MongoBsonException(message + "." + detail);
		}

		/// <summary>
		/// Writes "true" or "false" under "success" before calling context.ON(), then records the
		/// outcome in the log buffer.
		/// </summary>
		protected internal void SetResult(ExecutionContext context, bool success)
		{
			context.PL("success", success ? "true" : "false");
			context.ON();
			Log("success: " + success);
		}

		/// <summary>
		/// Returns "" for a missing element but null for a BSON null (type 10), so callers can tell
		/// the two apart. Composite and numeric types use the value's own JSON form when it is a
		/// BsonValue and plain ToString otherwise. Type codes not listed also give "".
		/// </summary>
		internal static string FormatBsonValue(BsonElement element, bool strict)
		{
			object value;
			string result;
			if (element != null)
			{
				value = element.GetValue();

				switch (element.GetElementType())

				{
				case 1:
				case 2:
				case 3:
				case 4:
				case 5:
				case 11:
				case 12:
				case 13:
				case 14:
				case 15:
				case 16:
				case 18:
				case 127:
				case 255:
				case 65535:
					{
						if (value is BsonValue)
						{
							result = (((BsonValue)value)).ToJsonString(strict);
						}
						else
						{
							result = value.ToString();
						}
					}
					break;
				case 17:
					result = BsonValue.FormatTimestamp((long)value);
					break;
				case 6:
					result = BsonValue.UndefinedText;
					break;
				case 7:
					result = ((BsonObjectId)value).GetAsciiText();
					break;
				case 8:
					result = ((bool)value) ? BsonValue.TrueText : BsonValue.FalseText;
					break;
				case 9:
					result = BsonValue.FormatDate((long)value);
					break;
				case 10:
					result = null;
					break;
				default:
					result = "";
					break;
				}
			}
			else
			{
				result = "";
			}
			return result;
		}

		protected internal void InitializeLogging(ExecutionContext context)
		{
			// The "logfile" value is copied only when MongoHelper.PX is false for it. The
			// "verbosity" value is converted with a fallback of 0.
			bool empty = MongoHelper.PX(context.Of("logfile"));
			if (!empty)
			{
				LogFile = context.Of("logfile");
			}

			empty = MongoHelper.PX(context.Of("verbosity"));
			if (!empty)
			{
				LogLevel = MongoHelper.t(context.Of("verbosity"), 0);
			}

			LogBuffer = new PathBuilder();
			IsLogging = true;

			// Logging stays on only when verbosity is at least 3 and a log file is set. For
			// example, verbosity 2 with a log file turns it back off, although the buffer is still
			// created.
			empty = (LogLevel < 3 || MongoHelper.PX(LogFile));
			if (empty)
			{
				IsLogging = false;
			}
		}

		protected internal void Log(string message)
		{
			bool enabled = IsLogging;
			if (enabled)
			{
				// Each message is prefixed with CRLF, so the buffer holds one message per line.
				LogBuffer.rT("\r\n").rT(message);
			}
		}

		/// <summary>
		/// Writes the whole buffer at level 3 to the logger for LogFile, then replaces the buffer.
		/// Messages are written once per flush, not per Log call.
		/// </summary>
		protected internal void FlushLog()
		{
			bool enabled = IsLogging;
			if (enabled)
			{
				Logger logger = Logger.q(LogFile);
				logger.H(3, "\r\n" + LogBuffer.ToString() + "\r\n");
				LogBuffer = new PathBuilder();
			}
		}

		/// <summary>
		/// Reads "OK" only when it is a double. Error text and a code are collected only when OK is
		/// 0, and the code only when it is an int. An OperationException while reading is
		/// swallowed, so whatever was collected before it is still checked.
		/// </summary>
		protected internal void CheckResponse(BsonDocument response, bool throwOnError)
		{
			string errorMessage = "";
			int errorCode = 0;

			try
			{
				object ok = response.GetValue("OK");
				if (ok != null && ok is double)
				{
					if ((double)ok == 0)
					{
						object messageValue = response.GetValue(ErrorMessages.bK);
						object codeValue = response.GetValue("CODE");
						if (messageValue != null)
						{
							errorMessage = messageValue.ToString();
						}

						if (codeValue != null && codeValue is int)
						{
							errorCode = (int)codeValue;
						}
					}
				}
			}
			catch (OperationException)
			{
			}

			// Only a nonzero error code produces a message. An OK of 0 without an integer CODE is
			// neither logged nor thrown.
			if (errorCode != 0)
			{
				string format = ErrorMessages.ErrorCodeFormat;
				string[] values = new string[]{
					errorCode.ToString(),
					errorMessage
				};

				string message = MongoHelper.BP(format, values);
				Log(message);
				if (throwOnError)
				{
					throw new MongoBsonException(message);
				}
			}
		}

		protected internal void CloseConnection(ExecutionContext context)
		{
			// The connection name comes from "userconnection" and falls back to "_userconnection"
			// in the language service's "_connection" parameters. GetOrCreateConnection resolves
			// the name the same way.
			string connectionName = context.Of("userconnection");
			if (MongoHelper.PX(connectionName))
			{
				OperationParams parameters = ((ILanguageService) context.Ow("language.service")).OT("_connection");
				connectionName = parameters.gc("_userconnection");
			}

			if (!MongoHelper.PX(connectionName))
			{
				ServerSession session = null;
				// The session is removed from the shared cache under the lock, but disconnected
				// after the lock is released, so a slow disconnect does not block other threads
				// using the cache. An unknown name does nothing.
				lock (connections)
				{
					if (connections.ContainsKey(connectionName))
					{
						session = connections.e(connectionName);
						connections.B(connectionName);
					}
				}
				if (session != null)
				{
					session.Disconnect();
				}
			}
		}

		/// <summary>
		/// Returns the cached session for the resolved name, or creates, connects and caches one.
		/// Creation happens inside the lock, so two threads with the same name cannot both connect
		/// and cache separate sessions. Without a name it throws ConnectionNotOpened.
		/// </summary>
		protected internal ServerSession GetOrCreateConnection(ExecutionContext context)
		{
			string connectionName = context.Of("userconnection");
			if (MongoHelper.PX(connectionName))
			{
				OperationParams parameters = ((ILanguageService) context.Ow("language.service")).OT("_connection");
				connectionName = parameters.gc("_userconnection");
			}

			if (!MongoHelper.PX(connectionName))
			{
				lock (connections)
				{
					if (connections.ContainsKey(connectionName))
					{
						return connections.e(connectionName);
					}
					else
					{
						ServerSession session = CreateSession(context);
						session.Connect();

						// A reported wire version above 3 is kept as is, 3 stays 3, and 1 or 2
						// become 2. A result of 0 or -1 (query failed) leaves the session
						// unchanged. DetectServerVersion can then override the value: a reported 6
						// followed by a build version starting "3." ends as 3.
						int wireVersion = QueryWireVersion(context, session);
						if (wireVersion > 3)
						{
							session.SetWireVersion(wireVersion);
						}
						else if (wireVersion == 3)
						{
							session.SetWireVersion(3);
						}
						else if (wireVersion > 0 && wireVersion <= 2)
						{
							session.SetWireVersion(2);
						}

						DetectServerVersion(context, session);

						connections.e(connectionName, session);

						return session;
					}
				}
			}
			else
			{
				throw new MongoBsonException(ErrorMessages.ConnectionNotOpened);
			}
		}

		/// <summary>
		/// Sends the isMaster command against the authentication database, which falls back to the
		/// main database when none is given. Any OperationException yields -1, which the caller
		/// treats as unknown.
		/// </summary>
		private int QueryWireVersion(ExecutionContext context, ServerSession session)
		{
			try
			{
				string database = context.Of("database");
				string authenticationDatabase = context.Of("authdatabase");
				if (MongoHelper.PX(authenticationDatabase))
				{
					authenticationDatabase = database;
				}

				OpRequest cmd = AuthCommands.IsMasterCommand(authenticationDatabase);
				MongoReply reply = session.SendRequest(cmd, true);
				return AuthCommands.GetMaxWireVersion(reply);
			}
			catch (OperationException)
			{
				return -1;
			}
		}

		/// <summary>
		/// Runs buildinfo on "$cmd" and looks only at the first reply document. Only version
		/// strings starting with "3." or "2." change the wire version. Errors are written to the
		/// log buffer but not flushed or rethrown, so connecting still succeeds.
		/// </summary>
		private void DetectServerVersion(ExecutionContext context, ServerSession session)
		{
			try
			{
				string database = context.Of("database");
				string authenticationDatabase = context.Of("authdatabase");
				string catalog = context.Of("mongodbcatalog");

				bool slaveok = MongoHelper.s(context.Of("slaveok"), false);

				BsonDocument roCmd = new BsonDocument();
				roCmd.AppendDouble("buildinfo", 1);

				CommandRunner roVersionReply = new CommandRunner(session);
				QueryResult result = roVersionReply.Execute(database, authenticationDatabase, catalog, "$cmd", roCmd, null, 0, -1, null, slaveok);
				ResultList<BsonDocument> res = result.Documents;

				if (res != null && res.X() > 0)
				{
					BsonDocument vRes = res.F(0);
					if (vRes != null)
					{
						string version = (string)vRes.GetValue("version");
						if (version != null && version.Length > 0)
						{
							if (version.StartsWith("3."))
							{
								session.SetWireVersion(3);
							}
							else if (version.StartsWith("2."))
							{
								session.SetWireVersion(2);
							}
						}
					}
				}
			}
			catch (OperationException e)
			{
				Log(MongoHelper.rU(e));
			}
		}

		/// <summary>
		/// Static, so all ConnectionBase instances share one cache. Each use of it in this class is
		/// inside lock(connections).
		/// </summary>
		private static KeyedCache<string, ServerSession> connections = new KeyedCache<string, ServerSession>();
	}

	internal class AggregateCommand : ConnectionBase, ServiceOperation {

		public string GetDescription()
		{
			// Metadata listing the accepted inputs. The "pipeline#" entry marks an indexed input,
			// which ExecuteAggregate reads as a count followed by one value per index.
			string info = "<rsb:info desc='Executes an aggregate against the database.'><input name='server' desc='The server address' required='true' default='127.0.0.1' /><input name='port' desc='The server port' default='27017' /><input name='timeout' desc='TBD.' default='30' /><input name='user' desc='The username for authentication' /><input name='password' desc='The password for authentication' />" + "<input name='database' desc='The database name' required='true' />" + "<input name='collection' desc='The collection name.' required='true' />" + "<input name='pipeline#' desc='The pipeline JSON object' required='true' />" + "<output name='*' desc='Output varies based upon the query.' /></rsb:info>";
			return info;
		}

		public void ExecuteAggregate(ExecutionContext context)
		{
			// Logging must be initialised first, because every Log call below depends on IsLogging
			// and LogBuffer.
			InitializeLogging(context);

			string database = context.Of("database");
			string authenticationDatabase = context.Of("authdatabase");
			string catalog = context.Of("mongodbcatalog");
			string collection = context.Of("collection");

			int pipelineCount = context.OS("pipeline");

			string rp = context.Of("readpreference");
			bool slaveok = MongoHelper.s(context.Of("slaveok"), false);
			bool strictmode = MongoHelper.s(context.Of("strictmode"), true);

			Log("operation: aggregate");
			Log("database: " + database);
			Log("collection: " + collection);
			Log("pipelineCount: " + pipelineCount);

			FlushLog();

			BsonArray pipeline = new BsonArray();
			try
			{
				// Each stage must parse as a standalone JSON document and is appended in index
				// order, so stage order follows input order. A parse failure is rethrown through
				// ThrowError with InvalidPipeline before any connection is opened.
				for (int i = 0; i < pipelineCount; i++)
				{
					string stage = context.Pb("pipeline", i);
                    BsonDocument container = BsonDocument.Parse(stage);
					pipeline.AppendItem(container);

					Log("pipeline " + i + ": " + stage);
				}
				FlushLog();
			}
			catch (OperationException e)
			{
				ThrowError(e, ErrorMessages.InvalidPipeline);
			}

			ServerSession connection = this.GetOrCreateConnection(context);
			CommandRunner op = new CommandRunner(connection);

			BsonDocument aggregateCmd = new BsonDocument();
			aggregateCmd.AppendString("aggregate", collection);
			aggregateCmd.AppendArray("pipeline", pipeline);

			BsonDocument cmd = new BsonDocument();
			// Without a read preference the bare aggregate command is sent. With one, the command
			// is validated and wrapped as { "$query": aggregate, "$readPreference": { "mode": rp }
			// }.
			if (MongoHelper.PX(rp))
			{
				cmd = aggregateCmd;
			}
			else
			{
				ConnectionBase.ValidateReadPreference(rp);
				// $query
				cmd.AppendDocument("$query", aggregateCmd);
				// $readPreference
				BsonDocument rpDoc = new BsonDocument();
				rpDoc.AppendString("mode", rp);
				cmd.AppendDocument("$readPreference", rpDoc);
			}

			QueryResult result = op.Execute(database, authenticationDatabase, catalog, "$cmd", cmd, null, 0, -1, null, slaveok);

			ProcessResults(context, result.Documents, strictmode);
		}

		/// <summary>
		/// Reads only the first reply document. When its OK is 1, each entry of its "result" array
		/// becomes one output row. A missing OK counts as 0, which sends the reply to CheckResponse
		/// and throws on a nonzero error code.
		/// </summary>
		internal void ProcessResults(ExecutionContext context, ResultList<BsonDocument> documents, bool strict)
		{
			OperationParams parameters = context.OT();
			parameters.gQ(true);

			ElementDictionary columns = new ElementDictionary();
			if (documents != null && documents.X() > 0)
			{
				BsonDocument res = documents.F(0);

				object okValue = res.GetValue("OK");
				double ok = (okValue == null) ? 0 : (double)okValue;
				if (ok == 1)
				{
					BsonArray result = (BsonArray)res.GetValue("result");
					for (int m = 0; (result != null && m < result.Count()); m++)
					{
						string key = result.KeyAt(m);

						BsonDocument container = (BsonDocument)result.GetValue(key);
						if (container != null)
						{
							ResultList row = new ResultList();
							for (int j = 0; j < container.Count(); j++)
							{
								BsonElement element = container.GetElementAt(j);

								string text = ConnectionBase.FormatBsonValue(element, strict);
								// Column names are collected only from the first result document,
								// lowercased, with the value of columns.V() at that moment. Later
								// documents reuse that column set and fill their rows by element
								// position, so their fields are matched to columns by order, not
								// by name.
								if (m == 0)
								{
									string name = container.ElementNameAt(j);
									columns.C(name.ToLower(), columns.V());
								}
								row.Add(text);
							}

							parameters.gm(columns);
							parameters.gE(row);
							context.ON();
						}
					}
				}
				else
				{
					CheckResponse(res, true);
				}
			}
		}
	}

	/// <summary>
	/// Base class for BSON values that only carry a numeric type code, together with static helpers
	/// keyed by that code. The format strings double their braces so string.Format emits literal
	/// braces.
	/// </summary>
	internal class BsonValue
	{
		public static string NullText = "null";
		public static string UndefinedText = "UNDEFINED";
		public static string TrueText = "true";
		public static string FalseText = "false";
		public static string ObjectIdType = "ObjectId";
		public static string IsoDateType = "ISODate";
		public static string TimestampType = "Timestamp";
		public static string NumberLongType = "NumberLong";
		public static string NumberIntType = "NumberInt";
		public static string BinDataType = "BinData";

		public static string ObjectIdFormat = "{{ \"$oid\": \"{0}\" }}";
		public static string DateFormat = "{{ \"$date\": \"{0}\" }}";
		public static string TimestampFormat = "{{ \"$timestamp\": {{ \"t\": {0}, \"i\": {1}}} }}";
		public static string NumberLongFormat = "{{ \"$numberLong\": \"{0}\" }}";
		public static string BinaryFormat = "{{ \"$binary\": \"{0}\", \"$type\": \"{1}\" }}";

		private int bsonType = 0;

		protected internal string Text = null;

		protected internal BsonValue(int type)
		{
			bsonType = type;
		}

		/// <summary>
		/// True only for at least two characters whose first is ' or " and whose last matches it.
		/// For example, 'ab' is true, 'ab" is false and a lone ' is false.
		/// </summary>
		public static bool IsQuoted(string value)
		{
			bool result;
			if (value != null && value.Length >= 2)
			{
				char start = value[0];
				char end = value[value.Length - 1];
				result = ((start == '\'') || (start == '\"')) && (start == end);
			}
			else
			{
				result = false;
			}

			return result;
		}

		public static string StripQuotes(string value)
		{
			string result;
			if (IsQuoted(value))
			{
				result = StringUtil.B(value, 1, value.Length - 1);
			}
			else
			{
				result = value;
			}
			return result;
		}

		/// <summary>
		/// Treats the argument as milliseconds since 1970-01-01 UTC, so 86400000 gives 1970-01-02
		/// 00:00 UTC. An out-of-range result raises an exception from DateTime, which is rewrapped
		/// as MongoBsonException.
		/// </summary>
		public static System.DateTime ToDateTime(long milliseconds)
		{
			try {
				System.DateTime origin = new System.DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc);

				return origin.AddMilliseconds(milliseconds);
			} catch (Exception ex) {
				throw new MongoBsonException(ex);
			}
		}

		/// <summary>
		/// Parses with invariant culture, converts to UTC, subtracts the epoch and divides ticks by
		/// 10000, the number of ticks per millisecond. For example, "1970-01-01T00:00:01Z" gives
		/// 1000. The division truncates toward zero.
		/// </summary>
		public static long ToUnixMilliseconds(string value)
		{
			long result = (System.DateTime.Parse(value, System.Globalization.CultureInfo.InvariantCulture,
				System.Globalization.DateTimeStyles.AdjustToUniversal).Ticks
				- new System.DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc).Ticks) / 10000L;
			return result;
		}

		/// <summary>
		/// Needs exactly two comma-separated parts. The first fills the high 32 bits and the second
		/// is added to the low half. Seconds 5 and increment 3 give (5 &lt;&lt; 32) + 3 =
		/// 21474836483. Because the parts are added, an increment outside 0 to 2^32-1 changes the
		/// high half.
		/// </summary>
		public static long ParseTimestamp(string value)
		{
			string[] parts = StringUtil.I(value, ",");
			if (parts.Length != 2)
			{
				throw new MongoBsonException("The parameter of timestamp is not valid");
			}

			long seconds = MongoHelper.Pl(parts[0]);
			long increment = MongoHelper.Pl(parts[1]);

			long result = (seconds << 32) + increment;
			return result;
		}

		public static string FormatTimestamp(long value)
		{
			int[] parts = SplitTimestamp(value);

			parts[0] += parts[1];

			string result = FormatDate(parts[0] * 1000L);
			return result;
		}

		/// <summary>
		/// Reverses the packing: 21474836483 gives {5, 3}. Each half is cast to int, so a half of
		/// 2^31 or more comes out negative.
		/// </summary>
		public static int[] SplitTimestamp(long value)
		{
			int seconds = (int)((value >> 32) & 0xffffffffL);
			int increment = (int)(value & 0xffffffffL);

			int[] parts = new int[]{seconds, increment};
			return parts;
		}


		public static string FormatDate(long milliseconds)
		{
            // When building the formatter throws an OperationException, a formatter for 1970-01-01
            // 00:00:00 is used instead, so a date string is always returned.
            DateTimeFormatter formatter = null;
			try
			{
				formatter = new DateTimeFormatter(ToDateTime(milliseconds));
			}
			catch (OperationException)
			{
				formatter = new DateTimeFormatter(1970, 1, 1, 0, 0, 0);
			}

			formatter = formatter.B();
			string result = formatter.TY(qgb.cml);
			return result;
		}

		/// <summary>
		/// The argument is inserted as is, without escaping. For example, NumberLong with "5"
		/// quoted gives NumberLong("5"), and Timestamp with "5, 3" unquoted gives Timestamp(5, 3).
		/// </summary>
		public static string FormatFunctionCall(string name, string argument, bool quoted)
		{
			PathBuilder builder = new PathBuilder();

			if (quoted)
			{
				builder.rT(name).rT("(\"").rT(argument).rT("\")");
			}
			else
			{
				builder.rT(name).rT("(").rT(argument).rT(")");
			}

			string result = builder.ToString();
			return result;
		}

		public static string FormatQuotedFunctionCall(string name, string argument)
		{
			string result = FormatFunctionCall(name, argument, true);
			return result;
		}

		/// <summary>
		/// The caller must supply an array of at least two slots. The text is split around the
		/// first "(" and the last ")", the name goes into parts[0] and the trimmed argument into
		/// parts[1]. The method returns false for null or when no parenthesised section qualifies.
		/// </summary>
		public static bool TryParseFunctionCall(string value, string[] parts)
		{
			if (value != null)
			{
				PathBuilder builder = new PathBuilder();

				int lpos = value.IndexOf("(");
				int rpos = value.LastIndexOf(")");
				if (lpos > 1 && lpos < rpos)
				{
					parts[0] = StringUtil.B(value, 0, lpos).Trim();
					
					string argument = StringUtil.B(value, (lpos + 1), rpos).Trim();
					if (argument.Length >= 2)
					{
						char start = argument[0];
						char end = argument[argument.Length - 1];
						if ((start == end) && ((start == '\'') || (end == '"')))
						{
							argument = StringUtil.B(argument, 1, argument.Length - 1);
						}
					}
					
					parts[1] = argument;
					return true;
				}
				return false;
			}
			else
			{
				return false;
			}
		}

		/// <summary>
		/// A regular string counts a 4-byte length prefix, its UTF-8 bytes and a terminating zero
		/// byte. A C string omits the prefix. "abc" gives 8 as a string and 4 as a C string.
		/// </summary>
		public static int GetStringSize(string value, bool isCString)
		{
			int size = 0;

			if (!isCString)
			{
				size += 4;
			}

			try
			{
				size += BsonWriter.GetUtf8ByteCount(value);
			}
			catch (System.IO.IOException e)
			{
				throw new MongoBsonException(e);
			}
			size++;
			int result = size;
			return result;
		}

		/// <summary>
		/// Returns the encoded value size for a type code. Fixed-width types use constants, for
		/// example 8 for double, datetime and 64-bit integers, 12 for ObjectId and 4 for 32-bit
		/// integers. Container types ask the value for its size. Codes 6, 12, 14 and unknown codes
		/// throw.
		/// </summary>
		internal static int GetByteSize(int type, object value)
		{
			int size = 0;
			try
			{
				switch (type)
				{
					case 1:
						size = 8;
						break;
					case 2:
						size = GetStringSize((string)value, false);
						break;
					case 65535:
						size = GetStringSize((string)value, true);
						break;
					case 3:
						size = (((BsonDocument)value)).GetSize();
						break;
					case 4:
						size = (((BsonArray)value)).GetSize();
						break;
					case 5:
						size = (((BsonBinary)value)).GetSize();
						break;
					case 6:
						throw new MongoBsonException(ErrorMessages3.UnsupportedType + "Type: BSON_TYPE_UNDEFINED");
					case 7:
						size = 12;
						break;
					case 8:
						size = 1;
						break;
					case 9:
						size = 8;
						break;
					case 10:
						size = 0;
						break;
					case 11:
						size = (((BsonRegex)value)).GetSize();
						break;
					case 12:
						throw new MongoBsonException(ErrorMessages3.UnsupportedType + "Type: BSON_TYPE_DBPOINTER");
					case 13:
						size = (((BsonSymbol)value)).GetSize();
						break;
					case 14:
						throw new MongoBsonException(ErrorMessages3.UnsupportedType + "Type: BSON_TYPE_SYMBOL");
					case 15:
						size = (((BsonCodeWithScope)value)).GetSize();
						break;
					case 16:
						size = 4;
						break;
					case 17:
						size = 8;
						break;
					case 18:
						size = 8;
						break;
					case 255:
						size = 0;
						break;
					case 127:
						size = 0;
						break;
					default:
						throw new MongoBsonException(ErrorMessages3.UnsupportedType + "Type: " + type);
				}
			}
			catch (System.Exception e)
			{
				throw new MongoBsonException(e);
			}

			int result = size;
			return result;
		}

		/// <summary>
		/// In strict mode dates, timestamps and 64-bit integers use extended JSON objects, for
		/// example { "$numberLong": "5" }. Otherwise they use shell-style calls such as
		/// NumberLong("5") or Timestamp(5, 3). Strings are wrapped in double quotes, and type 10
		/// yields null.
		/// </summary>
		internal static string FormatValue(int type, object value, bool strict)
		{
			int[] parts;
			string result;

			switch (type) {
				case 1:
					result = (((double)value)).ToString();
					break;
				case 2:
				case 65535:
					result = "\"" + (string)value + "\"";
					break;
				case 3:
					result = (((BsonDocument)value)).ToJsonString(strict);
					break;
				case 4:
					result = (((BsonArray)value)).ToJsonString(strict);
					break;
				case 5:
					result = (((BsonBinary)value)).ToJsonString(strict);
					break;
				case 6:
					result = UndefinedText;
					break;
				case 7:
					result = (((BsonObjectId)value)).ToJsonString(strict);
					break;
				case 8:
					result = ((bool)value) ? TrueText : FalseText;
					break;
				case 9:
					if (strict)
					{
						result = string.Format(DateFormat, ((long)value).ToString());
					}
					else
					{
						result = FormatQuotedFunctionCall(IsoDateType, FormatDate((long)value));
					}
					break;
				case 10:
					result = null;
					break;
				case 11:
					result = (((BsonRegex)value)).ToString();
					break;
				// Codes 12 to 15 are not rendered and all give the UNDEFINED text.
				case 12:
					result = UndefinedText;
					break;
				case 13:
					result = UndefinedText;
					break;
				case 14:
					result = UndefinedText;
					break;
				case 15:
					result = UndefinedText;
					break;
				case 16:
					result = (((int)value)).ToString();
					break;
				case 17:
					parts = SplitTimestamp((long)value);
					if (strict) {
						result = string.Format(TimestampFormat, parts[0].ToString(), parts[1].ToString());
					} else {
						result = FormatFunctionCall(TimestampType, parts[0].ToString() + ", " + parts[1].ToString(), false);
					}
					break;
				case 18:
					if (strict)
					{
						result = string.Format(NumberLongFormat, ((long)value).ToString());
					}
					else
					{
						result = FormatQuotedFunctionCall(NumberLongType, ((long)value).ToString());
					}
					break;
				case 255:
					result = (((BsonValue)value)).ToString();
					break;
				case 127:
					result = (((BsonValue)value)).ToString();
					break;
				default:
					result = UndefinedText;
					break;
			}

			return result;
		}

		internal static string GetTypeName(int type)
		{
			string result;

			switch (type)
			{
				// Doubles or floating point numbers
				case 1:
					result = "double";
					break;

					// UTF-8 strings
				case 2:
				// Code 65535 shares the "string" name. GetByteSize sizes it as a C string without
				// a length prefix.
				case 65535:
					result = "string";
					break;

					// BSON Object (usually JSON)
				case 3:
					result = "bson:Document";
					break;

					// BSON Array
				case 4:
					result = "bson:Array";
					break;

					// Small bits of binary data (images, serialized data, etc.)
				case 5:
					result = "bson:Binary";
					break;

					// Undefined value
				case 6:
					result = "bson:Undefined";
					break;

					// Unique Object ID
				case 7:
					result = "bson:ObjectId";
					break;

					// Boolean (true or false)
				case 8:
					result = "boolean";
					break;

					// UTC datetime stored as 64-bit UTC timestamp
				case 9:
					result = "datetime";
					break;

					// NULL Value
				case 10:
					result = "bson:Null";
					break;

					// Regular Expression (regex)
				case 11:
					result = "bson:Regex";
					break;

					// Deprecated database pointer type
				case 12:
					result = "bson:DbPointer";
					break;

					// JavaScript Code
				case 13:
					result = "bson:JSCode";
					break;

					// Symbol type
				case 14:
					result = "bson:Symbol";
					break;

					// JavaScript code w/ scope
				case 15:
					result = "bson:CodeWScope";
					break;

					// 32-bit integer
				case 16:
					result = "int";
					break;

					// Timestamp
				case 17:
					result = "bson:Timestamp";
					break;

					// 64-bit integer
				case 18:
					result = "long";
					break;

					// Minimum Key number
				case 255:
					result = "bson:MinKey";
					break;

					// Maximum Key number
				case 127:
					result = "bson:MaxKey";
					break;

				// Unknown codes get the same name as code 6, so the two cannot be told apart from
				// the name alone.
				default:
					result = "bson:Undefined";
					break;
			}

			return result;
		}

		/// <summary>
		/// The base size is 0, which matches GetByteSize for the min and max key codes. Subclasses
		/// with content override it.
		/// </summary>
		public virtual int GetSize()
		{
			int result = 0;
			return result;
		}

		public int GetBsonType()
		{
			int result = bsonType;
			return result;
		}

		/// <summary>
		/// Only the two key codes have a textual form here. Any other code prints "Unsupported
		/// Object" unless a subclass overrides this method.
		/// </summary>
		public override string ToString()
		{
			string result = null;
			switch (bsonType)
			{
				case 127:
					result = "{ \"$maxKey\" : 1 }";
					break;

				case 255:
					result = "{ \"$minKey\" : 1 }";
					break;

				default:
					result = "Unsupported Object";
					break;
			}
			return result;
		}

		/// <summary>
		/// The base version ignores strict, so min and max keys print the same way in both modes.
		/// </summary>
		public virtual string ToJsonString(bool strict)
		{
			string result = ToString();
			return result;
		}

		public static BsonValue CreateMinKey()
		{
			// Code 255 is the minimum key and 127 the maximum, matching the JSON produced by
			// ToString.
			BsonValue value = new BsonValue(255);
			BsonValue result = value;
			return result;
		}

		public static BsonValue CreateMaxKey()
		{
			BsonValue value = new BsonValue(127);
			BsonValue result = value;
			return result;
		}

		internal static string EncodeBase64(byte[] data)
		{
			string result = System.Convert.ToBase64String(data);
			return result;
		}

		/// <summary>
		/// Convert.FromBase64String throws FormatException for text that is not valid Base64, and
		/// this method does not catch it.
		/// </summary>
		internal static byte[] DecodeBase64(string text)
		{
			byte[] result = System.Convert.FromBase64String(text);
			return result;
		}
	}
}
