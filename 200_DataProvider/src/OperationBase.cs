/*
 * Shared request setup for data operations. Initialize pulls the connection, parsed query and
 * properties from the request context, then lets a subclass create its services. It then registers
 * operation kinds, configures the authenticator and, for supported writable statements, loads the
 * table's column info into the result setter. The static error-path fields are shared by all
 * instances and copied into the settings on each Initialize. ApplyOperationSettings and
 * ApplyOperationSettingsAndFetch put the query state into the context under "OpSettings" before
 * executing through it.
 */
namespace DataProvider
{
	internal abstract class OperationBase : OperationCore
	{
		/// <summary>
		/// These fields are static, so a subclass that reassigns them changes them for every
		/// operation in the process. The new values reach settings at the next Initialize.
		/// </summary>
		protected internal static string[] errorMessagePaths = new string[]{"/json/error/message"};
		protected internal static string[] errorCodePaths = new string[]{"/json/error/code"};
		protected internal static string[] errorCodeFallbackPaths = null;
		protected internal static string[] conflictCodes = null;
		protected internal static string resultPaths = null;
		protected internal static string[] dataPaths = null;
		protected internal static string[] listPaths = null;
		protected internal static string rootPath = null;
		
		public RequestContext context;
		public ConnectionContext connection;
		public ParsedStatement query;
		public AttributeCollection2 settings;
		public QueryState opSettings;
		
		public string tableName;
		public string operationName;
		public string httpVerb;
		public string resourcePath;
		
		public ResultSource resultSetter;
		
		public AuthenticationBase authenticator;
		
		public QueryExecutor2 operationFactory;
		
		public Logger response;
		
		public ColumnInfoCollection resultInfo = new ColumnInfoCollection();
		public string placeholder = "";
		
		protected internal RecordList2<AttributeCollection2> pendingRequests = new RecordList2<AttributeCollection2>();
		
		public virtual void Initialize(RequestContext a)
		{
			context = a;
			connection = (ConnectionContext) context.GetObject("connection");
			query = (ParsedStatement) context.GetObject("query");
			settings = context.GetProperties();
			StringUtil.CopyProperties(context.GetDriverProperties(), settings, false);
			// Falls back to the "tablename" setting when there is no query or the query has no
			// node.
			tableName = (query == null || query.GetNode() == null) ? settings.GetValue("tablename") : query.GetNode().GetName();
			
			// Must come before RegisterTypes and the authenticator step, which use the
			// operationFactory and authenticator set here. Both steps are skipped while those stay
			// null.
			CreateServices();
			
			settings.SetValue("transform:tableName", tableName);
			
			RegisterTypes();
			
			if (null == opSettings)
			{
				opSettings = new QueryState();
			}
			
			if (null != authenticator)
			{
				authenticator.Configure(context, connection, settings);
			}
			
			// Statements flagged fatal or detected as read-only skip both the table lookup and the
			// support check.
			if (null != query && !query.IsFatal() && !ConnectionHelper.IsReadOnlyStatement(context))
			{
				if (IsSupportedQuery(query.GetKind()))
				{
					PrepareResult();
				}
				else
				{
					throw ErrorFactory2.CreateErrorWithArgs("Generic Core", "The SQL statement '{0}' is not supported.", new object[] { ConnectionHelper.StatementTypeName(query.GetKind()) });
				}
			}
			
			settings.SetValue("_op", context.GetOperationProperties().GetValue("_op"));
			
			StringUtil.SetErrorPaths(settings, errorMessagePaths, errorCodePaths, errorCodeFallbackPaths, conflictCodes, resultPaths, dataPaths, listPaths, rootPath);
			
			response = connection.GetEventLog();
			opSettings.SetHandler(response);
		}
		
		public virtual void PrepareResult()
		{
			resultInfo = ConnectionHelper.GetTableFromConnection(connection, tableName);
			
			if (null != resultSetter)
			{
				resultSetter.SetRequest(query.GetNode());
				resultSetter.SetContext(resultInfo);
				resultSetter.SetSourceName(query.GetNode().GetName());
				resultSetter.SetState(query.GetKind());
			}
		}
		
		public virtual string BuildResponseXml(object a, string f)
		{
			XPathDocumentBuilder g = new XPathDocumentBuilder();
			JsonBody i = new JsonBody();
			// The format match ignores case, so "XML" also builds XML. Any other format builds
			// JSON.
			bool l = StringUtil.EqualsIgnoreCase("xml", f);
			
			// The argument must be a ConnectionProperties<string, FilterCondition>; anything else
			// throws InvalidCastException.
			ConnectionStringEnumerator keys = ((ConnectionProperties<string, FilterCondition>)a).GetKeys();
			while (keys.HasNext())
			{
				string c_c = (string)keys.Next();
				FilterCondition o = ((ConnectionProperties<string, FilterCondition>)a).Get(c_c);
				
				if (l)
				{
					g.AddPath(o.GetRawValue(), o.GetDisplayValue());
				}
				else if (!StringUtil.IsNullOrEmpty(o.GetField().ResolveName("other:aggregate")))
				{
					i.Add(o.GetRawValue(), o.GetDisplayValue(), JsonFieldNames<JsonNode>.Raw);
				}
				else
				{
					i.Add(o.GetRawValue(), o.GetDisplayValue(), ConnectionHelper.MapTypeToDefault(o.GetField().GetPort(), JsonFieldNames<JsonNode>.Text));
				}
			}
			string s = l ? g.ToString() : i.ToString();
			return s;
		}
		
		public virtual bool IsSupportedQuery(CommandKind a)
		{
			bool f = a == CommandKind.SELECT || a == CommandKind.INSERT || a == CommandKind.UPDATE || a == CommandKind.DELETE;
			return f;
		}
		
		public void ApplyOperationSettings(IIdentified a, AttributeCollection2 f, IEventSink g, QueryState i)
		{
			context.SetObject("OpSettings", i);
			
			// Without a sink, execution goes through the context's plain Execute.
			if (null == g)
			{
				context.Execute(a, f);
			}
			else
			{
				context.ExecuteWithSink(a, f, g);
			}
		}
		
		public AttributeCollection2[] ApplyOperationSettingsAndFetch(IIdentified a, AttributeCollection2 f, QueryState g)
		{
			context.SetObject("OpSettings", g);
			return context.ExecuteAndFetch(a, f);
		}
		
		protected internal virtual void RegisterTypes()
		{
			if (null != operationFactory)
			{
				operationFactory.RegisterKind(typeof(SourceTableWriter), OperationRunner.OperationKind.RECEIVE_OPERATION);
				operationFactory.RegisterKind(typeof(MirrorTransformProcessor), OperationRunner.OperationKind.RECEIVE_OPERATION);
			}
		}
		
		public virtual void CreateServices()
		{
		}
	}
}
