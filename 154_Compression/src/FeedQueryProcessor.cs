/*
 * Builds the request parameters for a query against an OData-style feed, sends it, and consumes
 * the returned row batches page by page. ExecuteQuery reads the query from the request context,
 * resolves table and column info, and configures UrlBuilder from connection properties. It then
 * picks the URL kind (id, navigation, search or direct) and the paging mode, fills Parameters, and
 * passes itself to p_oDialog.IA as the sink. Batches arriving through SetCurrentPage are held back
 * one step, so that HandlePage can tell the last batch apart. HandlePage follows next links,
 * counts pages and writes rows, sharing the paging fields (TopRows, PageSize, SkipCount,
 * PagesFetched, m_bFirstBatch, PushOnNavigation) with ExecuteQuery. When a table is flagged to run
 * as a stored procedure, an EXECUTE statement is run instead and no URL is built.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;

namespace Compression
{
	/// <summary>
	/// Most behaviour is set by the protected fields near the end and by virtual hooks, which a
	/// subclass can override to change paging or URL handling.
	/// </summary>
	internal class FeedQueryProcessor : ODataRequestWriter, IRequestPart, IResponseSink
	{
		/// <summary>
		/// Counts the batches written by HandlePage; it is reset to 0 for each query and added into
		/// the CLIENTPAGE offset.
		/// </summary>
		protected internal int PagesFetched;
		/// <summary>
		/// Rows per page, from GetPageSize or from a skip-token cursor; GetEdmTypeName compares
		/// PagesFetched against it.
		/// </summary>
		protected internal int PageSize;
		/// <summary>
		/// Taken from the context entry "pageprovider"; every next-page or client-page link is
		/// handed to it through Kg.
		/// </summary>
		protected internal IPageProvider PageProvider;
		/// <summary>
		/// Built from the context value "rows@next"; its kind decides whether paging starts fresh,
		/// resumes from a skip token, or replays a given URL.
		/// </summary>
		protected internal ContentSource NextLinkCursor;

		public string EmptyValue()
		{
			string ureturn = "";
			return ureturn;
		}
		/// <summary>
		/// Configuration runs on the same context before the query is executed.
		/// </summary>
		public void ProcessRequest(IRequestContext p_oDialog)
		{
			ConfigureRequest(p_oDialog);
			ExecuteQuery(p_oDialog);
		}
		public void ExecuteQuery(IRequestContext p_oDialog)
		{
			// The query is kept in a field because HandlePage reads its projection when the first
			// batch arrives.
			CurrentQuery = (QueryOperation)p_oDialog.xL("query");
			SchemaRestrictions script = CurrentQuery.N();
			string p_sTableName = ((IOperation)script).k();
			ODataRequest oData = ODataRequestWriter.ResolveTableInfo(Connection, p_oDialog, Parameters, script.nR().m(), script.nR().e(), p_sTableName, true);
			// When the schema part e() of the reflected name is empty, oData.h() is used instead
			// to look up the columns.
			ColumnInfo[] keyColumns = UriFormatter.k(p_oDialog, script.nR().m(), (true == StringUtil.Ts(script.nR().e())) ? oData.h() : script.nR().e(), p_sTableName);
			// UseSingletonSchema is recomputed only under legacy auth; it later feeds
			// SetExposeComplexProperties.
			if ((true == UsesLegacyAuth()))
				UseSingletonSchema = ODataFormatter.HasOpenTypeProperties((ServiceContext)Connection, oData, script.nR(), new ColumnFilter(keyColumns));
			// A table flagged "other:executeAsSP" runs as an EXECUTE statement, and everything in
			// the else branch is skipped.
			if ((true == StringUtil.HL(oData.WY("other:executeAsSP"), false)))
				ExecuteAsStoredProcedure(script, p_sTableName, keyColumns);
			else
			{
				// The builder is created only when none exists, so one set earlier is reused along
				// with its settings.
				if ((true == (null == UrlBuilder)))
					UrlBuilder = new QueryTranslator();
				// A non-empty FeedURL parameter wins; the "url" parameter is used only when
				// ServiceUrl is still empty after this step.
				if ((false == StringUtil.Ts(Parameters.dI("FeedURL"))))
				{
					ServiceUrl = Parameters.dI("FeedURL");
					if ((false == StringUtil.Ts(oData.WY("other:feedpotentialxpath"))))
					{
						Parameters.pL("FeedPotentialXpath", oData.WY("other:feedpotentialxpath"));
					}
				}
				if ((true == StringUtil.Ts(ServiceUrl)))
				{
					ServiceUrl = Parameters.dI("url");
				}
				FilterSupported = Connection.VO("SupportsFilter", FilterSupported);
				// Without filter support the service cannot page by query, so paging is switched
				// off for this request.
				if ((false == FilterSupported))
				{
					IsPagingEnabled = false;
				}
				bool bSupportsExpand = StringUtil.HL(Connection.FI("SupportsExpand"), true);
				SupportsFormulas = Connection.VO("SupportsFormulas", SupportsFormulas);
				SupportsLike = Connection.VO("SupportsLike", SupportsLike);
				UrlBuilder.SetUseRawValues(Connection.VO("UseGMT", false));
				// Encoded values are on when either convertdatetimetogmt or ConvertToGMT is true.
				UrlBuilder.SetUseEncodedValues((true == Connection.VO("convertdatetimetogmt", false)) ? Connection.VO("convertdatetimetogmt", false) : Connection.VO("ConvertToGMT", false));
				UrlBuilder.SetDateFormat(GetDateFormat());
				UrlBuilder.SetDateTimeFormat(base.GetDateTimeFormat());
				UrlBuilder.SetDateTimeOffsetFormat(GetDateTimeOffsetFormat());
				UrlBuilder.SetResourceAlias(TimeZone);
				UrlBuilder.SetAllowFunctionOperands(SupportsFormulas);
				UrlBuilder.SetIgnoreCase(SupportsLike);
				UrlBuilder.SetDisableIdColumn(IsTestMode);
				UrlBuilder.SetEmitExpansion(ReadOnlyMode);
				// The connection property overrides the limit, and the builder's current limit is
				// the default.
				UrlBuilder.SetMaxFilterLength(Connection.Vq("MaxFilterLength", UrlBuilder.GetMaxFilterLength()));
				UrlBuilder.SetTrackCountMode(Connection.VO("SupportsCount", UrlBuilder.TrackCountMode));
				// A client-paging flag that is already true is kept; otherwise the connection
				// property decides.
				if ((false == UsesClientPaging))
				{
					UsesClientPaging = ShouldUseClientPaging();
				}
				string sEntitySetName = null;
				bool bIsNavigationOrSingletonQuery = false;
				// An empty EntitySetName field falls back to the reflected name oData.i(); the
				// result goes both to Parameters and to sEntitySetName.
				if ((true == StringUtil.Ts(EntitySetName)))
				{
					Parameters.pL("entityset", sEntitySetName = oData.i());
				}
				else
				{
					Parameters.pL("entityset", sEntitySetName = EntitySetName);
				}
				string xReflectedTableKind = StringUtil.Hn(DefaultTableKind, oData.WY("other:TableKind"));
				// Navigation tables (navigation_set or navigation_single) cannot be fetched by id
				// URL, so UseIdUrl is turned off.
				if ((true == (StringUtil.HV(xReflectedTableKind, "navigation_set") || StringUtil.HV(xReflectedTableKind, "navigation_single"))))
				{
					bIsNavigationOrSingletonQuery = true;
					UseIdUrl = false;
				}
				UrlBuilder.SetNavigationOption(xReflectedTableKind);
				UrlBuilder.SetCollectionQuantifier(Connection.FI("CollectionFilterMode"));
				UrlBuilder.SetEntityModel(UriFormatter.j(p_oDialog, ODataRequestWriter.ResolveCatalogName(Connection, Parameters, script.nR()), ODataRequestWriter.ResolveSchemaName(Connection, Parameters, script.nR()), p_sTableName));
				UrlBuilder.SetODataVersion("" + GetNumericVersion());
				UrlBuilder.SetIncludeSelect(ConnectionStringBuilder.ShouldTransformEntities(Connection, ServiceUrl));
				UrlBuilder.SetEmitAliases(ConnectionStringBuilder.ShouldTransformLinks(Connection, ServiceUrl));
				UrlBuilder.SetExpandOption(ResolveExpandOption(Connection));
				UrlBuilder.SetExposeComplexProperties(UseSingletonSchema);
				Parameters.pL("useidurl", "" + UseIdUrl);
				// For navigation queries this stays "Collection" until the navigation branch below
				// resets it.
				string xCommaSeparatedExpandQueryParams = "Collection";
				bool isParentIsSingle = false;
				// For other tables the parent type is the table kind. Empty becomes EntitySet, and
				// EntitySet, Collection, Singleton and Entity are kept as they are. Any other
				// value becomes Singleton, so a kind of "Function" is sent as Singleton.
				if (false == bIsNavigationOrSingletonQuery)
				{
					xCommaSeparatedExpandQueryParams = xReflectedTableKind;
					if ((true == StringUtil.Ts(xCommaSeparatedExpandQueryParams)))
					{
						xCommaSeparatedExpandQueryParams = "EntitySet";
					}
					if ((false == "EntitySet".Equals(xCommaSeparatedExpandQueryParams) && false == "Collection".Equals(xCommaSeparatedExpandQueryParams)))
					{
						if ((false == "Singleton".Equals(xCommaSeparatedExpandQueryParams) && false == "Entity".Equals(xCommaSeparatedExpandQueryParams)))
						{
							xCommaSeparatedExpandQueryParams = "Singleton";
						}
					}
					Parameters.pL("parentType", xCommaSeparatedExpandQueryParams);
				}

				bool bSuppressQueryProcessingURL = false;
				bool bSuppressNavigation = false;
				// "search" is the starting URL type; later steps overwrite "url" only while it is
				// still "search".
				Parameters.pL("urltype", "search");
				string sSuppressQueryProcessingURL = "";
				// With id URLs on, an "id" comparison in the WHERE clause supplies a ready URL,
				// which turns off paging, skip, ordering and client paging.
				if ((true == UseIdUrl))
				{
					sSuppressQueryProcessingURL = UriFormatter.Vc((ExpressionNode2)CurrentQuery.P().np(), "id");
				}
				if ((false == StringUtil.Ts(sSuppressQueryProcessingURL)))
				{
					Parameters.pL("url", sSuppressQueryProcessingURL);
					Parameters.pL("urltype", "id");
					bSuppressQueryProcessingURL = true;
					UsesClientPaging = false;
					UseOrderBy = false;
					IsPagingEnabled = false;
					SkipRequested = false;
				}
				else if ((true == bIsNavigationOrSingletonQuery))
				{
					// Navigation queries describe the target as Collection for navigation_set and
					// Entity otherwise. The parent is EntitySet unless the table says its parent
					// is single.
					UrlBuilder.SetFlattenNavigation(true);
					UrlBuilder.SetNavigationSetMode(xReflectedTableKind);
					xCommaSeparatedExpandQueryParams = "navigation_set".Equals(xReflectedTableKind) ? "Collection" : "Entity";
					Parameters.pL("navigationType", xCommaSeparatedExpandQueryParams);
					isParentIsSingle = StringUtil.HL(oData.WY("other:ParentIsSingle"), false);
					if ((false == isParentIsSingle))
					{
						Parameters.pL("parentType", "EntitySet");
					}
					else
					{
						Parameters.pL("parentType", xCommaSeparatedExpandQueryParams.Equals("Collection") ? "EntitySet" : "Singleton");
					}
					// A true result means the URL was built from the parent's key values; both
					// flags then mark the URL as already resolved.
					bSuppressQueryProcessingURL = bSuppressNavigation = TryResolveNavigationUrl(p_oDialog, Parameters, oData, keyColumns, script);
					// When the URL is unresolved and the parent is not single, the builder's root
					// path falls back to the last TableHref segment, and the parent ids are added
					// as parameters.
					if ((false == bSuppressQueryProcessingURL && false == isParentIsSingle))
					{
						string sIncomingTablehref = oData.WY("other:TableHref");
						if ((true == StringUtil.Ts(UrlBuilder.RootPath)))
						{
							UrlBuilder.SetRootPath(StringHelper2.l(sIncomingTablehref, sIncomingTablehref.LastIndexOf('/') + 1));
						}
						AddParentIds(keyColumns, Parameters);
					}
				}
				// Single results turn off skip, paging, client paging and ordering. These are
				// Entity or Singleton targets when the navigation URL was resolved or the table is
				// not a navigation table, or an unresolved navigation under a single parent.
				if (((true == bSuppressNavigation
						&& (xCommaSeparatedExpandQueryParams.Equals("Entity") || xCommaSeparatedExpandQueryParams.Equals("Singleton")))
						|| (false == bSuppressNavigation && false == bIsNavigationOrSingletonQuery
							&& (xCommaSeparatedExpandQueryParams.Equals("Entity") || xCommaSeparatedExpandQueryParams.Equals("Singleton")))
						|| (false == bSuppressNavigation && true == bIsNavigationOrSingletonQuery
							&& (true == StringUtil.HL(oData.WY("other:ParentIsSingle"), false)))))
				{
					SkipRequested = false;
					IsPagingEnabled = false;
					UsesClientPaging = false;
					UseOrderBy = false;
				}
				// The builder must process the script before any clause, count option or resource
				// path is read from it.
				UrlBuilder.ProcessRequest(script);
				BuildCollections(Parameters, keyColumns, bIsNavigationOrSingletonQuery);
				string sFinalUrl = UrlBuilder.BuildNavigationExpansion(ServiceUrl, sEntitySetName, oData.WY("other:TableHref"));
				string bCountEndpoint = UrlBuilder.GetInlineCountOption();
				// A count-only request needs no select, order, skip or paging, and the final URL
				// becomes empty.
				if ((true == StringUtil.HV(bCountEndpoint, "CountOnly")))
				{
					IncludeSelect = false;
					UseOrderBy = false;
					SkipRequested = false;
					IsPagingEnabled = false;
					UsesClientPaging = false;
					if ((false == StringUtil.Ts(sFinalUrl)))
					{
						sFinalUrl = "";
					}
				}
				/// if we have a useable paging procedure, we store a reference
				PageProvider = (IPageProvider)(p_oDialog.xL("pageprovider"));
				// Without client paging the page size and top are fixed here; client paging sets
				// them in the cursor branches below.
				if ((false == UsesClientPaging))
				{
					PageSize = GetPageSize();
					TopRows = GetRequestedTop(script.h(), PageSize);
				}
				PagesFetched = 0;
				// Strict mode needs all of these: an empty apply clause, filter support, a
				// non-empty final URL, an empty SourceUrl and a URL type still set to "search".
				string xSearchString = UrlBuilder.BuildApplyClause();
				UseStrictMode = StringUtil.Ts(xSearchString) && FilterSupported
					&& !StringUtil.Ts(sFinalUrl) && StringUtil.Ts(SourceUrl)
					&& "search".Equals(Parameters.dI("urltype"));
				NextLinkCursor = new ContentSource(Context.xx("rows@next"));
				// A Whole cursor starts client paging from offset 0.
				if ((true == UsesClientPaging && (true == UsesClientPaging) && NextLinkCursor.GetSourceKind() == ContentSourceKind.Whole && !UseStrictMode))
				{
					PageSize = GetPageSize();
					int iTopTemp = script.h();
					TopRows = GetRequestedTop(iTopTemp, PageSize);
					SkipCount = 0;
					// For a ServerPageProvider without a server cursor, the script's top can lower
					// TopRows. For example, top 50 against a page of 1000 gives 50, but only when
					// paging is on, the builder's query is valid and the table is not a navigation
					// one.
					if ((true == (PageProvider is ServerPageProvider)))
					{
						if ((true == UseServerCursor))
						{
							((ServerPageProvider)PageProvider).e(true);
						}
						else
						{
							int iTopToChange = (true == IsPagingEnabled && true == UrlBuilder.IsQueryValid() && false == bIsNavigationOrSingletonQuery && script.h() > -1) ? script.h() : 0;
							if ((iTopToChange > 0 && (iTopToChange < TopRows)))
							{
								TopRows = iTopToChange;
							}
							((ServerPageProvider)PageProvider).e(false);
							((ServerPageProvider)PageProvider).m(TopRows);
							((ServerPageProvider)PageProvider).Kg("foo");
							// The provider takes over paging here, so no request is sent and no
							// batch is handled in this call.
							return;
						}
					}
				}
				else if ((true == UsesClientPaging && NextLinkCursor.GetSourceKind() == ContentSourceKind.SkipToken && !UseStrictMode))
				{
					/// now, we know that a nextpage conditon exists
					SkipCount = NextLinkCursor.GetParseCode();
					// A skip-token cursor resumes at its recorded offset and uses its value offset
					// as both top and page size.
					TopRows = NextLinkCursor.GetValueOffset();
					PageSize = TopRows;
				}
				else
				{
					// Direct and next-link cursors replace the whole query URL, and the URL is
					// marked as already built.
					if (NextLinkCursor.GetSourceKind() == ContentSourceKind.Direct || NextLinkCursor.GetSourceKind() == ContentSourceKind.NextLink)
					{
						ApplyDirectUrl(NextLinkCursor.ToString());
						bSuppressQueryProcessingURL = true;
					}
					else if (NextLinkCursor.GetSourceKind() == ContentSourceKind.QueryString)
					{
						Parameters.pL("customurlparams", NextLinkCursor.ToString());
					}
					else if (NextLinkCursor.GetSourceKind() == ContentSourceKind.Restart)
					{
						// Restart calls ResetPaging, which does nothing here unless a subclass
						// overrides it.
						ResetPaging();
					}
				}
				string sKeyColumns = "";
				RowList<ColumnInfo> columnslist = new RowList<ColumnInfo>();
				// Without id URLs, key names and Edm type labels go out as two parallel comma
				// lists; keys Id and Code give "Id,Code" and their two labels in the same order.
				if ((false == UseIdUrl))
				{
					DecimalBuilder keynames = new DecimalBuilder();
					DecimalBuilder keytypes = new DecimalBuilder();
					foreach (ColumnInfo col in keyColumns)
					{
						string xTypeName = ODataRequestWriter.GetColumnName(col);
						// Only key columns are listed, and the column named "EvdeFen.Id" is
						// always left out.
						if ((true == col.tm() && false == xTypeName.Equals("EvdeFen.Id")))
						{
							if ((keynames.j() > 0))
							{
								keynames.dt(",");
								keytypes.dt(",");
							}
							keynames.dt(xTypeName);
							keytypes.dt(ODataRequestWriter.GetEdmTypeLabel(col.P()));
							columnslist.Add(col);
						}
					}
					Parameters.pL("useidurl", "false");
					Parameters.pL("keynames", keynames.ToString());
					Parameters.pL("keytypes", keytypes.ToString());
				}
				bool doursActivitiesParse = false;

				// Query options are written only when no direct URL has been set, because a direct
				// URL already carries them.
				if ((true == StringUtil.Ts(Parameters.dI("directurl"))))
				{
					sKeyColumns = UrlBuilder.GetResourcePath();
					// Top is sent only when positive, since -1 means no limit.
					if ((TopRows > 0))
					{
						Parameters.pL("top", "" + TopRows);
					}
					// A known SkipCount (0 or more) is sent when skip is requested. Otherwise the
					// script's skip is sent when it is above -1, and an empty value is sent when
					// it is not.
					if (SkipCount > -1 && SkipRequested)
					{
						Parameters.pL("skip", "" + SkipCount);
					}
					else
					{
						if ((true == SkipRequested))
						{
							Parameters.pL("skip", "" + ((script.y() > -1) ? script.y().ToString() : ""));
						}
					}
					// Key columns are added to the select list so every row can be told apart.
					sKeyColumns = AppendSelectColumns(sKeyColumns, columnslist, bIsNavigationOrSingletonQuery, bSuppressNavigation);
					// With an apply clause, select and filter are dropped and the later property
					// parse is flagged.
					if ((false == StringUtil.Ts(xSearchString)))
					{
						IncludeSelect = false;
						FilterSupported = false;
						doursActivitiesParse = true;
					}
					// Strict mode sends the final URL as an id URL without a filter and removes
					// client-paging top and skip.
					if ((true == UseStrictMode))
					{
						Parameters.pL("urltype", "id");
						Parameters.pL("url", sFinalUrl);
						FilterSupported = false;
						if ((true == UsesClientPaging))
						{
							Parameters.dR("top");
							Parameters.dR("skip");
							UsesClientPaging = false;
						}
					}
					Parameters.pL("select", IncludeSelect ? sKeyColumns : "");
					Parameters.pL("filter", FilterSupported ? UrlBuilder.GetFilterClause() : "");
					Parameters.pL("apply", xSearchString);
					// Ordering is sent when UseOrderBy is on or an apply clause exists.
					Parameters.pL("orderby", (UseOrderBy || (false == StringUtil.Ts(xSearchString))) ? UrlBuilder.GetOrderByClause() : "");
					if ((true == bCountEndpoint.Equals("CountOnly")))
					{
						UsesClientPaging = false;
					}
					Parameters.pL("count", bCountEndpoint);
				}
				// If the URL is not already built and a TableHref field is set, the preset
				// SourceUrl and UrlType are used as they are.
				if ((false == bSuppressQueryProcessingURL && false == StringUtil.Ts(TableHref)))
				{
					Parameters.pL("tablehref", TableHref);
					Parameters.pL("url", SourceUrl);
					Parameters.pL("urltype", UrlType);
				}
				else
				{
					// Otherwise the URL base comes from GetDateTimeFormat (null here) combined
					// through Hn with the reflected TableHref.
					sFinalUrl = StringUtil.Hn(GetDateTimeFormat(), oData.WY("other:TableHref"));
					if ((true == bIsNavigationOrSingletonQuery))
					{
						// Navigation without an apply clause: kind is EntitySet for
						// navigation_set, else Singleton.
						if ((true == StringUtil.Ts(Parameters.dI("apply"))))
						{
							if ((true == StringUtil.HV(oData.WY("other:TableKind"), "navigation_set")))
							{
								Parameters.pL("kind", "EntitySet");
							}
							else
							{
								Parameters.pL("kind", "Singleton");
							}
							// Under a non-single parent, the last segment is cut from the URL.
							// With a base of ".../Orders(1)/Items", PushOnNavigation becomes
							// "Items" when it is stored, and the URL becomes ".../Orders(1)".
							if ((false == isParentIsSingle))
							{
								if ((false == bSuppressNavigation))
								{
									doursActivitiesParse = !StringUtil.Ts(UrlBuilder.GetExpandClause());
									Parameters.pL("expand", UrlBuilder.GetExpandClause());
									if ((true == bSuppressQueryProcessingURL && false == Parameters.dI("url").Contains("$expand=")))
									{
										PushOnNavigation = StringHelper2.l(sFinalUrl, sFinalUrl.LastIndexOf('/') + 1);
										Parameters.pL("pushonnavigation", PushOnNavigation);
									}
								}
								else
								{
									Parameters.pL("parentType", "navigation_set".Equals(xReflectedTableKind) ? "EntitySet" : "Singleton");
								}
								sFinalUrl = StringHelper2.G(sFinalUrl, 0, sFinalUrl.LastIndexOf('/'));
							}
						}
						else
						{
							// With an apply clause the same last-segment split is done, as long as
							// the URL is not empty.
							if ((false == StringUtil.Ts(sFinalUrl)))
							{
								PushOnNavigation = StringHelper2.l(sFinalUrl, sFinalUrl.LastIndexOf('/') + 1);
								sFinalUrl = StringHelper2.G(sFinalUrl, 0, sFinalUrl.LastIndexOf("/"));
							}
						}
					}
					else
					{
						// Plain tables send their kind and send an expand clause only when the
						// connection supports expand.
						Parameters.pL("kind", xReflectedTableKind);
						if ((true == bSupportsExpand))
						{
							doursActivitiesParse = !StringUtil.Ts(UrlBuilder.GetExpandClause());
							Parameters.pL("expand", UrlBuilder.GetExpandClause());
						}
						else
						{
							doursActivitiesParse = false;
						}
					}
					// When nothing else gave a URL, the table name formatted by TP is appended to
					// ServiceUrl.
					if ((true == StringUtil.Ts(sFinalUrl)))
					{
						sFinalUrl = (ServiceUrl) + StringUtil.TP(p_sTableName);
					}
					// A resolved navigation URL is left untouched; otherwise "url" is replaced
					// only while its type is still "search", and tablehref is always set.
					if ((false == bSuppressNavigation))
					{
						if ((true == Parameters.dI("urltype").Equals("search")))
						{
							Parameters.pL("url", sFinalUrl);
							Parameters.pL("urltype", "entityhref");
							Parameters.pL("tablename", p_sTableName);
						}
						Parameters.pL("tablehref", sFinalUrl);
					}
				}
				CollectDateTimeColumns(oData);
				if ((true == UrlBuilder.HasRootNavigation()))
				{
					Parameters.pL("nestedExpandNavigationName", UrlBuilder.RootNavigation);
				}
				if ((false == StringUtil.Ts(ParentTypeName)))
				{
					Parameters.pL("parenttype", ParentTypeName);
				}
				// Header, format, reflected key values and property aliases must be set before
				// sending, because HandlePage writes rows with them.
				base.SetODataVersionHeader(Parameters);
				ApplyContentFormat(Parameters, oData);
				AddReflectedValues(keyColumns, "other:reflectvalue", script.np(), ReflectedValues);
				m_oPropertyAliases = BuildPropertyAliases(keyColumns, bIsNavigationOrSingletonQuery, doursActivitiesParse);
				// Written again because TryResolveNavigationUrl can change UseIdUrl after its
				// first write.
				Parameters.pL("useidurl", "" + UseIdUrl);
				OnBeforeSend();
				// This object is passed as the sink, so the batches it returns can reach
				// SetCurrentPage.
				p_oDialog.IA(new ConnectionUploadProcedure(), Parameters, this);
				// Flushes the batch still held by SetCurrentPage as the last one; if none arrived,
				// HandlePage returns at once.
				HandlePage(m_oCurrentTable, true);
			}
		}
		protected internal virtual void ResetPaging()
		{
		}
		/// <summary>
		/// The "pagesize" parameter wins over the connection's PageSize (default 1000). Values
		/// below 1 throw. When MaxPageSize is above 1 it caps the result, so 5000 with a cap of
		/// 2000 returns 2000 and logs a warning if a log exists.
		/// </summary>
		protected internal virtual int GetPageSize()
		{
			int iMaxTopFromClient = StringUtil.Hi(Parameters.dI("pagesize"), Connection.Vq("PageSize", 1000));
			if (iMaxTopFromClient < 1)
				throw LocalizedMessages.CreateException("500", "The given value {0} for the connection property PageSize is invalid. It must be > 0", new object[] { iMaxTopFromClient });

			if ((MaxPageSize > 1 && iMaxTopFromClient > MaxPageSize))
			{
				int iRequestedPageSize = iMaxTopFromClient;
				iMaxTopFromClient = MaxPageSize;
				ProviderLog warningEvents = Connection.FV();
				if (warningEvents != null)
				{
					warningEvents.b(1, LogCategory.r, LocalizedMessages.FormatMessage("The value '{0}' provided for the connection property PageSize is invalid. Falling back to the default value '{1}'", new object[] { "" + iRequestedPageSize, "" + MaxPageSize }), new object[0]);
				}
			}
			return iMaxTopFromClient;
		}

		/// <summary>
		/// Paging off gives -1. Under client paging, a requested size of 50 below a max of 1000
		/// returns 50 and cancels skip, while 0 or 2000 returns 1000. Without client paging,
		/// positive sizes pass through and the rest become -1.
		/// </summary>
		private int GetRequestedTop(int p_iClientPageSize, int p_iMaxTopFromClient)
		{
			int iReturnValueRequested;
			if ((false == IsPagingEnabled))
			{
				iReturnValueRequested = -1;
			}
			else
			{
				if ((true == UsesClientPaging))
				{
					if ((p_iClientPageSize > 0 && (p_iClientPageSize < p_iMaxTopFromClient)))
					{
						SkipRequested = false;
						iReturnValueRequested = p_iClientPageSize;
					}
					else
					{
						iReturnValueRequested = p_iMaxTopFromClient;
					}
				}
				else
				{
					iReturnValueRequested = p_iClientPageSize > 0 ? p_iClientPageSize : -1;
				}
			}
			return iReturnValueRequested;
		}
		/// <summary>
		/// True when the page count has reached the limit, when a navigation push is pending, or
		/// when a next page was requested. SetClientPageLink calls it with PageSize.
		/// </summary>
		public virtual bool GetEdmTypeName(int p_iMaxTopFromClient)
		{
			bool bClientshouldPage = PagesFetched >= p_iMaxTopFromClient ||
				   (false == StringUtil.Ts(PushOnNavigation)) ||
				   m_bNextPageRequested;
			return bClientshouldPage;
		}
		public virtual string GetDateTimeFormat()
		{
			string ureturn = null;
			return ureturn;
		}

		protected internal virtual void OnPageLoaded(ColumnFilter facetKeyColumns, BatchResponse p_oTable)
		{
		}
		public virtual void OnBeforeSend()
		{
		}

		protected internal virtual bool ShouldUseClientPaging()
		{
			bool clientside = Connection.VO("UseClientSidePaging", false);
			return clientside;
		}
		/// <summary>
		/// Only a non-empty list without '*' is extended. Each key column not found as a substring
		/// is appended. Navigation queries skip non-top-level columns when the URL is unresolved,
		/// and top-level ones when it is resolved.
		/// </summary>
		protected internal virtual string AppendSelectColumns(string m_sColumns, RowList<ColumnInfo> keycolumns, bool bIsNavigationOrSingletonQuery, bool bSuppressNavigation)
		{
			if ((false == StringUtil.Ts(m_sColumns) && (-1 == m_sColumns.IndexOf('*'))))
			{
				using (ItemEnumerator<ColumnInfo> items = keycolumns.i())
				{
					while (items.MoveNext())
					{
						ColumnInfo col = items.Current;
						string colName = ODataRequestWriter.GetColumnName(col);
						if (-1 == m_sColumns.IndexOf(colName))
						{
							if ((true == bIsNavigationOrSingletonQuery) && (false == bSuppressNavigation) && (false == ODataRequestWriter.IsTopLevelEntity(col)))
							{
								continue;
							}
							else if ((true == bIsNavigationOrSingletonQuery) && (true == bSuppressNavigation) && (true == ODataRequestWriter.IsTopLevelEntity(col)))
							{
								continue;
							}
							m_sColumns += "," + colName;
						}
					}
				}
			}
			return m_sColumns;
		}
		/// <summary>
		/// The URL first passes through the SetDateTimeOffsetFormat hook. Without $expand, and with
		/// skip links allowed, navigation parameters and PushOnNavigation are cleared. Setting
		/// "directurl" stops ExecuteQuery from writing query options later.
		/// </summary>
		private string ApplyDirectUrl(string p_sURL)
		{
			p_sURL = SetDateTimeOffsetFormat(p_sURL);
			if ((false == p_sURL.Contains("$expand=") && true == AllowSkipLinks))
			{
				Parameters.dR("pushonnavigation");
				Parameters.dR("parentType");
				Parameters.dR("navigationType");
				PushOnNavigation = "";
			}
			Parameters.pL("url", p_sURL);
			Parameters.pL("directurl", p_sURL);
			Parameters.pL("urltype", "direct");
			return p_sURL;
		}
		public virtual string SetDateTimeOffsetFormat(string p_sURL)
		{
			string sPartialURL = p_sURL;
			return sPartialURL;
		}
		/// <summary>
		/// Columns flagged reflectvalue that have an equality value in the WHERE clause become
		/// named arguments, with single quotes doubled, so O'Neil is sent as 'O''Neil'. Each result
		/// row gets those inputs plus its own column values (null kept as null) before Context.MC.
		/// Failures are wrapped in BatchException, and the reader is closed in finally.
		/// </summary>
		private void ExecuteAsStoredProcedure(SchemaRestrictions oScript, string p_sTableName, ColumnInfo[] keyColumns)
		{
			RowList<string> columns = new RowList<string>();
			RowList<string> vals = new RowList<string>();

			foreach (ColumnInfo c in keyColumns)
			{
				if ((true == StringUtil.HL(c.WY("other:reflectvalue"), false)))
				{
					string vval = FindParameterValue(oScript.np(), c.v());
					if ((null != vval))
					{
						columns.Add(c.v());
						vals.Add(vval);
					}
				}
			}
			DecimalBuilder runProc = new DecimalBuilder();
			for (int i = 0; (i < columns.bC()); i++)
			{
				if ((0 < i))
				{
					runProc.dt(",");
				}
				runProc.dt(columns.pM(i)).dt("='").dt(vals.pM(i).Replace("'", "''")).dt("'");
			}
			QueryOperation stmt = QueryOperation.o("EXECUTE " + p_sTableName + " " + runProc.ToString());
			IResultReader q = null;
			try
			{
				q = Connection.FI().qJ(new CommandRequest(Connection, new IStatementOptions(stmt, 1)), new SchemaContext(), 0);
				while ((q.IS()))
				{
					for (int i = 0; (i < columns.bC()); i++)
					{
						Context.pO(columns.pM(i), vals.pM(i));
					}
					ColumnInfo[] cols = q.It();
					foreach (ColumnInfo s in cols)
					{
						object _ = q.Fq(s.m());
						Context.pO(s.v(), (null == _) ? null : _.ToString());
					}
					Context.MC();
				}
			}
			catch (Exception ex)
			{
				throw new BatchException(ex);
			}
			finally
			{
				if (q != null)
				{
					q.Close();
				}
			}
		}
		/// <summary>
		/// Builds a comma list of collection columns, using the internal name with dots replaced by
		/// underscores when one exists. Navigation queries leave out key columns. Any column name
		/// containing '[' or ']' also gets a renamepath entry and a lowercased rename entry.
		/// </summary>
		protected internal virtual void BuildCollections(BatchResponse p_oT, ColumnInfo[] p_oKeyColumns, bool arefromsP)
		{
			DecimalBuilder collections = new DecimalBuilder();
			int lpath = p_oT.dF("elementmap:path");
			foreach (ColumnInfo c in p_oKeyColumns)
			{
				if ((false == arefromsP || (false == c.tm())))
				{
					if ((true == StringUtil.HL(c.WY("other:iscollection"), false)))
					{
						string cname = c.v();
						if ((false == StringUtil.Ts(c.WY("other:internalcolumnname"))))
						{
							cname = StringUtil.VQ(c.WY("other:internalcolumnname"), ".", "_");
						}
						collections.dt(((collections.j() > 0) ? "," : "") + cname);
					}
				}
				if (((c.v().IndexOf('[') > -1) || (c.v().IndexOf(']') > -1)))
				{
					p_oT.pA("renamepath", c.v());
					p_oT.pA("rename", c.v().ToLower());
				}
			}
			p_oT.pL("collections", collections.ToString());
		}
		/// <summary>
		/// The entity set is the last TableHref segment. A path is built only when there is no
		/// expandable navigation and no root navigation. UseIdUrl is off during the build and is
		/// restored only if a path results; the method returns true in that case.
		/// </summary>
		private bool TryResolveNavigationUrl(IRequestContext p_oDialog, BatchResponse p_oT, ODataRequest oData, ColumnInfo[] keyColumns, SchemaRestrictions script)
		{
			string xOfficialTableHref = oData.WY("other:TableHref");
			string sEntitySetName = StringHelper2.l(xOfficialTableHref, xOfficialTableHref.LastIndexOf('/') + 1);
			bool shouldCollapseToEntitySetQuery = ODataRequestWriter.HasExpandableNavigation(keyColumns, (ServiceContext)Connection, script, StringUtil.HL(oData.WY("other:ParentIsSingle"), false));
			bool bSuppressQMURLs = false;
			if ((false == shouldCollapseToEntitySetQuery && false == UrlBuilder.HasRootNavigation()))
			{
				bool x_SUPPRESS_PAGING_FOR_USER_QUERIES = UseIdUrl;
				UseIdUrl = false;
				string x_PARENT_REGEXP = BuildNavigationPath(script.np(), oData, GetNumericVersion());
				if ((false == StringUtil.Ts(x_PARENT_REGEXP)))
				{
					/// do a keycolumn lookup.
					CollectKeyValues(keyColumns, ReflectedValues, script.np());
					UseIdUrl = x_SUPPRESS_PAGING_FOR_USER_QUERIES;
					p_oT.pL("url", x_PARENT_REGEXP);
					p_oT.pL("tablehref", x_PARENT_REGEXP);
					p_oT.pL("entityset", sEntitySetName);
					p_oT.pL("urltype", "search");
					SearchPerformed = true;
					bSuppressQMURLs = true;
				}
			}
			return bSuppressQMURLs;
		}
		/// <summary>
		/// Maps "parentid:" plus the internal column name to the column name for each top-level
		/// column.
		/// </summary>
		private static void AddParentIds(ColumnInfo[] p_oKeyColumns, BatchResponse p_oT)
		{
			foreach (ColumnInfo c in p_oKeyColumns)
			{
				if ((true == ODataRequestWriter.IsTopLevelEntity(c)))
				{
					p_oT.pL("parentid:" + c.WY("other:internalcolumnname"), c.v());
				}
			}
		}

		/// <summary>
		/// Stores the WHERE clause value of each top-level key column, skipping columns without
		/// one.
		/// </summary>
		private static void CollectKeyValues(ColumnInfo[] p_oFacetColumns, LookupTable<string, string> shadowColumns, Direction p_oWhere)
		{
			foreach (ColumnInfo col in p_oFacetColumns)
			{
				if ((true == col.tm() && (true == ODataRequestWriter.IsTopLevelEntity(col))))
				{
					string sVal = UriFormatter.Vc((ExpressionNode2)p_oWhere, col.v());
					if ((false == StringUtil.Ts(sVal)))
					{
						shadowColumns.T(col.v(), sVal);
					}
				}
			}
		}

		/// <summary>
		/// Stores WHERE values for columns whose given property parses as true; a null WHERE stores
		/// nothing.
		/// </summary>
		protected internal virtual void AddReflectedValues(ColumnInfo[] p_oFacetColumns, string whatistatic, Direction p_oWhere, LookupTable<string, string> shadowColumns)
		{
			foreach (ColumnInfo col in p_oFacetColumns)
			{
				if ((false == StringUtil.Ts(col.WY(whatistatic)) && (true == StringUtil.HL(col.WY(whatistatic), false))))
				{
					if ((null != p_oWhere))
					{
						string sVal = UriFormatter.Vc((ExpressionNode2)p_oWhere, col.v());
						if ((false == StringUtil.Ts(sVal)))
						{
							shadowColumns.T(col.v(), sVal);
						}
					}
				}
			}
		}

		/// <summary>
		/// Runs only when a time zone is set and it has a nonzero base offset. It then records, in
		/// lowercase, columns with type code 6 whose internal type is Edm.DateTime.
		/// </summary>
		protected internal virtual void CollectDateTimeColumns(ODataRequest oData)
		{
			if (false == StringUtil.Ts(TimeZone))
			{
				if ((true == HasTimeZoneOffset()))
				{
					ColumnFilter keyColumns = UriFormatter.j(Context, oData.e(), oData.h(), oData.i());
					for (int i = 0; (i < keyColumns.m()); i++)
					{
						ColumnInfo xCurrentColumn = keyColumns.j(i);
						if ((xCurrentColumn.P() == 6 && ("Edm.DateTime".Equals(xCurrentColumn.WY("other:internaldatatype")))))
						{
							DateTimeColumnNames.Add(xCurrentColumn.v().ToLower());
						}
					}
				}
			}
		}
		/// <summary>
		/// Only the base offset is checked, so a zone whose base offset is zero counts as having no
		/// offset.
		/// </summary>
		private bool HasTimeZoneOffset()
		{
			bool overrideTimeZone = true;
			System.TimeZoneInfo users_time_zone = DateTimeValue.cx(TimeZone);
			System.TimeSpan tsOffset = users_time_zone.BaseUtcOffset;
			if (tsOffset == System.TimeSpan.Zero)
			{
				overrideTimeZone = false;
			}
			return overrideTimeZone;
		}
		/// <summary>
		/// Holds each batch back by one, handing the previous one over as not-last so that
		/// ExecuteQuery can flush the final one with isLastBatch true.
		/// </summary>
		public virtual void SetCurrentPage(BatchResponse p_oTable)
		{
			OnPageLoaded(UrlBuilder.EntityModel, p_oTable);
			HandlePage(m_oCurrentTable, false);
			m_oCurrentTable = p_oTable;
		}
		/// <summary>
		/// The first call gets null and returns. On the first batch that has a schema,
		/// "odata:count" is copied to "count" when that is missing. A batch whose keeppaging
		/// position triggers a follow-up is neither counted nor written; a first batch is always
		/// written as a last one.
		/// </summary>
		private void HandlePage(BatchResponse p_oTable, bool isLastBatch)
		{
			if ((null == p_oTable))
				return;

			if ((true == m_bFirstBatch && null != CurrentQuery && p_oTable.Mn()))
			{
				ColumnSchema tablecloth = (ColumnSchema)(p_oTable.MJ());
				if ((true == tablecloth.ContainsKey("odata:count") && (false == tablecloth.ContainsKey("count"))))
				{
					tablecloth.m("count", tablecloth.w("odata:count"));
				}
				UriFormatter.Vk(p_oTable, CurrentQuery.P().nU());
			}
			if ((false == TryFollowNextLink(p_oTable.dI("meta:keeppaging"))))
			{
				PagesFetched++;
				HandleNextLink(isLastBatch, p_oTable);
				WriteNavigationProperties(p_oTable, (true == m_bFirstBatch) ? true : isLastBatch, m_oPropertyAliases, PushOnNavigation, PagesFetched, UsesClientPaging, TopRows, ReflectedValues, DateTimeColumnNames);
				m_bFirstBatch = false;
			}
		}
		/// <summary>
		/// Only the first or last batch can emit links. Server paging writes a first-page link. A
		/// last batch with a non-empty meta:nextpage requests that page, and client paging
		/// otherwise writes a client page link.
		/// </summary>
		public virtual void HandleNextLink(bool isLastBatch, BatchResponse p_oTable)
		{
			if (true == m_bFirstBatch || true == isLastBatch)
			{
				if ((true == UseServerPaging))
				{
					ApplyFirstPageLink(p_oTable, m_bFirstBatch);
				}
				else if ((true == isLastBatch && (true == p_oTable.MJ().ContainsKey("meta:nextpage") && (false == StringUtil.Ts(p_oTable.dI("meta:nextpage"))))))
				{
					RequestNextPage(p_oTable.dI("meta:nextpage"));
				}
				else if ((true == UsesClientPaging && (true == isLastBatch)))
				{
					SetClientPageLink(isLastBatch);
				}
			}
		}
		/// <summary>
		/// Only the first batch produces a link, and only when BuildQueryString returns something.
		/// </summary>
		private void ApplyFirstPageLink(BatchResponse p_oTable, bool isFirstBatch)
		{
			if ((false == isFirstBatch))
			{
				return;
			}

			string extMacro_id2SearchString = ODataRequestWriter.BuildQueryString(p_oTable, Parameters);
			if ((false == StringUtil.Ts(extMacro_id2SearchString)))
			{
				((IPageLinkWriter)PageProvider).Kg(extMacro_id2SearchString);
			}
		}
		/// <summary>
		/// Emits nothing unless client paging is on, the batch is last, and the page check passes.
		/// The offset is SkipCount plus PagesFetched, so 0 and 1 with top 1000 give
		/// CLIENTPAGE=1:1000.
		/// </summary>
		public virtual void SetClientPageLink(bool isLastBatch)
		{
			if ((false == UsesClientPaging || false == isLastBatch || false == GetEdmTypeName(PageSize)))
			{
				return;
			}
			if ((false == (PageProvider is ServerPageProvider && (false == UseServerCursor))))
			{
				((IPageLinkWriter)PageProvider).Kg(StringUtil.kk("CLIENTPAGE={0}:{1}", new string[] { (SkipCount + PagesFetched).ToString(), TopRows.ToString() }));
			}
			else
			{
				((IPageLinkWriter)PageProvider).Kg("foo" + PagesFetched);
			}
		}

		/// <summary>
		/// Acts only on the first batch with a non-empty position. Setting m_bNextPageRequested
		/// makes later page checks pass.
		/// </summary>
		public virtual bool TryFollowNextLink(string m_sNextPageposition)
		{
			bool bNextPageing;
			if ((true == m_bFirstBatch && false == StringUtil.Ts(m_sNextPageposition)))
			{
				m_bNextPageRequested = true;
				if ((true == UsesClientPaging))
				{
					SetClientPageLink(true);
				}
				else
				{
					RequestNextPage(ResolveRelativeUrl(ServiceUrl, m_sNextPageposition));
				}
				bNextPageing = true;
			}
			else
			{
				bNextPageing = false;
			}
			return bNextPageing;
		}
		/// <summary>
		/// A rabbithole value loses its first 11 characters and is split on "|". Each part is
		/// resolved and sent as a next link, except a final part containing $expand (not at its
		/// start), which becomes a client link or a resolved URL. Plain links without client paging
		/// are not forwarded when top is positive and below the page size, so top 50 with a page of
		/// 1000 stops paging.
		/// </summary>
		private void RequestNextPage(string m_sNextPageposition)
		{
			if ((true == m_sNextPageposition.StartsWith("rabbithole")))
			{
				string[] offsets = StringUtil.Pj(m_sNextPageposition, "|");
				offsets[0] = offsets[0].Substring(11); /// remove leading rabbit
				for (int i = 0; (i < offsets.Length); i++)
				{
					if ((i == offsets.Length - 1 && (offsets[i].IndexOf("$expand") > 0)))
					{
						if ((true == UsesClientPaging))
						{
							SetClientPageLink(true);
						}
						else
						{
							((IPageLinkWriter)PageProvider).Kg(ResolveRelativeUrl(ServiceUrl, offsets[i]));
						}
					}
					else
					{
						SetPagedUrl(ResolveRelativeUrl(ServiceUrl, offsets[i]), ContentSourceKind.NextLink);
					}
				}
			}
			else
			{
				if ((false == UsesClientPaging))
				{
					// Without client paging, a plain next-link is forwarded unless a positive
					// TopRows is below the page size.
					if (!(TopRows > 0 && (TopRows < PageSize)))
					{
						((IPageLinkWriter)PageProvider).Kg(ResolveRelativeUrl(ServiceUrl, m_sNextPageposition));
					}
				}
				else
				{
					if ((true == (NextLinkCursor.GetSourceKind() == ContentSourceKind.NextLink)))
					{
						SetPagedUrl(m_sNextPageposition, ContentSourceKind.NextLink);
					}
					else
					{
						SetClientPageLink(true);
					}
				}
			}
		}
		/// <summary>
		/// Empty input is ignored; under client paging the link gets the ServerPageProvider.c
		/// prefix followed by "rabbithole=".
		/// </summary>
		public virtual void SetPagedUrl(string customurlparams, ContentSourceKind oWhatOK)
		{
			if (true == StringUtil.Ts(customurlparams))
				return;

			if ((true == UsesClientPaging))
			{
				customurlparams = ServerPageProvider.c + "rabbithole=" + customurlparams;
			}
			((IPageLinkWriter)PageProvider).Kg(customurlparams);
		}
		/// <summary>
		/// Absolute links or a null base are returned as they are. A leading '/' is dropped, and a
		/// base's last segment repeated at the link's start is removed from the base. The scheme is
		/// cut by a fixed 8 or 7 characters; when the link repeats the base path after the host,
		/// that prefix is dropped, so base host/svc/ with link svc/Orders gives host/svc/Orders,
		/// not svc/svc/Orders.
		/// </summary>
		protected internal virtual string ResolveRelativeUrl(string p_sBaseURL, string localm_sBaseURL)
		{
			if ((null == p_sBaseURL || true == localm_sBaseURL.ToLower().StartsWith("http")))
			{
				return localm_sBaseURL;
			}
			if ((0 == localm_sBaseURL.IndexOf('/')))
			{
				localm_sBaseURL = StringHelper2.l(localm_sBaseURL, 1);
			}
			string lastpathsegment = StringHelper2.l(p_sBaseURL, p_sBaseURL.LastIndexOf("/") + 1);
			if ((true == localm_sBaseURL.StartsWith(lastpathsegment)))
			{
				p_sBaseURL = StringHelper2.G(p_sBaseURL, 0, p_sBaseURL.LastIndexOf('/') + 1);
			}
			string smash = (p_sBaseURL.EndsWith("/") ? p_sBaseURL : p_sBaseURL + "/") + localm_sBaseURL;
			string x_SCHEME_FIFTEEEN_FOR_REAL_SERIOUSLY_LETS_KILL_TILDAS = null;

			if (p_sBaseURL.StartsWith("https"))
			{
				x_SCHEME_FIFTEEEN_FOR_REAL_SERIOUSLY_LETS_KILL_TILDAS = StringHelper2.l(p_sBaseURL, 8);
			}
			else
			{
				x_SCHEME_FIFTEEEN_FOR_REAL_SERIOUSLY_LETS_KILL_TILDAS = StringHelper2.l(p_sBaseURL, 7);
			}

			if ((x_SCHEME_FIFTEEEN_FOR_REAL_SERIOUSLY_LETS_KILL_TILDAS.IndexOf('/') > -1 && (x_SCHEME_FIFTEEEN_FOR_REAL_SERIOUSLY_LETS_KILL_TILDAS.IndexOf('/') < x_SCHEME_FIFTEEEN_FOR_REAL_SERIOUSLY_LETS_KILL_TILDAS.Length - 1)))
			{
				x_SCHEME_FIFTEEEN_FOR_REAL_SERIOUSLY_LETS_KILL_TILDAS = StringHelper2.l(x_SCHEME_FIFTEEEN_FOR_REAL_SERIOUSLY_LETS_KILL_TILDAS, x_SCHEME_FIFTEEEN_FOR_REAL_SERIOUSLY_LETS_KILL_TILDAS.IndexOf('/') + 1);
				if ((true == localm_sBaseURL.StartsWith(x_SCHEME_FIFTEEEN_FOR_REAL_SERIOUSLY_LETS_KILL_TILDAS)))
				{
					/// this may happen in the case of a misconfigured data source where
					/// the tablehref items have some incorrect XPATH pointing to parent url of the data source.
					smash = (p_sBaseURL.EndsWith("/") ? p_sBaseURL : p_sBaseURL + "/") + StringHelper2.l(localm_sBaseURL, x_SCHEME_FIFTEEEN_FOR_REAL_SERIOUSLY_LETS_KILL_TILDAS.Length);
				}
			}
			return smash;
		}
		/// <summary>
		/// Searches AND branches left then right and returns the first constant compared to the
		/// named column, or null. OR throws, and any operator other than '=' on the named column
		/// throws.
		/// </summary>
		private static string FindParameterValue(ExpressionNode2 p_oWhere, string p_sName)
		{
			string sReturnVal;
			if (null == p_oWhere)
			{
				sReturnVal = null;
			}
			else
			{
				string sVal = null;
				if (true == (p_oWhere is LogicalExpression))
				{
					LogicalExpression andop = (LogicalExpression)p_oWhere;
					if (true == (andop.N() == LogicalOperator.And))
					{
						sVal = FindParameterValue(andop.j(), p_sName);
						if (null == sVal)
							sVal = FindParameterValue(andop.i(), p_sName);
					}
					else if (true == (andop.N() == LogicalOperator.Or))
					{
						throw LocalizedMessages.CreateException("", "The 'OR' logical operator is not allowed in queries from stored procedures listed as views.", new object[0]);
					}
				}
				else if (true == (p_oWhere is ComparisonExpression))
				{
					ComparisonExpression condition = (ComparisonExpression)p_oWhere;
					bool matchedcondition = (true == (condition.m() is EntityTypeMarker) && ((true == StringUtil.HV(((EntityTypeMarker)condition.m()).i(), p_sName)))) ||
						(true == (condition.e() is EntityTypeMarker) && ((true == StringUtil.HV(((EntityTypeMarker)condition.e()).i(), p_sName))));
					if ((true == matchedcondition))
					{
						BinaryOperator nDir = condition.l();
						if (nDir != BinaryOperator.Equal)
						{
							throw LocalizedMessages.CreateException("", "The '{0}' operator is not supported. Only the '=' operator is supported for the view columns which are inputs of a stored procedure.", new object[] { ComparisonExpression.i(nDir) });
						}
						if (true == (condition.e() is ConstantExpression))
						{
							sVal = condition.e().nJ().m((string)null);
						}
						else if (true == (condition.m() is ConstantExpression))
						{
							sVal = condition.m().nJ().m((string)null);
						}
					}
				}
				sReturnVal = sVal;
			}
			return sReturnVal;
		}
		/// <summary>
		/// Either the ExpandAsterisk property or the ExpandAsterisk column kind forces "ExpandAll";
		/// otherwise the builder's current option is kept.
		/// </summary>
		private string ResolveExpandOption(DriverConnection p_gLink)
		{
			string facetAllOrAny = UrlBuilder.GetExpandOption();
			if ((true == StringUtil.HL(p_gLink.FI("ExpandAsterisk"), false) || true == p_gLink.VI(ColumnKind.ExpandAsterisk, false)))
			{
				facetAllOrAny = "ExpandAll";
			}
			return facetAllOrAny;
		}

		/// <summary>
		/// A cap applies only when this is above 1, so the default -1 leaves page sizes uncapped.
		/// </summary>
		protected internal int MaxPageSize = -1;
		protected internal QueryTranslator UrlBuilder = null;
		protected internal string SourceUrl = "";
		protected internal string UrlType = "";
		protected internal string TableHref = "";
		protected internal string EntitySetName = "";
		protected internal string DefaultTableKind = "";
		protected internal string ParentTypeName = "";
		protected internal bool UseOrderBy = true;
		protected internal bool IsPagingEnabled = true;
		protected internal bool SkipRequested = true;
		protected internal bool FilterSupported = true;
		protected internal bool AllowSkipLinks = true;
		protected internal bool UseServerPaging = false;
		protected internal bool UsesClientPaging = false;
		protected internal bool SearchPerformed = false;
		protected internal LookupTable<string, string> ReflectedValues = new LookupTable<string, string>();
		protected internal RowList<string> DateTimeColumnNames = new RowList<string>();
		/// <summary>
		/// Holds the last navigation segment cut from the URL; a non-empty value makes the page
		/// check pass.
		/// </summary>
		protected internal string PushOnNavigation = "";
		/// <summary>
		/// The batch held back by SetCurrentPage until the next one arrives or ExecuteQuery flushes
		/// it.
		/// </summary>
		private BatchResponse m_oCurrentTable = null;
		protected internal bool SupportsLike = true;
		protected internal bool SupportsFormulas = false;
		/// <summary>
		/// -1 means no skip offset is known yet; client paging from the start sets it to 0.
		/// </summary>
		protected internal int SkipCount = -1;
		private bool m_bFirstBatch = true;
		private bool m_bNextPageRequested = false;
		/// <summary>
		/// -1 means no top limit is sent.
		/// </summary>
		protected internal int TopRows = -1;
		private LookupTable<string, string> m_oPropertyAliases = new LookupTable<string, string>();
		protected internal QueryOperation CurrentQuery = null;
		protected bool UseServerCursor = false;
		/// <summary>
		/// Passed to UrlBuilder.SetEmitExpansion during configuration.
		/// </summary>
		protected internal bool ReadOnlyMode = true;
	}
}
