/*
 * Lists SAP tables as metadata rows in up to two paged phases. Initialize reads the connection
 * settings, optionally pages through DD02T to fill a description dictionary, then pages through
 * DD02L to emit one row per table. Each page follows the same steps: StartPage resets the counters
 * and sets done, a load method puts Cols, Table and Query on RequestContext, and it runs a
 * SapTableRowReader with this object as the row visitor. Visit clears done and moves the cursor
 * only when a page fills, so each loop stops on the first short page. The cursor and done flag are
 * shared by both phases, which is why they are reset between them.
 */
using System;
using System.ComponentModel;
using System.Security.Cryptography;
using System.Data.Common;
using EvdeFen.Diagnostics;
using EvdeFen.ILMerge;
using EvdeFen.Sql;
using EvdeFen.Sql.ExceptionGrouping;
using EvdeFen.Sql.InfoSchema;
using EvdeFen.MDL;
using EvdeFen.Sql.ResultSet;
using EvdeFen.Sql.Texts;
using EvdeFen.Sql.Translation;
using EvdeFen.Sql.Extensions;
using EvdeFen.Unsupported.Framework;
using EvdeFen.Unsupported.Framework.Parser;
using SMD = EvdeFen.Sql.Texts.SystemMessageDictionary;

namespace QueryRewriting {
	class SapTableListing :  SapMetadataBase,  IReportVisitor {
		/// <summary>
		/// Where-clause fragments for DD02L, matched by index to tableModes; there are nine
		/// fragments for ten modes, so "None" has no fragment and LoadTables returns before one is
		/// needed.
		/// </summary>
		static string[] tableClassFilters;
		/// <summary>
		/// Mode names aligned by index with tableClassFilters; entry 0 is passed along with the
		/// TableMode setting when LoadTables picks the mode.
		/// </summary>
		static string[] tableModes;
		/// <summary>
		/// Technical names from the Tables setting, left null when Initialize does not parse that
		/// setting; a "*" entry ends the name loops in both filter builders.
		/// </summary>
		string[] tables;
		string[] views;
		bool useSimpleNames = false;
		bool useLabels = false;
		bool includeDescription = false;
		/// <summary>
		/// Set by StartPage; while true, Visit only records descriptions and emits no table rows.
		/// </summary>
		bool loadingDescriptions = false;
		/// <summary>
		/// Maps technical table name to the DDTEXT read from DD02T; Visit reads it during the table
		/// phase.
		/// </summary>
		PropertyDictionary<string,string> descriptions = new PropertyDictionary<string,string>();
		/// <summary>
		/// Set by StartPage and cleared by Visit when a page fills up, so the paging loops run
		/// until a page returns fewer than pageSize rows.
		/// </summary>
		bool done = false;
		/// <summary>
		/// Position of the next page: a plain row offset, or "start|TABNAME &gt; 'name'" under the
		/// KeyColumnName scheme; null for the first description page and reset to "" before the
		/// table phase.
		/// </summary>
		string cursor = null;
		int rowCount = 0;
		/// <summary>
		/// Zero means unpaged: Visit never continues, so one pass covers the whole result.
		/// </summary>
		int pageSize = 0;
		string paginationScheme = SapMetadataBase.DefaultValue;
		
