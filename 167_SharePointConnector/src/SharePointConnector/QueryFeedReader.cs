/*
 * Turns the QueryStatement found in the request context into the URL, select, filter, paging and
 * navigation entries handed to dlg, sends the request, and then decides how paging goes on as
 * response pages come back. ExecuteQuery runs the base step and then ProcessRequest, which fills
 * UrlBuilder and the paging flags, may switch to a stored-procedure path, and ends by calling
 * contextInformationBlock.Re with this object as handler. Page handling runs through
 * SetCurrentPage, ProcessPage, ShouldKeepPaging, HandleNextLink and FollowNextPage, which share
 * PageNumber, isFirstPage, ServerPaging, TopCount and SkipCount and hand next-page markers to
 * PageSource. ProcessRequest must run before any page arrives, because it sets UrlBuilder,
 * PageSource, NextRows and CurrentQuery.
 */
using System;
using System.Security.Principal;

namespace SharePointConnector
{
	internal class QueryFeedReader
        : FeedReaderBase, ICommand, IResponseHandler
    {
		/// <summary>
		/// Counts pages handled by ProcessPage; ProcessRequest resets it to 0 and it feeds
		/// IsPageLimitReached and the CLIENTPAGE marker.
		/// </summary>
		protected internal int PageNumber;

		protected internal int PageSize;

		/// <summary>
		/// Taken from the context under "pageprovider"; next-page markers are given to it as
		/// IPageMarkerSink, and a ClientPageSource gets a different marker form.
		/// </summary>
		protected internal IPageSource PageSource;

		/// <summary>
		/// Built from the "rows@next" value; its kind picks how ProcessRequest resumes (server
		/// page, client page, direct URL, custom params or top reset).
		/// </summary>
		protected internal NextRowsToken NextRows;

		/// <summary>
		/// Max envisaged number of rows in the source feed 
		/// </summary>
		protected internal int MaxPageSize = -1;

		/// <summary>
		/// Kept if already assigned before ProcessRequest runs; otherwise created there.
		/// </summary>
		protected internal FilterBuilderBase UrlBuilder = null;
		
		/// <summary>
		/// Together with UrlType and TableHref, used in place of the computed URL when TableHref is
		/// set and the query is not navigating.
		/// </summary>
		protected internal string BaseUrl = "";
		
		protected internal string UrlType = "";
		
		protected internal string TableHref = "";
		
		protected internal string EntitySetName = "";
		
		protected internal string DefaultTableKind = "";
		
		protected internal string ParentType = "";
		
		protected internal bool SkipEnabled = true;

		protected internal bool ClientPagingEnabled = true;

		protected internal bool UseSkipCount = true;

		/// <summary>
		/// Indicates whether filtering can be applied at the OData Endpoint
		/// </summary>
		protected internal bool FilterEnabled = true;
		
		/// <summary>
		/// When false, UseDirectUrl keeps the navigation entries even for a URL without $expand.
		/// </summary>
		protected internal bool AllowDirectExpand = true;

		/// <summary>
		/// When true, HandleNextLink forwards the feed's own next link on the first page instead of
		/// building markers.
		/// </summary>
		protected internal bool FollowNextLinks = false;
		
		/// <summary>
		/// When on, paging is driven by CLIENTPAGE markers rather than following next URLs; many
		/// later branches switch it off for id, count and navigation cases.
		/// </summary>
		protected internal bool ServerPaging = false;
		
		protected internal bool SearchRequested = false;
		
		/// <summary>
		/// Column values for key or "other:reflectvalue" columns, taken from the query's condition
		/// and passed to u with each page.
		/// </summary>
		protected internal StringMap<string, string> ReflectedValueMap = new StringMap<string, string>();
		
		/// <summary>
		/// Lower-cased names of DateTime columns, filled only when a time zone with a non-zero base
		/// offset applies.
		/// </summary>
		protected internal ColumnList<string> DateTimeColumns = new ColumnList<string>();
		
		/// <summary>
		/// Last path segment of the navigation href; while set, IsPageLimitReached always reports
		/// true.
		/// </summary>
		protected internal string PushOnNavigation = "";
		
		/// <summary>
		/// The page received on the previous SetCurrentPage call, processed one call late.
		/// </summary>
		private PropertyBag previousPage = null;
		
		protected internal bool SupportsLike = true;

		protected internal bool SupportsFormulas = false;
		
		/// <summary>
		/// -1 means no explicit skip; ProcessRequest sets 0 for server paging or the token's offset
		/// for a client page.
		/// </summary>
		protected internal int SkipCount = -1;
		
		/// <summary>
		/// Check to ensure that this is the first time we are running through this routine, so 
		/// that we don't keep taking the nextpage url over and over again...
		/// </summary>
		private bool isFirstPage = true;
		
		/// <summary>
		/// Set once ShouldKeepPaging starts paging; from then on IsPageLimitReached reports true.
		/// </summary>
		private bool pagingStarted = false;
		
		/// <summary>
		/// -1 means no top is sent; only values above 0 become the "top" entry.
		/// </summary>
		protected internal int TopCount = -1;
		
		/// <summary>
		/// Result of wD for the current query, passed to u for every page.
		/// </summary>
		private StringMap<string, string> mappedColumns = new StringMap<string, string>();
		
		protected internal QueryStatement CurrentQuery = null;

		/// <summary>
		/// Separate from ClientPagingEnabled: this one picks the CLIENTPAGE marker form over the
		/// "foo" counter form for a ClientPageSource.
		/// </summary>
		protected bool IsClientPagingEnabled = false;
		protected internal bool UseStrictUrls = true;

		public QueryFeedReader()
			:
			base()
		{
		}

		/// <summary>
		/// Always returns an empty string.
		/// </summary>
		public string GetEmptyValue()
		{
			string lastPageToken = "";

			return lastPageToken;
		}
		
		/// <summary>
		/// The base step on the context runs before ProcessRequest, which relies on the base fields
		/// it prepares.
		/// </summary>
		public void ExecuteQuery(IRequestContext dataStoreInterface_context)
		{
            // base方法重载
            ((FeedReaderBase)this).y(dataStoreInterface_context);
			// 现在定义查询要获取的表
            ProcessRequest(dataStoreInterface_context);
		}

        public void ProcessRequest(IRequestContext contextInformationBlock)
        {
			// Stored in CurrentQuery so ProcessPage can use the query's parts when the first page
			// arrives.
			CurrentQuery = (QueryStatement) contextInformationBlock.Yl("query");

			QueryDescriptor fromTables = CurrentQuery.d();
			string tableName = fromTables.M();
			BatchRequest treeMetaData = FeedReaderBase.E(N, contextInformationBlock, dlg, fromTables.XF().S(), fromTables.XF().p(), tableName, true);
			ColumnDefinition[] columns = Capabilities.W(contextInformationBlock, fromTables.XF().S(), ODataHelper.hY(fromTables.XF().p()) ? treeMetaData.r():fromTables.XF().p(), tableName);
			// F is only replaced when n() holds; later UrlBuilder.fD receives F either way.
			if (((FeedReaderBase)this).n())
			{
				F = ResultSetFactory.r((IDataContext) N, treeMetaData, fromTables.XF(), new RowArray(columns));
			}
			// Tables marked "other:executeAsSP" skip all URL building: the stored procedure runs
			// at once and its rows go straight into the result.
			if (ODataHelper.Kq(treeMetaData.jm("other:executeAsSP"), false))
			{
				ExecuteStoredProcedure(fromTables, tableName, columns);
				return;
			}
			// A builder preset by a subclass is kept, so its settings survive.
			if (UrlBuilder == null)
			{
				UrlBuilder = new FilterBuilderBase();
			}
			// A "FeedURL" entry takes priority over "url" for dlh; only with a feed URL is the
			// "other:feedpotentialxpath" value copied as "FeedPotentialXpath".
			if (!ODataHelper.hY(dlg.vR("FeedURL")))
			{
				dlh = dlg.vR("FeedURL");
				if (!ODataHelper.hY(treeMetaData.jm("other:feedpotentialxpath")))
				{
					dlg.bl("FeedPotentialXpath", treeMetaData.jm("other:feedpotentialxpath"));
				}
			}

			if (ODataHelper.hY(dlh)) 
			{
				dlh = dlg.vR("url");
			}

			FilterEnabled = N.OA("SupportsFilter", FilterEnabled);
			// Without server-side filtering, client paging is turned off as well.
			if (!this.FilterEnabled)
			{
				ClientPagingEnabled = false;
			}
			
			bool supportsExpand = ODataHelper.Kq(N.wR("SupportsExpand"), true);
			SupportsFormulas = N.OA("SupportsFormulas", SupportsFormulas);
			SupportsLike = N.OA("SupportsLike", SupportsLike);
			UrlBuilder.fY(N.OA("UseGMT", false));
			// GMT conversion is on when either "convertdatetimetogmt" or "ConvertToGMT" is true;
			// the lower-case key is checked first.
			UrlBuilder.V(N.OA("convertdatetimetogmt", false) ? N.OA("convertdatetimetogmt", false):N.OA("ConvertToGMT", false));

			UrlBuilder.a(t());
			UrlBuilder.J(y());
			UrlBuilder.k(I());
			UrlBuilder.n(dln);
			UrlBuilder.fu(SupportsFormulas);
			UrlBuilder.fx(SupportsLike);
			UrlBuilder.ft(base.m);
			UrlBuilder.fP(UseStrictUrls);
			UrlBuilder.f(N.Ou("MaxFilterLength", UrlBuilder.U()));
			UrlBuilder.fc(N.OA("SupportsCount", UrlBuilder.b));

			// A ServerPaging value already set to true, for example by a subclass, is not
			// overridden by UseClientSidePaging.
			if (!ServerPaging)
			{
				ServerPaging = UseClientSidePaging();
			}
			bool insertedSetName = false;
			string entitySetName = null;
			// A configured EntitySetName wins over the name from the table metadata; either way
			// the chosen name goes to dlg as "entityset" and is used for the select string.
			if (ODataHelper.hY(EntitySetName))
			{
				dlg.bl("entityset", entitySetName = treeMetaData.B());
			}
			else
			{
				dlg.bl("entityset", entitySetName = EntitySetName);
			}
			string tableKindString = ODataHelper.KI(DefaultTableKind, treeMetaData.jm("other:TableKind"));
			// Navigation tables ("navigation_set" or "navigation_single") turn off the id URL and
			// take the navigation branch below.
			if (ODataHelper.Ko(tableKindString, "navigation_set") || ODataHelper.Ko(tableKindString, "navigation_single"))
			{
				insertedSetName = true;
				dlj = false;
			}

			UrlBuilder.fh(tableKindString);
			UrlBuilder.Q(N.wR("CollectionFilterMode"));

			UrlBuilder.t(Capabilities.y(contextInformationBlock, FeedReaderBase.U(N, dlg, fromTables.XF()), FeedReaderBase.d(N, dlg, fromTables.XF()), tableName));
			UrlBuilder.E(string.Concat(U()));

			UrlBuilder.x(TableUrlUtil.E((IDataContext) N, dlh));
			UrlBuilder.B(TableUrlUtil.V(N, dlh));
			UrlBuilder.fi(GetExpandMode(N));
			UrlBuilder.fD(F);
			
			dlg.bl("useidurl", string.Concat(dlj));
			// 处理导航属性
			string tableKind = "Collection";
			bool parentIsSingle = false;
			// For non-navigation tables the kind is normalised: an empty kind becomes "EntitySet",
			// and anything other than EntitySet, Collection, Singleton or Entity becomes
			// "Singleton"; for example "Feed" becomes "Singleton".
			if (!insertedSetName)
			{
				tableKind = tableKindString;
				if (ODataHelper.hY(tableKind))
				{
					tableKind = "EntitySet";
				}
				if (!"EntitySet".Equals(tableKind) && !"Collection".Equals(tableKind))
				{
					if (!"Singleton".Equals(tableKind) && !"Entity".Equals(tableKind))
					{
						tableKind = "Singleton";
					}
				}
				dlg.bl("parentType", tableKind);
			}
			bool isNavigating = false;
			bool navigationEntity = false;
			dlg.bl("urltype", "search");
			string tableHref = "";
			// With the id URL on, the query's "id" value, if any, becomes the URL to fetch; every
			// paging mode is then switched off because a single addressed resource is read.
			if (dlj)
			{
				tableHref = Capabilities.sG(CurrentQuery.p().XD(), "id");
			}

			if (!ODataHelper.hY(tableHref))
			{
				dlg.bl("url", tableHref);
				dlg.bl("urltype", "id");
				isNavigating = true;
				ServerPaging = false;
				SkipEnabled = false;
				ClientPagingEnabled = false;
				UseSkipCount = false;
			} else {
				if (insertedSetName)
				{
					// OK, this is a navigation property, we need to take some special 
					// action if this is the case
					UrlBuilder.W(true);
					UrlBuilder.ff(tableKindString);
					// "navigation_set" becomes "Collection" and "navigation_single" becomes
					// "Entity"; the parent type is "EntitySet" unless the metadata says the parent
					// is single.
					tableKind = "navigation_set".Equals(tableKindString) ? "Collection" : "Entity";

					dlg.bl("navigationType", tableKind);
					parentIsSingle = ODataHelper.Kq(treeMetaData.jm("other:ParentIsSingle"), false);
					if (!parentIsSingle)
					{
						dlg.bl("parentType", "EntitySet");
					}
					else 
					{
						dlg.bl("parentType", tableKind.Equals("Collection")?"EntitySet":"Singleton");
					}
					// A resolved navigation entity rewrites url, tablehref and entityset and
					// counts as navigating; otherwise, with a collection parent, the last segment
					// of the table href goes to UrlBuilder.fE and parent id columns are recorded.
					isNavigating = navigationEntity = TryResolveNavigationEntity(contextInformationBlock, dlg, treeMetaData, columns, fromTables);
					if (!navigationEntity && !parentIsSingle)
					{
						string a_string = treeMetaData.jm("other:TableHref");
						if (ODataHelper.hY(UrlBuilder.doa))
						{
							UrlBuilder.fE(StringUtil.G(a_string, a_string.LastIndexOf('/') + 1));
						}
						AddParentIds(columns, dlg);
					}
				}
			}

			// Traced cases: a plain EntitySet keeps paging; a plain Singleton or Entity stops it;
			// a navigation table with a single parent stops it; a resolved navigation entity of
			// single kind stops it; a navigation collection under a collection parent keeps it.
			bool singleKind = tableKind.Equals("Entity") || tableKind.Equals("Singleton");
			bool keepPaging = (navigationEntity || insertedSetName || !singleKind)
				&& (navigationEntity || !insertedSetName || !ODataHelper.Kq(treeMetaData.jm("other:ParentIsSingle"), false))
				&& (!navigationEntity || !singleKind);
			if (!keepPaging)
			{
				SkipEnabled = false;
				ClientPagingEnabled = false;
				UseSkipCount = false;
				ServerPaging = false;
			}

			UrlBuilder.hc(fromTables);

			this.SetCollectionsMetadata(dlg, columns, insertedSetName);

			string selectStr = UrlBuilder.p(dlh, entitySetName, treeMetaData.jm("other:TableHref"));
			string countStr = UrlBuilder.n();
			
			// A count-only request turns every paging mode off and the select entry off (dlo
			// false), since only a count comes back.
			if (ODataHelper.Ko(countStr, "CountOnly"))
			{	
				// Keep paging off if we are only asking for a count
				dlo = false;
				
				SkipEnabled = false;
				UseSkipCount = false;
				ClientPagingEnabled = false;
				ServerPaging = false;
				if (!ODataHelper.hY(selectStr))
				{
					selectStr = "";
				}
			}
			
			PageSource = (IPageSource) contextInformationBlock.Yl("pageprovider");

			// Without server paging the top is set here; with server paging it is set below, only
			// when resuming from a server page token.
			if (!ServerPaging)
			{
				PageSize = ResolvePageSize();
				TopCount = this.GetTopCount(fromTables.C(), PageSize);
			}
			
			PageNumber = 0;
			
			string applyParameter = UrlBuilder.G();

            // dlk is set only for a plain search with no apply, filtering on, a select string and
            // no BaseUrl; then the select string itself is used as an id URL further down.
            dlk = ODataHelper.hY(applyParameter) && FilterEnabled && !ODataHelper.hY(selectStr) && ODataHelper.hY(BaseUrl) && "search".Equals(dlg.vR("urltype"));

			NextRows = new NextRowsToken(base.Y.YY("rows@next"));
            // Resuming from a server page recomputes the top and starts SkipCount at 0.
            if (ServerPaging && NextRows.n() == NextLinkKind.ServerPage && !dlk)
			{
				PageSize = ResolvePageSize();
				int fromTablec = fromTables.C();
				TopCount = this.GetTopCount(fromTablec, PageSize);
				SkipCount = 0;
				if (PageSource is ClientPageSource)
				{
					if (IsClientPagingEnabled)
					{
						((ClientPageSource) PageSource).I(true);
					}
					else 
					{
						// The query's own row limit replaces the top only when client paging is
						// on, the builder allows it, this is not a navigation table and the limit
						// is smaller; for example TopCount 1000 and a limit of 100 give 100, while
						// a limit of -1 gives 0 and leaves 1000.
						int actualTop = ClientPagingEnabled && UrlBuilder.a() && !insertedSetName && fromTables.C() > - 1 ? fromTables.C():0;
						if (actualTop > 0 && actualTop < TopCount)
						{
							TopCount = actualTop;
						}
						((ClientPageSource) PageSource).I(false);
						((ClientPageSource) PageSource).M(TopCount);
						((ClientPageSource) PageSource).TK("foo");
						// This return skips the key, select, URL and column setup and the request
						// itself; only the ClientPageSource settings are made.
						return;
					}
				}
			}
            else if (ServerPaging && NextRows.n() == NextLinkKind.ClientPage && !dlk)
            {
                // Resuming from a client page token: the token's offset becomes SkipCount and its
                // size becomes both TopCount and PageSize.
                int clientInMemoryPage = NextRows.x();
                TopCount = NextRows.y();
                PageSize = this.TopCount;
                SkipCount = clientInMemoryPage;
            }
			else if (NextRows.n() == NextLinkKind.Url || NextRows.n() == NextLinkKind.RabbitHole)
			{
				// A URL or rabbit-hole token is fetched as given and counts as navigating, so the
				// computed table href is used below.
				UseDirectUrl(NextRows.ToString());
				isNavigating = true;
			}
			else if (NextRows.n() == NextLinkKind.CustomParams)
			{
				dlg.bl("customurlparams", NextRows.ToString());
			}
			else if (NextRows.n() == NextLinkKind.ResetTop)
			{
				OnQueryStarting();
			}

			string fieldName = "";
			ColumnList<ColumnDefinition> businessViewColumns = new ColumnList<ColumnDefinition>();
			// Key names and types are comma separated in matching order; for key columns A and B
			// both lists hold two entries, "A,B" and their two type strings.
			if (!dlj)
			{
				TextBuffer keyNames_string_builder = new TextBuffer();
				TextBuffer keyTypes_string_builder = new TextBuffer();
                foreach(ColumnDefinition dbColumnMetaData in columns)
                {
					string jmString = FeedReaderBase.xy(dbColumnMetaData);
					// Only key columns go into keynames/keytypes, and the "EvdeFen.Id" column is
					// always left out.
					if (!dbColumnMetaData.Z() || jmString.Equals("EvdeFen.Id"))
					{
						continue;
					}
					if (keyNames_string_builder.y() > 0)
					{
						keyNames_string_builder.vc(",");
						keyTypes_string_builder.vc(",");
					}
					
					keyNames_string_builder.vc(jmString);

					keyTypes_string_builder.vc(FeedReaderBase.r(dbColumnMetaData.C()));
					
					businessViewColumns.Add(dbColumnMetaData);
				}
				
				// This "false" is overwritten at the end by the final dlj value.
				dlg.bl("useidurl", "false");
				dlg.bl("keynames", keyNames_string_builder.ToString());
				dlg.bl("keytypes", keyTypes_string_builder.ToString());
			}

			bool expandOrApply = false;
			// Select, filter, top, skip, apply, orderby and count are only worked out when no
			// direct URL was set by a next-link token.
			if (ODataHelper.hY(dlg.vR("directurl")))
			{
				string tempSelectStr = UrlBuilder.p();
				
				if (TopCount > 0)
				dlg.bl("top", string.Concat(TopCount));
				// An explicit SkipCount wins; otherwise the query's own offset is used, or an
				// empty skip when that offset is -1 or below.
				if (SkipCount > -1 && UseSkipCount)
				{
					dlg.bl("skip", string.Concat(SkipCount));
				}
				else if (UseSkipCount)
				{
					dlg.bl("skip", fromTables.k() <= -1 ? "":string.Concat(fromTables.k()));
				}

				tempSelectStr = this.BuildSelectList(tempSelectStr, businessViewColumns, insertedSetName, navigationEntity);

				// A $apply request turns off both the select entry and the filter entry.
				if (!ODataHelper.hY(applyParameter))
				{
					dlo = false;
					FilterEnabled = false;
					expandOrApply = true;
				}
				// With dlk the select string is sent as an id URL; any top and skip entries are
				// removed again and server paging stops.
				if (dlk)
				{
					dlg.bl("urltype", "id");
					dlg.bl("url", selectStr);
					FilterEnabled = false;
					if (ServerPaging)
					{
						dlg.vs("top");
						dlg.vs("skip");
						ServerPaging = false;
					}
				}
				dlg.bl("select", dlo? tempSelectStr:"");
				dlg.bl("filter", FilterEnabled? UrlBuilder.M():"");
				dlg.bl("apply", applyParameter);
				// Order is kept when skipping is allowed or an apply is sent, so pages stay
				// consistent.
				dlg.bl("orderby", SkipEnabled || !ODataHelper.hY(applyParameter)? UrlBuilder.d():"");
				if (countStr.Equals("CountOnly"))
				{
					ServerPaging = false;
				}
				dlg.bl("count", countStr);
			}

			// A configured TableHref replaces the computed URL only when not navigating; otherwise
			// the href comes from GetNavigationHref or the table metadata.
			if (!(isNavigating || ODataHelper.hY(TableHref)))
			{
				dlg.bl("tablehref", TableHref);
				dlg.bl("url", BaseUrl);
				dlg.bl("urltype", UrlType);
			}
			else
			{
				String tableHrf = ODataHelper.KI(GetNavigationHref(), treeMetaData.jm("other:TableHref"));
				if (insertedSetName)
				{
					if (ODataHelper.hY(dlg.vR("apply")))
					{
						if (ODataHelper.Ko(treeMetaData.jm("other:TableKind"), "navigation_set"))
						{
							dlg.bl("kind", "EntitySet");
						}
						else
						{
							dlg.bl("kind", "Singleton");
						}

                        if (!parentIsSingle)
						{
							if (!navigationEntity)
                            {
								expandOrApply = !ODataHelper.hY(UrlBuilder.H());
								dlg.bl("expand", UrlBuilder.H());
								if (!(isNavigating && !dlg.vR("url").Contains("$expand=")))
								{
									// The last path segment becomes PushOnNavigation unless
									// navigating to a URL that has no $expand; the href is then
									// cut back to its parent path.
									this.PushOnNavigation = StringUtil.G(tableHrf, tableHrf.LastIndexOf('/') + 1);
									dlg.bl("pushonnavigation", this.PushOnNavigation);
								}
							} 
							else 
							{
								dlg.bl("parentType", "navigation_set".Equals(tableKindString) ? "EntitySet" : "Singleton");
							}
							tableHrf = StringUtil.H(tableHrf, 0, tableHrf.LastIndexOf('/'));
						}
					}
					else 
					{
						if (!ODataHelper.hY(tableHrf))
						{
							this.PushOnNavigation = StringUtil.G(tableHrf, tableHrf.LastIndexOf('/') + 1);
							tableHrf = StringUtil.H(tableHrf, 0, tableHrf.LastIndexOf("/"));
						}
					}
				}
				else
				{
					dlg.bl("kind", tableKindString);
					if (supportsExpand)
					{
						expandOrApply = !ODataHelper.hY(UrlBuilder.H());
						dlg.bl("expand", UrlBuilder.H());
					}
					else
					{
						expandOrApply = false;
					}
				}
				// With no href from the hook, the metadata or the navigation steps, the table name
				// is joined onto dlh.
				if (ODataHelper.hY(tableHrf))
				{
					tableHrf = dlh + ODataHelper.hj(tableName);
				}

				if (!navigationEntity)
				{
					if (dlg.vR("urltype").Equals("search"))
					{
						dlg.bl("url", tableHrf);
						dlg.bl("urltype", "entityhref");
						dlg.bl("tablename", tableName);
						if (!ODataHelper.hY(fieldName))
						{
							string lowerFieldName = fieldName.ToLower();
							if (!(lowerFieldName.StartsWith("http://") || lowerFieldName.StartsWith("https://")))
							{
								int tablehrfLength = tableHrf.LastIndexOf("/");
								if (tablehrfLength == tableHrf.Length + 1)
								{
									tableHrf = StringUtil.H(tableHrf, 0, tableHrf.Length - 1);
									tablehrfLength = tableHrf.LastIndexOf("/");
								}
								fieldName = StringUtil.H(tableHrf, 0, tablehrfLength) + "/" + fieldName;
							}
							dlg.bl("url", fieldName);
						}
					}
					dlg.bl("tablehref", tableHrf);
				}
			}
			
			// These steps run after the URL is settled because they read the final dlg entries and
			// fill the maps u receives with each page.
			this.CollectDateTimeColumns(treeMetaData);
			if (UrlBuilder.Z())
			{
				dlg.bl("nestedExpandNavigationName", UrlBuilder.dob);
			}
			if (!ODataHelper.hY(ParentType))
			{
				dlg.bl("parenttype", ParentType);
			}

            // 列定义
            this.d(dlg);

            r(dlg, treeMetaData);

            FillMappedValues(columns, "other:reflectvalue", fromTables.XD(), ReflectedValueMap);

			mappedColumns = wD(columns, insertedSetName, expandOrApply);

			// Written again because TryResolveNavigationEntity and the key step may have changed
			// dlj or this entry.
			dlg.bl("useidurl", string.Concat(dlj));

			// The OnCompleted hook runs before the request is sent, so subclasses can still change
			// dlg.
			OnCompleted();
			contextInformationBlock.Re(new FeedRequest(), dlg, this);

            // Handles a page still held in previousPage as a first request; on a fresh reader
            // previousPage is null and nothing happens.
            this.ProcessPage(previousPage, true);
		}
		
		protected internal virtual void OnQueryStarting()
		{
		}
		
		/// <summary>
		/// Determines the number of rows that will be paged in memory (when in memory paging is done).
		/// This will also validate the 'PageSize' value being set in the DSN dialog
		/// </summary>
		/// <returns>Number of rows to be paged in memory</returns>
		protected internal virtual int ResolvePageSize()
		{
			// A value below 1 throws; a value above a MaxPageSize greater than 1 is clamped and
			// logged. For example a "pagesize" of 5000 with MaxPageSize 1000 returns 1000 and
			// writes a trace entry if N.wO() returns a sink.
			int resultSetPageSize = ODataHelper.KY(dlg.vR("pagesize"), N.Ou("PageSize", 1000)); 
			if (resultSetPageSize < 1)
			{
				throw ErrorFactory2.f("500", "The given value {0} for the connection property PageSize is invalid. It must be > 0", resultSetPageSize);
			}
			
			if (MaxPageSize > 1)
			{
				if (resultSetPageSize > MaxPageSize)
				{
					int requestedPageSize = resultSetPageSize;
					resultSetPageSize = MaxPageSize;
					TraceSink context_helper = N.wO();
					if (context_helper != null)
					{
						int log_level = 1;
						ErrorCategory log_code_category = ErrorCategory.S;
						string feed_behavior_changed_string = "The value '{0}' provided for the connection property PageSize is invalid. Falling back to the default value '{1}'";
						context_helper.D(log_level, log_code_category, ErrorFactory2.M(feed_behavior_changed_string, requestedPageSize, MaxPageSize), new object[]{});
					}
				}
			}

			int pageSize = resultSetPageSize;
			
			return pageSize;
		}
		
		/// <summary>
		/// The first argument is the query's row limit and the second the page size. Client paging
		/// off gives -1. Without server paging a limit of 50 gives 50 and 0 gives -1. With server
		/// paging a limit of 50 under a page size of 1000 gives 50 and turns off UseSkipCount; a
		/// limit of 0 gives 1000.
		/// </summary>
		private int GetTopCount(int pagesize, int firstRows)
		{
			int actualTop;
			if (!ClientPagingEnabled)
			{
				actualTop = - 1;
			}
			else if (!ServerPaging)
			{
				actualTop = pagesize > 0 ? pagesize:- 1;
			}
			else
			{
				if (pagesize > 0 && pagesize < firstRows)
				{
					UseSkipCount = false;
					actualTop = pagesize;
				}
				else
				{
					actualTop = firstRows;
				}
			}
			
			return actualTop;
		}
		
		/// <summary>
		/// Called with PageSize from WriteClientPageMarker: with PageSize 1000 it turns true once
		/// PageNumber reaches 1000, and earlier when PushOnNavigation is set or pagingStarted is
		/// on.
		/// </summary>
		public virtual bool IsPageLimitReached(int firstRows)
		{
			bool queryPagingNeeded = PageNumber >= firstRows || !ODataHelper.hY(this.PushOnNavigation) || pagingStarted;
			return queryPagingNeeded;
		}

		/// <summary>
		/// Returns null by default, so ProcessRequest falls back to the metadata's table href.
		/// </summary>
		public virtual string GetNavigationHref()
		{
			string relativeNativeUrlString = null;
			return relativeNativeUrlString;
		}

		/// <summary>
		/// 虚拟方法，由其子类扩展，便于针对具体数据源进行修改
		/// </summary>
		protected internal virtual void OnRowsAdded(RowArray columns, PropertyBag props)
		{
		}
		
		public virtual void OnCompleted()
		{
			//	do nothing by default
		}
		
		/// <summary>
		/// Tells us if the Provider supports Client-side paging.
		/// </summary>
		protected internal virtual bool UseClientSidePaging()
		{
			// Only consulted by ProcessRequest when ServerPaging is not already on.
			bool clientPagingSupported = N.OA("UseClientSidePaging", false);
			return clientPagingSupported;
		}
		
		protected internal virtual string BuildSelectList(string selectStr, ColumnList<ColumnDefinition> businessViewColumns, bool insertedSetName, bool blnNavigationEnabled)
		{
			// A select list containing '*' is returned as it is; otherwise each key column not
			// already found in the text is added after a comma. Presence is a plain substring
			// test, and for navigation tables columns whose FeedReaderBase.I value equals
			// blnNavigationEnabled are left out.
			if (!(ODataHelper.hY(selectStr) || selectStr.IndexOf('*') != -1))
			{
				ColumnEnumerator2<ColumnDefinition> columnEnumerator = businessViewColumns.I();
				try
				{
					while (columnEnumerator.MoveNext())
					{
						ColumnDefinition column = columnEnumerator.Current;
						string selectColumn = FeedReaderBase.xy(column);
						bool skipColumn = selectStr.IndexOf(selectColumn) != -1
							|| (insertedSetName && blnNavigationEnabled == FeedReaderBase.I(column));
						if (!skipColumn)
						{
							selectStr = selectStr + "," + selectColumn;
						}
					}
				}
				finally
				{
					if (columnEnumerator != null)
					{
						((IDisposable) columnEnumerator).Dispose();
					}
				}
			}
			
			return selectStr;
		}

		private string UseDirectUrl(string targetUrl)
		{
			// The RewriteUrl hook runs first. Unless the URL has $expand or AllowDirectExpand is
			// false, the navigation entries and PushOnNavigation are cleared, since the direct URL
			// already points at the target.
			targetUrl = this.RewriteUrl(targetUrl);
			if (!(targetUrl.Contains("$expand=") || !AllowDirectExpand))
			{
				dlg.vs("pushonnavigation");
				dlg.vs("parentType");
				dlg.vs("navigationType");
				this.PushOnNavigation = "";
			}
		
			dlg.bl("url", targetUrl);
			dlg.bl("directurl", targetUrl);
			dlg.bl("urltype", "direct");
			return targetUrl;
		}

        public virtual string RewriteUrl(string targetUrl)
		{
			string encodedUrl = targetUrl;
			return encodedUrl;
		}
		
		private void ExecuteStoredProcedure(QueryDescriptor fromTable, string tableName, ColumnDefinition[] businessViewColumns)
		{
			// Only columns flagged "other:reflectvalue" with an equality value in the query's
			// condition become parameters; names and values are kept in matching order.
			ColumnList<string> spNames = new ColumnList<string>();
			ColumnList<string> spValues = new ColumnList<string>();
			foreach(ColumnDefinition column in businessViewColumns){
				if (ODataHelper.Kq(column.jm("other:reflectvalue"), false))
				{
					string value = FindParameterValue((ExpressionNode) fromTable.XD(), column.k());
					if (value != null)
					{
						spNames.Add(column.k());
						spValues.Add(value);
					}
				}
			}

			TextBuffer input_params = new TextBuffer();
			for (int i = 0; i < spNames.Ds(); i++)
			{
				if (i > 0)
				{
					input_params.vc(",");
				}
				// Each parameter is written as name='value' with every ' in the value doubled; for
				// example Name with O'Neil gives Name='O''Neil'.
				input_params.vc(spNames.bh(i)).vc("='").vc(spValues.bh(i).Replace("'", "''")).vc("'");
			}

			QueryStatement returnQuery = QueryStatement.f("EXECUTE " + tableName + " " + input_params.ToString());
			try
			{
				// Each result row gets the input parameters first, then every output column, with
				// nulls kept as null and other values turned to text. Any exception is wrapped in
				// ClientException.
				var resultReader = N.wR().uN(new ExecuteCommand(N, new CommandParameters(returnQuery, 1)), new CommandResultOptions(), 0);
				while (resultReader.Rg())
				{
					for (int i = 0; i < spNames.Ds(); i++)
					{
						base.Y.bA(spNames.bh(i), spValues.bh(i));
					}
					foreach (ColumnDefinition row_for_out_columns in resultReader.Rc())
					{
						object col_for_out_columns = resultReader.wu(row_for_out_columns.S());
						base.Y.bA(row_for_out_columns.k(), col_for_out_columns == null ? null:col_for_out_columns.ToString());
					}
					base.Y.hs();
				}
			}
			catch (System.Exception de)
			{
				throw new ClientException(de);
			}
		}
		
		protected internal virtual void SetCollectionsMetadata(PropertyBag props, ColumnDefinition[] businessViewColumns, bool insertedSetName)
		{
			TextBuffer collections_string_buffer = new TextBuffer();
			// reflectPath is read here but not used further in this method.
			int reflectPath = props.vw("elementmap:path");
			foreach(ColumnDefinition dbColumnMetaData in businessViewColumns)
			{
				// Collection columns are listed unless this is a navigation table and the column
				// is a key; an internal column name replaces the display name, passed through
				// ODataHelper.PJ with "." and "_".
				if (!(insertedSetName && dbColumnMetaData.Z()) && ODataHelper.Kq(dbColumnMetaData.jm("other:iscollection"), false))
				{
					string a_string = dbColumnMetaData.k();
					if (!ODataHelper.hY(dbColumnMetaData.jm("other:internalcolumnname")))
					{
						a_string = ODataHelper.PJ(dbColumnMetaData.jm("other:internalcolumnname"), ".", "_");
					}
					collections_string_buffer.vc((collections_string_buffer.y() > 0 ? ",":"") + a_string);
				}
				
				// Names containing '[' or ']' are passed as "renamepath" and in lower case as
				// "rename".
				if (dbColumnMetaData.k().IndexOf('[') > - 1 || dbColumnMetaData.k().IndexOf(']') > - 1)
				{
					props.be("renamepath", dbColumnMetaData.k());
					props.be("rename", dbColumnMetaData.k().ToLower());
				}
			}
			
			props.bl("collections", collections_string_buffer.ToString());
		}
		
		private bool TryResolveNavigationEntity(IRequestContext dataStoreInterface_context, PropertyBag props, BatchRequest treeMetaData, ColumnDefinition[] businessViewColumns, QueryDescriptor fromTable)
		{
			string entitySetHref = treeMetaData.jm("other:TableHref");
			string collectionName = StringUtil.G(entitySetHref, entitySetHref.LastIndexOf('/') + 1);
			bool isCollectionEntity = FeedReaderBase.H(businessViewColumns, (IDataContext) N, fromTable, ODataHelper.Kq(treeMetaData.jm("other:ParentIsSingle"), false));
			bool navigationEntity;
			// A key-addressed href is only tried when the columns are not a collection entity and
			// UrlBuilder.Z() is false. dlj is cleared while building the href and restored only on
			// success, so on failure it stays false.
			if (!(isCollectionEntity || UrlBuilder.Z()))
			{
				bool useidurl_value = dlj;
				dlj = false;
				// Try constructing an href to query this entity by its key(s)
				string navigationEntityHref = this.t(fromTable.XD(), treeMetaData, U());
				if (!ODataHelper.hY(navigationEntityHref))
				{
					CollectKeyValues(businessViewColumns, ReflectedValueMap, fromTable.XD());
					dlj = useidurl_value;
					dlg.bl("url", navigationEntityHref);
					dlg.bl("tablehref", navigationEntityHref);
					dlg.bl("entityset", collectionName);
					dlg.bl("urltype", "search");
					SearchRequested = true;
					navigationEntity = true;
				}
				else 
				{
					navigationEntity = false;
				}
			}
			else 
			{
				navigationEntity = false;
			}
			return navigationEntity;
		}
		
		private static void AddParentIds(ColumnDefinition[] businessViewColumns, PropertyBag props)
		{
			foreach(ColumnDefinition column in businessViewColumns){
				if (!(FeedReaderBase.I(column)))
				{
					continue;
				}
				// Each parent id column is listed under "parentid:" plus its internal column name.
				props.bl("parentid:" + column.jm("other:internalcolumnname"), column.k());
			}
		}
		
		private static void CollectKeyValues(ColumnDefinition[] businessViewColumns, StringMap<string, string> columnValueMap, ErrorHandler fromSubstituteURL)
		{
			foreach(ColumnDefinition dbColumnMetaData in businessViewColumns)
			{
				// Only columns that are both keys and parent id columns have their values from the
				// condition stored.
				if (!dbColumnMetaData.Z() || !FeedReaderBase.I(dbColumnMetaData))
				{
					continue;
				}
				string dbColumnValue = Capabilities.sG(fromSubstituteURL, dbColumnMetaData.k());
				if (!ODataHelper.hY(dbColumnValue))
				{
					columnValueMap.S(dbColumnMetaData.k(), dbColumnValue);
				}
			}
		}
		
		protected internal virtual void FillMappedValues(ColumnDefinition[] businessViewColumns, string contextKey, ErrorHandler fromSubstituteEntity, StringMap<string, string> businessViewColumnMap)
		{
			foreach(ColumnDefinition dbColumnMetaData in businessViewColumns)
			{
				// Only columns flagged true under contextKey are read; a null condition leaves the
				// map unchanged.
				if (ODataHelper.hY(dbColumnMetaData.jm(contextKey)) || !ODataHelper.Kq(dbColumnMetaData.jm(contextKey), false))
				{
					continue;
				}
				if (fromSubstituteEntity != null)
				{
					string dbColumnValue = Capabilities.sG(fromSubstituteEntity, dbColumnMetaData.k());
					if (!ODataHelper.hY(dbColumnValue))
					{
						businessViewColumnMap.S(dbColumnMetaData.k(), dbColumnValue);
					}
				}
			}
		}
		
		protected internal virtual void CollectDateTimeColumns(BatchRequest treeMetaData)
		{
			// Nothing is collected without dln, or when its time zone has a zero base offset.
			if (!ODataHelper.hY(dln))
			{
				if (!this.HasTimeZoneOffset())
				{
					return ;
				}
				RowArray profileBusinessViews = Capabilities.y(base.Y, treeMetaData.y(), treeMetaData.r(), treeMetaData.B());
				for (int businessViewIndex = 0; businessViewIndex < profileBusinessViews.G(); businessViewIndex++)
				{
					ColumnDefinition dbColumnMetaData = profileBusinessViews.S(businessViewIndex);
					// Only columns whose C() is 6 and whose internal type is "Edm.DateTime" are
					// kept, lower-cased, so later lookups must use lower-case names.
					if (dbColumnMetaData.C() == 6 && "Edm.DateTime".Equals(dbColumnMetaData.jm("other:internaldatatype")))
					{
						this.DateTimeColumns.Add(dbColumnMetaData.k().ToLower());
					}
				}
			}
		}

		private bool HasTimeZoneOffset()
		{
			bool convertDateTimeToGMT = true;
			System.TimeZoneInfo pTimeZoneInfo = DateTimeProvider.jI(dln);
			System.TimeSpan TimeZoneOffset = pTimeZoneInfo.BaseUtcOffset;
			
			// A zone with a zero base offset, such as UTC, needs no conversion; one at +02:00
			// does. Daylight saving is not considered, only the base offset.
			if (TimeZoneOffset == System.TimeSpan.Zero)
			{
				convertDateTimeToGMT = false;
			}
			return convertDateTimeToGMT;
		}
		
		public virtual void SetCurrentPage(PropertyBag props)
		{
			// The new page is held back and the one from the previous call is processed, so each
			// page is handled one call late.
			this.OnRowsAdded(UrlBuilder.dnv, props);
			
			ProcessPage(previousPage, false);
			previousPage = props;
		}

        private void ProcessPage(PropertyBag prop, bool b1stReq)
        {
			if (prop == null)
				{
					return ;
				}
				
			// On the first page only, "odata:count" is copied to "count" when "count" is missing,
			// and the page is matched to the query's parts.
			if (isFirstPage && CurrentQuery != null && prop.hN())
			{
				global::PropertyBag feedInfoMap = (global::PropertyBag) (object) prop.hm();
				if (feedInfoMap.ContainsKey("odata:count") && !feedInfoMap.ContainsKey("count"))
				{
					feedInfoMap.S("count", feedInfoMap.S("odata:count"));
				}
				
				Capabilities.sD(prop, CurrentQuery.p().Xb());
			}
			
			// A page that starts paging through "meta:keeppaging" stops here: PageNumber is not
			// raised and u is not called for it.
			bool metadataKeepPaging = ShouldKeepPaging(prop.vR("meta:keeppaging"));
			if (metadataKeepPaging)
			{
				return ;
			}
			
			++PageNumber;
			this.HandleNextLink(b1stReq, prop);
			// The first page is always passed to u as a first request, whatever b1stReq says.
			u(prop, isFirstPage?true:b1stReq, mappedColumns, PushOnNavigation, PageNumber, ServerPaging, TopCount, ReflectedValueMap, DateTimeColumns);
			
			isFirstPage = false;
			
		}
		
		/// <summary>
		/// Given the data structure returned from this request, and the flags set by the analyzer base, 
		/// determine if we need to follow the "@next" and other types of response 
		/// paging behavior.
		/// </summary>
		public virtual void HandleNextLink(bool restart, PropertyBag props)
		{
			// Next links are handled only on the first page or a restart. Order of preference:
			// forward the feed's own link, then follow "meta:nextpage" on a restart, then write a
			// client page marker under server paging.
			bool processNextPage = isFirstPage || restart;
			if (processNextPage)
			{
				if (FollowNextLinks)
				{
					ForwardNextLink(props, isFirstPage);
				}
				else if (restart && props.hm().ContainsKey("meta:nextpage") && !ODataHelper.hY(props.vR("meta:nextpage")))
				{
					this.FollowNextPage(props.vR("meta:nextpage"));
				}
				else if (ServerPaging)
				{
					this.WriteClientPageMarker(restart);
				}
			}
		}
		private void ForwardNextLink(PropertyBag props, bool blnClientPagingPull)
		{
			// Only the first page forwards a link; later calls return at once.
			if (!blnClientPagingPull)
			{
				return ;
			}
			string nextLink = FeedReaderBase.o(props, dlg);
			if (!ODataHelper.hY(nextLink))
			{
				((IPageMarkerSink) PageSource).TK(nextLink);
			}
		}
		
		public virtual void WriteClientPageMarker(bool restart)
		{
			// A marker is written only under server paging, on a restart, and once
			// IsPageLimitReached(PageSize) holds. A ClientPageSource without IsClientPagingEnabled
			// gets "foo" plus PageNumber, for example "foo3"; otherwise SkipCount plus PageNumber
			// and TopCount fill "CLIENTPAGE={0}:{1}", so SkipCount 0, PageNumber 2 and TopCount
			// 500 give 2 and 500.
			if (!(!ServerPaging || !restart || !IsPageLimitReached(PageSize)))
			{
				if (!((PageSource is ClientPageSource) && !IsClientPagingEnabled))
				{
					((IPageMarkerSink) PageSource).TK(ODataHelper.gg("CLIENTPAGE={0}:{1}", string.Concat(SkipCount + PageNumber), string.Concat(TopCount)));
				}
				else 
				{
					((IPageMarkerSink) PageSource).TK(string.Concat("foo", PageNumber));
				}
			}
		}
		
		public virtual bool ShouldKeepPaging(string a_next_page_string)
		{
			bool pagingWithParentUrlRequired;
			// Only the first page can start paging this way. Under server paging a marker is
			// written; otherwise the value is joined to dlh and followed as a URL. A true result
			// makes ProcessPage stop for this page.
			if (isFirstPage && !ODataHelper.hY(a_next_page_string))
			{
				pagingStarted = true;
				if (ServerPaging)
				{
					this.WriteClientPageMarker(true);
				}
				else 
				{
					this.FollowNextPage(CombineUrl(dlh, a_next_page_string));
				}
				pagingWithParentUrlRequired = true;
			}
			else
			{
				pagingWithParentUrlRequired = false;
			}
			return pagingWithParentUrlRequired;
		}
		
		private void FollowNextPage(string nextPageExpression)
		{
			if (nextPageExpression.StartsWith("rabbithole"))
			{
				// split multiple responses
				string[] nextPageExpressions = ODataHelper.Lh(nextPageExpression, "|");
				
				// Drops the first 11 characters of the first piece: "rabbithole" plus one more
				// character.
				nextPageExpressions[0] = nextPageExpressions[0].Substring(11);
				for (int i = 0; i < nextPageExpressions.Length; i++)
				{
					// Only the last piece, and only if it contains "$expand" after its first
					// character, is handed on as the next page; every other piece is queued as a
					// rabbit-hole link.
					if (i == nextPageExpressions.Length - 1 && nextPageExpressions[i].IndexOf("$expand") > 0)
					{
						if (ServerPaging)
						{
							this.WriteClientPageMarker(true);
						}
						else 
						{
							((IPageMarkerSink) PageSource).TK(CombineUrl(dlh, nextPageExpressions[i]));
						}
					}
					else 
					{
						this.AddRabbitHoleLink(CombineUrl(dlh, nextPageExpressions[i]), NextLinkKind.RabbitHole);
					}
				}
			}
			else
			{
				if (!ServerPaging)
				{
					// Without server paging the next URL is skipped when a top above 0 is smaller
					// than PageSize; for example TopCount 50 with PageSize 1000 does not hand on a
					// next URL.
					if (!(TopCount > 0 && TopCount < PageSize))
					{
						((IPageMarkerSink) PageSource).TK(CombineUrl(dlh, nextPageExpression));
					}
				}
				else
				{
					if ((NextRows.n() == NextLinkKind.RabbitHole))
					{
						this.AddRabbitHoleLink(nextPageExpression, NextLinkKind.RabbitHole);
					}
					else
					{
						this.WriteClientPageMarker(true);
					}
				}
			}
		}
		
		public virtual void AddRabbitHoleLink(string nextPageExpression, NextLinkKind returnValueCode)
		{
			// Empty links are dropped; under server paging the link is prefixed with
			// ClientPageSource.o and "rabbithole=".
			if (ODataHelper.hY(nextPageExpression))
			{
				return ;
			}
			
			if (ServerPaging)
			{
				nextPageExpression = ClientPageSource.o + "rabbithole=" + nextPageExpression;
			}
			((IPageMarkerSink) PageSource).TK(nextPageExpression);
		}
		
		/// <summary>
		/// Help route stateless paging requests
		/// </summary>
		protected internal virtual string CombineUrl(string parentUrl, string nextPageExpression)
		{
			string updateNextPageExpression;
			string protocolHostAndPort;
			// Absolute URLs starting with "http" in any case, or calls with a null parentUrl, are
			// returned as given; a relative path loses a leading '/' and is joined onto parentUrl.
			bool serviceReferenceOnly = !nextPageExpression.ToLower().StartsWith("http") && parentUrl != null;
			if (serviceReferenceOnly)
			{
				if (nextPageExpression.IndexOf('/') == 0)
				{
					nextPageExpression = StringUtil.G(nextPageExpression, 1);
				}
				string parentNonEndpoint = StringUtil.G(parentUrl, parentUrl.LastIndexOf("/") + 1);
				// When the relative path starts with parentUrl's last segment, that segment is
				// dropped from parentUrl first so it is not repeated.
				if (nextPageExpression.StartsWith(parentNonEndpoint))
				{
					parentUrl = StringUtil.H(parentUrl, 0, parentUrl.LastIndexOf('/') + 1);
				}
				updateNextPageExpression = (parentUrl.EndsWith("/")?parentUrl:parentUrl + "/") + nextPageExpression;

				protocolHostAndPort = null;
				if (parentUrl.StartsWith("https"))
				{
					protocolHostAndPort = StringUtil.G(parentUrl, 8);
				}
				else 
				{
					protocolHostAndPort = StringUtil.G(parentUrl, 7);
				}

				// If the relative path repeats the service path after the host, that repeated part
				// is cut from it before joining.
				if (protocolHostAndPort.IndexOf('/') > - 1 && protocolHostAndPort.IndexOf('/') < protocolHostAndPort.Length - 1)
				{
					protocolHostAndPort = StringUtil.G(protocolHostAndPort, protocolHostAndPort.IndexOf('/') + 1);
					if (nextPageExpression.StartsWith(protocolHostAndPort))
					{
						updateNextPageExpression = (parentUrl.EndsWith("/")?parentUrl:parentUrl + "/") + StringUtil.G(nextPageExpression, protocolHostAndPort.Length);
					}
				}

				return updateNextPageExpression;
			}
			else
			{
				return nextPageExpression;
			}
		}

		private static string FindParameterValue(ExpressionNode pSearchCondition, string strPropertyName)
		{
			if (pSearchCondition == null)
			{
				return null;
			}
			
			string pNodeString = null;
			if (pSearchCondition is BinaryFilterNode)
			{
				BinaryFilterNode booleanOperatorObj = (BinaryFilterNode) pSearchCondition;
				// AND branches are searched left then right and the first match wins; OR throws,
				// since one value per parameter is needed.
				if (booleanOperatorObj.n() == LogicalOperator.And)
				{
					pNodeString = FindParameterValue(booleanOperatorObj.B(), strPropertyName);
					if (pNodeString == null)
					{
						pNodeString = FindParameterValue(booleanOperatorObj.S(), strPropertyName);
					}
				}
				else if (booleanOperatorObj.n() == LogicalOperator.Or)
				{
					throw ErrorFactory2.f("", "The 'OR' logical operator is not allowed in queries from stored procedures listed as views.");
				}
			}
			else if (pSearchCondition is ComparisonNode)
			{
				ComparisonNode comparisonOperatorObj = (ComparisonNode) pSearchCondition;
				
				// A comparison counts when either side is a DocumentNode matching the column name
				// under ODataHelper.Ko; it must be '=', and the value comes from whichever side is
				// a ConstantNode. Other node types give null.
				if ((comparisonOperatorObj.H() is DocumentNode && ODataHelper.Ko(((DocumentNode) comparisonOperatorObj.H()).H(), strPropertyName)) || (comparisonOperatorObj.G() is DocumentNode && ODataHelper.Ko(((DocumentNode) comparisonOperatorObj.G()).H(), strPropertyName)))
				{
					ComparisonOperator compareOperator = comparisonOperatorObj.M();
					if (compareOperator != ComparisonOperator.Equal)
					{
						throw ErrorFactory2.f("", "The '{0}' operator is not supported. Only the '=' operator is supported for the view columns which are inputs of a stored procedure.", ComparisonNode.d(compareOperator));
					}
					if (comparisonOperatorObj.G() is ConstantNode)
					{
						pNodeString = comparisonOperatorObj.G().Xm().S((string) null);
					}
					else if (comparisonOperatorObj.H() is ConstantNode)
					{
						pNodeString = comparisonOperatorObj.H().Xm().S((string) null);
					}
				}
			}
			return pNodeString;
		}
		private string GetExpandMode(ClientConnection props)
		{
            string string1 = UrlBuilder.I();
			// An "ExpandAsterisk" setting or flag forces "ExpandAll"; otherwise the builder's own
			// mode is kept.
			if (ODataHelper.Kq(props.wR("ExpandAsterisk"), false) || props.OR(ExpandFlag.ExpandAsterisk, false))
			{
				string1 = "ExpandAll";
			}
			return string1;
		}
	}
}
