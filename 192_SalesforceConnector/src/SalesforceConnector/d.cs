/*
 * Helpers around report and batch queries. ReportHelper builds the analytics report URL,
 * recognises report formats and maps Salesforce data type names to column types for the parsers.
 * BatchQueryKeys derives a per-query key and reads BatchQueryInfo objects stored under it on the
 * connection's Gw(). BatchQueryExecutor stores such an object under its batch id before running
 * its query. ReportQueryJob configures a QueryPageState from a parsed SOQL query, hands it to a
 * BulkQueryRunner and receives progress callbacks as the listener. ErrorMessageCatalog supplies
 * the shared instance used when building SoapFaultException errors.
 */
#define TRACE
using System;
using System.Management;
using System.Security.Cryptography;
using System.Security;
using System.Xml.Schema;
using System.Xml.XPath;

namespace SalesforceConnector
{
	internal class ReportHelper
	{
		private ReportHelper()
		{
		}

		/// <summary>
		/// serverurl is resolved before the two TH calls, each given a message naming its input.
		/// Host, API suffix and report id then fill the template in that order, with no trailing
		/// slash; callers append /describe.
		/// </summary>
		public static string BuildDescribeUrl(IStatementContext context, string reportId)
		{
			// Gathering required information
			string serverUrl = OAuthUrlBuilder.ResolveHost(context.Dx("serverurl"));
			DataUtils.TH(reportId, DataUtils.TT("The input '{0}' is required.", "ReportId"));
			DataUtils.TH(serverUrl, DataUtils.TT("The input '{0}' is required.", "ServerUrl"));
			string s;
			s = DataUtils.TS("https://{0}/services/data/v{1}/analytics/reports/{2}", new string[] {serverUrl, ConnectionConfigurator.GetSoapUrlSuffix(context), reportId});
			return s;
		}

		public static bool ShouldIncludeReports(ConnectionHandle connection)
		{
			bool b = connection.ES("IncludeReports", false);
			return b;
		}

		public static bool IsKnownFormat(string format)
		{
			return ReportHelper.ParseReportFormat(format) != ParseState.Unknown;
		}

		/// <summary>
		/// Unlike ParseReportFormat, this throws with code 500 and the stored value when
		/// other:reportFormat is not tabular, summary or matrix.
		/// </summary>
		public static ParseState GetReportFormat(ObjectMetadata metadata)
		{
			string formatName = metadata.Il("other:reportFormat");
			ParseState format = ReportHelper.ParseReportFormat(formatName);
			if (format == ParseState.Unknown)
			{
				throw MessageResources.CreateException("500", "Unknown report format: {0}", new object[] { formatName });
			}
			return format;
		}

		/// <summary>
		/// Any unmatched input, including null, gives Unknown and never Undefined, which leaves
		/// Undefined free as the parsers' not-yet-read marker.
		/// </summary>
		public static ParseState ParseReportFormat(string format)
		{
			ParseState state;
			if (StringHelper.A(format, "tabular"))
			{
				state = ParseState.Tabular;
			}
			else if (StringHelper.A(format, "summary"))
			{
				state = ParseState.Summary;
			}
			else if (StringHelper.A(format, "matrix"))
			{
				state = ParseState.Matrix;
			}
			else
			{
				state = ParseState.Unknown;
			}
			return state;
		}

		/// <summary>
		/// IncludeReports is checked first, so report metadata is looked up only when reports are
		/// enabled. A table counts as a report when its metadata is non-null and sg is false for
		/// other:reportId.
		/// </summary>
		public static bool IsReportEnabled(ConnectionHandle connection, string table)
		{
			if (!ReportHelper.ShouldIncludeReports(connection))
			{
				return false;
			}
			return ReportHelper.HasReportId(QueryMetadata.y((ConnectionSettings)connection, table, true));
		}

		public static bool HasReportId(ObjectMetadata metadata)
		{
			return metadata != null && !DataUtils.sg(metadata.Il("other:reportId"));
		}

