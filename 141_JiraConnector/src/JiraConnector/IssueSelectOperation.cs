/*
 * Runs paged select queries against the REST API for issues and related tables, queueing follow-up
 * page tokens as rows arrive. ExecuteQuery calls ApplyQueryOptions to read table flags and
 * configure the JqlSearchBuilder. PrepareRequest builds the URL and repeat paths, ProcessRow picks
 * one paging scheme per row, and ProcessRecord filters, fills and emits records. Tokens and parent
 * IssueRecord objects live in the shared stateStore, which lets a token of the form
 * offset:IssueId:id page through one issue's nested list.
 */
namespace JiraConnector
{
	internal class IssueSelectOperation : QueryOperationBase
	{
		public override void ExecuteQuery()
		{
			stateStore = StateHelper.BL(o);
			ApplyQueryOptions();
			// A special token already in the shared consumedTokens set is skipped, so each issue
			// sub-page runs once even if it is queued twice.
			if (isSpecialToken && this.consumedTokens != null && this.consumedTokens.ContainsKey(this.currentToken)) { return; }
			this.o.IP("OpSettings", this.c);
			o.OF((ExecutableOperation)this.a, dhg, (IBatchItem)this, null);
			// The token is marked only after the request has run, and TryAdd makes a second
			// marking harmless.
			if (!ConnectionStringParser.Kp(this.currentToken))
			{
				if (isSpecialToken && this.consumedTokens != null)
				{
					this.consumedTokens.TryAdd(this.currentToken, 1);
				}

				stateStore.bh(this.currentToken);
			}
		}
		protected internal override void ApplyQueryOptions()
		{
			repeatElement = dhg.gk("RepeatElement");
			this.isWorklogs = ConnectionStringParser.tQ(this.v, "Worklogs");
			this.isSearch = ConnectionStringParser.tn(dhg.gk("IsSearch"), false) || ConnectionStringParser.tn(SourceRow.rv("other:IsIssues"), false);
			this.isWorklogDeleted = ConnectionStringParser.tQ(this.v, "WorklogDeleted");
			this.isFiltersUsers = ConnectionStringParser.tQ(this.v, "FiltersUsers");
			this.useJqlSearchEndpoint = isSearch && ConnectionStringParser.tn(dhg.gk("UseJqlSearchEndpoint"), false);
			// pushDown is false only when KeyColumnOperators equals Server-Side; it feeds
			// SetStrictMode below.
			bool pushDown = !ConnectionStringParser.tQ(dhg.gk("KeyColumnOperators"), "Server-Side");

			if (this.isWorklogDeleted)
			{
				JiraRequestBase.f(dhg, "rows@next", "/json/nextPage");
			}

			if (useJqlSearchEndpoint)
			{
				JiraRequestBase.f(dhg, "nextpagetoken", "/json/nextPageToken");
			}

			if (ConnectionStringParser.tQ(this.v, "ProjectsIssueTypes"))
			{
				dhg.Iz("GetAllRepeatElementTags", "false");
			}

			if (!ConnectionStringParser.Kp(dih))
			{
				parentIssue = (IssueRecord)StateHelper.Pm(stateStore, dih);
				currentToken = dih;
				string[] array = ConnectionStringParser.Vn(dih, ":");
				// A token such as "50:IssueId:10001" splits into three parts: 50 becomes dih, and
				// the query is narrowed to that issue with single quotes doubled.
				if (array.Length == 3 && ConnectionStringParser.tQ(array[1], "IssueId"))
				{
					isSpecialToken = true;
					isSearch = false;
					dih = array[0];
					useJqlSearchEndpoint = false;
					this.e.R(SqlParser.rI("SELECT * FROM " + this.v + " WHERE IssueId='" + array[2].Replace("'", "''") + "'").m());
					// The consumed set is created once and stored in stateStore, so later
					// operations sharing that store see the same set.
					this.consumedTokens = (System.Collections.Concurrent.ConcurrentDictionary<string, byte>)StateHelper.Pm(this.stateStore, "CONSUMED_SPECIAL_TOKENS");
					if (this.consumedTokens == null)
					{
						this.consumedTokens = new System.Collections.Concurrent.ConcurrentDictionary<string, byte>();
						StateHelper.DD(this.stateStore, "CONSUMED_SPECIAL_TOKENS", this.consumedTokens);
					}
				}
				else if (useJqlSearchEndpoint)
				{
					((JqlSearchBuilder)(object)this.e).SetNextPageToken(dih);
				}
			}

			((JqlSearchBuilder)(object)e).SetFetchAllPages(ConnectionStringParser.tn(I.MM("IncludeCustomFields"), false));
			((JqlSearchBuilder)(object)e).SetFieldsApplied(isSearch);
			((JqlSearchBuilder)(object)e).SetFieldsDisabled(ConnectionStringParser.tn(SourceRow.rv("other:IsIssues"), false));
			((JqlSearchBuilder)(object)e).SetUseNewSearchEndpoint(useJqlSearchEndpoint);
			((JqlSearchBuilder)(object)e).SetUseRawFields(ConnectionStringParser.tn(SourceRow.rv("other:useJql"), false));
			((JqlSearchBuilder)(object)e).SetStrictMode(pushDown);
			if (!ConnectionStringParser.Kp(dhg.gk("JiraTableCode")))
			{
				e.o(dhg.gk("JiraTableCode"));
			}
			((JqlSearchBuilder)(object)e).SetMaxResultsText((string)StateHelper.Pm(StateHelper.BL(this.o), "PAGE_SIZE"));

			if (isFiltersUsers)
			{
				int num = ConnectionStringParser.tV(this.dih, 0);
				// A PageSize of 100, below 1 or above 1000 becomes 1000. Example: dih "0" and J
				// 1000 give expand sharedUsers[0:999].
				J = I.EO("PageSize", 1000);
				if (J == 100 || J < 1 || J > 1000)
				{
					J = 1000;
				}
				int num2 = num + J - 1;
				string value = ConnectionStringParser.VZ("sharedUsers[{0}:{1}]", new string[]
				{
					"" + num,
					"" + num2
				});
				((JqlSearchBuilder)(object)e).AddParameter(new QueryParameter("expand", value));
				JiraRequestBase.f(dhg, "size", "/json/sharedUsers/size");
			}
			else if (useJqlSearchEndpoint)
			{
				// J outside 1 to 5000, such as 0, becomes 5000.
				J = J < 1 || J > 5000 ? 5000 : J;
			}

			base.ApplyQueryOptions();
		}
		public override void PrepareRequest()
		{
			Q = X + e.p();
			// When dih holds a rows@next link queued by AddNextPageLink, that link replaces the
			// built URL.
			if (this.isWorklogDeleted && !ConnectionStringParser.Kp(this.dih))
			{
				Q = dih;
			}
			isSearch = ((JqlSearchBuilder)(object)e).IsFieldsApplied();
			singleEntityRequired = ((JqlSearchBuilder)(object)e).IsSingleEntityRequired();
			dhh = ResolveRepeatXPath(singleEntityRequired, this.isSearch, ((JqlSearchBuilder)(object)this.e).ResultPath);
			// Deleted worklogs and workflows always read /json/values; the other four tables do so
			// only for single-entity requests.
			if (ConnectionStringParser.tQ(this.v, "worklogdeleted") || ConnectionStringParser.tQ(this.v, "workflows") || ((ConnectionStringParser.tQ(this.v, "issueresolutions") || ConnectionStringParser.tQ(this.v, "issuepriorities") || ConnectionStringParser.tQ(this.v, "customfieldcontext") || ConnectionStringParser.tQ(this.v, "workflowschemes")) && singleEntityRequired))
			{
				this.dhh = "/json/values";
			}
			// Multi-page requests switch to POST with the builder's placeholder body.
			if (((JqlSearchBuilder)(object)this.e).NeedsMultiplePages())
			{
				this.k = "post";
				dhg.Iz("postdata", ((JqlSearchBuilder)(object)this.e).GetPlaceholder());
			}
			this.c.p("/json/issues/changelog/histories/items");
			this.c.p("/json/values/items");
			ApplyPagingFields((isSearch) ? dhg.gk("subrepeatelement") : dhh);
			if (ConnectionStringParser.tQ(this.v, "issues"))
			{
				// Only the issues table applies field mapping, built from GetUnknownCustomFields.
				this.fieldMapProcessor = new FieldMapProcessor(base.GetUnknownCustomFields());
			}
			dhg.Iz("useStrictFiltering", ConnectionStringParser.Kq(((JqlSearchBuilder)(object)e).HasListFilter()));
		}
		public override void ProcessRow(ResultRow d)
		{
			// At most one paging scheme runs per row, chosen in this order; issue sub-pages for
			// search rows are queued separately after it.
			if (isWorklogDeleted)
			{
				AddNextPageLink(d);
			}
			else if (this.isFiltersUsers)
			{
				AddSharedUsersPage(d);
			}
			else if (this.p == 1)
			{
				AddPages(d);
			}
			else if (useJqlSearchEndpoint)
			{
				AddNextPageToken(d);
			}

			if (this.isSearch)
			{
				AddIssueSubPage(d);
			}
		}
		public override void ProcessRecord(ResultRow d)
		{
			if (fieldMapProcessor != null)
			{
				fieldMapProcessor.ApplyChanges(d);
			}

			if (!ShouldSkip(d))
			{
				// Child rows lacking IssueCreatedDate take the parent issue's fields saved with
				// the special token.
				if (parentIssue != null && ConnectionStringParser.Kp(d.gk("IssueCreatedDate")))
				{
					CopyParentIssue(d);
				}

				this.o.TM().gr(true);
				this.o.TM().gy(d.Tv());
				this.o.TM().gq(d.TF());
				SetItemUrl(I, SourceRow, d);
				this.o.Tb();
			}
		}
		private static void SetItemUrl(ConnectionHandle d, SettingsSource h, ResultRow i)
		{
			// Returns unchanged when any argument is null; ItemURL is set only for Comments,
			// Issues, Projects and Worklogs, and only if Kp does not hold for the built URL.
			if (d == null || h == null || i == null)
			{
				return;
			}

			string text = h.G();
			bool flag = ConnectionStringParser.tQ(text, "Comments");
			bool flag2 = ConnectionStringParser.tQ(text, "Issues");
			bool flag3 = ConnectionStringParser.tQ(text, "Projects");
			bool flag4 = ConnectionStringParser.tQ(text, "Worklogs");
			string text2 = null;
			if (flag)
			{
				string key = i.gk("IssueKey");
				string text3 = i.gk("Id");
				text2 = UrlBuilder.BuildIssueUrl(d, key, text3);
			}
			else if (flag2)
			{
				string key2 = i.gk("Key");
				text2 = UrlBuilder.BuildBrowseUrl(d, key2);
			}
			else if (flag3)
			{
				string text4 = i.gk("ProjectTypeKey");
				string key3 = i.gk("Key");
				text2 = UrlBuilder.BuildProjectBoardUrl(d, text4, key3);
			}
			else if (flag4)
			{
				// Worklog rows carry the key in the lower-case issuekey column.
				string key4 = i.gk("issuekey");
				string text5 = i.gk("Id");
				text2 = UrlBuilder.BuildWorklogUrl(d, key4, text5);
			}
			if (!ConnectionStringParser.Kp(text2))
			{
				i.Iz("ItemURL", text2);
			}
		}
		private void AddSharedUsersPage(ResultRow d)
		{
			if (this.p == 1)
			{
				int num = ConnectionStringParser.tV(dih, 0);
				// Runs only when p is 1; with dih "0" and J 1000, a size of 2500 queues the single
				// token "1000".
				if (ConnectionStringParser.tV(d.gk("size"), 0) > num + J)
				{
					dii.ON(ConnectionStringParser.KW(num + J));
				}
			}
		}

