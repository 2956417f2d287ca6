/*
 * Builds a feed request for one table query and hands it to context.CR, with this object
 * registered as the callback. Stored-procedure entity sets take a separate path that runs an
 * EXECUTE statement and emits each row through cva. BuildFeed reads the query and entity-set
 * metadata from the context, configures FeedWriter, and fills cvb with entries such as url,
 * urltype, top, skip, select, filter, orderby, kind and expand. Each returned request goes through
 * SetCurrentRequest and ProcessPage, which share the private paging fields. Those methods compute
 * the next-page token, and BuildFeed passes that token to the page provider afterwards. Tokens
 * that start with "rabbithole=" chain several navigation URLs with '|', and "cdataoffset=" tokens
 * carry a client-side row offset.
 */
using System;

namespace App.Connector.Metadata {
	internal class FeedBuilder : FeedBase, IOperation, IFeedCallback {

		/// <summary>
		/// Left as null here; BuildFeed creates a new lQx only when no writer has been assigned
		/// before it runs.
		/// </summary>
		protected internal lQx FeedWriter = null;

		protected internal String SourceUrl = "";

		protected internal String UrlType = "";

		protected internal String TableHref = "";

		protected internal String EntitySetName = "";

		protected internal String ParentType = "";

		protected internal bool HasOrderBy = true;

		protected internal bool CanTop = true;

		protected internal bool CanSkip = true;

		protected internal bool UseFilter = true;

		/// <summary>
		/// Caps the top value only when it is positive, e.g. MaxTop 100 and a requested top of 500
		/// send top=100; 0 leaves top unchanged.
		/// </summary>
		protected internal int MaxTop = 0;

		/// <summary>
		/// When true, ProcessPage takes the next-page token from FeedBase.d instead of the
		/// meta:nextpage entry of the request.
		/// </summary>
		protected internal bool UseClientNextPage = false;

		protected internal bool ClientSidePaging = false;

		protected internal LookupMap<String, String> ReflectedValues = new LookupMap<string, string>();

		protected internal ResultList<String> DateTimeColumns = new ResultList<String>();

		protected internal String PushedNavigation = "";

		private AuthParameters currentRequest = null;

		protected internal bool SupportsFormulas = false;

		/// <summary>
		/// -1 means no client-side offset. Client-side paging sets it to 0 or to the offset read
		/// from rows@next, and nextOffset starts one above it.
		/// </summary>
		protected internal int SkipCount = -1;

		/// <summary>
		/// Only the first processed page may switch on keepPaging or copy odata:count into count.
		/// </summary>
		private bool isFirstPage = true;

		private bool usesPageProvider = false;

		private bool keepPaging = false;

		private String nextPageToken = "";

		private String currentPageToken = "";

		/// <summary>
		/// Holds the rest of a '|'-chained navigation token that still has to be followed after the
		/// current URL.
		/// </summary>
		private String pendingNavigationToken = "";

		private LookupMap<String, String> columnMap = new LookupMap<string, string>();

		private TableSource query = null;

		private int pageIndex;

		private int topCount;

		private int nextOffset;

		public String GetEmptyString() {
			string value = "";
			return value;
		}

		/// <summary>
		/// Calls r(context) first and BuildFeed second. BuildFeed relies on the fields cvb, cve and
		/// cvc, so keep this order.
		/// </summary>
		public void Execute(ConnectionContext context) {
			r(context);
			BuildFeed(context);
		}