		/// <summary>
		/// The description phase must finish before the table phase, because Visit looks up each
		/// table's description while emitting its row.
		/// </summary>
		public void Initialize(RequestContext context) {
			base.Initialize(context);
			
			// Process the
			// provider.connection
			// configuration
			paginationScheme = Connection.GetSettingString("PaginationScheme");
			
			useSimpleNames = Connection.GetSettingBool("UseSimpleNames", useSimpleNames);
			
			// Check for tables restriction
			// if found setup the tables enumerator
			string ttables = Connection.GetSettingString("Tables");
			if (!StringUtil2.CZ(ttables)) {
				tables = StringUtil2.W(ttables, true, ',', true, true);
			}
			
			// Check for views restriction
			// if found setup the tables enumerator
			string tviews = Connection.GetSettingString("Views");
			if (!StringUtil2.CZ(tviews)) {
				views = StringUtil2.W(tviews, true, ',', true, true);
			}
			
			// Check for metadata restriction
			string strUseLables = Connection.GetSettingString("UseLabels");
			this.useLabels = StringUtil2.uQ(strUseLables, "Tables")||StringUtil2.uQ(strUseLables, "TablesAndColumns");
			
			string strIncludeMetadataDescription = Connection.GetSettingString("IncludeMetadataDescription");
			this.includeDescription = StringUtil2.uQ(strIncludeMetadataDescription, "Tables")||StringUtil2.uQ(strIncludeMetadataDescription, "TablesAndColumns");
			
			if (this.useLabels || this.includeDescription) {
			    // Get the language for the Metadata
			    char lang = SapMetadataBase.GetLanguageCode(Connection.GetSettingString("Language"));
			
			    // Each pass runs one page of DD02T; the cursor starts as null, so the first page
			    // begins at offset 0.
			    while (!this.done) {
			        // Collect the table descriptions page by page
			        this.StartPage(true);
			
			        // Perform the Metadata
			        this.LoadDescriptions( lang );
			    }	
			}
			
			// After the description loop done is true, so without this reset the table loop would
			// be skipped, and the cursor would start from the last description page.
			this.cursor = "";
			this.done = false;
			
			while (!this.done) {
			    this.StartPage(false);
			    this.LoadTables();
			}
		}

		/// <summary>
		/// Column 0 is TABNAME in both phases; column 1 is TABCLASS for DD02L and DDTEXT for DD02T.
		/// </summary>
		public void Visit(ResultRow row) {
			RowValues values = (RowValues) row.xP();
			string tableName = ((string) values.U(0)).Trim();
			string secondValue = ((string) values.U(1)).Trim();
			
			this.rowCount++;
			
			// With the default scheme and a page size of 50000, the 50000th row of the first page
			// gives start 0+50000, so the cursor becomes "50000" and another page runs. Under
			// KeyColumnName the cursor becomes "50000|TABNAME > 'LASTNAME'", and the key filter,
			// not the offset, moves the next page forward.
			if ( 0 < this.pageSize && (this.rowCount == this.pageSize) ) {
				int start = GetPageStart(this.cursor, this.paginationScheme) + this.rowCount;
			    this.cursor = BuildCursor(start, this.paginationScheme, tableName );
			    this.done = false;
			}
			
			// Collect the table descriptions
			//
			if (this.loadingDescriptions) {
				// Descriptions are keyed by technical name so the table phase can find them even
				// when reported names are simplified or replaced by labels.
				this.descriptions.W( tableName, secondValue );
				return;
			}
			
			string descript = null;
			// name is what gets reported as TableName; tableName stays the technical name used for
			// lookups and the internal columns.
			string name = this.useSimpleNames ? 
				StringUtil2.vx( tableName ) : 
			    tableName;
			
			// Check if we should include labels or comments.  
			// Default to labels if enabled or available
			//
			if ( this.useLabels || this.includeDescription) {
				descript = this.descriptions.W( tableName );
				
				if (!StringUtil2.CZ( descript )) {
					// A label replaces the reported name only when useLabels is on; with
					// includeDescription alone, the text goes only into the Description column.
					if (this.useLabels) {
						name = (this.useSimpleNames) ? 
							StringUtil2.vx( descript ) : 
						    descript;
					}	
					
					// Add the comments as a column if option is turned on
					//
					
					if (this.includeDescription) {
						Command.rw( "Description", descript );
					}
				}
			}	

			// The columns for one table are set with rw, and ew is called once at the end of each
			// emitted row.
			Command.rw( "TableName", name );
			Command.rw( "other:internaltablename", tableName );
			Command.rw( "other:tableClass", secondValue );
			Command.rw( "other:saptabletype", "SAPTable" );
			
			// Matches the technical table name against the configured table list;
			// anything unmatched is reported as a view.
			if ( this.IsListedTable( tableName ) ) {
				Command.rw( "TableType", "TABLE" );
			} else {
				Command.rw( "TableType", "VIEW" );
			}
			Command.rw( "IsInsertable", "false" );
			Command.rw( "IsUpdateable", "false" );
			Command.rw( "IsDeletable", "false" );
			Command.rw( "IsStandardTable", this.IsSapStandardName(tableName) ? "true" : "false" );

			Command.ew();
		}


