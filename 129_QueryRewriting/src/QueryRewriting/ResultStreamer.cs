/*
 * Streams search results in one of three ways. With a SID it requests that job's results as CSV.
 * Without one it builds a search from the query translator, as paged JSON while IsEnabled is true
 * or as a CSV export POST when it is not; in that disabled case Start may hand the work to
 * JobResultsReader instead. Rows pass through OnResult or FlushRows, which set next-page markers
 * on full pages, shorten URL-form Id values, add mirrored constant columns and apply the field map
 * from BuildFieldMap. Initialize must run first, as it records the SID and may clear IsEnabled for
 * the later methods.
 */
using System;

namespace QueryRewriting
{
	internal class ResultStreamer : StreamingBase
	{
		public override void Initialize(OAuthContext context)
		{
			this.searchId = context.Mf("SID");
			bool flag = Compare.yO(this.searchId);
			// When Compare.yO is false for the SID, IsEnabled is cleared, and BuildRequestUrl then
			// takes the job-results branch.
			if (!flag)
			{
				this.IsEnabled = false;
			}
			base.Initialize(context);
		}

		public override void BuildRequestUrl()
		{
			bool flag = !Compare.yO(this.searchId);
			if (flag)
			{
				string uri = this.requestContext.Mf("UserContext");
				string uri2 = this.requestContext.Mf("AppContext");
				string text = Compare.yO(uri) ? "services" : "servicesNS/" + uri + "/" + uri2;
				string[] array = new string[6];
				array[0] = this.BaseUrl;
				array[1] = (this.BaseUrl.EndsWith("/") ? "" : "/");
				array[2] = text;
				array[3] = "/search/v2/jobs/";
				array[4] = this.searchId;
				array[5] = "/results?output_mode=csv";
				this.RequestUrl = string.Concat(array);
				this.connectionSettings.aC("url", this.RequestUrl);
				this.connectionSettings.aC("RowDelimiter", "\n");
				this.connectionSettings.aC("TrimSpaces", "true");
			}
			else
			{
				this.RequestUrl = this.BaseUrl + this.searchBuilder.GetTablePath();
				ParameterMap parameterMap = this.searchBuilder.BuildSearchParameters();
				// PrepareMirrors runs before either builder, so hasMirrors is set before any rows
				// arrive.
				this.PrepareMirrors();
				bool flag2 = this.IsEnabled;
				if (flag2)
				{
					this.BuildJsonRequest(parameterMap);
				}
				else
				{
					this.BuildExportRequest(parameterMap);
				}
			}
		}

		private void BuildJsonRequest(ParameterMap parameterMap)
		{
			((ResponseReader2)this.TypeRegistry).SetFormat("json");
			this.Label = this.requestContext.Mf("repeatelementxpath");
			bool flag = !Compare.yO(this.requestContext.Mf("rows@next"));
			if (flag)
			{
				// The rows@next marker, when present, becomes this page's offset, and count is
				// always PageSize.
				parameterMap.F("offset",
				      this.requestContext.Mf("rows@next"));
			}
			parameterMap.F("count", this.PageSize.ToString());
			parameterMap.F("output_mode", "json");
			Column[] array = this.diagnostics.c();
			foreach (Column column in array)
			{
				OperationHelper.G(column, this.fieldMap, "other:internalname");
			}
			this.RequestUrl = this.RequestUrl + "?" + SearchQueryExecutor.BuildQueryString(parameterMap);
			this.connectionSettings.aC("ISSUBTABLE", this.searchBuilder.IsRawMode().ToString());
			this.connectionSettings.aC("pushrepeatelementname", "true");
			// For the SearchJobs table, the three field metadata arrays under entry/content are
			// registered by their JSON paths.
			bool flag2 = Compare.sm(this.TableName, "SearchJobs");
			if (flag2)
			{
				this.operationSettings
					.r("fieldMetadataEvents", "/json/entry/content/fieldMetadataEvents/");
				this.operationSettings
					.r("fieldMetadataStatic",
				      "/json/entry/content/fieldMetadataStatic/");
				this.operationSettings
					.r("fieldMetadataResults",
				      "/json/entry/content/fieldMetadataResults/");
			}
		}

		private void BuildExportRequest(ParameterMap parameterMap)
		{
			((ResponseReader2)this.TypeRegistry).SetFormat("csv");
			parameterMap.F("field_list", "*");
			parameterMap.F("output_mode", "csv");
			parameterMap.F("output_time_format", SearchQueryExecutor.DateFormat);
			parameterMap.F("truncate_report", "0");
			// The path goes through Compare.Pv with /search/jobs and /search/v2/jobs before
			// /export is appended. The parameters travel in the POST body, not the URL.
			this.RequestUrl = Compare.Pv(this.RequestUrl, "/search/jobs", "/search/v2/jobs");
			this.RequestUrl += "/export";
			this.connectionSettings.aC("postdata", SearchQueryExecutor.BuildQueryString(parameterMap));
			this.HttpMethod = "post";
			this.connectionSettings.aC("pagesize", this.PageSize.ToString());
			this.connectionSettings.aC("url", this.RequestUrl);
			this.connectionSettings.aC("RowDelimiter", "\n");
			this.connectionSettings.aC("TrimSpaces", "true");
		}

