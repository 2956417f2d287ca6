/*
 * Runs queries against a search REST service in two ways: ltS either builds a CSV export request
 * or pages through search results as JSON, and ltC, which ltS.NV hands the request to when a flag
 * property is set, reads results page by page through ltD jobs. On the first page ltC reuses a
 * cached job for the same query and search text or creates a blocking job through ltD.Q. It then
 * stores the job's sid in the request state and resets the page provider to "0". Later pages read
 * that sid back, turn the next-page token into an offset and call ltD.d, which requests CSV
 * results and counts each row it forwards to ltC.OW. The server's maximum result rows are fetched
 * once into the connection settings and cap the page size l.
 */
namespace fu200M {
	using System;
	internal class ltC : llW, xF, og {
		private string jobId;
		public string Oy() {
			string path = "";
			return path;
		}
		public void Ok(UeU request) {
			Sr(request);
			// This must run before any count is computed, because it can lower l, and l limits
			// both the rows requested and the full-page test further down.
			EnsureMaxPageSize();
			string nextPage = request.IV("rows@next");
			SW pageProvider = (SW) request.IU("pageprovider");
			NhB query = cps.o();
			int maxRows = query.C();
			cpt.qN("OTHER:TABLEPATH", Pg.Y(request, query.f(), true).jH("OTHER:TABLEPATH"));
			// An empty next-page token marks the first page. On this page the code only sets up
			// the job and the paging state, and no rows are fetched.
			if(tN.Iw(nextPage)) {
				string sid = Pg.Bd(cps.B().jM(), "jobid");
				if(tN.Iw(sid)) {
					cqa.n();
					UyV parameters = cqa.t();
					string search = (string)parameters.s("search");
					long timeout = tN.MC(cpt.IL("timeout"), 60);
					NQy<lto> cache = GetSearchCache();
					// The cache key combines the query with the search text. The timeout is given
					// in seconds and passed in milliseconds, so the default of 60 becomes 60000.
					lto cached = lto.u(lto.u(query, search), cache, timeout * 1000);
					ltD job;
					if(cached != null) {
						job = new ltD(W, cpt, j, cached.s());
					} else {
						job = ltD.Q(W, cpt, j, parameters);
						cache.Add(lto.R(query, search, job));
					}
					sid = job.w();
				}
				// The sid is kept in the request state, and later pages read it back at the else
				// branch to fetch from the same job.
				lQy.s(lQy.t(request), "sid", sid);
				// update page provider
				if(pageProvider is IM) {
					((IM) pageProvider).t(l);
				}
				pageProvider.qr("0");
			} else {
				jobId = (string) lQy.f(lQy.t(request), "sid");
				int offset = GetOffset(pageProvider, nextPage);
				// A maxRows of zero or less means no cap. Otherwise pages stop once the offset
				// reaches maxRows.
				if(maxRows <= 0 || maxRows > offset) {
					W.Fp().Ic(true);
					W.Fp().qN("JobId", "");
					int count = l;
					// This trims the last page so the total never goes past maxRows. For example,
					// with maxRows 120, offset 100 and l 50, count becomes 20.
					if(maxRows > 0 && maxRows - offset < count) {
						count = maxRows - offset;
					}
					int fetched = new ltD(W, cpt, j, jobId).d((og) this, count, offset);
					if(fetched > 0) {
						Pg.BC((UyV) request.Fp().FI(), ltS.g(J));
					}
					// A next-page token is set only after a full page. With l 50 and offset 100,
					// fetching 50 rows sets the token to "150", while fetching 30 leaves paging at
					// its end.
					if(fetched == l) {
						pageProvider.qr(tN.IT(offset + fetched));
					}
				}
			}
		}
		private static readonly string MaxPageSizeKey = "max_pagesize";
		/// <summary>
		/// ltD.d calls this for each row, so every row carries the sid of the job it came from.
		/// </summary>
		public void OW(Ugt row)
		{
			row.qN("JobId", jobId);
			W.Fq();
		}
		private int GetOffset(SW pageProvider, string nextPage)
		{
			int offset;
			if(pageProvider is IM) {
				offset = IM.n(nextPage, null);
			} else {
				offset = tN.MG(nextPage, 0);
			}
			return offset;
		}
		/// <summary>
		/// The check is made once outside the lock and again inside it, so threads sharing the
		/// connection make only one limits request. Later calls find the value already in the
		/// settings.
		/// </summary>
		private void EnsureMaxPageSize()
		{
			Sg settings = lQy.J(W);
			if(settings.qq(MaxPageSizeKey) == null) {
				object connectionLock = W.IU("connection");
				lock(connectionLock) {
					if(settings.qq(MaxPageSizeKey) == null) {
						Ugt properties = W.FU();
						tN.FZ(cpt, properties, false);
						properties.qN("requesttype", "GET");
						lRt parser = new lRt();
						parser.J("raw");
						properties.qN("url", Y + "services/properties/limits/restapi/maxresultrows");
						string maxRows;
						try {
							Ugt[] results = W.UW(parser, properties);
							maxRows = results[0].IL("response").Trim();
						}
						catch(Exception) {
							maxRows = "50000";
						}
						lQy.s(settings, MaxPageSizeKey, maxRows);
					}
				}
			}
			int maxPageSize = tN.MG((string)lQy.f(settings, MaxPageSizeKey), 50000);
			// The page size can only shrink here. With a server limit of 10000 and l at 50000, l
			// becomes 10000 and the PageSize property is updated to match.
			if(maxPageSize < l) {
				l = maxPageSize;
				cpt.qN("PageSize", "" + maxPageSize);
			}
		}
		private NQy<lto> GetSearchCache()
		{
			NQy<lto> cache;
			// The cache lives on the connection under "cached_searches". It is created on first
			// use, so later requests on the same connection share it.
			object stored = lQy.n(W, "cached_searches");
			if(stored == null) {
				cache = new NQy<lto>();
				lQy.X(W, "cached_searches", cache);
			} else {
				cache = (NQy<lto>) stored;
			}
			lto.n(cache);
			return cache;
		}
	}
	internal class ltD : og {
		private readonly Ugt properties;
		private readonly UeU connection;
		private readonly lRt parser;
		private readonly string baseUrl;
		private string jobId;
		private long expiresAt;
		private og consumer;
		private int rowCount = 0;
		/// <summary>
		/// Reading results needs an existing job id. An empty one raises a WP error with code 500.
		/// </summary>
		public ltD(UeU connection, Ugt properties, lRt parser, string jobId) : this(connection, properties, parser) {
			if(tN.Iw(jobId)) {
				throw new WP("500", "JobID cannot be null.");
			}
			this.jobId = jobId;
		}
		private ltD(UeU connection, Ugt properties, lRt parser)
		{
			this.parser = parser;
			this.connection = connection;
			this.properties = properties;
			baseUrl = properties.IL("baseurl");
		}
		public static ltD Q(UeU connection, Ugt properties, lRt parser, UyV parameters) {
			ltD job = new ltD(connection, properties, parser).CreateJob(parameters, properties.IL("OTHER:TABLEPATH"));
			return job;
		}
		private ltD CreateJob(UyV parameters, string tablePath)
		{
			properties.qN("repeatelementxpath", "/json");
			properties.qN("url", baseUrl + tablePath);
			// The job's auto_cancel is five times the Timeout property, so 60 gives 300. expiresAt
			// adds that span in milliseconds, and the 1000L keeps the multiplication in long
			// arithmetic.
			int autoCancel = tN.MG(properties.IL("Timeout"), 60) * 5;
			parameters.E("output_time_format", llW.cpy);
			parameters.E("exec_mode", "blocking");
			parameters.E("output_mode", "json");
			parameters.E("auto_cancel", "" + autoCancel);
			parameters.E("truncate_report", "0");
			properties.qN("postdata", llW.o(parameters));
			properties.qN("requesttype", "post");
			parser.J("json");
			expiresAt = Wx.E().Ef() + (autoCancel * 1000L);
			Ugt[] results = connection.UW(parser, properties);
			// The job counts as created only when the first result has a non-empty sid.
			if(results.Length == 0 || tN.Iw(results[0].IL("sid"))) {
				throw new WP("500", "Could not create job.");
			}
			jobId = results[0].IL("sid");
			return this;
		}
		public int d(og rowConsumer, int count, int offset)
		{
			// rowCount and consumer are reset for each call. rowCount counts the OW calls made
			// while kL runs, and consumer is cleared afterwards.
			rowCount = 0;
			consumer = rowConsumer;
			UyV parameters = new UyV();
			parameters.E("output_mode", "csv");
			parameters.E("count", "" + count);
			parameters.E("offset", "" + offset);
			properties.qN("url", baseUrl + properties.IL("OTHER:TABLEPATH") + "/" + jobId + "/results?" + llW.o(parameters));
			properties.qN("requesttype", "get");
			parser.J("csv");
			connection.kL(parser, properties, this);
			consumer = null;
			return rowCount;
		}
		public void OW(Ugt row)
		{
			rowCount++;
			consumer.OW(row);
		}
		public string w() {
			return jobId;
		}
		public long C() {
			return expiresAt;
		}
	}
	internal class ltS : llS {
		private string[] extraNames;
		private string[] extraValues;
		private SW pageProvider;
		public override void NA()
		{
			cpv = Y + cqa.n();
			UyV parameters = cqa.t();
			// v chooses paged search-job JSON results; otherwise a CSV export URL is built.
			if(v) {
				this.SetupSearchJobs(parameters);
			} else {
				SetupExport(parameters);
			}
		}
		private void SetupSearchJobs(UyV parameters)
		{
			j.J("json");
			q = W.IV("repeatelementxpath");
			if(!tN.Iw(W.IV("rows@next"))) {
				parameters.E("offset", W.IV("rows@next"));
			}
			parameters.E("count", "" + ((llW) this).l);
			parameters.E("output_mode", "json");
			NyI[] columns = J.t();
			for(int i = 0; i < columns.Length; i++) {
				NyI column = columns[i];
				Pg.v(column, internalNames, "other:internalname");
			}
			cpv = cpv + "?" + o(parameters);
			cpt.qN("ISSUBTABLE", "" + cqa.m());
			cpt.qN("pushrepeatelementname", "true");
			// The field metadata paths are registered only when b matches "SearchJobs".
			if(tN.MS(b, "SearchJobs")) {
				cpu.h("fieldMetadataEvents", "/json/entry/content/fieldMetadataEvents/");
				cpu.h("fieldMetadataStatic", "/json/entry/content/fieldMetadataStatic/");
				cpu.h("fieldMetadataResults", "/json/entry/content/fieldMetadataResults/");
			}
		}
		private void SetupExport(UyV parameters)
		{
			j.J("csv");
			parameters.E("field_list", "*");
			parameters.E("output_mode", "csv");
			parameters.E("output_time_format", cpy);
			parameters.E("truncate_report", "0");
			cpv = cpv + "/export?" + o(parameters);
			cpt.qN("requesttype", "get");
			cpt.qN("pagesize", "" + ((llW) this).l);
			cpt.qN("url", cpv);
			cpt.qN("RowDelimiter", "\n");
			cpt.qN("TrimSpaces", "true");
		}
		public override void OW(Ugt row)
		{
			rowCount++;
			// The first row's map fixes base.I, and its internal names are applied to it once.
			if(base.I == null) {
				base.I = (UyV) row.FI();
				Pg.BC(base.I, internalNames);
			}
			if(!(cqa.m() && !base.I.ContainsKey("objectnamelist"))) {
				// Once a full page of l rows has been counted, the row count becomes the next-page
				// token.
				if(rowCount == ((llW) this).l) {
					if(pageProvider != null) {
						pageProvider.qr("" + rowCount);
					}
				}
				W.Fq();
				return;
			}
		}
		public override void NV()
		{
			pageProvider = (SW) W.IU("pageprovider");
			if(v && pageProvider is IM) {
				((IM) pageProvider).g(true);
			}
			if(!v) {
				// When the ltB.v property is set, the export path passes the request to a new ltC
				// instead of the base handler.
				if(tN.MJ(cpt.IL(ltB.v), false)) {
					W.Ik(new ltC());
				} else {
					base.NV();
				}
			} else {
				this.l();
				this.s(j, cpt, this, cpu);
			}
		}
		public override void Nk()
		{
			this.InitExtraColumns();
			// At most l rows are copied. The last row of a full page gets a rows@next marker from
			// tN.X().
			for(int i = 0; i < ((llW) this).l && w.v.FS(); i++) {
				Ugt row = w.v.Fc();
				if(i == ((llW) this).l - 1) {
					row.qN("rows@next", tN.X());
				}
				if(hasExtraColumns) {
					this.AddExtraColumns(row);
				}
				w.v.ID(W);
			}
			Ugt result = W.Fp();
			if(result.FL()) {
				Pg.BC((UyV) result.FI(), g(J));
			}
		}
		public static UNB<string, string> g(AU table)
		{
			UNB<string, string> names = new UNB<string, string>();
			NyI[] columns = table.t();
			for(int i = 0; i < columns.Length; i++) {
				NyI column = columns[i];
				// Each column's E() maps to the value tN.MB gives for its other:internalname
				// property and E().
				string internalName = tN.MB(column.jH("other:internalname"), column.E());
				names.f(column.E(), internalName);
			}
			return names;
		}
		private int rowCount = 0;
		private UNB<string, string> internalNames = new UNB<string, string>();
		private bool hasExtraColumns = false;
		protected internal override void Sy()
		{
			if(!ltI.X(cps.B())) {
				return;
			}
			base.Sy();
		}
		private void InitExtraColumns()
		{
			int count = cqa.f().C();
			// Because hasExtraColumns is set here, the extra columns are read only once per
			// instance. The arrays are sized from the count taken before the keys are walked.
			if(count > 0 && !hasExtraColumns) {
				hasExtraColumns = true;
				extraNames = new string[count];
				extraValues = new string[count];
				UNB<string, string> extras = cqa.f();
				Uyg keys = extras.o();
				int index = 0;
				while(keys.SA()) {
					extraNames[index] = (string) keys.SV();
					extraValues[index] = extras.s(extraNames[index]);
					index++;
				}
			}
		}
		private void AddExtraColumns(Ugt row)
		{
			// The extra columns are written in reverse of the order they were read.
			for(int i = extraNames.Length - 1; i >= 0; i--) {
				row.qN(extraNames[i], extraValues[i]);
			}
		}
		public override bool Nr()
		{
			return false;
		}
	}
}