		/// <summary>
		/// Unrecognised names, and inputs for which sg is true, fall back to string. For example,
		/// currency gives decimal, or double when currencyAsDouble is set. boolean gives string
		/// when booleansAsStrings is set, and base64Binary gives binary only when binaryType is
		/// set, otherwise string.
		/// </summary>
		public static string MapDataType(string dataType, bool currencyAsDouble, bool booleansAsStrings, bool binaryType)
		{
			string t;
			if (DataUtils.sg(dataType))
			{
				t = "string";
			}
			else if (StringHelper.A(dataType, "double"))
			{
				t = "double";
			}
			else if (StringHelper.A(dataType, "currency"))
			{
				t = currencyAsDouble ? "double" : "decimal";
			}
			else if (StringHelper.A(dataType, "boolean"))
			{
				t = booleansAsStrings ? "string" : "boolean";
			}
			else if (StringHelper.A(dataType, "int"))
			{
				t = "int";
			}
			else if (StringHelper.A(dataType, "date"))
			{
				t = "date";
			}
			else if (StringHelper.A(dataType, "datetime"))
			{
				t = "datetime";
			}
			else if (StringHelper.A(dataType, "time"))
			{
				t = "time";
			}
			else if (StringHelper.A(dataType, "base64Binary") && binaryType)
			{
				t = "binary";
			}
			else
			{
				t = "string";
			}
			return t;
		}
	}

	internal class ErrorMessageCatalog : DataErrorBase
	{
		/// <summary>
		/// Single shared instance created by the static constructor and passed to
		/// MessageFormatter.G by CreateException.
		/// </summary>
		public static ErrorMessageCatalog Instance;

		private readonly LookupMap<string, string> messages;

		static ErrorMessageCatalog()
		{
			ErrorMessageCatalog.Instance = new ErrorMessageCatalog();
		}

		protected internal ErrorMessageCatalog()
		{
			messages = new LookupMap<string, string>();
		}

		/// <summary>
		/// Returns the message unchanged unless language equals MessageFormatter.A and the lookup
		/// for that message gives a value for which sg is false.
		/// </summary>
		public string GetMessage(string language, string message)
		{
			string s = message;
			if (language.Equals(MessageFormatter.A))
			{
				string s2 = this.messages.t(message);
				if (!DataUtils.sg(s2))
				{
					s = s2;
				}
			}
			return s;
		}

		public static SoapFaultException CreateException(string code, string message, params object[] args)
		{
			SoapFaultException b = MessageFormatter.G(ErrorMessageCatalog.Instance, code, message, args);
			return b;
		}
	}

	// A class that keeps track of batch information
	internal class BatchQueryKeys
	{
		/// <summary>
		/// Template with one placeholder that GetBatchKeyFor fills with a query id; the same key is
		/// used to store BatchQueryInfo on connection.Gw() and to read it back.
		/// </summary>
		public static readonly string BatchKeyFormat = "BatchQuery-{0}";

		private BatchQueryKeys()
		{
		}

		/// <summary>
		/// False when the connection or its Gw() is null, so a missing connection reads as no batch
		/// info instead of throwing.
		/// </summary>
		public static bool HasBatchInfo(ConnectionHandle connection, string key)
		{
			return connection != null && connection.Gw() != null && connection.Gw().Fj(key) != null;
		}

		public static bool IsForcedBatch(IStatementContext context, ConnectionHandle connection)
		{
			return BatchQueryKeys.HasBatchInfo(connection, BatchQueryKeys.GetBatchKeyFor(BatchQueryKeys.GetRequestQueryId(context)));
		}

		/// <summary>
		/// This getter and the two below throw the same 500 error when nothing is stored under the
		/// key or the stored object is not a BatchQueryInfo; IsForcedBatch tests the key without
		/// throwing. This one takes the query id from the context's queryid.
		/// </summary>
		public static int GetBatchSize(IStatementContext context, ConnectionHandle connection)
		{
			string key = BatchQueryKeys.GetBatchKey(context);
			if (BatchQueryKeys.HasBatchInfo(connection, key))
			{
				object info = connection.Gw().Fj(key);
				if (info is BatchQueryInfo)
				{
					return ((BatchQueryInfo)info).GetChunkSize();
				}
			}
			throw ErrorMessageCatalog.CreateException("500", "This is not a forced batch query and the information could not be found!");
		}

