/*
 * Runs queries against SharePoint REST endpoints. ExecuteQuery resolves the requested table and
 * loads lookup and collection column info. For large tables it turns off paging and filtering, and
 * for navigation tables it rebuilds TableHref and BaseUrl from the query's list, item, group and
 * principal values, all before ProcessRequest runs. As rows are written, WriteRowFields turns
 * expanded lookup links and collection values into plain columns and adds URLs for Files and
 * Attachments, while SetCurrentPage queues reply pages for comments. These overrides read the
 * fields ExecuteQuery sets.
 */
namespace SharePointConnector
{
	internal class SharePointListQuery : QueryFeedReader, ICommand
	{
		/// <summary>
		/// For these site tables, GetNavigationHref takes the href from table metadata and prefixes
		/// it with dlh.
		/// </summary>
		private static string[] SiteTables = new string[] { "Groups", "Roles" };
		private string tableName;
		private string listName;
		private string siteRoot;
		private bool isList;
		/// <summary>
		/// Filled by LoadColumnInfo in ExecuteQuery and walked for every row in WriteRowFields when
		/// the table is a list.
		/// </summary>
		private ColumnList<ColumnInfo> lookupColumns = new ColumnList<ColumnInfo>();
		private ColumnList<string> collectionColumns = new ColumnList<string>();
		/// <summary>
		/// Cleared when one comment is requested by Id, so SetCurrentPage queues no reply pages for
		/// it.
		/// </summary>
		private bool followReplies = true;