		// Return the list of all tables
		//
		private void LoadTables() {
			
			// The list of tables is stored in DD02L (TABNAME & TABCLASS)
			//
			string tableMode = StringUtil2.uX(Connection.GetSettingString("TableMode"), tableModes[0]);
			// None mode issues no query; the calling loop still ends because StartPage has already
			// set done.
			if (StringUtil2.uQ(tableMode, "None")) {
				// Don't need to do anything here in "None" mode.
				return;
			}
			
			// These values, together with RowCount and RowIndex from StartPage, form the request
			// that oM runs against DD02L.
			RequestContext.sf("Cols", "TABNAME, TABCLASS");
			RequestContext.sf("Table", "DD02L");
			
			// Apply element that are necessary for 'where' clause of the query
			TextBuilder filter = this.BuildTableFilter(tableMode);						
			// The cursor condition is appended after the table filter, which it wraps in
			// parentheses so the OR list binds before the AND.
			this.AppendCursorFilter( this.cursor, this.paginationScheme, filter);
			 
			RequestContext.sf("Query", filter.ToString());
			((IExecutionHost)Command).oM(new SapTableRowReader(), RequestContext, this);	
		}
			
		private void LoadDescriptions(char language) {
			// Setup the metadata query on the table descriptions
			RequestContext.sf("Cols", "TABNAME,DDTEXT");
			// DD02T holds the description text, filtered below by language and active version
			// (AS4LOCAL = 'A').
			RequestContext.sf("Table", "DD02T");
			
			// Need to apply the where clause so that it filters on the set of tables
			// that have been configured and the language on the metadata table
			TextBuilder filter = this.BuildDescriptionFilter(language);
			this.AppendCursorFilter( this.cursor, this.paginationScheme, filter);
			RequestContext.sf("Query", filter.ToString());

			((IExecutionHost)Command).oM(new SapTableRowReader(), RequestContext, this);		
		}		
		
		/// <summary>
		/// Sorting is requested only for the default and key-column schemes, preferring GET_SORTED
		/// over OrderBy. The key cursor resumes with TABNAME &gt; the last name seen, which lines
		/// up with page boundaries only when rows arrive in TABNAME order.
		/// </summary>
		private void ApplySortOrder(string scheme) {
			if (StringUtil2.uQ( scheme, SapMetadataBase.DefaultValue ) || StringUtil2.uQ( scheme, SapMetadataBase.KeyColumnName )) {
				if ( StringUtil2.uD(RequestContext.Br("SUPPORT_GET_SORTED"), false) ) {
					RequestContext.sf("GET_SORTED", "true");
				}  else if (StringUtil2.uD(RequestContext.Br("SupportOrderBy"), false)) {
					RequestContext.sf("OrderBy", "TABNAME ASCENDING");
				}
			}
		}
		
		/// <summary>
		/// The MaxRowsKey scheme always gives 0. Otherwise PageSize defaults to 50000, and a value
		/// of 0 or below, such as -5, becomes 0, meaning a single unpaged pass.
		/// </summary>
		private int GetPageSize(string scheme) {
			int result;
			if ( StringUtil2.uQ( scheme, SapMetadataBase.MaxRowsKey ) ) {
				result = 0;
			} else {
				int size = Connection.GetSettingInt( "PageSize", 50000 );
		
				if (size <= 0) {
					size = 0;
				}

				result = size;
			}	
			
			return result;
		}
		
		/// <summary>
		/// Only the default scheme pages by row index, taken from the cursor text; the key-column
		/// and max-rows schemes always request index 0.
		/// </summary>
		private int GetPageOffset(string position, string scheme) {
		    int result;
			if (StringUtil2.uQ( scheme, SapMetadataBase.KeyColumnName ) || StringUtil2.uQ( scheme, SapMetadataBase.MaxRowsKey )) {
				result = 0;
			} else {
				result = StringUtil2.uB( position, 0 );
			}
			
			return result;
		}
		
		/// <summary>
		/// The initial -1 is overwritten on every branch. An empty cursor gives 0; "50000|TABNAME
		/// &gt; 'X'" under KeyColumnName gives 50000; a key cursor that does not split into two
		/// parts gives 0.
		/// </summary>
		private int GetPageStart(string position, string scheme) {
			int result;

			if (StringUtil2.CZ( position )) {
				result = 0;
			} else {
				result = -1;
				if (StringUtil2.uQ( scheme, SapMetadataBase.MaxRowsKey )) {
					result = 0;
				} else if (StringUtil2.uQ(scheme, SapMetadataBase.KeyColumnName)) {
					string[] parts = StringUtil2.ky(position, "|");
					if (parts != null && parts.Length == 2) {
						result = StringUtil2.uB( parts[0], 0 );
					} else {
						result = 0;
					}
				} else {
					result = StringUtil2.uB( position, 0 );
				}
			}
			
			return result;
		}
		