		public override void OnResult(ResultRecord record)
		{
			this.rowCount++;
			bool flag = this.Parameters == null;
			if (flag)
			{
				// Parameters is captured from the first row only, and the field map is applied to
				// it once.
				this.Parameters = (ParameterMap)record.gf();
				OperationHelper.SE(this.Parameters, this.fieldMap);
			}
			// In raw mode without objectnamelist, rows are counted but not emitted.
			bool flag2 = this.searchBuilder.IsRawMode() && !this.Parameters.ContainsKey("objectnamelist");
			if (!flag2)
			{
				// The next-page marker is the number of rows seen so far, set when exactly
				// PageSize rows have arrived, for example 100 after the 100th row.
				bool flag3 = this.rowCount == this.PageSize;
				if (flag3)
				{
					bool flag4 = this.pageProvider != null;
					if (flag4)
					{
						this.pageProvider.Pv(this.rowCount.ToString());
					}
				}
				string text = record.XD("Id");
				// An Id starting with http is replaced by IdParser's W() result. If parsing fails,
				// the Id is left unchanged.
				bool flag5 = !Compare.yO(text) && text.StartsWith("http");
				if (flag5)
				{
					try
					{
						record.aC("Id", new IdParser(text).W());
					}
					catch (Exception)
					{
					}
				}
				bool hasMirrors = this.hasMirrors;
				if (hasMirrors)
				{
					this.ApplyMirrors(record);
				}
				this.requestContext.gq();
			}
		}

		public override void Start()
		{
			this.pageProvider = (PageProvider)this.requestContext.Mg("pageprovider");
			bool flag = this.IsEnabled && this.pageProvider is PagedProvider;
			if (flag)
			{
				((PagedProvider)this.pageProvider).k(true);
			}
			bool isEnabled = this.IsEnabled;
			if (isEnabled)
			{
				// When enabled, y() runs first, then ApplyOperation with this object as the row
				// callback, so rows arrive in OnResult.
				this.y();
				this.ApplyOperation(this.TypeRegistry, this.connectionSettings, this, this.operationSettings);
			}
			else
			{
				// When disabled, the base Start is used only when Compare.yO holds for the SID and
				// Compare.st is false for UseJobs. In every other case a new JobResultsReader
				// takes over.
				bool flag2 = Compare.yO(this.searchId) && !Compare.st(this.connectionSettings.XD(AuthConfig.UseJobsKey), false);
				if (!flag2)
				{
					this.requestContext.MU(new JobResultsReader());
				}
				else
				{
					base.Start();
				}
			}
		}

		public override void FlushRows()
		{
			int i = 0;
			// i is incremented inside the test, so in the body it runs from 1 to PageSize, and
			// only the row at i == PageSize gets a rows@next marker. Example: PageSize 3 with 5
			// buffered rows flushes 3 rows and marks the third.
			while (i++ < this.PageSize && this.B.h.gi())
			{
				ResultRecord record = this.B.h.gM();
				bool flag = i == this.PageSize;
				if (flag)
				{
					record.aC("rows@next", Compare.d());
				}
				bool hasMirrors = this.hasMirrors;
				if (hasMirrors)
				{
					this.ApplyMirrors(record);
				}
				this.B.h.XY(this.requestContext);
			}
			ResultRecord output = this.requestContext.gT();
			bool flag3 = output.gl();
			if (flag3)
			{
				OperationHelper.SE((ParameterMap)output.gf(), BuildFieldMap(this.diagnostics, this.searchBuilder));
			}
		}

		/// <summary>
		/// Each column name maps to the result of Compare.sV over its other:internalname and its
		/// name. Each renamed field is then added keyed by its lowercased first name, so Host maps
		/// from host back to Host.
		/// </summary>
		public static KeyedMap<string, string> BuildFieldMap(FieldSource fieldSource, SplunkQueryTranslator translator)
		{
			KeyedMap<string, string> fieldMap = new KeyedMap<string, string>();
			Column[] array = fieldSource.c();
			foreach (Column column in array)
			{
				string text = Compare.sV(column.BY("other:internalname"), column.c());
				fieldMap.c(column.c(), text);
			}
			DictionaryCursor cursor = translator.GetRenames().x();
			while (cursor.KD())
			{
				string[] array2 = translator.GetRenames().c((string)cursor.gZ());
				fieldMap.c(array2[0].ToLower(), array2[0]);
			}
			return fieldMap;
		}

		protected internal override void ApplyPostProcessing()
		{
			// Post-processing is skipped unless there is a query statement that the translator
			// reports as supported.
			bool flag = this.QueryStatement != null && SplunkQueryTranslator.IsSupportedRequest(this.QueryStatement.H());
			if (flag)
			{
				base.ApplyPostProcessing();
			}
		}

		private void PrepareMirrors()
		{
			int num = this.searchBuilder.GetMirrorMap().s();
			// Mirrors are captured only once; later calls keep the first snapshot.
			bool flag = num > 0 && !this.hasMirrors;
			if (flag)
			{
				this.hasMirrors = true;
				this.mirrorNames = new string[num];
				this.mirrorValues = new string[num];
				KeyedMap<string, string> mirrorMap = this.searchBuilder.GetMirrorMap();
				DictionaryCursor cursor = mirrorMap.x();
				int num2 = 0;
				while (cursor.KD())
				{
					this.mirrorNames[num2] = (string)cursor.gZ();
					this.mirrorValues[num2] = mirrorMap.c(this.mirrorNames[num2]);
					num2++;
				}
			}
		}

		private void ApplyMirrors(ResultRecord record)
		{
			for (int i = this.mirrorNames.Length - 1; i >= 0; i--)
			{
				// Every row gets each mirrored name set to its fixed value.
				record.aC(this.mirrorNames[i], this.mirrorValues[i]);
			}
		}

		public override bool IsStreaming()
		{
			bool result = false;
			return result;
		}

		private string[] mirrorNames;

		private string[] mirrorValues;

		private PageProvider pageProvider;

		private string searchId;

		private int rowCount = 0;

		private KeyedMap<string, string> fieldMap = new KeyedMap<string, string>();

		private bool hasMirrors = false;
	}
}
