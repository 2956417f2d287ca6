/*
 * Builds column metadata for SharePoint tables. Configure reads naming and visibility options,
 * registers tables in entityTables, and sometimes creates a LookupFieldLoader. That loader's
 * GetFieldsByTable map supplies a FieldDescriptor per column. A true GetColumnsMetadata/"OnStart"
 * check registers every table from N.TD and N.Tj and gets one Lists-wide loader; otherwise only
 * the requested table is registered, with a loader only if it is a list. The ApplyColumnMetadata
 * and WriteAssociation overrides read this state, so Configure must set it first.
 */
namespace SharePointConnector
{
    /// <summary>
    /// Metadata queries for the SharePoint Provider
    /// </summary>
    internal class ColumnMetadataReader : xbj, ICommand
    {
	    /// <summary>
	    /// Maps entity names to their table requests; it is filled by RegisterTable and read for
	    /// template restrictions and association targets.
	    /// </summary>
	    private readonly MessageTable<string, BatchRequest> entityTables = new MessageTable<string, BatchRequest>();
	    /// <summary>
	    /// Set in Configure from the last part of the split connection URL;
	    /// AddServerRelativeUrlColumn adds its column only when this is true.
	    /// </summary>
	    private bool hasSitePath =  false;
		private bool useDisplayNames;
		private bool useSimpleNames;
		private bool showHiddenColumns;
		private bool showPredefinedColumns;
		private bool includeLookupDisplayValues;
		private bool loadAllColumnsOnStart;
		private bool isList;
		/// <summary>
		/// Stays null unless all tables load on start or the requested table is a list; with no
		/// loader, ApplyColumnMetadata skips every field-based rule.
		/// </summary>
		private LookupFieldLoader lookupFieldLoader;

		public string sR()
		{
			string result =  "" ;
			return result;
		}

		public void Configure(IRequestContext context)
		{
			base.y(context);
			dll =  false;
			v =  false;
			dnh =  false;
			SharePointAuthHelper.ConfigureConnection((IDataContext)((FeedReaderBase)this).N, context, this.dlg);
			this.useSimpleNames = ((FeedReaderBase)this).N.OA( "UseSimpleNames" ,  false );
			this.useDisplayNames = ((FeedReaderBase)this).N.OA( "UseDisplayNames" ,  true );
			this.showHiddenColumns = ((FeedReaderBase)this).N.OA( "ShowHiddenColumns" ,  false );
			this.showPredefinedColumns = ((FeedReaderBase)this).N.OA( "ShowPredefinedColumns" ,  true );
			this.includeLookupDisplayValues = ((FeedReaderBase)this).N.OA( "IncludeLookupDisplayValueColumns" ,  false );
			this.loadAllColumnsOnStart = ODataHelper.Ko(ODataHelper.KI(((FeedReaderBase)this).N.wR( "GetColumnsMetadata" ), "OnUse") ,  "OnStart" );
			this.dlg.bl( "url" , this.dlh +  "_api" );
			string[] urlParts = ODataHelper.Lh(((FeedReaderBase)this).N.wR( "url" ), ODataHelper.LL(((FeedReaderBase)this).N.wR( "url" ),  true ));
			if (urlParts.Length > 1 && ! ODataHelper.hY(urlParts[urlParts.Length - 1]) && ! ODataHelper.Ko(urlParts[urlParts.Length - 1], "/"))
			{
				hasSitePath =  true;
			}
			// When all tables are loaded, tableName is not used for registration.
			string tableName = context.YY( "TableName" );
			string tableHref =  null;
			try
			{
				if (this.loadAllColumnsOnStart)
				{
					foreach (BatchRequest table in ((FeedReaderBase)this).N.TD(null, null, null))
					{
						RegisterTable(table);
					}
					foreach (BatchRequest table in ((FeedReaderBase)this).N.Tj(null, null, null))
					{
						RegisterTable(table);
					}
				}
				else
				{
				    // Only the requested table is registered; its other:islist value decides
				    // whether a loader is built, and its TableHref is the source of the Fields
				    // URL.
				    BatchRequest table = Capabilities.Tz(context, tableName,  true );
					RegisterTable(table);
					isList = ODataHelper.Kq(table.jm( "other:islist" ),  false );
				    if (isList) {
                        tableHref = table.jm( "other:TableHref" );
                    }
				}
			}
			catch (System.Exception ex)
			{
				// A failure while loading tables is wrapped in a ClientException before any loader
				// is created.
				throw new ClientException(ex);
			}
			if (this.loadAllColumnsOnStart)
			{
				string select;
                // Asks for each list's Title plus these field properties, with Fields expanded
                // inline, so every list's fields come back from a single request.
                select = "Title,Fields/Title,Fields/EntityPropertyName,Fields/LookupList,Fields/Description,Fields/Hidden,Fields/FromBaseType,Fields/Filterable,Fields/FieldTypeKind,Fields/ReadOnlyField,Fields/TypeAsString,Fields/LookupField,Fields/DependentLookupInternalNames,Fields/IsDependentLookup";
				string fieldsUrl = this.dlg.vR( "url" ) +  "/Lists?$select="  + select +  "&$expand=Fields" ;
				this.lookupFieldLoader =  new LookupFieldLoader(context, this.dlg, fieldsUrl,  true );
			}
			else if (this.isList)
			{
				string fieldsUrl;
				fieldsUrl = ODataHelper.PJ(tableHref,  "/Items" ,  "/Fields" );
				this.lookupFieldLoader =  new LookupFieldLoader(context, this.dlg, fieldsUrl,  false );
			}
			H(context);
		}