		/// <summary>
		/// For start 50000 and table O'X under KeyColumnName, the result is "50000|TABNAME &gt;
		/// 'O''X'"; any other scheme yields just "50000".
		/// </summary>
		private string BuildCursor(int start, string scheme, string tableName) {
			string result;
			if (StringUtil2.uQ(scheme, SapMetadataBase.KeyColumnName)) {
				object[] parts = new object[4];
				parts[0] = start;
				parts[1] = "|TABNAME > '";
				parts[2] = EscapeLiteral(tableName);
				parts[3] = "'";
				result = String.Concat(parts);
			} else { 
				result = StringUtil2.CS(start);
			}	
			
			return result;
		}
		
		/// <summary>
		/// This applies only under KeyColumnName with a cursor. "50000|TABNAME &gt; 'X'" turns a
		/// filter F into "( F ) AND TABNAME &gt; 'X'"; a cursor without exactly one "|" leaves the
		/// filter unchanged.
		/// </summary>
		private void AppendCursorFilter(string position, string scheme, TextBuilder filter) {
			if (StringUtil2.uQ(scheme, SapMetadataBase.KeyColumnName) && !StringUtil2.CZ(position)) {
			    string[] split = StringUtil2.ky( position, "|" );
			    
			    if (split.Length == 2) {
			        string current = filter.ToString();
			        filter.k(0);
			        filter.Md("( ").Md(current).Md(" )");
			        filter.Md(" AND ").Md(split[1]);
				}
			}
		}
		
		/// <summary>
		/// Setting done here means a page that never reaches pageSize rows ends the loop, including
		/// an empty page.
		/// </summary>
		private void StartPage(bool descriptionMode) {
			this.loadingDescriptions = descriptionMode;
			this.done = true;
			this.rowCount = 0;
			
			this.ApplySortOrder( this.paginationScheme );
			
			this.pageSize = this.GetPageSize( this.paginationScheme );	// page size used in enumerator
			
			int offset = this.GetPageOffset(this.cursor, this.paginationScheme); 	// page offset
			
			RequestContext.sf("RowCount", StringUtil2.CS(this.pageSize));
			RequestContext.sf("RowIndex", StringUtil2.CS(offset));
		}
		
		/// <summary>
		/// Tables A,B give "TABNAME = 'A' OR TABNAME = 'B'", and listed views are ORed onto that.
		/// If no names remain, TableMode decides the clause.
		/// </summary>
		private TextBuilder BuildTableFilter(string tableMode) {
			TextBuilder filter = new TextBuilder();
			
			if (this.tables!=null) {
				for (int idx=0;idx<this.tables.Length;idx++) {
					if(StringUtil2.uQ(this.tables[idx], "*")) {
						filter.k(0);
						break;
					}
					filter.Md("TABNAME = '").Md(EscapeLiteral(this.tables[idx])).Md("'");
					if(idx<this.tables.Length-1) {
						filter.Md(" OR ");
					}
				}
			}
			if (this.views!=null) {
				if (filter.D()>0) {
					filter.Md(" OR ");
				}
				for (int idx=0;idx<this.views.Length;idx++) {
					if(StringUtil2.uQ(this.views[idx], "*")) {
						filter.k(0);
						break;
					}
					filter.Md("TABNAME = '").Md(EscapeLiteral(this.views[idx])).Md("'");
					if(idx<this.views.Length-1) {
						filter.Md(" OR ");
					}
				}
			}
			if (filter.D()==0) {
				// A "*" mode uses the last fragment, the same one the "All" mode reaches by index.
				if (StringUtil2.uQ(tableMode, "*")) {
					filter.Md(tableClassFilters[8]);
				} else {
					var found = false;
					for (int idx=0;idx<tableClassFilters.Length;idx++) {
						if(StringUtil2.uQ(tableModes[idx], tableMode)) {
					    	filter.Md(tableClassFilters[idx]);
					      	found = true;
					      	break;
					    }	
					}
					// An unmatched mode is used as raw filter text: "Custom" pulls
					// CustomTableFilter, and a value beginning "where " is passed to
					// StringHelper.N with 6, the length of that prefix.
					if (found == false) {
						if (StringUtil2.uQ(tableMode, "Custom")) {
							tableMode = Connection.GetSettingString("CustomTableFilter");
						} else if (StringUtil2.UU(tableMode, "where ", true)) {
							tableMode = StringHelper.N(tableMode, 6);
						}
						filter.Md(tableMode);
					}
				}
			}
			
			return filter;
		}
		
