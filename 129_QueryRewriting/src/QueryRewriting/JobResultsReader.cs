/*
 * Pages through the results of a server-side search job. On the first call, gated on the rows@next
 * value, it takes a job id from SID or from the query statement's foreign key, or else reuses a
 * cached job or submits a new one. It then stores the id in the context under sid and seeds the
 * page provider with "0". Later calls read one page from that job at the parsed offset and tag
 * each row with the job id. EnsureMaxPageSize caps PageSize by the server's row limit before any
 * of this.
 */
using System;

namespace QueryRewriting
{
	internal class JobResultsReader : SearchQueryExecutor, IOperation, IRowCallback
	{
		public string GetDisplayName()
		{
			string result = "";
			return result;
		}

		public void Execute(OAuthContext context)
		{
			this.Initialize(context);
			this.connectionSettings.aC("transform:tableName", this.TableName);
			this.EnsureMaxPageSize();
			string text = context.Mf("rows@next");
			PageProvider pageProvider = (PageProvider)context.Mg("pageprovider");
			// Offset defaults to 0 and Count to -1. A Count of -1 means PageSize is used as the
			// page length below.
			int num = Compare.se(context.Mf("Offset"), 0);
			int num2 = Compare.se(context.Mf("Count"), -1);
			// num3 stays -1 unless a job handle supplies a value. A positive num3 bounds the
			// offsets: reading stops once the offset reaches it, and the last page is trimmed to
			// end there.
			int num3 = -1;
			JobHandle jobHandle = null;
			bool flag = this.QueryStatement != null && this.QueryStatement.y() != null;
			if (flag)
			{
				jobHandle = this.QueryStatement.y();
				num3 = jobHandle.t();
				this.connectionSettings.aC("OTHER:TABLEPATH", OperationHelper.I(context, ((TableStatement)jobHandle).GetTableName(), true).BY("OTHER:TABLEPATH"));
			}
			else
			{
				string uri = this.requestContext.Mf("UserContext");
				string uri2 = this.requestContext.Mf("AppContext");
				// When Compare.yO holds for UserContext the global services path is used,
				// otherwise servicesNS/<user>/<app>, for example
				// servicesNS/admin/search/search/v2/jobs.
				string text2 = Compare.yO(uri) ? "services" : "servicesNS/" + uri + "/" + uri2;
				this.connectionSettings.aC("OTHER:TABLEPATH", text2 + "/search/v2/jobs");
			}
			bool flag2 = Compare.yO(text);
			if (flag2)
			{
				bool flag3 = jobHandle == null;
				string text3;
				if (flag3)
				{
					text3 = context.Mf("SID");
				}
				else
				{
					// With a job handle, the id is taken from the statement's foreign key,
					// combining its jobid and sid entries through Compare.sV.
					text3 = Compare.sV(OperationHelper.ST(this.QueryStatement.H().GetForeignKey(), "jobid"),
					              OperationHelper.ST(this.QueryStatement.H().GetForeignKey(), "sid"));
				}
				bool flag4 = Compare.yO(text3);
				if (flag4)
				{
					this.searchBuilder.GetTablePath();
					ParameterMap parameterMap = this.searchBuilder.BuildSearchParameters();
					string text4 = (string)parameterMap.k("search");
					// timeout defaults to 60 and is multiplied by 1000 before matching, so 60
					// becomes 60000.
					long num4 = Compare.sf(this.connectionSettings.XD("timeout"), 60L);
					bool flag5 = jobHandle != null;
					SearchJob searchJob;
					if (flag5)
					{
						CacheList<CacheEntry> cache = this.GetCachedSearches();
						// A cached entry for the same handle and search text is reused by its key.
						// Otherwise a new job is submitted and added to the cache, so later calls
						// with the same search can find it.
						CacheEntry cacheEntry = CacheEntry.FindMatch(CacheEntry.CreateFromSpec(jobHandle, text4), cache, num4 * 1000L);
						bool flag6 = cacheEntry != null;
						if (flag6)
						{
							searchJob = new SearchJob(this.requestContext, this.connectionSettings, (ResponseReader2)this.TypeRegistry, cacheEntry.GetKey());
						}
						else
						{
							searchJob = SearchJob.Create(this.requestContext, this.connectionSettings, (ResponseReader2)this.TypeRegistry, parameterMap);
							cache.Add(CacheEntry.CreateFromSpecWithSource(jobHandle, text4, searchJob));
						}
					}
					else
					{
						searchJob = SearchJob.Create(this.requestContext, this.connectionSettings, (ResponseReader2)this.TypeRegistry, parameterMap);
					}
					text3 = searchJob.GetJobId();
				}
				// The id is kept under sid in the context store; the paging branch reads it back
				// from there.
				ContextStore.n(ContextStore.H(context), "sid", text3);
				bool flag7 = pageProvider is PagedProvider;
				if (flag7)
				{
					((PagedProvider)pageProvider).d(this.PageSize);
					((PagedProvider)pageProvider).L(num);
				}
				// No rows are read on this first call; it only sets up the job and seeds the page
				// provider.
				pageProvider.Pv("0");
			}
			else
			{
				this.jobId = (string)ContextStore.H(ContextStore.H(context), "sid");
				int num5 = this.ParseOffset(pageProvider, text);
				// Example: with num3 = 250, offset 200 and PageSize 100, num6 becomes 50, so only
				// rows 200 to 249 are requested. At offset 250 nothing is read.
				bool flag8 = num3 > 0 && num3 <= num5;
				if (!flag8)
				{
					this.requestContext.gT().XE(true);
					this.requestContext.gT().aC("JobId", "");
					int num6 = (num2 != -1) ? num2 : this.PageSize;
					bool flag9 = num3 > 0 && num3 - num5 < num6;
					if (flag9)
					{
						num6 = num3 - num5;
					}
					int num7 = new SearchJob(this.requestContext, this.connectionSettings, (ResponseReader2)this.TypeRegistry, this.jobId).ReadResults(this, num6, num5);
					bool flag10 = num7 > 0 && this.searchBuilder != null;
					if (flag10)
					{
						OperationHelper.SE((ParameterMap)context.gT().gf(), ResultStreamer.BuildFieldMap(this.diagnostics, this.searchBuilder));
					}
					// Only a page with exactly PageSize rows sets the next offset, which is the
					// offset plus the rows read, for example 200 + 100 = 300. A shorter page
					// leaves no next marker.
					bool flag11 = num7 == this.PageSize;
					if (flag11)
					{
						pageProvider.Pv(Compare.yD(num5 + num7));
					}
				}
			}
		}