		private void AddNextPageLink(ResultRow d)
		{
			if (!ConnectionStringParser.Kp(d.gk("rows@next")))
			{
				dii.ON(d.gk("rows@next"));
			}
		}
		private void AddPages(ResultRow d)
		{
			// J follows the server's __maxresults, and a non-zero value is saved as PAGE_SIZE,
			// which ApplyQueryOptions passes to SetMaxResultsText.
			J = ConnectionStringParser.tV(d.gk("__maxresults"), J);
			if (!ConnectionStringParser.tQ(d.gk("__maxresults"), "0"))
			{
				StateHelper.DD(stateStore, "PAGE_SIZE", d.gk("__maxresults"));
			}
			// Offsets are queued at most once: a special token's parent records isLastPage,
			// otherwise FirstLayerPaginationConsumed is set in stateStore.
			if (!(isSpecialToken ? this.parentIssue.isLastPage : ConnectionStringParser.tn((string)StateHelper.Pm(stateStore, "FirstLayerPaginationConsumed"), false)))
			{
				int num = ConnectionStringParser.tV(d.gk("__total"), J);
				bool flag = ConnectionStringParser.tn(d.Ih("__isLast", 0), true);
				bool flag2 = d.gk("__startat") != null && d.gk("__maxresults") != null && d.gk("__total") != null;
				int num2 = ConnectionStringParser.tW(this.K, -1);
				// Example: if K parses to 0, J is 50 and __total is 120, the loop queues "50" and
				// "100"; for a special token each becomes "50:IssueId:10001"-style and is stored
				// with the parent record.
				if (flag2 && num2 + this.J < num)
				{
					while (num2 + J < num)
					{
						num2 += J;
						string text = ConnectionStringParser.KW(num2);
						if (isSpecialToken)
						{
							text = text + ":IssueId:" + parentIssue.issueId;
							this.parentIssue.isLastPage = true;
							StateHelper.DD(stateStore, text, this.parentIssue);
						}
						dii.ON(text);
					}

					StateHelper.DD(this.stateStore, "FirstLayerPaginationConsumed", "true");
				}
				else if (!flag || (!flag2 && ConnectionStringParser.tp(new string[] { "Users", "GroupsUsers" }, this.v) && !singleEntityRequired))
				{
					dii.ON(ConnectionStringParser.KW(num2 + J));
				}
			}
		}