		/// <summary>
		/// Indexes the table under its entity name and records its fullentityname against table.B()
		/// in dnd; each entry is added only when hY fails for the respective name.
		/// </summary>
		private void RegisterTable(BatchRequest table)
		{
			string entity = table.jm("entity");
			if (!ODataHelper.hY(entity))
			{
				this.entityTables.S(entity, table);
			}
			string fullEntityName = table.jm("fullentityname");
			if (!ODataHelper.hY(fullEntityName))
			{
				this.dnd.S(fullEntityName, table.B());
			}
		}

		protected internal override string NormalizeFieldName(string name)
		{
			name = ODataHelper.PF(EntityTypeResolver.f(name),  " " ,  "" );
			string result = base.NormalizeFieldName(name);
			return result;
		}

		protected internal override void ApplyColumnMetadata(KeyValueEntry column)
		{
    			// field stays null when there is no loader or no entry for this column's table and
    			// internal name (column.q); then only the table-wide rules from the Lists check
    			// onward apply.
    			FieldDescriptor field = null;
				if (lookupFieldLoader != null && lookupFieldLoader.GetFieldsByTable().ContainsKey(ODataHelper.Pf(column.y)) && lookupFieldLoader.GetFieldsByTable().S(ODataHelper.Pf(column.y)).ContainsKey(column.q))
				{
					field = lookupFieldLoader.GetFieldsByTable().S(ODataHelper.Pf(column.y)).S(column.q);
					// dpv and dpq take the field's filterable and read-only flags, and the later
					// rules build on these values.
					column.dpv = field.IsFilterable();
					column.dpq = field.IsReadOnly();
					// Each early return removes the column's lowercased name from base.d and skips
					// base.ApplyColumnMetadata, so the column is left out.
					if (!showHiddenColumns && field.IsHidden())
					{
						base.d.Remove(column.r.ToLower());
						return;
					}
					// With predefined columns hidden, base-type fields are dropped, except when
					// the Kc check of the internal name against "ID" holds.
					if (!showPredefinedColumns && ! ODataHelper.Kc(column.q, "ID") && field.IsFromBaseType())
					{
						base.d.Remove(column.r.ToLower());
						return;
					}
					if (useDisplayNames)
					{
						// Under display names, a base-type field named Title is kept only on the
						// column whose internal name is Title; other columns showing it are
						// dropped.
						if (field.IsFromBaseType() && ODataHelper.Ko(field.GetName(), "Title") && ! ODataHelper.Ko(column.q, "Title"))
						{
							base.d.Remove(column.r.ToLower());
							return;
						}
						// If the name already matches, only the field's spelling is taken;
						// otherwise the old lowercased entry in base.d is replaced by the
						// normalized display name, so d keeps tracking the current name.
						if (ODataHelper.Ko(column.r, field.GetName()))
						{
							column.r = field.GetName();
						}
						else
						{
							base.d.Remove(column.r.ToLower());
							column.r = base.NormalizeFieldName(field.GetName());
							base.d.Add(column.r.ToLower());
						}
						column.E = field.GetDescription();
					}
					if (includeLookupDisplayValues)
					{
    	    			//"Edit" is our fallback comlumn name when internal and display names collide, so we skip adding them to the provider
    					if ( ODataHelper.Ko(column.q, "Edit") ) 
    					{
    						base.d.Remove(column.r.ToLower());
    						return;
    					} 
					}
					// The other:lookupType value written here is the key
					// SharePointListQuery.LoadColumnInfo reads to choose multi or single lookup
					// handling; multi-value lookups are also made non-filterable.
					if (field is LookupFieldDescriptor)
					{
						LookupFieldDescriptor lookup = (LookupFieldDescriptor)field;
	                    if ( lookup.IsMultiValued() )
	                    {
							((FeedReaderBase) this).Y.bA("other:lookupType", "MULTI");
	                        column.dpv = false;
	                    }
	                    else
	                    {
							((FeedReaderBase) this).Y.bA("other:lookupType", "SIMPLE");
	                    }
	                }
				}
				if (ODataHelper.Ko(column.y, "Lists"))
				{
    	        	// This check runs even without field data, so these four Lists properties
    	        	// always lose filtering.
    	        	string[] unfilterable = new string[4];
        			unfilterable[0] = "HasCopyMoveRules";
        			unfilterable[1] = "IsSiteAssetsLibrary";
        			unfilterable[2] = "IsEnterpriseGalleryLibrary";
        			unfilterable[3] = "EnabledQueryableColumnsDateTime";
    				if (ODataHelper.PE(unfilterable, column.r,  true ))
    				{
    					// non-filterable columns on Lists
    					column.dps =  true;
    					column.U =  false;
    					column.dpv =  false;
    				}
				}
				// Template restrictions, the navigation-table rule and renaming apply to every
				// column that reaches this point, with or without a loader match.
				ApplyTemplateRestrictions(column);
				// Columns of navigation-property tables are made non-filterable unless column.w is
				// set.
				if (SharePointAuthHelper.IsNavigationProperty(column.y) && ! column.w)
				{
					column.dpv =  false;
				}
				// Renaming through hi or hB is skipped for these five navigation tables.
				string[] navigationTables = new string[5];
				navigationTables[0] = "Attachments";
				navigationTables[1] = "Subsites";
				navigationTables[2] = "RoleAssignments";
				navigationTables[3] = "RoleAssignmentMember";
				navigationTables[4] = "RoleDefinitionBindings";
				if (!ODataHelper.PE(navigationTables, column.y,  true ))
				{
					if (useSimpleNames)
					{
						column.r = ODataHelper.hi(column.r);
					}
					else
					{
						column.r = ODataHelper.hB(column.r);
					}
				}
				// Columns whose type contains FieldGeolocationValue are always marked read-only
				// (dpq).
				if (column.k.Contains("FieldGeolocationValue"))
				{
					column.dpq =  true;
				}
				base.ApplyColumnMetadata(column);
				// Companion columns are added only after base processing of the source, and take
				// their name from the final column.r; for example, a column named AssignedTo gives
				// AssignedTo_DisplayValue, which is also added to base.d.
				if (field != null && includeLookupDisplayValues)
				{
					if (field is LookupFieldDescriptor)
					{
						LookupFieldDescriptor lookup = (LookupFieldDescriptor)field;
			            if ( lookup.RequiresIdLookup() )
			            {
			            	// User lookups show the target's Title, reached through the column's
			            	// internal name as navigation.
			            	if (lookup.IsUserLookup())
			            	{
	        	                this.AddDisplayValueColumn(column, "Title", column.q, lookup.IsMultiValued());
	            	    		base.d.Add((column.r + "_DisplayValue").ToLower());
	                    	}
			            	else
			            	{
	        	                // For other lookups, the navigation name is the dependent lookup's
	        	                // source when there is one, else the column's internal name.
	        	                this.AddDisplayValueColumn(column, lookup.IsReadOnly(), ((lookup is DependentLookupFieldDescriptor) ? ((DependentLookupFieldDescriptor) lookup).GetLookupSource() : column.q), lookup.IsMultiValued());
	            	    		base.d.Add((column.r + "_DisplayValue").ToLower());
	        	        	}
	                    }
	                }
	            }
	        }

