using System;

namespace QueryRewriting
{
	internal abstract class QueryExecutorBase : isq
	{
		static QueryExecutorBase()
		{
			string[] tempStaticEdf = new string[]{ "/json/error/message" };
			ErrorMessagePaths = tempStaticEdf;
			string[] tempStaticS = new string[]{ "/json/error/code" };
			ErrorCodePaths = tempStaticS;
		}

		/// <summary>
		/// The possible locations of an error message in the response. </summary>
		protected internal static string[] ErrorMessagePaths;

		/// <summary>
		/// The possible locations of an error code in the response. </summary>
		protected internal static string[] ErrorCodePaths;

		protected internal static string[] ResultPaths = null;

		protected internal static string[] ObjectPaths = null;

		protected internal static string RecordPath = null;

		protected internal static string[] ColumnPaths = null;

		protected internal static string[] RowPaths = null;
		protected internal static string RootPath = null;

		/// <summary>
		/// The context that contains all of the properties of the connection. </summary>
		public OAuthContext requestContext;
		/// <summary>
		/// The connection used for web communication. </summary>
		public SchemaReader connection;
		/// <summary>
		/// Object used to describe the Query being executed against the endpoint. </summary>
		public CommandText QueryStatement;

		/// <summary>
		/// The settings that contain the tableName and other important information. </summary>
		public OAuthSettings connectionSettings;
		/// <summary>
		/// Used to generate the URL for the connection. </summary>
		public iUf operationSettings;
		/// <summary>
		/// The URL path to the endpoint. </summary>
		public string TableName;
		/// <summary>
		/// The Url either set by the connection or inferred in the execution of the current request. </summary>
		public string RequestUrl;
		/// <summary>
		/// The HTTP method being used. </summary>
		public string HttpMethod;
		public string Label = null;

		public ISearchCommand writer;
		/// <summary>
		/// The authentication settings for the connection. </summary>
		public AuthenticatorBase Authenticator;

		public FieldSource diagnostics = new FieldSource();
		public iUc TypeRegistry = null;
		public ColumnBuilder ResultReader = null;

		/// <summary>
		/// Called to setup all of the instance variables for this class. </summary>
		public virtual void Initialize(OAuthContext parent)
		{

			this.requestContext = parent;

			this.connection = (SchemaReader)parent.Mg("connection");
			this.QueryStatement = (CommandText)parent.Mg("query");
			this.connectionSettings = parent.gE();

			Compare.PZ(parent.gP(), this.connectionSettings, false);
			this.TableName = (this.QueryStatement == null || this.QueryStatement.H() == null) ? this.connectionSettings.XD("tablename") : this.QueryStatement.H().s();
			CreateComponents();


			// Set the table name always to the last real statement.
			this.connectionSettings.aC("transform:tableName", this.TableName);

			ConfigureTypes();

			// If no URL builder exists, create one now.
			if (null == this.operationSettings)
			{
				this.operationSettings = new iUf();
			}
			if (this.Authenticator != null)
			{
				this.Authenticator.Initialize(requestContext, this.connection, this.connectionSettings);
			}

			// Skip query related things in getTables.
			if (!(this.QueryStatement == null || this.QueryStatement.c() || OperationHelper.z(this.requestContext)))
			{
				if (this.IsSupportedStatement(this.QueryStatement.A()))
				{
					this.PopulateWriter();
				}
				else
				{
					throw ErrorFactory.d("Generic Core", "The SQL statement '{0}' is not supported.", new string[] { OperationHelper.SV(this.QueryStatement.A()) });
				}
			}

			this.connectionSettings.aC("_op", this.requestContext.gT().XD("_op"));

			Compare.P(this.connectionSettings, ErrorMessagePaths, ErrorCodePaths, ResultPaths, ObjectPaths, RecordPath, ColumnPaths, RowPaths, RootPath);

			this.ResultReader = this.connection.ET();

			operationSettings.xh(ResultReader);
		}

		/// <summary>
		/// Called during connection setup if the current request is not a getTable. Passes the statement to the
		/// search writer. </summary>
		public virtual void PopulateWriter()
		{
			this.diagnostics = OperationHelper.b((ConnectionParams)this.connection, this.TableName);

			if (null != writer)
			{
				writer.e(this.QueryStatement.H());
				writer.DH(this.diagnostics);
				writer.Df(this.QueryStatement.H().s());
				writer.DQ(this.QueryStatement.A());
			}
		}

		/// <summary>
		/// Renders the given columns either as XML or as CSV. </summary>
		/// <param name="newColumns"> the columns collection. </param>
		public virtual string BuildXml(object newColumns, string format)
		{
			// Render Now
			qk xWriter = new qk();
			Ln csvWriter = new Ln();
			bool useXml = Compare.sm("xml", format);
			DictionaryCursor keys = ((KeyedMap<string, isj>)newColumns).x();

			while (keys.KD())
			{
				isj column = ((KeyedMap<string, isj>)newColumns).c((string)keys.gZ());

				if (useXml)
				{
					xWriter.d(column.A(), column.V());
				}
				else
				{
					if (Compare.yO(column.d().BY("other:aggregate")))
					{
						csvWriter.r(column.A(), column.V(), LR<LA>.R);
					}
					else
					{
						csvWriter.r(column.A(), column.V(), OperationHelper.SV(column.d().n(), LR<LA>.n));
					}
				}
			}

			string result = useXml ? xWriter.ToString() : csvWriter.ToString();

			return result;
		}
		/// <summary>
		/// Returns true if the provided statement is supported by the provider. </summary>
		/// <param name="statement">        The statement. </param>
		/// <returns> True if the statement is supported; otherwise, false. </returns>
		public virtual bool IsSupportedStatement(ColumnKind statement)
		{
			switch (statement)
			{
			case ColumnKind.SELECT:
			case ColumnKind.INSERT:
			case ColumnKind.UPDATE:
			case ColumnKind.DELETE:
				return true;
			}
			return false;
		}

		/// <summary>
		/// Sets the name and path of an element. </summary>
		/// <param name="ild">           The settings. </param>
		/// <param name="name">           The element name. </param>
		/// <param name="path">           The XPath to the element. </param>
		protected internal static void SetElementNames(OAuthSettings ild, string name, string path)
		{
			ild.ah("elementname", name);
			ild.ah("elementpath", path);
		}

		public void ApplyOperation(IOperation sent, OAuthSettings @out, IRowCallback responses, iUf urlBuilder)
		{
			requestContext.aE("OpSettings", urlBuilder);

			if (null == responses)
			{
				requestContext.aP(sent, @out);
			}
			else
			{
				requestContext.SZ(sent, @out, responses);
			}
		}

		public OAuthSettings[] ExecuteOperation(IOperation sent, OAuthSettings @out, iUf urlBuilder)
		{
			requestContext.aE("OpSettings", urlBuilder);

			OAuthSettings[] responses = requestContext.aS(sent, @out);

			return responses;
		}

		/// <summary>
		/// Registers the value types of the response reader. </summary>
		protected internal virtual void ConfigureTypes()
		{
			if (this.TypeRegistry != null)
			{
				this.TypeRegistry.y(typeof(inf), iUY.Lq.Double);
				this.TypeRegistry.y(typeof(inB), iUY.Lq.Double);
			}
		}

		public virtual void CreateComponents()
		{

		}

		/// <summary>
		/// Property Value Holder for the base URL. </summary>
		public string BaseUrl = "";

		protected internal CacheList<OAuthSettings> Results = new CacheList<OAuthSettings>();
	}
}