		private void AddIssueSubPage(ResultRow d)
		{
			string text = d.gk("IssueId");
			int num = ConnectionStringParser.tV(d.gk("tableTotal"), 0);
			int num2 = ConnectionStringParser.tV(d.gk("tableMax"), 0);
			// A row whose nested list is truncated (tableTotal above tableMax) gets one sub-page
			// token starting at 0 for each new IssueId, with an IssueRecord for its parent fields;
			// consecutive rows of the same issue do not repeat it.
			if (num > num2 && !ConnectionStringParser.tQ(text, this.lastIssueId))
			{
				ResetPageSize();
				string text2 = "0:IssueId:" + text;
				StateHelper.DD(stateStore, text2, new IssueRecord(d));
				dii.ON(text2);
			}
			this.lastIssueId = text;
		}

		private void AddNextPageToken(ResultRow d)
		{
			if (!ConnectionStringParser.Kp(d.gk("nextpagetoken")))
			{
				dii.ON(d.gk("nextpagetoken"));
			}
		}
		private bool ShouldSkip(ResultRow d)
		{
			// Skips rows lacking the repeat element value, truncated rows whose items come from
			// the sub-page, and worklog rows repeating the previous Id.
			bool flag = false;
			if (repeatElement != null)
			{
				flag = (d.gk(repeatElement) == null);
			}

			int num = ConnectionStringParser.tV(d.gk("tableTotal"), 0);
			int num2 = ConnectionStringParser.tV(d.gk("tableMax"), 0);
			flag |= (num > num2);
			string text = d.gk("Id");
			// A change of worklog Id resets J and PAGE_SIZE from PageSize, default 100.
			if (isWorklogs && !ConnectionStringParser.tQ(this.lastId, text))
			{
				ResetPageSize();
			}
			flag |= (isWorklogs && ConnectionStringParser.tQ(this.lastId, text));
			this.lastId = text;
			return flag;
		}
		private void ResetPageSize()
		{
			this.J = this.I.EO("PageSize", 100);
			StateHelper.DD(this.stateStore, "PAGE_SIZE", ConnectionStringParser.KW(this.J));
		}
		private void CopyParentIssue(ResultRow d)
		{
			d.Iz("IssueId", this.parentIssue.issueId);
			d.Iz("IssueKey", this.parentIssue.issueKey);
			d.Iz("IssueCreatedDate", this.parentIssue.createdDate);
			d.Iz("IssueUpdatedDate", this.parentIssue.updatedDate);
			d.Iz("ProjectId", this.parentIssue.projectId);
			d.Iz("ProjectKey", this.parentIssue.projectKey);
			d.Iz("ProjectName", this.parentIssue.projectName);
		}
		private string lastIssueId = "";