		/// <summary>
		/// Before writing, Id properties get X set true and Edm.Boolean properties get X set false.
		/// The table passed on is found in entityTables by entityName first, then by association.K;
		/// list targets go through WriteNavigationAssociation, and an association matching neither
		/// is not written here.
		/// </summary>
		protected internal override void WriteAssociation(xfO writer, IRequestContext context, string entityName, xAt association, xft mapping, xAm model, string namespaceName)
		{
			System.Collections.IEnumerator properties = association.E.GetEnumerator();
			try
			{
				while ( properties.MoveNext() )
				{
					xEj property =  (xEj)properties.Current;
					if (ODataHelper.Ko(property.y, "Id"))
					{
						property.X =  true ;
					}
					else if (ODataHelper.Ko(property.x, "Edm.Boolean"))
					{
						property.X =  false ;
					}
				}
			}
			finally
			{
			    // Mirrors foreach disposal, since the enumerator is walked by hand.
			    System.IDisposable disposable = properties as System.IDisposable;
			    if (disposable != null) disposable.Dispose();
			}
			if (this.entityTables.ContainsKey(entityName))
			{
				base.WriteAssociation(writer, context, this.entityTables.S(entityName).B(), association, mapping, model, namespaceName);
			}
			else if (this.entityTables.ContainsKey(association.K))
			{
			    bool isListTable = ODataHelper.Kq(this.entityTables.S(association.K).jm( "other:islist" ),  false );
			    if (isListTable) {
			        WriteNavigationAssociation(writer, this.entityTables.S(association.K).B(), association, mapping, model, namespaceName);
                } else {
                    base.WriteAssociation(writer, context, this.entityTables.S(association.K).B(), association, mapping, model, namespaceName);
                }
			}
		}

