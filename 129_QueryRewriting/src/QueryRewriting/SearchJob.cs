/*
 * Wraps one search job on the server. Create submits a blocking job by POST and keeps the returned
 * sid, while the public constructor attaches to an existing job id. ReadResults fetches one CSV
 * page of that job's results, counting each row in OnResult and forwarding it to the caller's
 * callback. The shared settings record is rewritten with url and requesttype (and postdata on
 * submit) by each request.
 */
namespace QueryRewriting
{
	internal class SearchJob : IRowCallback
	{
		public SearchJob(OAuthContext context, ResultRecord settings, ResponseReader2 reader, string jobId) : this(context, settings, reader)
		{
			bool flag = Compare.yO(jobId);
			if (flag)
			{
				throw new ConnectorException("500", "JobID cannot be null.");
			}
			this.jobId = jobId;
		}

		private SearchJob(OAuthContext context, ResultRecord settings, ResponseReader2 reader)
		{
			this.reader = reader;
			this.context = context;
			this.settings = settings;
			this.baseUrl = settings.XD("baseurl");
		}

		public static SearchJob Create(OAuthContext context, ResultRecord settings, ResponseReader2 reader, ParameterMap parameters)
		{
			SearchJob result = new SearchJob(context, settings, reader)
			            .Submit(parameters, settings.XD("OTHER:TABLEPATH"));
			return result;
		}

		private SearchJob Submit(ParameterMap parameters, string tablePath)
		{
			this.settings.aC("repeatelementxpath", "/json");
			this.settings.aC("url", this.baseUrl + tablePath);
			// auto_cancel is five times the Timeout (default 60), so 60 gives 300. expiry then
			// adds 300 * 1000 = 300000 to Clock.H().Sq().
			int num = Compare.se(this.settings.XD("Timeout"), 60) * 5;
			parameters.F("output_time_format", SearchQueryExecutor.DateFormat);
			parameters.F("exec_mode", "blocking");
			parameters.F("output_mode", "json");
			parameters.F("auto_cancel", num.ToString());
			parameters.F("truncate_report", "0");
			this.settings.aC("postdata", SearchQueryExecutor.BuildQueryString(parameters));
			this.settings.aC("requesttype", "post");
			this.reader.SetFormat("json");
			this.expiry = Clock.H().Sq() + num * 1000L;
			ResultRecord[] array = this.context.aS(this.reader, this.settings);
			// No rows, or a sid for which Compare.yO holds, means the job was not created.
			bool flag = array.Length == 0 || Compare.yO(array[0].XD("sid"));
			if (flag)
			{
				throw new ConnectorException("500", "Could not create job.");
			}
			this.jobId = array[0].XD("sid");
			return this;
		}

		public int ReadResults(IRowCallback callback, int count, int offset)
		{
			// rowCount and callback are per call: reset here and cleared after SZ returns, so
			// OnResult relies on being invoked only during that call.
			this.rowCount = 0;
			this.callback = callback;
			ParameterMap parameterMap = new ParameterMap();
			parameterMap.F("output_mode", "csv");
			parameterMap.F("count", count.ToString());
			parameterMap.F("offset", offset.ToString());
			ResultRecord record = this.settings;
			string key = "url";
			string[] array = new string[6];
			array[0] = this.baseUrl;
			array[1] = this.settings.XD("OTHER:TABLEPATH");
			array[2] = "/";
			array[3] = this.jobId;
			array[4] = "/results?";
			// The URL is the base plus the table path, the job id and /results?, followed by the
			// output_mode, count and offset parameters.
			array[5] = SearchQueryExecutor.BuildQueryString(parameterMap);
			record.aC(key, string.Concat(array));
			this.settings.aC("requesttype", "get");
			this.reader.SetFormat("csv");
			this.context.SZ(this.reader, this.settings, this);
			this.callback = null;
			return this.rowCount;
		}

		public void OnResult(ResultRecord record)
		{
			this.rowCount++;
			this.callback.OnResult(record);
		}

		public string GetJobId()
		{
			string text = this.jobId;
			return text;
		}

		public long GetExpiryTicks()
		{
			long result = this.expiry;
			return result;
		}

		private readonly ResultRecord settings;

		private readonly OAuthContext context;

		private readonly ResponseReader2 reader;

		private readonly string baseUrl;

		private string jobId;

		private long expiry;

		private IRowCallback callback;

		private int rowCount = 0;
	}
}