		public static string GetBatchQueryId(ConnectionHandle connection, string queryId)
		{
			string key = BatchQueryKeys.GetBatchKeyFor(queryId);
			if (BatchQueryKeys.HasBatchInfo(connection, key))
			{
				object info = connection.Gw().Fj(key);
				if (info is BatchQueryInfo)
				{
					return ((BatchQueryInfo)info).GetQueryId();
				}
			}
			throw ErrorMessageCatalog.CreateException("500", "This is not a forced batch query and the information could not be found!");
		}

		/// <summary>
		/// GetBatchQueryId returns BatchQueryInfo's queryId field, which BatchQueryExecutor fills
		/// with its mode, so that value is passed with parallel to AM; with no stored info this
		/// throws.
		/// </summary>
		public static bool IsParallelMode(ConnectionHandle connection, string queryId)
		{
			return DataUtils.AM(BatchQueryKeys.GetBatchQueryId(connection, queryId), "parallel");
		}

		public static bool IsParallelBatch(ConnectionHandle connection, string queryId)
		{
			string key = BatchQueryKeys.GetBatchKeyFor(queryId);
			if (BatchQueryKeys.HasBatchInfo(connection, key))
			{
				object info = connection.Gw().Fj(key);
				if (info is BatchQueryInfo)
				{
					return ((BatchQueryInfo)info).IsParallel();
				}
			}
			throw ErrorMessageCatalog.CreateException("500", "This is not a forced batch query and the information could not be found!");
		}

		public static string GetRequestQueryId(IStatementContext context)
		{
			return (string)context.DZ("queryid");
		}

		public static string GetBatchKey(IStatementContext context)
		{
			return BatchQueryKeys.GetBatchKeyFor(BatchQueryKeys.GetRequestQueryId(context));
		}

		public static string GetBatchKeyFor(string queryId)
		{
			return DataUtils.TT(BatchQueryKeys.BatchKeyFormat, queryId);
		}

		/// <summary>
		/// These are the names of the two function columns BatchQueryExecutor appends to its query.
		/// </summary>
		public static bool IsInternalBatchId(string name)
		{
			return DataUtils.AM(name, "INTERNAL_JOBID") || DataUtils.AM(name, "INTERNAL_BATCHID");
		}
	}

	internal sealed class ReportQueryJob : IOperation, IBulkResultListener
	{
		private readonly string query;
		private readonly string mode;
		private readonly int chunkSize;
		private readonly bool firstPage;
		private IStatementContext context;
		
		public ReportQueryJob(string query, string mode, int chunkSize, bool firstPage)
		{
			this.query = query;
			this.chunkSize = chunkSize;
			this.firstPage = firstPage;
			this.mode = mode;
		}

		/// <summary>
		/// The local query holds the name from ResolveName, while this.query keeps the full text;
		/// QueryPageState receives both.
		/// </summary>
		public void Execute(IStatementContext statementContext)
		{
			this.context = statementContext;
			SoqlAnalyzer analyzer = new SoqlAnalyzer();
			SoqlQuery soqlQuery = analyzer.ParseQuery(this.query);
			string query = soqlQuery.ResolveName();
			// Parallel fetching applies only to ungrouped queries whose mode passes AM with
			// parallel. PK chunking additionally needs a positive chunkSize, and a zero size skips
			// the IsPkChunkingEnabled call entirely.
			bool parallel = !soqlQuery.IsGroupedFlag() && DataUtils.AM(this.mode, "parallel");
			bool forceForBulk = this.chunkSize > 0 && PkChunkingObjects.IsPkChunkingEnabled((ConnectionHandle)statementContext.DZ("connection"), query, soqlQuery.IsGroupedFlag(), soqlQuery.IsScopedFlag());
			QueryPageState pageState = new QueryPageState(this.query, query, statementContext);
			pageState.SetJoinPending(true);
			pageState.SetRecordCount(this.chunkSize);
			pageState.SetFirstPage(this.firstPage);
			pageState.SetCanFetch(parallel);
			pageState.SetDone(analyzer.NeedsParameterBinding(soqlQuery));
			pageState.SetPushRows(forceForBulk);
			pageState.SetRecordsXPath(DataUtils.r(DataUtils.X(), "evdefen-sf-" + DataUtils.r()));
			statementContext.wS(new BulkQueryRunner(pageState), statementContext.xa(), this);
		}