		public void ExecuteQuery(IRequestContext context)
		{
			// Becomes false only for Lists queries whose builder reports ServerRelativeUrl.
			bool setIndexParentNodes =  true ;
			base.y(context);
			this.n("yyyy-MM-dd'T'HH:mm:ssZ");
			base.MaxPageSize = 5000;
			SupportsFormulas =  true ;
			tableName =  "" ;
			SharePointAuthHelper.ConfigureConnection((IDataContext)N, context, dlg);
			QueryStatement query = (QueryStatement)context.Yl("query");
			BatchRequest table;
			string list, itemId, groupId, principalId, id;
			string[] hrefs;
			// skip is reused as the negated condition of each block that follows; a missing query
			// or table skips all table-specific setup, but the shared settings after it still
			// apply.
			bool skip = query == null || query.p() == null;
			if (!skip)
			{
				tableName = query.p().M();
				table = Capabilities.Tz(context, tableName,  true );
				isList = ODataHelper.Kj(table.jm("other:islist"),  false );
				LoadColumnInfo(lookupColumns, collectionColumns);
				// Tables whose other:itemcount is 4950 or more, unless DisableFilterLimit is set,
				// have skip, skip count, client paging and filtering all turned off.
				skip = ODataHelper.KY(table.jm("other:itemcount"), 0) < 4950 || ODataHelper.Kq(N.wR("DisableFilterLimit"),  false );
				if (!skip)
				{
					SkipEnabled =  false ;
					UseSkipCount =  false ;
					ClientPagingEnabled =  false ;
					FilterEnabled =  false ;
				}
				UrlBuilder = new SharePointQueryBuilder();
				((SharePointQueryBuilder)UrlBuilder).SetColumnInfo(Capabilities.s(N, null, null, tableName,  true ,  false ));
				UrlBuilder.t(Capabilities.y(context, query.p().XF().S(), FeedReaderBase.d(N, dlg, query.p().XF()), tableName));
				// The rest of this block applies only to navigation-property tables, and filtering
				// is always off for them.
				skip = !SharePointAuthHelper.IsNavigationProperty(tableName);
				if (!skip)
				{
					FilterEnabled =  false ;
					list = Capabilities.sG(query.p().XD(),  "list" );
					itemId = Capabilities.sG(query.p().XD(),  "itemid" );
					groupId = Capabilities.sG(query.p().XD(),  "groupid" );
					principalId = Capabilities.sG(query.p().XD(),  "PrincipalId" );
					id = Capabilities.sG(query.p().XD(),  "Id" );
					// The list name is prepared here because it is substituted for {List} in the
					// URL templates below.
					list = ODataHelper.hY(list) ? list : ODataHelper.PJ(ODataHelper.hj(ODataHelper.PJ(list,  "'",  "''" )),  "+",  "%20" );
					// Attachments and Comments throw a 500 FeedState unless both a list and an
					// item id are given.
					skip = !ODataHelper.hY(list) && !ODataHelper.hY(itemId) || !ODataHelper.Ko(tableName,  "Attachments" ) && !ODataHelper.Ko(tableName,  "Comments" );
					if (!skip)
					{
						throw new FeedState( "500",  "Both a List and an ItemId must be specified to return "  + tableName +  "." );
					}
					// ListItems needs a list, and RoleAssignmentMember and RoleDefinitionBindings
					// need a PrincipalId; otherwise they throw before any URL is built.
					skip = !ODataHelper.Ko(tableName,  "ListItems" ) || !ODataHelper.hY(list);
					if (!skip)
					{
						throw new FeedState( "500",  "List must be specified to return 'ListItems'." );
					}
					skip = !ODataHelper.Ko(tableName,  "RoleAssignmentMember" ) && !ODataHelper.Ko(tableName,  "RoleDefinitionBindings" ) || !ODataHelper.hY(principalId);
					if (!skip)
					{
						throw new FeedState( "500",  "PrincipalId must be specified to return "  + tableName );
					}
					// For Attachments and Comments, dlh is prefixed and {List} and {ItemID} are
					// filled in; Subsites uses its template as is. An Id narrows the result to one
					// entry; for example, Id 7 appends ('7').
					skip = !ODataHelper.Ko(tableName,  "Attachments" ) && !ODataHelper.Ko(tableName,  "Subsites" ) && !ODataHelper.Ko(tableName,  "Comments" );
					if (!skip)
					{
						this.TableHref = base.BaseUrl = (ODataHelper.Ko(tableName,  "Attachments" ) || ODataHelper.Ko(tableName,  "Comments" )) ? dlh + table.jm( "other:TableHref" ).Replace( "{List}" , list).Replace( "{ItemID}" , itemId) : table.jm("other:TableHref");
						skip = ODataHelper.hY(id);
						if (!skip)
						{
							followReplies =  false ;
							this.TableHref = base.BaseUrl = base.BaseUrl +  "('"  + id +  "')" ;
						}
					}
					else
					{
						skip = !ODataHelper.Ko(tableName,  "ListItems" );
						if (!skip)
						{
							this.TableHref = base.BaseUrl = dlh + table.jm("other:TableHref").Replace( "{List}" , list);
						}
						else
						{
							skip = !ODataHelper.Ko(tableName,  "RoleAssignments" ) && !ODataHelper.Ko(tableName,  "RoleAssignmentMember" ) && !ODataHelper.Ko(tableName,  "RoleDefinitionBindings" ) && !ODataHelper.Ko(tableName,  "Users" );
							if (!skip)
							{
								// Role and user tables keep several ";"-separated templates. For
								// role tables, [0] is used with no item id and no list, [1] with a
								// list only, and [2] when an item id is given. For Users, [0] is
								// used without a group id and [1] with one.
								hrefs = ODataHelper.Lh(table.jm( "other:TableHref" ),  ";" );
								skip = !ODataHelper.Ko(tableName,  "RoleAssignments" );
								if (!skip)
								{
									skip = !ODataHelper.hY(itemId);
									if (!skip)
									{
										this.TableHref = base.BaseUrl = dlh + (ODataHelper.hY(list) ? hrefs[ 0 ] : ODataHelper.PJ(hrefs[ 1 ],  "{List}" , list));
									}
									else
									{
										skip = !ODataHelper.hY(list);
										if (!skip)
										{
											// An item id without a list name is rejected with 400.
											throw new FeedState( "400",  "ListName must be specified along with the Item id to return "  + tableName );
										}
										this.TableHref = base.BaseUrl = dlh + ODataHelper.PJ(ODataHelper.PJ(ODataHelper.PJ(hrefs[ 2 ],  "{PrincipalId}" , principalId),  "{List}" , list),  "{ItemId}" , itemId);
									}
								}
								else
								{
									skip = !ODataHelper.Ko(tableName,  "RoleAssignmentMember" ) && !ODataHelper.Ko(tableName,  "RoleDefinitionBindings" );
									if (!skip)
									{
										skip = !ODataHelper.hY(itemId);
										if (!skip)
										{
											this.TableHref = base.BaseUrl = dlh + (ODataHelper.hY(list) ? ODataHelper.PJ(hrefs[ 0 ],  "{PrincipalId}" , principalId) : ODataHelper.PJ(ODataHelper.PJ(hrefs[ 1 ],  "{PrincipalId}" , principalId),  "{List}" , list));
										}
										else
										{
											skip = !ODataHelper.hY(list);
											if (!skip)
											{
												throw new FeedState( "400",  "ListName must be specified along with the Item id to return "  + tableName );
											}
											this.TableHref = base.BaseUrl = dlh + ODataHelper.PJ(ODataHelper.PJ(ODataHelper.PJ(hrefs[ 2 ],  "{PrincipalId}" , principalId),  "{List}" , list),  "{ItemId}" , itemId);
										}
									}
									else
									{
										this.TableHref = base.BaseUrl = dlh + (ODataHelper.hY(groupId) ? hrefs[0] : ODataHelper.PJ(hrefs[ 1 ],  "{GroupId}" , groupId));
										UrlType =  "entityhref" ;
									}
								}
							}
						}
					}
				}
				// For Lists queries that include ServerRelativeUrl, the element map reads it from
				// the expanded inline entry, and index parent nodes are turned off.
				skip = !ODataHelper.Ko(tableName,  "Lists" ) || !((SharePointQueryBuilder)UrlBuilder).HasServerRelativeUrl();
				if (!skip)
				{
					dlg.be( "elementmap:path" ,  "/feed/entry/link/inline/entry/content/properties/ServerRelativeUrl" );
					dlg.be( "elementmap:name" ,  "ServerRelativeUrl" );
					setIndexParentNodes =  false ;
				}
			}
			// These settings apply to every query, even one with no table.
			dlg.bl( "url" , dlh +  "_api" );
			dlg.bl( "maxselectlength" ,  "-1" );
			dlg.bl( "setIndexParentNodes" , ODataHelper.Pz(setIndexParentNodes));
			// Files pages of 2000 come back as JSON; siteRoot, taken from dlh, is kept so
			// WriteRowFields can build file URLs.
			skip = !ODataHelper.Ko(tableName,  "Files" );
			if (!skip)
			{
				dlg.bl( "top" ,  "2000" );
				dll =  false ;
				dlm =  "JSON" ;
				siteRoot = ODataHelper.LL(dlh,  true );
			}
			try
			{
				ProcessRequest(context);
			}
			catch (FeedState ex)
			{
				// An Unknown error on Files, when dlh equals its LL result plus "/", is replaced
				// by a clearer 400 about the site; every other error is rethrown unchanged.
				if (ODataHelper.Ko("Files", tableName) && ODataHelper.Ko(dlh, ODataHelper.LL(dlh, true) + "/") && ODataHelper.Pu(ODataHelper.YQ(ex), "Unknown error",  true ))
				{
					throw new FeedState("400",  "Site must be specified in the URL connection property to return Files" );
				}
				throw;
			}
		}