		public void BuildFeed(ConnectionContext context) {
			// The query must be stored under "query" in the context. The cast fails if the stored
			// object is not a TableSource.
			query = (TableSource)context.oC("query");
			TableReference table = query.W();
			string tableName = table.g();
			EntitySetInfo entitySet = ConnectionValidator.X(context, tableName, true);
			ResultColumn[] columns = ConnectionValidator.p(context, table.Vf().h(), table.Vf().v(), tableName);
			// An entity set flagged executeAsSP skips all feed and paging setup and returns after
			// the procedure rows are emitted.
			if (StringHelper.Ym(entitySet.Va("other:executeAsSP"), false)) {
				ExecuteStoredProcedure(table, tableName, columns);
				return;
			}
			if (FeedWriter == null) {
				FeedWriter = new lQx();
			}
			// A FeedURL entry that passes the Ov check replaces cvc, and the url entry is the
			// fallback when cvc still fails that check.
			if (!StringHelper.Ov(cvb.oK("FeedURL"))) {
				cvc = cvb.oK("FeedURL");
			}
			if (StringHelper.Ov(cvc)) {
				cvc = cvb.oK("url");
			}
			SupportsFormulas = cve.xM("SupportsFormulas", SupportsFormulas);
			FeedWriter.PK(cve.xM("UseGMT", false));
			FeedWriter.m(cve.xM("convertdatetimetogmt", false) || cve.xM("ConvertToGMT", false));
			FeedWriter.h(r());
			FeedWriter.U(g());
			FeedWriter.c(base.p());
			FeedWriter.W(cvg);
			FeedWriter.Pi(SupportsFormulas);
			FeedWriter.PN(B);
			FeedWriter.PA(cve.xM("SupportsGetOnPKFilter", true));
			// A ClientSidePaging value already set to true is kept; otherwise the virtual
			// ShouldUseClientPaging decides.
			if (!ClientSidePaging) {
				ClientSidePaging = ShouldUseClientPaging();
			}
			bool isNavigation = false;
			string entitySetName = null;
			// The EntitySetName field overrides the metadata name. The chosen name is also kept in
			// entitySetName for building the search URL further down.
			if (StringHelper.Ov(EntitySetName)) {
				cvb.aI("entityset", entitySetName = entitySet.y());
			} else {
				cvb.aI("entityset", entitySetName = EntitySetName);
			}
			// Navigation kinds clear cvd, so the id-url lookup below is skipped for them.
			if (StringHelper.YU(entitySet.Va("other:TableKind"), "navigation_set") || StringHelper.YU(entitySet.Va("other:TableKind"), "navigation_single")) {
				isNavigation = true;
				cvd = false;
			}
			FeedWriter.Pl(entitySet.Va("other:TableKind"));
			FeedWriter.O(cve.CC("CollectionFilterMode"));
			FeedWriter.i(ConnectionValidator.E(context, table.Vf().h(), table.Vf().v(), tableName));
			FeedWriter.N("" + E());
			FeedWriter.A(lxz.s((ConnectionProperties)cve, cvc));
			FeedWriter.r(lxz.A(cve, cvc));
			cvb.aI("useidurl", "" + cvd);
			// Normalizes the kind of a non-navigation table. A value that fails the Ov check
			// becomes EntitySet; EntitySet, Collection, Singleton and Entity are kept; any other
			// value, e.g. "Function", becomes Singleton.
			string tableKind = "Collection";
			bool parentIsSingle = false;
			if (!isNavigation) {
				tableKind = entitySet.Va("other:TableKind");
				if (StringHelper.Ov(tableKind)) {
					tableKind = "EntitySet";
				}
				if (!"EntitySet".Equals(tableKind) && !"Collection".Equals(tableKind)) {
					if (!"Singleton".Equals(tableKind) && !"Entity".Equals(tableKind)) {
						tableKind = "Singleton";
					}
				}
				cvb.aI("parentType", tableKind);
			}
			bool directUrl = false;
			bool parentSearch = false;
			cvb.aI("urltype", "search");
			string idUrl = "";
			if (cvd) {
				idUrl = ConnectionValidator.mK(query.X().VD(), "id");
			}
			// An id taken from the query criteria addresses the request directly, so ordering,
			// top, skip and client paging are all turned off.
			if (!StringHelper.Ov(idUrl)) {
				cvb.aI("url", idUrl);
				cvb.aI("urltype", "id");
				directUrl = true;
				ClientSidePaging = false;
				HasOrderBy = false;
				CanTop = false;
				CanSkip = false;
			} else if (isNavigation) {
				FeedWriter.z(true);
				FeedWriter.PP(entitySet.Va("other:TableKind"));
				// navigation_set maps to Collection and navigation_single maps to Entity. These
				// values also decide parentType when the parent is single.
				tableKind = "navigation_set".Equals(entitySet.Va("other:TableKind")) ? "Collection" : "Entity";
				cvb.aI("navigationType", tableKind);
				parentIsSingle = StringHelper.Ym(entitySet.Va("other:ParentIsSingle"), false);
				if (!parentIsSingle) {
					cvb.aI("parentType", "EntitySet");
				} else {
					cvb.aI("parentType", tableKind.Equals("Collection") ? "EntitySet" : "Singleton");
				}
				// A successful parent search both marks the URL as direct and makes later steps
				// leave the url it stored in cvb unchanged.
				directUrl = parentSearch = TryBuildParentSearch(context, cvb, entitySet, columns, table);
				if (!parentSearch && !parentIsSingle) {
					string parentHref = entitySet.Va("other:TableHref");
					FeedWriter.PX(UrlHelper.p(parentHref, parentHref.LastIndexOf('/') + 1));
					AddParentIds(columns, cvb);
				}
			}
			bool singleResult = tableKind.Equals("Entity") || tableKind.Equals("Singleton");
			// Paging is allowed only if three things hold. A single-result table must be reached
			// by navigation or parent search. A navigation without parent search needs a parent
			// that is not single. A parent search must not target a single result. For example,
			// navigation_single with a parent search gives Entity, so the third clause fails and
			// paging is off.
			bool canPage = (parentSearch || isNavigation || !singleResult)
				&& (parentSearch || !isNavigation || !StringHelper.Ym(entitySet.Va("other:ParentIsSingle"), false))
				&& (!parentSearch || !singleResult);
			if (!canPage) {
				HasOrderBy = false;
				CanTop = false;
				CanSkip = false;
				ClientSidePaging = false;
			}
			FeedWriter.X(table);
			MapElements(cvb, columns, isNavigation);
			string searchUrl = FeedWriter.v(cvc, entitySetName, entitySet.Va("other:TableHref"));
			string countMode = FeedWriter.E();
			// CountOnly mode turns off select (base.V) and every paging option, and clears the
			// search URL.
			if (StringHelper.YU(countMode, "CountOnly")) {
				base.V = false;
				HasOrderBy = false;
				CanSkip = false;
				CanTop = false;
				ClientSidePaging = false;
				if (!StringHelper.Ov(searchUrl)) {
					searchUrl = "";
				}
			}
			Pc pageProvider = (Pc)context.oC("pageprovider");
			KK pager = pageProvider as KK;
			pageIndex = 0;
			// The query's top value counts only when CanTop is set, FeedWriter.i() is true, the
			// table is not a navigation and table.c() is not -1. Otherwise topCount is 0.
			topCount = CanTop && FeedWriter.i() && !isNavigation && table.c() > -1 ? table.c() : 0;
			int pageSize = -1;
			string apply = FeedWriter.h();
			// The prebuilt search URL is used only when there is no apply clause, filtering is
			// allowed, a search URL exists, SourceUrl is unset and urltype is still "search".
			bool useSearchUrl = StringHelper.Ov(apply) && UseFilter && !StringHelper.Ov(searchUrl) && StringHelper.Ov(SourceUrl) && "search".Equals(cvb.oK("urltype"));
			string rowsNext = context.RM("rows@next");
			if (ClientSidePaging && !useSearchUrl) {
				// Example: PageSize defaults to 1000, and a top of 50 shrinks the first page to
				// 50.
				pageSize = cve.xB("PageSize", 1000);
				SkipCount = 0;
				if (pager != null) {
					usesPageProvider = true;
					// On the first call with a KK pager, only the page size is registered and the
					// method returns without sending any request.
					if (StringHelper.Ov(rowsNext)) {
						if (topCount > 0 && topCount < pageSize) {
							pageSize = topCount;
						}
						pager.Q(false);
						pager.g(pageSize);
						pager.TZ("foo");
						return;
					}
					int[] sizes = new int[1];
					// Later calls read the skip and page size back from the rows@next token. When
					// the skip is positive and the top equals the page size, the method returns
					// without another request.
					SkipCount = KK.F(rowsNext, sizes);
					pageSize = sizes[0];
					if (SkipCount > 0 && topCount > 0 && topCount == pageSize) {
						return;
					}
				}
			}
			// Without a KK pager, rows@next is resumed here. A token that starts with neither
			// prefix and contains '|' has its leading field, the part before the '|', fed through
			// Hw into pageIndex; the rest stays as the token.
			if (!StringHelper.Ov(rowsNext) && pager == null) {
				string token = rowsNext;
				pageIndex = 0;
				if (topCount > 0) {
					base.f = true;
				}
				if (!token.StartsWith("rabbithole=") && !token.StartsWith("cdataoffset=") && token.IndexOf("|") > -1) {
					pageIndex = StringHelper.Hw(UrlHelper.h(token, 0, token.IndexOf("|")));
					token = UrlHelper.p(token, token.IndexOf("|") + 1);
				}
				if (token.IndexOf("cdataoffset=") > -1) {
					// 12 is the length of "cdataoffset=". Ya with default 0 turns the remainder
					// into SkipCount; any other token is sent as a direct URL.
					SkipCount = StringHelper.Ya(UrlHelper.p(token, 12), 0);
				} else {
					ApplyDirectUrl(token);
					directUrl = true;
				}
			}
			nextOffset = SkipCount + 1;
			ResultList<ResultColumn> keyColumns = new ResultList<ResultColumn>();
			// Builds parallel comma lists of key names and key types, e.g. keys Id and Code give
			// "Id,Code" and the types from FeedBase.y in the same order.
			if (!cvd) {
				BatchBodyWriter keyNames = new BatchBodyWriter();
				BatchBodyWriter keyTypes = new BatchBodyWriter();
				foreach (ResultColumn column in columns) {
					string columnName = FeedBase.m(column);
					// Key columns named "EvdeFen.Id" are left out of the key list.
					if (column.xA() && !columnName.Equals("EvdeFen.Id")) {
						if (keyNames.s() > 0) {
							keyNames.Gq(",");
							keyTypes.Gq(",");
						}
						keyNames.Gq(columnName);
						keyTypes.Gq(FeedBase.y(column.p()));
						keyColumns.Add(column);
					}
				}
				cvb.aI("useidurl", "false");
				cvb.aI("keynames", keyNames.ToString());
				cvb.aI("keytypes", keyTypes.ToString());
			}
			bool hasExpand = false;
			// ApplyDirectUrl sets the directurl entry, so a direct URL keeps its own query options
			// and none of these are added.
			if (StringHelper.Ov(cvb.oK("directurl"))) {
				string select = FeedWriter.g();
				if (topCount > 0 && CanTop) {
					cvb.aI("top", "" + (topCount > MaxTop && MaxTop > 0 ? MaxTop : topCount));
					base.f = true;
				}
				// Written after the top value above, so a client-side page size replaces the
				// query's top.
				if (pageSize > -1 && CanTop) {
					cvb.aI("top", "" + pageSize);
				}
				if (SkipCount > -1 && CanSkip) {
					cvb.aI("skip", "" + SkipCount);
				} else if (CanSkip) {
					cvb.aI("skip", table.t() <= -1 ? "" : table.t().ToString());
				}
				// An explicit select without '*' gets each key column appended, unless the select
				// text already contains its name. For a navigation, keys flagged by FeedBase.N are
				// skipped with a parent search; without one, unflagged keys are skipped.
				if (!StringHelper.Ov(select) && select.IndexOf('*') == -1) {
					xoI<ResultColumn> keys = keyColumns.h();
					try {
						while (keys.MoveNext()) {
							ResultColumn key = keys.Current;
							string keyName = FeedBase.m(key);
							bool skip = select.IndexOf(keyName) != -1
								|| (isNavigation && (parentSearch ? FeedBase.N(key) : !FeedBase.N(key)));
							if (!skip) {
								select = select + "," + keyName;
							}
						}
					} finally {
						// Disposes the enumerator the same way a foreach loop would, so it is
						// released even when the loop throws.
						IDisposable disposable = keys as IDisposable;
						if (disposable != null) {
							disposable.Dispose();
						}
					}
				}
				// An apply clause turns off select and filter and counts as an expand for the
				// column mapping below.
				if (!StringHelper.Ov(apply)) {
					base.V = false;
					UseFilter = false;
					hasExpand = true;
				}
				// The search URL becomes an id-type URL with its own filter, so the top and skip
				// entries are removed and client paging is stopped.
				if (useSearchUrl) {
					cvb.aI("urltype", "id");
					cvb.aI("url", searchUrl);
					UseFilter = false;
					if (ClientSidePaging) {
						cvb.oR("top");
						cvb.oR("skip");
						ClientSidePaging = false;
					}
				}
				cvb.aI("select", base.V ? select : "");
				cvb.aI("filter", UseFilter ? FeedWriter.p() : "");
				cvb.aI("apply", apply);
				// An apply clause keeps the ordering even when HasOrderBy is false.
				cvb.aI("orderby", HasOrderBy || !StringHelper.Ov(apply) ? FeedWriter.r() : "");
				if (countMode.Equals("CountOnly")) {
					ClientSidePaging = false;
				}
				cvb.aI("count", countMode);
			}
			// An explicit TableHref from the fields is used unless a direct URL was chosen.
			if (!directUrl && !StringHelper.Ov(TableHref)) {
				cvb.aI("tablehref", TableHref);
				cvb.aI("url", SourceUrl);
				cvb.aI("urltype", UrlType);
			} else {
				string href = entitySet.Va("other:TableHref");
				if (isNavigation) {
					if (StringHelper.Ov(cvb.oK("apply"))) {
						if (StringHelper.YU(entitySet.Va("other:TableKind"), "navigation_set")) {
							cvb.aI("kind", "EntitySet");
						} else {
							cvb.aI("kind", "Singleton");
						}
						if (!parentIsSingle) {
							if (!parentSearch) {
								hasExpand = !StringHelper.Ov(FeedWriter.L());
								cvb.aI("expand", FeedWriter.L());
								if (!directUrl || cvb.oK("url").Contains("$expand=")) {
									// The segment after the last '/' of the href is pushed as the
									// navigation. It is used when no direct URL exists, or when
									// the direct URL already contains $expand.
									PushedNavigation = UrlHelper.p(href, href.LastIndexOf('/') + 1);
									cvb.aI("pushonnavigation", PushedNavigation);
								}
							} else {
								cvb.aI("parentType", "navigation_set".Equals(entitySet.Va("other:TableKind")) ? "EntitySet" : "Singleton");
							}
							// The href is then cut back to the part before its last '/', the
							// parent's address.
							href = UrlHelper.h(href, 0, href.LastIndexOf('/'));
						}
					} else if (!StringHelper.Ov(href)) {
						PushedNavigation = UrlHelper.p(href, href.LastIndexOf('/') + 1);
						href = UrlHelper.h(href, 0, href.LastIndexOf("/"));
					}
				} else {
					cvb.aI("kind", entitySet.Va("other:TableKind"));
					hasExpand = !StringHelper.Ov(FeedWriter.L());
					cvb.aI("expand", FeedWriter.L());
				}
				// With no href from the metadata, the URL is cvc followed by the tableName passed
				// through StringHelper.OH.
				if (StringHelper.Ov(href)) {
					href = cvc + StringHelper.OH(tableName);
				}
				// A parent search already stored url and tablehref in TryBuildParentSearch, so
				// they are not overwritten here.
				if (!parentSearch) {
					if (cvb.oK("urltype").Equals("search")) {
						cvb.aI("url", href);
						cvb.aI("urltype", "entityhref");
						cvb.aI("tablename", tableName);
					}
					cvb.aI("tablehref", href);
				}
			}
			CollectDateColumns(entitySet);
			if (!StringHelper.Ov(ParentType)) {
				cvb.aI("parenttype", ParentType);
			}
			v(cvb);
			J(cvb, entitySet);
			CollectFlaggedValues(columns, "other:reflectvalue", table.VD(), ReflectedValues);
			columnMap = b(columns, isNavigation, hasExpand);
			// Written again because cvd may have changed since the first useidurl entry.
			cvb.aI("useidurl", "" + cvd);
			OnFeedStart();
			// Each request returned by CR arrives through SetCurrentRequest, which processes the
			// previous one. The last request is therefore processed here with isFinal true.
			context.CR(new SearchHandler(), cvb, this);
			ProcessPage(currentRequest, true);
			currentRequest = null;
			if (keepPaging) {
				// Relative tokens are resolved against cvc. A bare "cdataoffset" token becomes
				// size|cdataoffset=offset, e.g. page size 1000 and skip 2000 give
				// "1000|cdataoffset=3000".
				if (!StringHelper.Ov(nextPageToken) && !nextPageToken.StartsWith("http")) {
					if (nextPageToken.StartsWith("rabbithole=")) {
						nextPageToken = ResolveNavigationUrls(cvc, nextPageToken);
					} else if (nextPageToken.Equals("cdataoffset")) {
						nextPageToken = pageSize + "|cdataoffset=" + (SkipCount + pageSize);
					} else {
						nextPageToken = ResolveUrl(cvc, nextPageToken);
					}
				}
				// A KK pager first has any chained navigation URLs followed in this call, then
				// receives an offset token that uses nextOffset and increments it.
				if (pager != null) {
					if (!StringHelper.Ov(nextPageToken) && nextPageToken.StartsWith("rabbithole=")) {
						FollowNavigationPages();
					}
					pager.TZ("cdataoffset=" + (nextOffset++));
				} else {
					((egg)pageProvider).TZ(nextPageToken);
				}
			} else if (!StringHelper.Ov(currentPageToken) && usesPageProvider) {
				if (pager != null) {
					if (!StringHelper.Ov(nextPageToken) && nextPageToken.StartsWith("rabbithole=")) {
						FollowNavigationPages();
					}
					pager.TZ(currentPageToken);
				} else {
					((egg)pageProvider).TZ(currentPageToken);
				}
			}
		}