		/// <summary>
		/// Tables A,B with language E give roughly ( ( TABNAME = 'A' OR TABNAME = 'B' ) ) AND (
		/// DDLANGUAGE = 'E' AND AS4LOCAL = 'A' ). With no names, only the language and version
		/// condition remains.
		/// </summary>
		private TextBuilder BuildDescriptionFilter(char language) {
			TextBuilder filter = new TextBuilder();

			if (this.tables!=null) {
				for (int idx=0;idx<this.tables.Length;idx++) {
					if(StringUtil2.uQ(this.tables[idx], "*")) {
						filter.k(0);
						break;
					}
					if (idx==0) {
						filter.Md(" ( ");
					}
					filter.Md(" TABNAME = '").Md(EscapeLiteral(this.tables[idx])).Md("'");
					if(idx<this.tables.Length-1) {
						filter.Md(" OR ");
					} else {
						filter.Md(" ) ");
					}
				}
			}
			if (this.views!=null) {
				if (filter.D()>0) {
					filter.Md(" OR ");
				}
				for (int idx=0;idx<this.views.Length;idx++) {
					if(StringUtil2.uQ(this.views[idx], "*")) {
						filter.k(0);
						break;
					}
					if (idx==0) {
						filter.Md(" ( ");
					}
					filter.Md(" TABNAME = '").Md(EscapeLiteral(this.views[idx])).Md("'");
					if(idx<this.views.Length-1) {
						filter.Md(" OR ");
					} else {
						filter.Md(" ) ");
					}
				}
			}
			if (filter.D() > 0) {
				string names = filter.ToString();
				filter.k(0);
				filter.Md(" ( ").Md(names).Md(" ) ");
				filter.Md(" AND ");
			}
			filter.Md(" ( DDLANGUAGE = '").Md(language).Md("' AND AS4LOCAL = 'A' )");
			
			return filter;
		}
		
		/// <summary>
		/// Only the Tables list counts, so names picked through Views or through TableMode are all
		/// reported as VIEW.
		/// </summary>
		private bool IsListedTable( string name ) {
			
			if (this.tables!=null && this.tables.Length>0) {
				foreach (string table in this.tables) {
					if (StringUtil2.uQ(table, name)) {
						return true;
					}
				}
			}
			
			return false;
		}
		
		/// <summary>
		/// Doubles single quotes for SQL literals, so O'X becomes O''X; null passes through as
		/// null.
		/// </summary>
		private static string EscapeLiteral(string value) {
			return value == null ? null : value.Replace("'", "''");
		}
		
		static SapTableListing() {
		tableClassFilters = new string[]
		{
			"TABCLASS = 'TRANSP' AND CONTFLAG = 'A' AND AS4LOCAL = 'A'",
			"TABCLASS = 'TRANSP' AND ( CONTFLAG = 'C' OR CONTFLAG = 'G' ) AND AS4LOCAL = 'A'",
			"TABCLASS = 'TRANSP' AND ( CONTFLAG = 'E' OR CONTFLAG = 'S' OR CONTFLAG = 'W' ) AND AS4LOCAL = 'A'",
			"TABCLASS = 'POOL' AND AS4LOCAL = 'A'",
			"TABCLASS = 'CLUSTER' AND AS4LOCAL = 'A'",
			"TABCLASS = 'INTTAB' AND AS4LOCAL = 'A'",
			"TABCLASS = 'VIEW' AND AS4LOCAL = 'A'",
			"TABCLASS = 'APPEND' AND AS4LOCAL = 'A'",
			"AS4LOCAL = 'A'"
		};
		
		tableModes= new string[]
		{
			"TransparentApplication",
			"TransparentCustomer",
			"TransparentSystem",
			"Pooled",
			"Cluster",
			"InternalTable",
			"View",
			"AppendTable",
			"All",
			"None"

		};

		} // SapTableListing cctor
        
	} // SapTableListing
} // QueryRewriting