		protected internal override void WriteNavigationAssociation(xfO writer, string tableName, xAt association, xft mapping, xAm model, string namespaceName)
		{
			// The Lists table gets its extra ServerRelativeUrl column before the base writes the
			// navigation association.
			AddServerRelativeUrlColumn(tableName, association.K);
			base.WriteNavigationAssociation(writer, tableName, association, mapping, model, namespaceName);
		}

		private void AddServerRelativeUrlColumn(string tableName, string entityName)
		{
			// Only the List entity of the Lists table gets the column, and only on a connection
			// with a site path.
			if (ODataHelper.Ko("List", entityName) && ODataHelper.Ko("Lists", tableName) && hasSitePath)
			{
				AddColumn(tableName, entityName,  "ServerRelativeUrl",  "ServerRelativeUrl",  "Edm.String",  "The Server Relative Url" );
			}
		}

		private void AddColumn(string tableName, string entityName, string columnName, string internalName, string dataType, string description)
		{
			// A built-in column is sent through ApplyColumnMetadata like a fetched one, so the
			// same filters and renaming apply; its lowercased name goes into base.d first.
			KeyValueEntry column =  new KeyValueEntry();
			column.y = tableName;
			column.O = tableName;
			column.s = entityName;
			column.r = columnName;
			column.q = internalName;
			column.k = dataType;
			column.F = xbh.G(dataType);
			column.E = description;
			if (ODataHelper.Ko(column.r, "ServerRelativeUrl"))
			{
				column.dpt =  true ;
				column.U =  true ;
			    column.v =  "Rootfolder" ;
			}
			base.d.Add(columnName.ToLower());
			ApplyColumnMetadata(column);
		}

		private void ApplyTemplateRestrictions(KeyValueEntry column)
		{
    		// column.s is the entity key. For a table whose other:baseTemplate is "160", the
    		// StatusDisp column has U, dpv and dpw cleared.
    		BatchRequest table = entityTables.S(column.s);
    		if (table != null) {	    		
            	string baseTemplate = table.jm( "other:baseTemplate" );
    			if (ODataHelper.Ko(baseTemplate,  "160" ) && ODataHelper.Ko(column.q,  "StatusDisp" ))
    			{
    				column.U =  false ;
    		        column.dpv =  false ;
    		        column.dpw =  false ;
    			}
	        }
		}

		private void AddDisplayValueColumn(KeyValueEntry column, string lookupField, string navigationName, bool multiValued)
		{
			// Builds the companion _DisplayValue column: same table and entity as the source,
			// Edm.String typed and read-only. It is filterable only for single-value lookups whose
			// source is filterable.
			KeyValueEntry displayColumn =  new KeyValueEntry();
			displayColumn.y = column.y;
			displayColumn.O = column.O;
			displayColumn.s = column.s;
			displayColumn.r = column.r + '_' + "DisplayValue";
			displayColumn.q = lookupField;
			displayColumn.dpt =  true ;
			displayColumn.U =  true ;
			if (multiValued)
			{
				displayColumn.dpv =  false ;
			}
			else
			{
				displayColumn.dpv = column.dpv;
			}
			displayColumn.dpq =  true ;
			// The navigation name is cut at its last "Id" when the PS check passes; for example,
			// AuthorId becomes Author.
			displayColumn.v = ODataHelper.PS(navigationName, "Id",  false ) ? navigationName.Substring(0, navigationName.LastIndexOf("Id")) : navigationName;
			displayColumn.F = xbh.G( "Edm.String" );
			((FeedReaderBase) this).Y.bA("other:lookupType", multiValued ?  "MULTI" :  "SIMPLE");
			base.ApplyColumnMetadata(displayColumn);
		}
    }
}