		public virtual void OnFeedStart() {
		}

		/// <summary>
		/// Defaults to the UseClientSidePaging setting, which is false when absent. Subclasses can
		/// override it.
		/// </summary>
		protected internal virtual bool ShouldUseClientPaging() {
			bool enabled = cve.xM("UseClientSidePaging", false);
			return enabled;
		}

		/// <summary>
		/// Each pass sends the current link as a direct URL and then clears it. The loop stops when
		/// no chained segment is pending or the URL contains $expand. Otherwise it runs another
		/// request, and when that request yields no next page it continues with the pending
		/// segment.
		/// </summary>
		private void FollowNavigationPages() {
			while (!StringHelper.Ov(nextPageToken)) {
				string url = ApplyDirectUrl(nextPageToken);
				nextPageToken = "";
				if (StringHelper.Ov(pendingNavigationToken) || url.Contains("$expand")) {
					break;
				}
				cva.CR(new SearchHandler(), cvb, this);
				if (StringHelper.Ov(nextPageToken)) {
					nextPageToken = pendingNavigationToken;
				}
			}
		}

		private string ApplyDirectUrl(string url) {
			// 11 is the length of "rabbithole=". With a '|' present, the text after the first '|'
			// is stored under a new prefix in pendingNavigationToken, and the URL keeps the text
			// before it.
			if (url.StartsWith("rabbithole=")) {
				if (url.IndexOf("|") > -1) {
					url = UrlHelper.p(url, 11);
					pendingNavigationToken = "rabbithole=" + UrlHelper.p(url, url.IndexOf('|') + 1);
					url = UrlHelper.h(url, 0, url.IndexOf('|'));
				} else {
					url = UrlHelper.p(url, 11);
					pendingNavigationToken = "";
				}
			}
			// A URL without $expand is not a navigation, so the navigation entries and
			// PushedNavigation are cleared.
			if (!url.Contains("$expand=")) {
				cvb.oR("pushonnavigation");
				cvb.oR("parentType");
				cvb.oR("navigationType");
				PushedNavigation = "";
			}
			cvb.aI("url", url);
			cvb.aI("directurl", url);
			cvb.aI("urltype", "direct");
			return url;
		}