		public override void SetCurrentPage(PropertyBag row)
		{
			// After base handling, each Comments row with a positive reply count sends its replies
			// URL to the page source, unless a single comment was requested.
			base.SetCurrentPage(row);
			if (ODataHelper.Ko(tableName, "Comments") && !ODataHelper.hY(row.vR( "content_properties_replycount"))
	        &&  ODataHelper.KY(row.vR("content_properties_replyCount"), 0) > 0 &&  followReplies )
			{
				((IPageMarkerSink)PageSource).TK(base.BaseUrl + "('" + row.vR("content_properties_id") + "')/replies");
			}
		}

	    public override string GetNavigationHref()
        {            
            // Files needs a list. Without one it falls back to the Shared Documents href, or
            // throws 400 if none is found. With one, the list's TableHref is used, and a lookup
            // failure gets a hint added to its message.
            if (ODataHelper.Ko(tableName, "Files")) 
            {
                listName = Capabilities.sG(CurrentQuery.p().XD(), "List");
                if (ODataHelper.hY(listName)) 
                {
                    string href = FindSharedDocumentsHref();
                    if (ODataHelper.hY(href))
                    {
                        throw new FeedState( "400",  "'List' must be specified to retrieve Files data. Please check the 'Lists' view for available list names." );
                    }
                    else
                    {
                        return href;
                    }    
                }
                else
                {
                    try 
                    {                    
                        return Capabilities.Tz(((FeedReaderBase)this).Y, listName,  false ).jm( "other:TableHref" );
                    }
                    catch (FeedState ex) 
                    {
						throw new FeedState("400", ODataHelper.YQ(ex) + " Please check the 'Lists' view for available list names.");
                    }
                }
            } 
            else if (ODataHelper.Kd(SiteTables, tableName))
            {
                return dlh + Capabilities.Tz(((FeedReaderBase)this).Y, tableName,  true ).jm( "other:TableHref" );
            } 
            else
            {                 
                return base.GetNavigationHref(); 
            }            
        }

