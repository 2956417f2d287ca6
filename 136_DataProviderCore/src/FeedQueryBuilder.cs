/*
 * Turns the query stored under "query" in the context into the settings of a paged feed request,
 * then handles the entries that come back. ExecuteQuery reads connection properties and resource
 * metadata into Options and picks a URL: an id URL, a navigation URL, a resumed or direct URL, or
 * the entity-set href. It writes keys such as url, urltype, top, skip, select, filter and orderby
 * into dxn and passes dxn and this object to context.Mo; a resource flagged other:executeAsSP runs
 * an EXECUTE statement instead. Entries from ChangeRequest are processed one step behind, and
 * ProcessEntry with ContinuePaging decides whether to follow a next link, queue a link or emit a
 * client page marker on PageProvider. Paging state such as PagesRead, TopCount, SkipCount and
 * UseClientPaging is shared by these calls and set up in ExecuteQuery before any entry is handled.
 */
using System;
using DataProviderCore;namespace DataProviderCore {
	
	internal class FeedQueryBuilder : ODataBatchRoot, IBatchVisitor, IFeedContext {
		public string GetEmptyPrefix() {
			string prefix = "";
			return prefix;
		}
		/// <summary>
		/// Prepares the current provider instance and runs the query.
		/// </summary>
		/// <param name="context">Context of the current operation.</param>
		public void Execute(ConverterContext context) {
			this.D(context);
			ExecuteQuery(context);
		}
		
		public void ExecuteQuery(ConverterContext context) {
			// Command is kept in a field because ProcessEntry reads it again later, on the first
			// page only, to pass Command.s().Eb() to DbTypeConverter.Gi.
			Command = (SqlParser) context.Ko("query");
			QueryDescriptor query = Command.k();         string tableName = ((ProcedureMetadata)query).D();
			// When query.EI().U() fails the StringUtil.xf test, resource.P() is passed to
			// DbTypeConverter.C in its place.
			ResourceInfo resource = j(dxr, context, dxn, query.EI().D(), query.EI().U(), tableName, true);         ColumnInfo[] columns = DbTypeConverter.C(context, query.EI().D(), StringUtil.xf(query.EI().U()) ? resource.P() : query.EI().U(), tableName);
			if(X()){
				dyf = TypeNameHelper.f(dxr, resource, query.EI(), new ColumnList(columns));
			}
			// A resource flagged other:executeAsSP skips all feed URL and paging setup below and
			// returns once the stored procedure rows are written.
			if(StringUtil.oh(resource.ST("other:executeAsSP"), false)){
				ExecuteAsStoredProcedure(query, tableName, columns);
				return;
			}
			if(Options == null){
				Options = new FeedOptions();
			}
			// A FeedURL property takes precedence for dxo; the "url" property is used only when
			// dxo still fails the xf test after this step.
			if(!StringUtil.xf(dxn.cM("FeedURL"))){
				dxo = dxn.cM("FeedURL");
				if(!StringUtil.xf(resource.ST("other:feedpotentialxpath"))){
					dxn.Jh("FeedPotentialXpath", resource.ST("other:feedpotentialxpath"));
				}
			}
			if(StringUtil.xf(dxo)){
				dxo = dxn.cM("url");
			}
			// Without filter support, id URLs are turned off, so ComputeTopCount later returns -1
			// and no top is requested on the server paging path.
			SupportsFilter = dxr.nG("SupportsFilter", SupportsFilter);if(!SupportsFilter){UseIdUrl = false;}
			bool supportsExpand = StringUtil.oh(dxr.vM("SupportsExpand"), true);
			SupportsFormulas = dxr.nG("SupportsFormulas", SupportsFormulas);
			SupportsLike = dxr.nG("SupportsLike", SupportsLike);
			Options.Yf(dxr.nG("UseGMT", false));
			// The net effect is that Options.N gets true when either convertdatetimetogmt or
			// ConvertToGMT is true, and false only when both are false.
			Options.N(dxr.nG("convertdatetimetogmt", false) ? dxr.nG("convertdatetimetogmt", false) : dxr.nG("ConvertToGMT", false));
			Options.X(i());
			Options.g(base.k());
			Options.k(this.H());
			Options.Yi(dxu);
			Options.YX(SupportsFormulas);
			Options.Yk(SupportsLike);
			Options.Yg(dxy);
			Options.hi(UseLocalTime);
			Options.r(dxr.na("MaxFilterLength", Options.m()));
			Options.YO(dxr.nG("SupportsCount", Options.ebd));
			// An UseClientPaging value that is already true, for example set by a derived class,
			// is kept; otherwise the UseClientSidePaging property decides.
			if(!UseClientPaging){
				UseClientPaging = IsClientSidePaging();
			}
			bool isNavigation = false;
			// An explicit EntitySetName wins over resource.t(); either way the chosen name is
			// written to dxn as "entityset" and used again for the search URL.
			string entitySet = null;if(StringUtil.xf(EntitySetName)){entitySet = resource.t();dxn.Jh("entityset", entitySet); }else{entitySet = EntitySetName;dxn.Jh("entityset", entitySet);} string tableKind = StringUtil.oN(TableKind, resource.ST("other:TableKind"));
			// Both navigation kinds clear base.G, so the id URL branch below cannot apply and the
			// key column listing later in this method does run.
			if(StringUtil.ov(tableKind, "navigation_set") || StringUtil.ov(tableKind, "navigation_single")){
				isNavigation = true;
				base.G = false;
			}
			Options.YN(tableKind);
			Options.O(dxr.vM("CollectionFilterMode"));
			Options.q(DbTypeConverter.t(context, ODataBatchRoot.C(dxr, dxn, query.EI()), ODataBatchRoot.D(dxr, dxn, query.EI()), tableName));
			Options.f(("" + O()));
			Options.t(mKy.D(dxr, dxo));
			Options.j(mKy.A(dxr, dxo));
			Options.Yj(GetExpandMode(dxr));
			Options.hY(dyf);
			dxn.Jh("useidurl", ("" + base.G));
			string entityKind = "Collection";  bool parentIsSingle = false;
			// For non-navigation tables, an empty kind becomes "EntitySet"; EntitySet, Collection,
			// Singleton and Entity are kept as they are; any other value becomes "Singleton".
			if(!isNavigation){
				entityKind = tableKind;                 if(StringUtil.xf(entityKind)){
					entityKind = "EntitySet";
				}
				if("EntitySet".Equals(entityKind) || "Collection".Equals(entityKind)){
				}
				else if("Singleton".Equals(entityKind) || "Entity".Equals(entityKind)){
				}
				else{
					entityKind = "Singleton";
				}
				dxn.Jh("parentType", entityKind);
			}
			bool resolved = false;
			bool redirected = false;           dxn.Jh("urltype", "search");
			string idUrl = "";
			// An "id" value from the query criteria is looked up only while base.G is set; if one
			// is found, the request targets that id URL and all paging and ordering are switched
			// off.
			if(base.G){
				idUrl = DbTypeConverter.Gw(Command.s().EJ(), "id");
			}
			if(!StringUtil.xf(idUrl)){
				dxn.Jh("url", idUrl);
				dxn.Jh("urltype", "id");
				resolved = true;
				UseClientPaging = false;
				ApplyOrdering = false;
				UseIdUrl = false;
				HasNextPage = false;
			}
			else if(isNavigation){
				Options.Yr(true);
				Options.Yq(tableKind);
				entityKind = ("navigation_set".Equals(tableKind)) ? "Collection" : "Entity";
				dxn.Jh("navigationType", entityKind);
				parentIsSingle = StringUtil.oh(resource.ST("other:ParentIsSingle"), false);
				if(!parentIsSingle){
					dxn.Jh("parentType", "EntitySet");
				}
				else{
					dxn.Jh("parentType", ("Collection".Equals(entityKind)) ? "EntitySet" : "Singleton");
				}
				// A successful redirect to a search URL counts as both resolved and redirected;
				// otherwise, for a parent that is not single, the last href segment becomes the Yt
				// value of Options when eau fails the xf test, and parent id columns are listed.
				resolved = redirected = this.TryResolveNavigationUrl(context, dxn, resource, columns, query);
				if(!redirected && !parentIsSingle){
					string href = resource.ST("other:TableHref");
					if(StringUtil.xf(Options.eau)){
						Options.Yt(StringSlicer.t(href, (href.LastIndexOf('/') + 1)));
					}
					AddParentIds(columns, dxn);
				}
			}
			bool isSingle = "Entity".Equals(entityKind) || "Singleton".Equals(entityKind);
			// Paging and ordering are dropped for a single entity that was not redirected, for a
			// navigation whose parent is single that was not redirected, and for any redirected
			// single entity.
			if((!redirected && !isNavigation && isSingle) || (!redirected && isNavigation && StringUtil.oh(resource.ST("other:ParentIsSingle"), false)) || (redirected && isSingle)){
				ApplyOrdering = false;
				UseIdUrl = false;
				HasNextPage = false;
				UseClientPaging = false;
			}
			Options.i(query);
			this.SetCollectionColumns(dxn, columns, isNavigation);
			string searchUrl = Options.D(dxo, entitySet, resource.ST("other:TableHref"));
			string countMode = Options.e();
			// CountOnly requests need no rows, so select, ordering, paging and id URLs are all
			// turned off and the search URL is reset.
			if(StringUtil.ov(countMode, "CountOnly")){
				dxv = false;
				ApplyOrdering = false;
				HasNextPage = false;
				UseIdUrl = false;
				UseClientPaging = false;
				if(!StringUtil.xf(searchUrl)){
					searchUrl = "";
				}
			}
			PageProvider = (PageProvider) context.Ko("pageprovider");
			// Server paging fixes the page size and top here; client paging computes them in the
			// NextRows branch below instead.
			if(!UseClientPaging){
				this.PageLimit = ResolvePageSize();
				TopCount = this.ComputeTopCount(query.m(), this.PageLimit);
			}
			PagesRead=0;
			string applyClause = Options.f();
			// base.p is true only when there is no apply clause, filters are supported, a search
			// URL exists, RequestUrl fails the xf test and urltype is still "search"; in that case
			// the search URL itself is used as an id URL further down.
			base.p = StringUtil.xf(applyClause) && SupportsFilter && !StringUtil.xf(searchUrl) && StringUtil.xf(RequestUrl) && "search".Equals(dxn.cM("urltype"));
			// NextRows holds the resume position read from "rows@next"; its kind chooses between a
			// fresh client page, a range, a direct or next link, custom URL parameters or a
			// restart.
			NextRows = new DataSourceLocator(dxm.KK("rows@next"));
			// A fresh client paging request with a PrefixParser provider and server paging off
			// sets the provider up and returns at once, so no request is sent from this call.
			if(UseClientPaging && NextRows.GetKind() == NavigationKind.Unset && !(base.p)){
				this.PageLimit = ResolvePageSize();
				int maxRows = query.m();
				TopCount = this.ComputeTopCount(maxRows, this.PageLimit);
				SkipCount = 0;
				if(PageProvider is PrefixParser){
					if(ServerPagingEnabled){
						((PrefixParser)PageProvider).P(true);
					}
					else{
						// An id URL request with a positive row limit lowers TopCount when the
						// limit is below it; for example, a limit of 50 with TopCount 1000 gives
						// 50.
						int rowLimit = UseIdUrl && Options.B() && !isNavigation && query.m() > -1 ? query.m() : 0;
						if(rowLimit > 0 && rowLimit < TopCount){
							TopCount = rowLimit;
						}
						((PrefixParser)PageProvider).P(false);
						((PrefixParser)PageProvider).j(TopCount);
						((PrefixParser)PageProvider).wx("foo");
						return;
					}
				}
			}
			else if(UseClientPaging && NextRows.GetKind() == NavigationKind.Range && !(base.p)){
				// A Range resume restores the skip and the page size from the stored locator, so
				// PageLimit and TopCount both take its GetErrorPosition value.
				SkipCount = NextRows.GetStatusCode();
				this.PageLimit = TopCount = NextRows.GetErrorPosition();
			}
			else if(NextRows.GetKind() == NavigationKind.Direct || NextRows.GetKind() == NavigationKind.NextLink){
				// Direct and NextLink resumes replace the URL outright, so the entity-set href
				// logic further down is skipped through resolved.
				ApplyDirectUrl(NextRows.ToString());resolved = true;
			}			
			else if(NextRows.GetKind() == NavigationKind.CustomParams){
				dxn.Jh("customurlparams", NextRows.ToString());
			}
			else if(NextRows.GetKind() == NavigationKind.Restart){
				ResetPagingState();
			}

			ItemList<ColumnInfo> keyColumns = new ItemList<ColumnInfo>();
			// Key columns are gathered only while id URLs are off, which is the only case where
			// keynames and keytypes are written; keyNames and keyTypes stay aligned, with one
			// comma-separated entry per listed column.
			if(!base.G){
				PathCursor keyNames = new PathCursor();
				PathCursor keyTypes = new PathCursor();
				foreach(ColumnInfo column in columns){
					string columnName = ODataBatchRoot.DU(column);
					// Only key columns are listed, apart from "EvdeFen.Id".
					if(!column.Cb() || columnName.Equals("EvdeFen.Id")){continue;}
					if(keyNames.i() > 0){
						keyNames.ch(",");
						keyTypes.ch(",");
					}
					keyNames.ch(columnName);
					keyTypes.ch(ODataBatchRoot.q(column.L()));
					keyColumns.Add(column);
				}
				dxn.Jh("useidurl", ("false"));
				dxn.Jh("keynames", keyNames.ToString());
				dxn.Jh("keytypes", keyTypes.ToString());
			}
			bool expandSet = false;
			// Query options are added only when no direct URL was set, because a direct or next
			// link already carries its own options.
			if(StringUtil.xf(dxn.cM("directurl"))){
				string selectList = Options.D();
				if(TopCount > 0){
					dxn.Jh("top", ("" + TopCount));
				}
				// With a known SkipCount it is sent as is; otherwise the query's own offset is
				// used, or an empty value when query.e() is -1.
				if(SkipCount > - 1 && HasNextPage){
					dxn.Jh("skip", ("" + SkipCount));
				}
				else if (HasNextPage){
					dxn.Jh("skip", ((query.e() > -1)) ? "" + query.e() : "");
				}
				selectList = FilterKeyNames(selectList, keyColumns, isNavigation, redirected);
				// An apply clause turns off select and filter and counts as an expand for entry
				// handling, while its ordering is still sent through the orderby check below.
				if(!StringUtil.xf(applyClause)){
					dxv = false;
					SupportsFilter = false;
					expandSet = true;
				}
				// When the search URL is used as an id URL, client paging is dropped and any top
				// and skip already written are removed again.
				if(base.p){
					dxn.Jh("urltype", "id");
					dxn.Jh("url", searchUrl);
					SupportsFilter = false;
					if(UseClientPaging){
						dxn.cI("top");
						dxn.cI("skip");
						UseClientPaging = false;
					}
				}
				dxn.Jh("select", dxv ? selectList : "");
				dxn.Jh("filter", SupportsFilter ? Options.A() : "");
				dxn.Jh("apply", applyClause);
				dxn.Jh("orderby", ApplyOrdering || !StringUtil.xf(applyClause) ? Options.U() : "");
				if(countMode.Equals("CountOnly")){
					UseClientPaging = false;
				}
				dxn.Jh("count", countMode);
			}
			// Preset TableHref, RequestUrl and UrlType values win only when no earlier step
			// resolved the URL.
			if(!resolved && !StringUtil.xf(TableHref)){
				dxn.Jh("tablehref", TableHref);
				dxn.Jh("url", RequestUrl);
				dxn.Jh("urltype", UrlType);
			}
			else{
				// GetNavigationPath returns null here, so tableHref is the resource's TableHref
				// unless a derived class supplies a path.
				string tableHref = StringUtil.oN(this.GetNavigationPath(), resource.ST("other:TableHref"));
				if(isNavigation){
					if(StringUtil.xf(dxn.cM("apply"))){
						if(StringUtil.ov(resource.ST("other:TableKind"), "navigation_set")){
							dxn.Jh("kind", "EntitySet");
						}
						else{
							dxn.Jh("kind", "Singleton");
						}
						// When the parent is not single, the last href segment becomes
						// PushOnNavigation if the URL was not resolved or carries $expand=, and
						// tableHref is then cut back to its parent path.
						if(!parentIsSingle){
							if(!redirected){
								expandSet = !StringUtil.xf(Options.O());
								dxn.Jh("expand", Options.O());
								if(!resolved || dxn.cM("url").Contains("$expand=")){
									PushOnNavigation = StringSlicer.t(tableHref, (tableHref.LastIndexOf('/') + 1));
									dxn.Jh("pushonnavigation", PushOnNavigation);
								}
							}
							else{
								dxn.Jh("parentType", "navigation_set".Equals(tableKind) ? "EntitySet" : "Singleton");
							}
							tableHref = StringSlicer.j(tableHref, 0, tableHref.LastIndexOf('/'));
						}
					} else{
						if(!StringUtil.xf(tableHref)){
							PushOnNavigation = StringSlicer.t(tableHref, tableHref.LastIndexOf('/') + 1);
							tableHref = StringSlicer.j(tableHref, 0, tableHref.LastIndexOf("/"));
						}
					}
				}
				else{
					dxn.Jh("kind", tableKind);
					if(supportsExpand){
						expandSet = !StringUtil.xf(Options.O());
						dxn.Jh("expand", Options.O());
					}
					else{
						expandSet = false;
					}
				}
				// Without any href, the URL is built from dxo followed by the table name passed
				// through StringUtil.xx.
				if(StringUtil.xf(tableHref)){
					tableHref = dxo + StringUtil.xx(tableName);
				}
				// A redirected request keeps the search URL set by TryResolveNavigationUrl;
				// otherwise a still-search urltype becomes "entityhref" on tableHref.
				if((!redirected)){
					if(dxn.cM("urltype").Equals("search")){
						dxn.Jh("url", tableHref);
						dxn.Jh("urltype", "entityhref");
						dxn.Jh("tablename", tableName);
					}
					dxn.Jh("tablehref", tableHref);
				}
			}
			RecordDateTimeColumns(resource);
			if(Options.Dl()){
				dxn.Jh("nestedExpandNavigationName", Options.S);
			}
			if(!StringUtil.xf(this.ParentType)){
				dxn.Jh("parenttype", this.ParentType);
			}
			this.H(dxn);
			P(dxn, resource);
			CollectReflectedValues(columns, "other:reflectvalue", query.EJ(), ReflectedValues);
			entryOptions = this.f(columns, isNavigation, expandSet);
			// useidurl is written again because base.G may have changed since it was first written
			// above.
			dxn.Jh("useidurl", ("" + base.G));
			OnRequestCompleted();
			// The previous entry is processed after context.Mo returns, and it is the only call
			// that passes true as isInitial.
			context.Mo(new SearchQueryRequest(), dxn, this);
			this.ProcessEntry(previousEntry, true);
		}
		protected internal virtual void ResetPagingState() {
		}
		
		/// <summary>
		/// Page size comes from the "pagesize" entry with a fallback of dxr.na("PageSize", 1000).
		/// Zero or a negative value throws a 500 error. A value above DefaultPageSize is capped and
		/// logged only when DefaultPageSize is above 1; for example, 5000 with a default of 1000
		/// gives 1000.
		/// </summary>
		protected internal virtual int ResolvePageSize(){
			int result = StringUtil.oc(dxn.cM("pagesize"), dxr.na("PageSize", 1000));
			if(result < 1){
				throw ErrorFactory2.O("500", "The given value {0} for the connection property PageSize is invalid. It must be > 0", new object[] { result });
			}
			if (DefaultPageSize > 1 && result > DefaultPageSize){
				int requested = result;
				result = DefaultPageSize;
				TraceWriter logger = dxr.vn();
				if(logger != null){
					logger.l(1, TraceFactory.J, ErrorFactory2.D("The value '{0}' provided for the connection property PageSize is invalid. Falling back to the default value '{1}'", new object[] { "" + requested, "" + DefaultPageSize }), new object[0]);
				}
			}
			return result;
		}
		/// <summary>
		/// Returns -1, meaning no top, when id URLs are off. With client paging, maxRows 50 and
		/// page size 1000 give 50 and clear HasNextPage, while maxRows 5000 gives 1000. With server
		/// paging, a positive maxRows is used as is and anything else gives -1.
		/// </summary>
		private int ComputeTopCount(int maxRows, int pageSize){
			if(!UseIdUrl){
				return -1;
			}
			if(UseClientPaging){
				if(maxRows > 0 && maxRows < pageSize){
					HasNextPage = false;
					return maxRows;
				}
				return pageSize;
			}
			return maxRows > 0 ? maxRows : -1;
		}

		/// <summary>
		/// Paging stops once PagesRead reaches the limit, or as soon as PushOnNavigation fails the
		/// xf test or a keep-paging link has been followed.
		/// </summary>
		public virtual bool HasReachedLimit(int limit){
			return PagesRead >= limit || !StringUtil.xf(PushOnNavigation) || linkFollowed;
		}
		public virtual string GetNavigationPath() {
			return null;
		}
		protected internal virtual void OnPrepareRequest(ColumnList record, XmlNodeBuilder entry) {
		}
		public virtual void OnRequestCompleted() {
		}
		protected internal virtual bool IsClientSidePaging() {
			return dxr.nG("UseClientSidePaging", false);
		}
		/// <summary>
		/// Unless the select list fails the xf test or contains '*', each key column missing from
		/// it is appended after a comma. A navigation key is skipped when redirected equals its
		/// Dp() value.
		/// </summary>
		protected internal virtual string FilterKeyNames(string selectList, ItemList<ColumnInfo> keyColumns, bool isNavigation, bool redirected) {
			if (!StringUtil.xf(selectList) && selectList.IndexOf('*') == -1){
				foreach(ColumnInfo column in keyColumns){
					string columnName = ODataBatchRoot.DU(column);
					if(selectList.IndexOf(columnName) == -1 && !(isNavigation && redirected == ODataBatchRoot.Dp(column))){
						selectList += "," + columnName;
					}
				}
			}
			return selectList;
		}
		/// <summary>
		/// Navigation settings are cleared when the URL has no $expand= and AllowNavigation is
		/// true, so only an expand URL or disabled navigation keeps pushonnavigation, parentType
		/// and navigationType.
		/// </summary>
		private string ApplyDirectUrl(string url) {
			url = NormalizeUrl(url);
			bool clearNavigation = !(url.Contains("$expand=") || !AllowNavigation);
			if(clearNavigation){
				dxn.cI("pushonnavigation");
				dxn.cI("parentType");
				dxn.cI("navigationType");
				PushOnNavigation = "";
			}
			dxn.Jh("url", url);
			dxn.Jh("directurl", url);
			dxn.Jh("urltype", "direct");
			return url;
		}
		
		public virtual string NormalizeUrl(string url){
			String returnString = url;
			return returnString;
		}
		/// <summary>
		/// Only columns whose other:reflectvalue is true become parameters, and only when the
		/// criteria give a value for them. Each value is quoted with single quotes doubled, so
		/// O'Brien becomes 'O''Brien'. Every result row gets the parameter values first and then
		/// the result columns, with null kept as null and other values turned into strings. Any
		/// failure is rethrown as QueryException, and reader.MR() runs in finally whenever a reader
		/// was obtained.
		/// </summary>
		private void ExecuteAsStoredProcedure(QueryDescriptor query, string procedureName, ColumnInfo[] columns) {
			ItemList<string> parameterNames = new ItemList<string>();
			ItemList<string> parameterValues = new ItemList<string>();
			foreach(ColumnInfo column in columns){
				if(!StringUtil.oh(column.ST("other:reflectvalue"), false)){
					continue;
				}
				string value = FindParameterValue(query.EJ(), column.X());
				if(value != null){
					parameterNames.Add(column.X());
					parameterValues.Add(value);
				}
			}
			PathCursor arguments = new PathCursor();
			for(int index = 0; index < parameterNames.lF(); index++){
				if(index > 0){
					arguments.ch(",");
				}
				arguments.ch(parameterNames.Jd(index)).ch("='").ch(parameterValues.Jd(index).Replace("'", "''")).ch("'");
			}
			SqlParser command = SqlParser.i("EXECUTE " + procedureName + " " + arguments.ToString());
			RawResultReader reader = null;
			try{
				reader = dxr.vM().ap(new Xm(dxr, new nml(command, 1)), new ParameterSet(), 0);
				while(reader.MQ()){
					for(int index = 0; index < parameterNames.lF(); index++){
						dxm.bZ(parameterNames.Jd(index), parameterValues.Jd(index));
					}
					foreach(ColumnInfo resultColumn in reader.Mh()){
						object value = reader.va(resultColumn.C());
						dxm.bZ(resultColumn.X(), value == null ? null : ("" + value));
					}
					dxm.dF();
				}
			}
			catch(System.Exception ex){
				throw new QueryException(ex);
			}
			finally{
				if(reader != null){
					reader.MR();
				}
			}
		}
		
		/// <summary>
		/// A column is listed as a collection when its other:iscollection is true, unless this is a
		/// navigation and the column passes Cb(). Names holding '[' or ']' are also added under
		/// renamepath, with the lowercased name under rename.
		/// </summary>
		protected internal virtual void SetCollectionColumns(XmlNodeBuilder nodes, ColumnInfo[] columns, bool isNavigation) {
			PathCursor collections = new PathCursor();
			int pathIndex = nodes.cv("elementmap:path");
			foreach(ColumnInfo column in columns){
				if((!isNavigation || !column.Cb()) && StringUtil.oh(column.ST("other:iscollection"), false)){
					string columnName = column.X();
					if(!StringUtil.xf(column.ST("other:internalcolumnname"))){
						columnName = StringUtil.dG(column.ST("other:internalcolumnname"), ".", "_");
					}
					collections.ch((collections.i() > 0 ? "," : "") + columnName);
				}
				if(column.X().IndexOf('[') > - 1 || column.X().IndexOf(']') > - 1){
					nodes.Jo(("renamepath"), column.X());
					nodes.Jo("rename", column.X().ToLower());
				}
			}
			nodes.Jh("collections", collections.ToString());
		}
		/// <summary>
		/// Only when ODataBatchRoot.MQ reports no parent keys and Options.Dl() is false does this
		/// build a search URL with base.G cleared. On success it records the URL, copies key values
		/// from the criteria into ReflectedValues and marks RedirectedToSearch.
		/// </summary>
		private bool TryResolveNavigationUrl(ConverterContext context, XmlNodeBuilder nodes, ResourceInfo resource, ColumnInfo[] columns, QueryDescriptor query) {
			string href = resource.ST("other:TableHref");
			string entitySet = StringSlicer.t(href, (href.LastIndexOf('/') + 1));
			bool hasParentKeys = ODataBatchRoot.MQ(columns, dxr, query, StringUtil.oh(resource.ST("other:ParentIsSingle"), false));
			if(!hasParentKeys && !(Options.Dl())){
				bool savedUseIdUrl = base.G;
				base.G = false;
				string url = P(query.EJ(), resource, O());
				if(!StringUtil.xf(url)){
					CollectKeyValues(columns, ReflectedValues, query.EJ());
					base.G = savedUseIdUrl;
					nodes.Jh("url", url);
					nodes.Jh("tablehref", url);
					nodes.Jh("entityset", entitySet);
					nodes.Jh("urltype", "search");
					RedirectedToSearch = true;
					return true;
				}
			}
			return false;
		}
		/// <summary>
		/// Each parent id column is written under "parentid:" followed by its internal column name,
		/// with the column name as the value.
		/// </summary>
		private static void AddParentIds(ColumnInfo[] columns, XmlNodeBuilder nodes) {
			foreach(ColumnInfo column in columns){
				if(!ODataBatchRoot.Dp(column)){continue;}
				nodes.Jh("parentid:" + column.ST("other:internalcolumnname"), column.X());
			}
		}
		/// <summary>
		/// Only columns that pass both Cb() and Dp() are read, and a value failing the xf test is
		/// not stored.
		/// </summary>
		private static void CollectKeyValues(ColumnInfo[] columns, KeyedValueMap<string, string> values, DCZ criteria) {
			foreach(ColumnInfo column in columns){
				if(column.Cb() && ODataBatchRoot.Dp(column)){
					string value = DbTypeConverter.Gw(criteria, column.X());
					if(!StringUtil.xf(value)){
						values.D(column.X(), value);
					}
				}
			}
		}
		/// <summary>
		/// A column qualifies only when its property value passes StringUtil.oh with a false
		/// default; with null criteria nothing is collected.
		/// </summary>
		protected internal virtual void CollectReflectedValues(ColumnInfo[] columns, string property, DCZ criteria, KeyedValueMap<string, string> values) {
			foreach(ColumnInfo column in columns){
				if(!StringUtil.xf(column.ST(property)) && StringUtil.oh(column.ST(property), false)){
					if(criteria != null){
						string value = DbTypeConverter.Gw(criteria, column.X());
						if(!StringUtil.xf(value)){
							values.D(column.X(), value);
						}
					}
				}
			}
		}
		/// <summary>
		/// Runs only when a time zone is set in dxu and that zone's base offset is not zero;
		/// matching columns are stored lowercased so later lookups must lowercase too.
		/// </summary>
		protected internal virtual void RecordDateTimeColumns(ResourceInfo resource) {
			if(!StringUtil.xf(dxu) && HasTimeZoneOffset()){
				ColumnList dateColumns = DbTypeConverter.t(dxm, resource.j(), resource.P(), resource.t());
				for(int index = 0; index < dateColumns.j(); index++){
					ColumnInfo column = dateColumns.D(index);
					if(column.L() == 6 && "Edm.DateTime".Equals(column.ST("other:internaldatatype")))
					{
						DateTimeColumns.Add(column.X().ToLower());
					}
				}
			}
		}
		/// <summary>
		/// BaseUtcOffset leaves out daylight saving time, so a zone at UTC+0 in winter counts as
		/// having no offset even if it moves in summer.
		/// </summary>
		private bool HasTimeZoneOffset() {
			bool hasOffset = true;
			TimeZoneInfo zone = DateTimeValue.QG(dxu);
			TimeSpan offset = zone.BaseUtcOffset;
			if(offset == TimeSpan.Zero){
				hasOffset = false;
			}
			return hasOffset;
		}

		/// <summary>
		/// Post-processes records that were output by components that extend this class.
		/// </summary>
		/// <param name="entry">Entry for the record being extracted.</param>
		public virtual void ChangeRequest(XmlNodeBuilder entry) {
			OnPrepareRequest(Options.eap, entry);
			this.ProcessEntry(previousEntry, false);
			previousEntry = entry;
		}
		/// <summary>
		/// An entry taken up by TryContinueWithLink returns before PagesRead grows. On the first
		/// page, "odata:count" is copied to "count" when only the former is present. isFirstPage is
		/// cleared only after the entry has been passed on to e.
		/// </summary>
		private void ProcessEntry(XmlNodeBuilder entry, bool isInitial) {
			if(entry == null){return;}
			if(isFirstPage && Command != null && entry.dE()){
				NameMap annotations = (NameMap) entry.dp();
				if(annotations.ContainsKey((object)"odata:count") && !annotations.ContainsKey((object)"count")){
					annotations.k("count", annotations.q("odata:count"));
				}
				DbTypeConverter.Gi(entry, Command.s().Eb());
			}
			if(TryContinueWithLink(entry.cM("meta:keeppaging"))){
				return;
			}
			PagesRead = PagesRead + 1;
			ContinuePaging(isInitial, entry);
			e(entry, isFirstPage ? true : isInitial, entryOptions, PushOnNavigation, PagesRead, UseClientPaging, TopCount, ReflectedValues, DateTimeColumns);
			isFirstPage = false;
		}
		/// <summary>
		/// Runs for the first page or for any entry not marked initial. The page link preference
		/// comes first; a meta:nextpage link is followed only for the initial entry; client paging
		/// is the last resort.
		/// </summary>
		public virtual void ContinuePaging(bool isInitial, XmlNodeBuilder entry){
			if (isFirstPage || !isInitial){
				if (PreferPageLink){
					QueueNextPageLink(entry, isFirstPage);
				}
				else if(isInitial && entry.dp().ContainsKey((object)"meta:nextpage") && !StringUtil.xf(entry.cM("meta:nextpage"))){
					FollowNextLink(entry.cM("meta:nextpage"));
				}
				else if (UseClientPaging){
					EmitClientPage(isInitial);
				}
			}
		}
		/// <summary>
		/// Only the first page queues a link, so later pages cannot add further next links through
		/// this path.
		/// </summary>
		private void QueueNextPageLink(XmlNodeBuilder entry, bool firstPage) {
			if(!firstPage){
				return;
			}
			string nextLink = ODataBatchRoot.H(entry, dxn);
			if(!StringUtil.xf(nextLink)){
				((ClientPagedProvider)PageProvider).wx(nextLink);
			}
		}
		/// <summary>
		/// The provider check reduces to a PrefixParser provider with server paging off, which gets
		/// a marker with PagesRead appended. Any other provider gets CLIENTPAGE with the next skip
		/// and TopCount; for example, SkipCount 0, PagesRead 1 and TopCount 1000 give
		/// CLIENTPAGE=1:1000.
		/// </summary>
		public virtual void EmitClientPage(bool isInitial) {
			if(UseClientPaging && isInitial && HasReachedLimit(this.PageLimit)){
				if(PageProvider is PrefixParser && (!(PageProvider is PrefixParser) || !ServerPagingEnabled)){
					((ClientPagedProvider)PageProvider).wx(("foo" + PagesRead));
				}
				else{
					((ClientPagedProvider)PageProvider).wx(StringUtil.xm("CLIENTPAGE={0}:{1}", new string[] { "" + (SkipCount + PagesRead), "" + TopCount }));
				}
			}
		}
		/// <summary>
		/// Only the first page can continue with a keep-paging link, and doing so sets
		/// linkFollowed, which then makes HasReachedLimit true.
		/// </summary>
		public virtual bool TryContinueWithLink(string link) {
			if(isFirstPage && !StringUtil.xf(link)){
				linkFollowed = true;
				if(UseClientPaging){
					EmitClientPage(true);
				}
				else{
					FollowNextLink(ResolveRelativeUrl(dxo,link));
				}
				return true;
			}
			return false;
		}
		/// <summary>
		/// A chained link is split on '|' and its first part drops 11 characters, the length of
		/// "rabbithole=". Every part is queued as a next link except a last part containing $expand
		/// after position 0, which is emitted directly. A plain link is skipped under server paging
		/// when 0 &lt; TopCount &lt; PageLimit, because one page already holds the requested rows.
		/// </summary>
		private void FollowNextLink(string link){
			if(link.StartsWith("rabbithole")){
				string[] links = StringUtil.gS(link, "|");
				links[0] = links[0].Substring(11);
				for(int index = 0; index < links.Length; index++){
					if(index == links.Length - 1 && links[index].IndexOf("$expand") > 0){
						if(UseClientPaging){
							EmitClientPage(true);
						}
						else{
							((ClientPagedProvider) PageProvider).wx(ResolveRelativeUrl(dxo, links[index]));
						}
					}
					else{
						this.QueueLink(ResolveRelativeUrl(dxo, links[index]), NavigationKind.NextLink);
					}
				}
			}
			else{
				if(!UseClientPaging){
					if(!(TopCount > 0 && TopCount < this.PageLimit)){
						((ClientPagedProvider) PageProvider).wx(ResolveRelativeUrl(dxo, link));
					}
				}
				else{
					if(NextRows.GetKind() == NavigationKind.NextLink){
						this.QueueLink(link, NavigationKind.NextLink);
					}
					else{
						EmitClientPage(true);
					}
				}
			}
		}
		/// <summary>
		/// Under client paging the link is wrapped with PrefixParser.E and "rabbithole=", which
		/// FollowNextLink later splits apart again.
		/// </summary>
		public virtual void QueueLink(string link, NavigationKind kind){
			if(StringUtil.xf(link)){return;}
			if(UseClientPaging){
				link = PrefixParser.E + "rabbithole=" + link;
			}
			((ClientPagedProvider) PageProvider).wx(link);
		}
		protected internal virtual string ResolveRelativeUrl(string baseUrl, string link){
			if(link.ToLower().StartsWith("http") || baseUrl == null){
				return link;
			}
			if(link.IndexOf('/') == 0){
				link = StringSlicer.t(link, 1);
			}
			string lastSegment = StringSlicer.t(baseUrl, (baseUrl.LastIndexOf("/") + 1));
			if(link.StartsWith(lastSegment)){
				baseUrl = StringSlicer.j(baseUrl, 0, (baseUrl.LastIndexOf('/') + 1));
			}
			string result = (baseUrl.EndsWith("/") ? baseUrl : baseUrl + "/") + link;
			string path = null;
			if(baseUrl.StartsWith("https")){
				path = StringSlicer.t(baseUrl, 8);
			}
			else{
				path = StringSlicer.t(baseUrl, 7);
			}
			if(path.IndexOf('/') > - 1 && path.IndexOf('/') < path.Length - 1){
				path = StringSlicer.t(path, (path.IndexOf('/') + 1));
				if(link.StartsWith(path)){
					result = (baseUrl.EndsWith("/") ? baseUrl : baseUrl + "/") + StringSlicer.t(link, path.Length);
				}
			}
			return result;
		}
		/// <summary>
		/// And nodes search the left side first and the right side only when it yields null; Or
		/// throws. A comparison counts only when either side names the column, it must use Equal,
		/// and the value comes from whichever side is an IdentifierQuoter, with the right side
		/// checked first.
		/// </summary>
		private static string FindParameterValue(DCr criteria, string columnName){
			if(criteria == null){
				return null;
			}
			String value = null;
			if(criteria is Dlo){
				Dlo logical = (Dlo) criteria;
				if(logical.N() == DZm.And){
					value = FindParameterValue(logical.B(), columnName);
					if(value == null){
						value = FindParameterValue(logical.r(), columnName);
					}
				}
				else if(logical.N() == DZm.Or){
					throw ErrorFactory2.O("", "The 'OR' logical operator is not allowed in queries from stored procedures listed as views.", new object[0]);
				}
			}
			else if(criteria is Dln){
				Dln comparison = (Dln) criteria;
				bool matchesColumn = (comparison.L() is DlX && StringUtil.ov(((DlX)comparison.L()).D(), columnName)) || (comparison.g() is DlX && StringUtil.ov(((DlX)comparison.g()).D(), columnName));
				if(matchesColumn){
					Djr op = comparison.N();
					if(op != Djr.Equal){
						throw ErrorFactory2.O("", "The '{0}' operator is not supported. Only the '=' operator is supported for the view columns which are inputs of a stored procedure.", new object[] { Dln.j(op) });
					}
					if(comparison.g() is IdentifierQuoter){
						value = comparison.g().Ep().k((string)null);
					}
					else if(comparison.L() is IdentifierQuoter){
						value = comparison.L().Ep().k((string)null);
					}
				}
			}
			return value;
		}
		/// <summary>
		/// Either the ExpandAsterisk property or the ExpandAsterisk connection option set to true
		/// forces ExpandAll.
		/// </summary>
		private string GetExpandMode(ProviderConnectionCore connection){
			String result = Options.H();
			if(StringUtil.oh(connection.vM("ExpandAsterisk"), false) || connection.nM(ConnectionOption.ExpandAsterisk, false)){
				result = "ExpandAll";
			}
			return result;
		}
		/// <summary>
		/// Counts the pages handled by ProcessEntry and is compared with PageLimit in
		/// HasReachedLimit.
		/// </summary>
		protected internal int PagesRead;
		protected internal int PageLimit;
		protected internal PageProvider PageProvider;
		protected internal DataSourceLocator NextRows;
		/// <summary>
		/// Values of 1 or less turn off the page size cap in ResolvePageSize.
		/// </summary>
		protected internal int DefaultPageSize = -1;
		protected internal FeedOptions Options = null;
		protected internal string RequestUrl = "";
		protected internal string UrlType = "";
		protected internal string TableHref = "";
		protected internal string EntitySetName = "";
		protected internal string TableKind = "";
		protected internal string ParentType = "";
		protected internal bool ApplyOrdering = true, UseIdUrl = true, HasNextPage = true, SupportsFilter = true, AllowNavigation = true, PreferPageLink = false, UseClientPaging = false, RedirectedToSearch = false;
		protected internal KeyedValueMap<string, string> ReflectedValues = new KeyedValueMap<string, string>();
		protected internal ItemList<string> DateTimeColumns = new ItemList<string>();
		protected internal string PushOnNavigation = "";
		/// <summary>
		/// Holds the latest entry until the next one arrives, so each entry is processed one call
		/// late.
		/// </summary>
		private XmlNodeBuilder previousEntry = null;
		protected internal bool SupportsLike = true, SupportsFormulas = false;
		/// <summary>
		/// -1 means no known skip; ExecuteQuery then falls back to the query's offset when paging
		/// continues.
		/// </summary>
		protected internal int SkipCount = -1;
		private bool isFirstPage = true, linkFollowed = false;
		/// <summary>
		/// -1 means no top value is written to the request.
		/// </summary>
		protected internal int TopCount = -1;
		private KeyedValueMap<string, string> entryOptions = new KeyedValueMap<string, string>();
		protected internal SqlParser Command = null;
		protected bool ServerPagingEnabled = false;
		protected internal bool UseLocalTime = true;
	}
}