		/// <summary>
		/// Only columns flagged reflectvalue that have an equality value in the query become
		/// procedure arguments, written as name='value' with single quotes doubled, e.g. O'Brien
		/// becomes 'O''Brien'. Each result row emits those argument values first, then every result
		/// column, then cva.Ga(). Any failure is wrapped in DataException, and result.HT runs in
		/// every case.
		/// </summary>
		private void ExecuteStoredProcedure(TableReference table, string procedureName, ResultColumn[] columns) {
			ResultList<string> names = new ResultList<string>();
			ResultList<string> values = new ResultList<string>();
			foreach (ResultColumn column in columns) {
				if (StringHelper.Ym(column.Va("other:reflectvalue"), false)) {
					string value = FindParameterValue(table.VD(), column.r());
					if (value != null) {
						names.Add(column.r());
						values.Add(value);
					}
				}
			}
			BatchBodyWriter arguments = new BatchBodyWriter();
			for (int i = 0; i < names.VR(); i++) {
				if (i > 0) {
					arguments.Gq(",");
				}
				arguments.Gq(names.uS(i)).Gq("='").Gq(values.uS(i).Replace("'", "''")).Gq("'");
			}
			TableSource procedureQuery = TableSource.v("EXECUTE " + procedureName + " " + arguments.ToString());
			IPlanResult result = null;
			try {
				result = cve.Ce().xC(new IY(cve, new SourceSpec(procedureQuery, 1)), new ParameterList(), 0);
				while (result.HS()) {
					for (int i = 0; i < names.VR(); i++) {
						cva.TP(names.uS(i), values.uS(i));
					}
					foreach (ResultColumn column in result.Ha()) {
						object value = result.CG(column.A());
						cva.TP(column.r(), value == null ? null : value.ToString());
					}
					cva.Ga();
				}
			} catch (Exception ex) {
				throw new DataException(ex);
			} finally {
				if (result != null) {
					result.HT();
				}
			}
		}