		protected internal override void WriteRowFields(PropertyBag row,  bool writeKeys, MessageTable<string, string> columnMap, string path,  int level,  bool nested,  int position, MessageTable<string, string> aliases, ColumnList<string> selectedColumns)
		{
			// Files rows lacking file_odata.id return before base writing, so nothing is written
			// for them; the others get URL (siteRoot plus server-relative URL) and List columns,
			// and with keys their id is taken from file_uniqueid.
			if (ODataHelper.Ko(tableName, "Files"))
			{                
				if (null == row.vR("file_odata.id"))
				{                    
				    return;
				}				
                row.bl("URL", siteRoot + row.vR("file_serverrelativeurl"));
                row.bl("List", listName);				
				if (writeKeys)
				{
					global::PropertyBag values = (global::PropertyBag)row.hm();
					values.S("id", values.S("file_uniqueid"));
				}
			}			
			// For lists, collection values are joined and lookup values are copied from expanded
			// links into their display columns before the base writes the row.
			if (isList)
			{
				using (ColumnEnumerator2<string> columns = collectionColumns.I())
				{
					while (columns.MoveNext())
					{
						JoinCollectionValues(row, columns.Current);
					}
				}
				using (ColumnEnumerator2<ColumnInfo> lookups = lookupColumns.I())
				{
					while (lookups.MoveNext())
					{
						ColumnInfo column = lookups.Current;
						int linkIndex = FindLinkIndex(row, column.GetNavigationProperty());
						if (column.IsMultiValue())
						{
							JoinMultiLookupValues(row, linkIndex, column.GetInternalName(), column.GetDisplayName());
						} 
						else
						{
							SetLookupValue(row, linkIndex, column.GetInternalName(), column.GetDisplayName());
						}
					}
				}
			}			
			if (ODataHelper.Ko(tableName, "Attachments"))
			{
				// Attachments get an ItemUrl built from the root of BaseUrl and the file's
				// server-relative URL.
				row.bl( "ItemUrl" , BuildItemUrl(ODataHelper.LL(base.BaseUrl,  true ), row.vR( "content_properties_ServerRelativeUrl" )));
			}
			base.WriteRowFields(row, writeKeys, columnMap, path, level, nested, position, aliases, selectedColumns);
		}

	    public override MessageTable<string, string> MapNavigationColumns(ColumnDefinition[] columns,  bool includeKeys,  bool useAliases)
        {            
            MessageTable<string, string> result = base.MapNavigationColumns(columns, includeKeys, useAliases);            
            // Only Files adds mappings for navigation columns; for every other table the base
            // result is returned unchanged.
            if (ODataHelper.Ko(tableName, "Files"))    
            {
                foreach (ColumnDefinition column in columns) 
                {            
                    if (ODataHelper.Kj(column.jm( "other:isnavigation"),  false ))
                    {                                                
                        AddNavigationMapping(result, column.k(), column.jm("other:internalcolumnname"), column.jm("other:navproperty"));
                    }                    
                }
                return result;
            }
            else 
            {
                return result;
            }
        }