		public void OnResult(ResultRecord record)
		{
			// Each row carries the job id under both JobId and SID before gq is called.
			record.aC("JobId", this.jobId);
			record.aC("SID", this.jobId);
			this.requestContext.gq();
		}

		private int ParseOffset(PageProvider pageProvider, string text)
		{
			int result;
			bool flag = pageProvider is PagedProvider;
			if (flag)
			{
				// Paged providers decode the marker with PagedProvider.y. Others pass it through
				// Compare.se with a default of 0.
				result = PagedProvider.y(text, null);
			}
			else
			{
				result = Compare.se(text, 0);
			}
			return result;
		}

		private void EnsureMaxPageSize()
		{
			ConfigStore configStore = ContextStore.d(this.requestContext);
			// Double-checked lock on the shared connection object. The limit is fetched once and
			// kept in the config store, and the second check under the lock stops concurrent
			// callers from fetching it again.
			bool flag = configStore.NC(JobResultsReader.MaxPageSizeKey) == null;
			if (flag)
			{
				object connection = this.requestContext.Mg("connection");
				lock (connection)
				{
					flag = (configStore.NC(JobResultsReader.MaxPageSizeKey) == null);
					if (flag)
					{
						ResultRecord record = this.requestContext.gE();
						Compare.PZ(this.connectionSettings, record, false);
						record.aC("requesttype", "GET");
						ResponseReader2 reader = new ResponseReader2();
						reader.SetFormat("raw");
						record.aC("url", this.BaseUrl + "services/properties/limits/restapi/maxresultrows");
						string text;
						try
						{
							ResultRecord[] array = this.requestContext.aS(reader, record);
							text = array[0].XD("response").Trim();
						}
						catch (Exception)
						{
							// Any failure of the limit request falls back to 50000 rows.
							text = "50000";
						}
						ContextStore.n(configStore, JobResultsReader.MaxPageSizeKey, text);
					}
				}
			}
			// PageSize is only ever lowered: with a limit of 50000 and a PageSize of 100000,
			// PageSize becomes 50000 and the PageSize setting is rewritten to match.
			int num = Compare.se((string)ContextStore.H(configStore, JobResultsReader.MaxPageSizeKey), 50000);
			bool flag3 = num < this.PageSize;
			if (flag3)
			{
				this.PageSize = num;
				this.connectionSettings.aC("PageSize", num.ToString());
			}
		}

		private CacheList<CacheEntry> GetCachedSearches()
		{
			// The cache list lives in the request context under cached_searches and is created on
			// first use. Expired entries are removed on every retrieval, before any lookup.
			object obj = ContextStore.d(this.requestContext, "cached_searches");
			bool flag = obj == null;
			CacheList<CacheEntry> result;
			if (flag)
			{
				CacheList<CacheEntry> cache = new CacheList<CacheEntry>();
				ContextStore.I(this.requestContext, "cached_searches", cache);
				result = cache;
			}
			else
			{
				result = (CacheList<CacheEntry>)obj;
			}
			CacheEntry.RemoveExpired(result);
			return result;
		}

		private string jobId;

		private static readonly string MaxPageSizeKey = "max_pagesize";

		public JobResultsReader() : base()
		{
		}
	}
}