		/// <summary>
		/// Indexed elementmap entries continue after the count already present in parameters.
		/// Navigation key columns with both internalcolumnname and parententityset add a path and
		/// name pair. Outside navigation, collection columns form a comma list that prefers the
		/// internal name. Names containing '[' or ']' also add renamepath and a lowercase rename
		/// entry.
		/// </summary>
		private static void MapElements(AuthParameters parameters, ResultColumn[] columns, bool isNavigation) {
			BatchBodyWriter collections = new BatchBodyWriter();
			int index = parameters.oj("elementmap:path");
			foreach (ResultColumn column in columns) 
			{
				if (isNavigation && column.xA()) {
					String path = column.r();
					if (!StringHelper.Ov(column.Va("other:internalcolumnname")) && !StringHelper.Ov(column.Va("other:parententityset"))) {
						if (!StringHelper.Ov(column.Va("other:internalcolumnname"))) {
							path = column.Va("other:internalcolumnname");
						}
						parameters.CY("elementmap:path", path, index);
						parameters.CY("elementmap:name", column.r(), index);
						index++;
					}
				} else {
					if (StringHelper.Ym(column.Va("other:iscollection"), false)) {
						String path = column.r();
						if (!StringHelper.Ov(column.Va("other:internalcolumnname"))) {
							path = column.Va("other:internalcolumnname");
						}
						collections.Gq(((collections.s() > 0) ? "," : "") + path);
					}
				}
				if ((column.r().IndexOf('[') > -1) || (column.r().IndexOf(']') > -1)) {
					parameters.aY("renamepath", column.r());
					parameters.aY("rename", column.r().ToLower());
				}
			}
			parameters.aI("collections", collections.ToString());
		}