		/// <summary>
		/// Rewrites a collection value as the ListSplitter items joined with ", ", so items a, b, c
		/// give "a, b, c"; an empty join stores null, and a value that fails hasValue is left as it
		/// was.
		/// </summary>
		private void JoinCollectionValues(PropertyBag row, string column)
		{
			string value = row.vR(column);
			ListSplitter splitter;
			TextBuffer text;
			int count, index;
			bool hasValue =  !ODataHelper.hY(value);
			if (hasValue)
			{
				splitter = new ListSplitter();
				splitter.C(value);
				splitter.U();
				text = new TextBuffer();

				// for each value
				count = splitter.W();
				for (index = 0; index < count; ++index) 
				{
					if (index != 0) 
					{
						text.vc(", ");
					}
					text.vc(splitter.f(index));
				}

				// since we may have overridden an existing column put value back into collection
				row.bl(column, ODataHelper.hY(text.ToString()) ? null : text.ToString());
			}
		}

		/// <summary>
		/// Multi-value lookups expand as a feed. The first entry's key has no position and later
		/// entries add theirs; for example, with link 2 and Title,
		/// link_2_inline_feed_entry_content_properties_Title comes first, then
		/// link_2_inline_feed_entry_1_content_properties_Title. Reading stops at the first missing
		/// key.
		/// </summary>
		private void JoinMultiLookupValues(PropertyBag row, int  linkIndex, string internalName, string displayName)
		{
			string firstKey;
			TextBuffer text;
			int position;
			string key, value;
			bool found =  !( -1 == linkIndex);
			if (found)
			{
				firstKey = "link_" + linkIndex +  "_inline_feed_entry_content_properties_"  + internalName;
				text = new TextBuffer();

				// for each value
				position = 0;
				while (true) 
				{
					key = (( 0 != position) ? ("link_" + linkIndex +  "_inline_feed_entry_"  + position +  "_content_properties_"  + internalName) : firstKey);
					value = row.vR(key);
					if (null == value)
					{
						break;
					}

					if (position > 0) 
					{
						text.vc(", ");
					}
					text.vc(value);

					++position;
				}

				// since we may have overridden an existing column put value back into collection
				row.bl(displayName, ODataHelper.hY(text.ToString()) ? null : text.ToString());
			}
		}


		/// <summary>
		/// A single lookup expands as one inline entry, and its property is copied to the display
		/// column; when no link is found (-1), the row is left unchanged.
		/// </summary>
		private void SetLookupValue(PropertyBag row, int  linkIndex, string internalName, string displayName)
		{
			string key;
			bool found =  !( -1 == linkIndex);
			if (found)
			{
				key = "link_" + linkIndex +  "_inline_entry_content_properties_"  + internalName;
				row.bl(displayName, row.vR(key));
			}
		}

		private int  FindLinkIndex(PropertyBag row, string navigationProperty)
		{
			int  linkCount, index;
			bool hasLinks =  !ODataHelper.hY(UrlBuilder.H());
			if (!hasLinks)
			{				
                return -1;
            }
		    linkCount = ODataHelper.YE(UrlBuilder.H()).Length;
		    for (index = 1; index <= linkCount; ++index)
		    {
			    if (row.vR( "link_"  + index +  "@title" ).Equals(navigationProperty))
			    {
				    return index;
			    }
		    }
		    return -1;			        
		}