		private string lastId = "";

		private string repeatElement;

		private bool isSearch;

		private bool isWorklogs;

		private bool isWorklogDeleted;

		private bool isFiltersUsers;

		private bool useJqlSearchEndpoint;
		private bool isSpecialToken = false;

		private bool singleEntityRequired;

		private string currentToken;

		private StateStore stateStore;

		private System.Collections.Concurrent.ConcurrentDictionary<string, byte> consumedTokens;

		private FieldMapProcessor fieldMapProcessor = null;

		private IssueRecord parentIssue;

		private sealed class UrlBuilder
		{
			public static string BuildIssueUrl(ConnectionInfo d, string h, string i)
			{
				// Comment links open the issue with the comment focused through focusedCommentId.
				return GetBaseUrl(d) + "/browse/" + h + "?focusedCommentId=" + i;
			}

			public static string BuildBrowseUrl(ConnectionInfo d, string h)
			{
				return GetBaseUrl(d) + "/browse/" + h;
			}

			public static string BuildProjectBoardUrl(ConnectionInfo d, string h, string i)
			{
				bool flag = JiraAuthenticator.TryGetIsCloud(d);
				// Cloud links get /jira and a path chosen by project type; software with key ABC
				// gives base/jira/software/c/projects/ABC/issues. Non-cloud always uses
				// /projects/key/issues, and an unknown cloud type is logged and yields an empty
				// string.
				string value = flag ? GetBaseUrl(d) + "/jira" : GetBaseUrl(d);
				bool flag2 = ConnectionStringParser.tQ(h, "software");
				bool flag3 = ConnectionStringParser.tQ(h, "business");
				bool flag4 = ConnectionStringParser.tQ(h, "service_desk");
				bool flag5 = ConnectionStringParser.tQ(h, "product_discovery");
				if (!flag)
				{
					return value + "/projects/" + i + "/issues";
				}
				if (flag2)
				{
					return value + "/software/c/projects/" + i + "/issues";
				}
				if (flag3)
				{
					return value + "/core/projects/" + i + "/board";
				}
				if (flag4)
				{
					return value + "/servicedesk/projects/" + i + "/issues";
				}
				if (flag5)
				{
					return value + "/polaris/projects/" + i + "/ideas";
				}
				if (d.ME() != null)
				{
					d.ME().s(3, LogLevel.u, "Unknown project type " + h, new object[0]);
				}
				return "";
			}

			public static string BuildWorklogUrl(ConnectionInfo d, string h, string i)
			{
				string text = "{0}/browse/{1}?focusedWorklogId={2}";
				string text2 = text;
				bool encode = false;
				object[] array = new object[3];
				array[0] = GetBaseUrl(d);
				array[1] = h;
				array[2] = i;
				return ConnectionStringParser.Uz(text2, encode, array);
			}

			private static string GetBaseUrl(ConnectionInfo d)
			{
				string text = d.MM("url");
				string text2 = ConnectionStringParser.tr(text, true);
				// A trailing slash is cut so that appended paths such as /browse/ do not double
				// it.
				if (ConnectionStringParser.Um(text2, "/", false))
				{
					return StringSlicer.Y(text2, 0, text2.Length - 1);
				}
				return text2;
			}
		}
	}
}