		/// <summary>
		/// Succeeds only when FeedBase.m reports no parent keys and r builds a URL. cvd is cleared
		/// while r runs and is restored only on success, before the URL, tablehref, entity set name
		/// and urltype "search" are stored.
		/// </summary>
		private bool TryBuildParentSearch(ConnectionContext context, AuthParameters parameters, EntitySetInfo entitySet, ResultColumn[] columns, TableReference table) {
            string href = 	entitySet.Va("other:TableHref");
			String entitySetName = UrlHelper.p(href, href.LastIndexOf('/') + 1);
			bool hasParentKeys = FeedBase.m(columns, (ConnectionProperties)cve, table, StringHelper.Ym(entitySet.Va("other:ParentIsSingle"), false));
			if (!hasParentKeys) {
				bool useIdUrl = cvd;
				cvd = false;
				String url = r(table.VD(), entitySet, E());
				if (!StringHelper.Ov(url)) {
					CollectKeyValues(columns, ReflectedValues, table.VD());
					cvd = useIdUrl;
					cvb.aI("url", url);
					cvb.aI("tablehref", url);
					cvb.aI("entityset", entitySetName);
					cvb.aI("urltype", "search");
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Maps each column flagged by FeedBase.N to a parentid:&lt;internal column name&gt; entry
		/// whose value is the column's name.
		/// </summary>
		private static void AddParentIds(ResultColumn[] columns, AuthParameters parameters) {
            foreach (ResultColumn column in columns) {
				if (FeedBase.N(column)) {
					parameters.aI("parentid:" + column.Va("other:internalcolumnname"), column.r());
				}
			}
		}

		private static void CollectKeyValues(ResultColumn[] columns, LookupMap<string, string> values, enj criteria) {
			foreach (ResultColumn column in columns) {
				// Only key columns flagged by FeedBase.N that have a value in the criteria are
				// recorded, keyed by column name.
				if (column.xA() && FeedBase.N(column)) {
					String value = ConnectionValidator.mK(criteria, column.r());
					if (!StringHelper.Ov(value)) {
						values.g(column.r(), value);
					}
				}
			}
		}

		private static void CollectFlaggedValues(ResultColumn[] columns, string flag, enj criteria, LookupMap<string, string> values) {
			foreach (ResultColumn column in columns) {
				// Requires the flag to be set and to be true under Ym. Null criteria add nothing.
				if (!StringHelper.Ov(column.Va(flag)) && StringHelper.Ym(column.Va(flag), false)) {
					if (criteria != null) {
						String value = ConnectionValidator.mK(criteria, column.r());
						if (!StringHelper.Ov(value)) {
							values.g(column.r(), value);
						}
					}
				}
			}
		}

		protected internal virtual void CollectDateColumns(EntitySetInfo entitySet) {
			// Runs only when cvg passes the Ov check. Columns with type code 6 and internal type
			// Edm.DateTime are stored in lowercase.
			if (!StringHelper.Ov(cvg)) {
				ColumnSet columnSet = ConnectionValidator.E(cva, entitySet.A(), entitySet.s(), entitySet.y());
                
				for (int i = 0; i < columnSet.b(); i++) {
					ResultColumn column = columnSet.c(i);
					if (column.p() == 6 && "Edm.DateTime".Equals(column.Va("other:internaldatatype"))) {
						DateTimeColumns.Add(column.r().ToLower());
					}
				}
			}
		}

		/// <summary>
		/// Processes the previously stored request as not final before storing the new one. The
		/// first call passes null, which ProcessPage ignores.
		/// </summary>
		public virtual void SetCurrentRequest(AuthParameters value) {
			ProcessPage(currentRequest, false);
			currentRequest = value;
		}

		private void ProcessPage(AuthParameters request, bool isFinal) {
			if (request != null) {
				// On the first page that has data, a missing count value is copied from
				// odata:count before mw applies the query's settings.
				if (isFirstPage && query != null && request.GR()) {
					ResultRow row = (ResultRow)request.Go();
					if (row.ContainsKey("odata:count") && !row.ContainsKey("count")) {
						row.A("count", row.A("odata:count"));
					}
					
					ConnectionValidator.mw(request, query.X().VP());
				}
				pageIndex++;
				currentPageToken = nextPageToken;
				// On the first page, a meta:keeppaging value turns on continuation mode, and its
				// value becomes the next token without any resolving here.
				if (isFirstPage && !StringHelper.Ov(request.oK("meta:keeppaging"))) {
					// Continuation
					keepPaging = true;
					nextPageToken = request.oK("meta:keeppaging");
				} else {
					// A new token is looked for only when no token exists yet or a chained segment
					// is pending. Example: nextpage "X" with pending "rabbithole=B" gives
					// "rabbithole=X|B".
					if ((StringHelper.Ov(nextPageToken) || !StringHelper.Ov(pendingNavigationToken)) && request.GR()) {
						BatchRequest batch = (BatchRequest)request.GG();
						if (UseClientNextPage) {
							nextPageToken = FeedBase.d(request, cvb);
						} else if (request.Go().ContainsKey("meta:nextpage")) {
							string nextPage = request.oK("meta:nextpage");
							if (!StringHelper.Ov(pendingNavigationToken) && !StringHelper.Ov(nextPage)) {
								nextPageToken = "rabbithole=" + (nextPage.StartsWith("rabbithole=") ? UrlHelper.p(nextPage, 11) : nextPage) + "|" + UrlHelper.p(pendingNavigationToken, 11);
							} else if (!StringHelper.Ov(nextPage)) {
								nextPageToken = nextPage;
							} else if (!StringHelper.Ov(pendingNavigationToken)) {
								nextPageToken = pendingNavigationToken;
							}
						} else if (!StringHelper.Ov(pendingNavigationToken)) {
							nextPageToken = pendingNavigationToken;
						}
						
						if (!StringHelper.Ov(nextPageToken) && !nextPageToken.StartsWith("http")) {
							if (nextPageToken.StartsWith("rabbithole=")) {
								nextPageToken = ResolveNavigationUrls(cvc, nextPageToken);
							} else {
								nextPageToken = ResolveUrl(cvc, nextPageToken);
							}
						}
						currentPageToken = nextPageToken;
					}
					// Client paging replaces the page token with the next offset, e.g. nextOffset
					// 1 gives "cdataoffset=1" and moves it to 2.
					if (ClientSidePaging) {
						currentPageToken = ("cdataoffset=" + (this.nextOffset++).ToString());
					}
					this.g(request, isFinal, this.columnMap, PushedNavigation, currentPageToken, this.pageIndex, !this.usesPageProvider, this.topCount, this.ReflectedValues, this.DateTimeColumns);
					this.isFirstPage = false;
				}
			}
		}

		private string ResolveNavigationUrls(string baseUrl, string token) {
			// The prefix is cut from the first part and each part is resolved. The parts are
			// rejoined with the prefix in front and '|' between them. When no '|' results, the
			// 11-character prefix is removed again, so a single URL comes back bare.
			string[] parts = StringHelper.vQ(token, true, '|');
			parts[0] = parts[0].Substring(11);
			BatchBodyWriter builder = new BatchBodyWriter();
			foreach (String part in parts) {
				builder.Gq(((builder.s() > 0) ? "|" : "rabbithole=")).Gq(ResolveUrl(baseUrl, part));
			}
			if (builder.m("|") == -1) {
				builder.X(0, 11, "");
			}
			string result = builder.ToString();
			return result;
		}

		private static string ResolveUrl(string baseUrl, string url) {
			String result;
			if (url.ToLower().StartsWith("http") || baseUrl == null) {
				result = url;
			} else {
				if (url.IndexOf('/') == 0) {
					url = UrlHelper.p(url, 1);
				}
				String lastSegment = UrlHelper.p(baseUrl, baseUrl.LastIndexOf("/") + 1);
				if (url.StartsWith(lastSegment)) {
					baseUrl = UrlHelper.h(baseUrl, 0, baseUrl.LastIndexOf('/') + 1);
				}
				String combined = (baseUrl.EndsWith("/") ? baseUrl : baseUrl + "/") + url;
				string path = null;
				if (baseUrl.StartsWith("https")) {
					path = UrlHelper.p(baseUrl, 8);
				} else {
					path = UrlHelper.p(baseUrl, 7);
				}
				if (path.IndexOf('/') > -1 && path.IndexOf('/') < (path.Length - 1)) {
					path = UrlHelper.p(path, path.IndexOf('/') + 1);
					if (url.StartsWith(path)) {
						combined = (baseUrl.EndsWith("/") ? baseUrl : baseUrl + "/") + UrlHelper.p(url, path.Length);
					}
				}
				result = combined;
			}
			return result;
		}

		/// <summary>
		/// Searches the filter tree for a value matched to columnName. Under And, the left side is
		/// tried before the right. Or throws. A comparison that names the column on either side
		/// must use Equal, or it throws. The value is taken from whichever side is a euu. Null
		/// input or no match returns null.
		/// </summary>
		private static string FindParameterValue(enF expression, string columnName) {
            string value = null;
            if (expression == null) {
                return null;
            }

            if (expression is enT) {
                enT logical = (enT)expression;
                if (logical.b() == ebP.And) {
                    value = FindParameterValue(logical.g(), columnName);
                    if (value == null) {
                        value = FindParameterValue(logical.Q(), columnName);
                    }
                } else if (logical.b() == ebP.Or) {
                    throw OAuthErrorHelper.s("", "The 'OR' logical operator is not allowed in queries from stored procedures listed as views.", new object[0]);
                }
            } else if (expression is enK) {
                enK comparison = (enK)expression;
                bool matches = ((comparison.g() is ebH && StringHelper.YU(((ebH)comparison.g()).s(), columnName)) || ((comparison.Q() is ebH && StringHelper.YU(((ebH)comparison.Q()).s(), columnName))));
                if (matches) {
                    eVl op = comparison.W();
                    if (op != eVl.Equal) {
                        throw OAuthErrorHelper.s("", "The '{0}' operator is not supported. Only the '=' operator is supported for the view columns which are inputs of a stored procedure.", new object[] { enK.b(op) });
                    }
                    if (comparison.Q() is euu) {
                        value = comparison.Q().Kx().b(null);
                    } else if (comparison.g() is euu) {
                        value = comparison.g().Kx().b(null);
                    }
                }
            }
            return value;
        }

	}

}