		/// <summary>
		/// The key is navproperty_internalname with "." and "/" turned into "_" and lowercased; for
		/// example, Author and Title give author_title. It maps to the lowercased column name.
		/// Nothing is added when either part is missing or the key matches the column name.
		/// </summary>
		private void AddNavigationMapping(MessageTable<string, string> mapping, string columnName, string internalName, string navigationProperty)
		{
			bool missing = ODataHelper.hY(internalName) || ODataHelper.hY(navigationProperty);
			if (!missing)
			{
				internalName = navigationProperty +  "_"  + internalName;
				internalName = internalName.Replace( "."  ,  "_" );
				internalName = internalName.Replace( "/"  ,  "_" );
				missing = ODataHelper.Ko(internalName, columnName);
				if (!missing)
				{
					mapping.S(internalName.ToLower(), columnName.ToLower());
				}
			}
		}

		/// <summary>
		/// Columns carrying an other:lookupType become ColumnInfo entries, with MULTI marking
		/// multi-value. Collection columns whose internal data type passes the "EDM." check are
		/// collected by internal name.
		/// </summary>
		private void LoadColumnInfo(ColumnList<ColumnInfo> lookups, ColumnList<string> collections)
		{
			ColumnDefinition[] columns = Capabilities.U(((FeedReaderBase)this).Y, tableName);
			string name, internalName, navigationProperty, lookupType;			
			bool isMulti, isCollection, isPrimitive;
			foreach (ColumnDefinition column in columns)
			{
				name = column.k();
				internalName = column.jm( "other:internalcolumnname" );
				navigationProperty = column.jm( "other:navproperty" );				
				lookupType = column.jm( "other:lookupType" );
				if (!ODataHelper.hY(lookupType))
				{
					isMulti = ODataHelper.Ko(lookupType,  "MULTI" );
					lookups.Add(new ColumnInfo(name, internalName, navigationProperty, isMulti));
				}
				isCollection = ODataHelper.Kj(column.jm( "other:iscollection" ),  false );
				isPrimitive = ODataHelper.PP(column.jm( "other:internaldatatype" ),  "EDM." ,  true );
				if (isCollection && isPrimitive)
				{
					collections.Add(internalName);
				}
			}
		}

		private string BuildItemUrl(string baseUrl, string relativeUrl)
		{
			int  slash;
			string folder, fileName, encodedName, result;
			// Returns null if either input is missing, the path holds no "/" after any leading
			// slash is removed, or hO gives an empty file name. Otherwise it joins baseUrl (with
			// one trailing slash), the folder part and the hO form of the file name; for example,
			// "site" and "/Docs/a.txt" give "site/Docs/" plus hO of "a.txt".
			bool check =  !ODataHelper.hY(baseUrl) && !ODataHelper.hY(relativeUrl);
			if (!check)
			{
				result =  null ;
			} else {
				check = baseUrl.EndsWith( "/" );
				if (!check)
				{
					baseUrl = baseUrl +  "/" ;
				}
				check = relativeUrl.StartsWith( "/" );
				if (check)
				{
					relativeUrl = StringUtil.G(relativeUrl,  1 );
				}
				slash = relativeUrl.LastIndexOf( '/' );
				check =  -1 == slash;
				if (!check)
				{					
					folder = StringUtil.H(relativeUrl,  0, slash +  1 );
					fileName = StringUtil.G(relativeUrl, slash +  1 );
					encodedName = ODataHelper.hO(fileName);
					check = !ODataHelper.hY(encodedName);
					if (!check)
					{
						result =  null ;
					} else {
						result = baseUrl + folder + encodedName;
					}
				} else {
				    result =  null ;
				}
			}
			return result;
		}

        // return list template path for the Files Metadata
        private string FindSharedDocumentsHref()
        {
            // Looks through N.TD tables for entity type Shared_x0020_Documents and sets listName
            // to its name so Files rows report it. Any exception is swallowed and null is
            // returned, which GetNavigationHref turns into a 400.
            try
            {                
                foreach (BatchRequest table in N.TD(null, null, null)) 
                {
                    if (ODataHelper.Ko(table.jm( "other:entitytypename" ), "Shared_x0020_Documents"))
                    {
                        this.listName = table.B();
                        return table.jm("other:TableHref");
                    }
                }
            }
            catch (System.Exception)
            {
            }            
            return null;
        }
	}
}