		public string GetJobId()
		{
			return null;
		}

		/// <summary>
		/// xI is called for the row unless Ar, given the row's _refreshTimeOutIterator value and
		/// false, returns true.
		/// </summary>
		public void OnProgressCheck(IResultRow row)
		{
			if (!DataUtils.Ar(row.RP("_refreshTimeOutIterator"), false))
			{
				this.context.xI();
			}
		}
	}

	internal class BatchQueryExecutor : IOperation
	{
		private readonly string query;
		private readonly string mode;
		private readonly int chunkSize;
		private readonly bool parallel;
		
		public BatchQueryExecutor(string query, string mode, int chunkSize, bool parallel)
		{
			this.query = query;
			this.chunkSize = chunkSize;
			this.parallel = parallel;
			this.mode = mode;
		}

		/// <summary>
		/// Order matters here. The two internal id columns are appended before CommandInfo is
		/// built, and the info is stored under the batch key before the cursor opens. The finally
		/// block closes the cursor and passes the key to FE even when the query fails.
		/// </summary>
		public void Execute(IStatementContext context)
		{
			// Gathering information
			ConnectionHandle connection = (ConnectionHandle)context.DZ("connection");
			OrderSource definition = OrderSource.V(this.query);
			BatchList<ColumnEntry> columns = definition.d().hM();
			BatchList<Expression> noArguments = new BatchList<Expression>();
			columns.Add(new FunctionExpression("INTERNAL_JOBID", "QueryJobId", noArguments));
			columns.Add(new FunctionExpression("INTERNAL_BATCHID", "QueryBatchId", noArguments));
			definition.d().Iw(columns);
			CommandInfo command = new CommandInfo(definition, 1);
			// batchId from command.J() is both the key suffix and BatchQueryInfo's first argument;
			// mode is passed in the queryId slot.
			string batchId = command.J();
			BatchQueryInfo info = new BatchQueryInfo(batchId, this.mode, this.chunkSize, this.parallel);
			string key = BatchQueryKeys.GetBatchKeyFor(batchId);
			connection.Gw().KT(key, info);
			QueryCursor cursor = null;
			try
			{
				cursor = connection.wK().gM(new BatchQueryCall(connection, command), new QueryParameters(), 0);
				while (cursor.KT())
				{
					FieldDescriptor2[] fields = cursor.Ku();
					for (int i = 0; i < fields.Length; i++)
					{
						try
						{
							// A field whose read or assignment throws is skipped, so one bad value
							// does not stop the rest of the row or the xI call after the loop.
							context.Fj(fields[i].A(), (string)cursor.jQ(i, 16));
						}
						catch (Exception)
						{
						}
					}
					context.xI();
				}
			}
			catch (Exception ex)
			{
				// Failures from the query or the loop are wrapped in ServiceException; errors
				// during cleanup in finally are swallowed so they cannot replace it.
				throw new ServiceException(ex);
			}
			finally
			{
				if (cursor != null)
				{
					try
					{
						cursor.KQ();
					}
					catch (Exception)
					{
					}
				}
				try
				{
					connection.Gw().FE(key);
				}
				catch (Exception)
				{
				}
			}
		}

		public string GetJobId()
		{
			return null;
		}
	}
}
