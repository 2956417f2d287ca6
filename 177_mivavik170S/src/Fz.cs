/*
 * Holds a query's rows as a list of AHA rows and moves a cursor d through them one page at a time.
 * The absolute row number is always pageOffset + d. When the cursor passes the end of a page,
 * LoadNextPage either takes the next Ey snapshot from the page cache HV or asks the pager Wc for
 * more rows, notifying registered watchers first, and then rebuilds the column map with f. R reads
 * one column of the current row, applies formulas or constants, and converts the text to the
 * requested field type. Binary file columns are read through a converter and cached per row until
 * Close or ReleaseBinaryCache resets them.
 */
using System;
using System.Collections;
using System.IO;
using EvdeFen.Sql;
namespace mivavik170S
{
	internal class Fz : Jd, EvdeFen.Sql.INextPageWatcher, EvdeFen.Sql.IPageResult
	{

        /// <summary>
        /// Maps one statement column to its value in a row: P is its position in the row's value
        /// list, or -1 when the value is looked up through r instead.
        /// </summary>
        internal sealed class EE
        {
                            public int P;
                        public AOm r;
                        }

		/// <summary>
		/// A snapshot of one page, holding the column map G and the rows M, kept in the page cache;
		/// the row count is captured in the constructor so qm still reports it after qq sets M to
		/// null.
		/// </summary>
		internal sealed class Ey : Hc
        {
                            public EE[] G;
                        public AAE<AHA> M;
                                    private int rowCount;
                        public Ey(EE[] columns, AAE<AHA> rows)
            {
                G = columns;
                M = rows;
                rowCount = rows.L();
            }
            public override void qq()
            {
                M = null;
            }
            public override int qm()
            {
                int result = rowCount;
                return result;
            }
                    }
		    	// The result set
		private AAE<AHA> rows;
			/// <summary>
			/// The source of further pages; it is null for result sets built from a fixed row list,
			/// and then FetchNextPage returns null, so paging stops after the first page.
			/// </summary>
			private Wc pager;
			// Metadata of the result set
		private EE[] columnInfos;

		// RecordSet caching
		private HV pageCache;
		// Flags for naming of the columnss
		private bool plainColumnNames;
		/// <summary>
		/// Together with plainColumnNames, this picks the key f builds for join queries: the
		/// lowercased "table.column", using the table alias when true and the table name when
		/// false.
		/// </summary>
		private bool useTableAlias;
		// Log the cursor position
		private bool traceCursor;

		// Stored so we aren't constantly opening and closing Streams
		private AnW binaryStream;
		// The last row for which we have cached the binary data
		private int cachedRow;
		// The last column for which we have cached the binary data
		private int cachedColumn;

		// Cache for the byte[] for the current row
		private object[] binaryCache;

		// Number of affected Row
		private int rowsAffected = -1;

		// Row offset of the current page
		private int pageOffset = 0;

		// Row limit of the trial version
		private int trialRowLimit = -1;

		// Cursor position
		protected internal int d = -1;

		// Index of the current page
		private int pageIndex = 0;

		// NextPage support
		protected internal AAE<EvdeFen.Sql.INextPageWatcher> apm = new AAE<EvdeFen.Sql.INextPageWatcher>();


		/// <summary>
		/// Creates an empty instance that AU then fills through Ak.
		/// </summary>
		public Fz()
		{

		}

		
		/// <summary>
		/// Defaults: no affected-row count, no page cache, qualified column names and table
		/// aliases.
		/// </summary>
		public Fz(AAE<AHA> rows, EvdeFen.Sql.SqlStatement statement, nn connection, Ub operation) : this(rows, statement, connection, operation, -1, false, false, true)
		{
		}
		/// <summary>
		/// Without a connection there is no page cache and no cursor tracing; trialRowLimit becomes
		/// -1, which turns off the masking in R.
		/// </summary>
		public Fz(AAE<AHA> rows, EvdeFen.Sql.SqlStatement statement, nn connection, Ub operation, int affectedRows, bool enableCache, bool plainNames, bool tableAlias) : base(statement, connection, operation)
		{

			this.rows = rows; // Get the Recordset from the command

			rowsAffected = affectedRows;

			trialRowLimit = connection == null ? -1 : connection.aks;

			plainColumnNames = plainNames;
			useTableAlias = tableAlias;
            
            
            
            cachedRow = -1;
            cachedColumn = -1;
            traceCursor = false;
           
            // f must run after rows is set, because it reads the first row to find the included
            // columns, and before the cache snapshot, because Ey captures columnInfos.
            f();

            if (connection != null)
            {
                if (enableCache)
                {
                    pageCache = new HV();
                    pageCache.M(new Ey(columnInfos, this.rows));
                }

                // Tracing turns on when connection.IA() is at least 5 and Rz.bp rejects
                // connection.Is().
                traceCursor = (connection.IA() >= 5 && !Rz.bp(connection.Is())) ? true : false;
            }
		}
        /// <summary>
        /// The first page comes from pager.qR(); traceCursor is not assigned here, so it keeps its
        /// default of false.
        /// </summary>
        public Fz(Wc pager, EvdeFen.Sql.SqlStatement statement, nn connection, Ub operation, int affectedRows, bool enableCache, bool plainNames, bool tableAlias) : base(statement, connection, operation)
        {

			this.pager = pager; // Get the Recordset from the command
			rows = this.pager.qR();

            rowsAffected = affectedRows;

            trialRowLimit = connection == null ? -1 : connection.aks;

			plainColumnNames = plainNames;
			useTableAlias = tableAlias;
            
            
            
            cachedRow = -1;
            cachedColumn = -1;
            
           
            f();

            if (connection != null)
            {
                if (enableCache)
                {
                    pageCache = new HV();
                    pageCache.M(new Ey(columnInfos, rows));
                }
            }
		}


		/// <summary>
		/// Null and already-registered watchers are ignored, so each watcher is called once per
		/// page fetch.
		/// </summary>
		public override void AddNextPageWatcher(EvdeFen.Sql.INextPageWatcher watcher)
		{
			if (watcher == null)
			{
				return;
			}
			if (apm.Contains(watcher))
			{
				return;
			}
			apm.Add(watcher);
		}

		/// <summary>
		/// Moves back only within the current page; with d at 0 or -1 it returns false and never
		/// returns to an earlier page.
		/// </summary>
		public override bool Previous()
		{
			bool b = false;

			if (rows == null)
			{
				return false;
			}

			if (d <= 0)
			{
				b = false;
			}
			else
			{
				d--;

				b = true;
			}

			
			return b;
		}
		/// <summary>
		/// At the last row of a page it loads the next one. With 3 rows and d = 2, LoadNextPage
		/// runs and sets d to 0. An empty page gives L() - 1 = -1, so d = -1 also triggers a load.
		/// </summary>
		public override bool Next()
		{
            if (traceCursor)
            {
                int size = rows == null ? 0 : rows.L();

                // The logged position is d + 1 within the current page, not the absolute row.
                U.HF("QueryRS.Cursor: " + (d + 1) + " of " + size, 6);
            }
            
            
            bool b;
			if (rows == null)
			{
				return false;
			}

			if (d >= (rows.L() - 1))
			{
				b = LoadNextPage();
			}
			else
			{
				d++;

				b = true;
			}



			return b;
		}
        /// <summary>
        /// Only rows inside the current page are reachable: the absolute row minus pageOffset must
        /// fall in -1..L()-1. With pageOffset 100 and a 50-row page, row 105 sets d to 5 and row
        /// 160 throws.
        /// </summary>
        public override bool Absolute(int row)
        {
            bool b;

            // Row -1 rewinds to the first cached page when the page cache has entries.
            if (pageCache != null && row == -1 && pageCache.K() > 0)
            {
                b = MoveToFirstPage();
            }
            else
            {
                if (row == -1)
                {
                    // Without a cache, a rewind is possible only while still on the first page.
                    if (pageIndex > 0)
                    {
                        return false;
                    }
                    else
                    {
                        pageIndex = 0;
                        pageOffset = 0;
                        this.d = -1;
                    }
                }

                int index = row - pageOffset;
                
                if (index >= -1 && index < rows.L())
                {
                    this.d = index;

                    b = true;
                }
                else
                {

					string txt = "QueryResultSet";
					string msg = "Index out of range: The index must be between 1 and {0}.";
                    object[] src = new object[2];
                    src[0] = 0;
                    src[1] = rows.L();

					throw new RU(txt, HJ.t(msg, src));
				}

            }

            return b;
        }

		/// <summary>
		/// Local state and the binary cache are cleared before pager.qT() and base.Close run.
		/// </summary>
		public override void Close()
		{
            columnInfos = null;
            rows = null; // Just set the Recordset to nothing - the Command will disconnect the rs for us
            this.d = -1;
            pageOffset = 0;
            pageCache = null;
            pageIndex = 0;

			rowsAffected = -1;

			ReleaseBinaryCache();

			if (pager != null)
			{
				pager.qT();
			}
			base.Close();
		}

		/// <summary>
		/// For example, after a 50-row first page and d = 3 on the second page, this returns 53;
		/// before the first row of page 0 it returns -1.
		/// </summary>
		public override int Ay()
		{
			int result = pageOffset + d;
			return result;
		}

		/// <summary>
		/// Builds the copy by filling a new instance with Ak.
		/// </summary>
		public override Jd AU()
		{
			Fz result;

			Fz jdbcCachedResultSet = new Fz();
            Ak(jdbcCachedResultSet);

			result = jdbcCachedResultSet;

			return result;
		}
		public override int GetRowsAffected()
		{
			int result = this.rowsAffected;
			return result;
		}
		/// <summary>
		/// Forwards the notification to each registered watcher, so one result set can be chained
		/// as a watcher of another.
		/// </summary>
		public void OnNextPage()
        {
                        for (int i = 0; i < apm.L(); i++)
            {
                apm.mR(i).OnNextPage();
            }
                    }
		/// <summary>
		/// Accepts -1, meaning before the first row, up to the last index of the current page.
		/// </summary>
		public bool SetIndexWithinPage(int index)
		{
			bool result;
			if (index < -1 || index >= GetRowsInPage())
			{
				result = false;
			}
			else
			{
				d = index;
				result = true;
			}
			return result;
		}
		public void SetCacheSize(int size)
		{
			if (pageCache != null)
			{
				pageCache.h(size);
			}
		}
		public int GetCacheSize()
		{
			int result;
			if (pageCache != null)
			{
				result = pageCache.j();
			}
			else
			{
				result = 0;
			}
			return result;
		}
		public int GetRowsInPage()
		{
			int result;
			if (rows != null)
			{
				result = rows.L();
			}
			else
			{
				result = 0;
			}
			return result;
		}
		/// <summary>
		/// Works only when a page cache exists and its W() returns 0. It restores the page-0
		/// snapshot and places the cursor before its first row.
		/// </summary>
		public bool MoveToFirstPage()
		{
			bool result;
			if (pageCache != null && pageCache.W() == 0)
			{
				Ey jdbcCachedResultSet = (Ey)pageCache.o(0);
				columnInfos = jdbcCachedResultSet.G;
				rows = jdbcCachedResultSet.M;
				pageIndex = 0;
				pageOffset = 0;
				d = -1;
				result = true;
			}
			else
			{
				result = false;
			}
			return result;
		}
		/// <summary>
		/// Any rows left in the current page are skipped; pageOffset still advances by the full
		/// page size.
		/// </summary>
		public bool NextPage()
		{
			return LoadNextPage();
		}
		public bool IsPagingSupport()
		{
			return true;
		}
		/// <summary>
		/// Returns null while the cursor is before the first row.
		/// </summary>
		public AHA G()
		{
			AHA result;
			if (rows == null)
			{
				result = null;
			}
			else
			{
				if (d == -1)
				{
					result = null;
				}
				else
				{
					result = rows.mR(d);
				}
			}
			return result;
		}
		/// <summary>
		/// The copy gets its own row list filled from this page, so adding rows to it does not
		/// change this list; columnInfos and pageCache are shared by reference.
		/// </summary>
		protected internal override void Ak(Jd target)
		{
			Fz jdbcCachedResultSet = (Fz)target;
			jdbcCachedResultSet.rowsAffected = this.rowsAffected;
			jdbcCachedResultSet.rows = new AAE<AHA>();
			jdbcCachedResultSet.rows.G(rows);
			jdbcCachedResultSet.columnInfos = columnInfos;
            jdbcCachedResultSet.d = d;
            jdbcCachedResultSet.pageOffset = pageOffset;
            jdbcCachedResultSet.pageCache = pageCache;
            jdbcCachedResultSet.pageIndex = pageIndex;
			base.Ak(target);
		}
		/// <summary>
		/// Gets the text for column col of the current row. The source is the trial mask, the row's
		/// value list at P, or a lookup through r. A formula result or constant replaces that text,
		/// and it is then converted according to fieldType. col indexes both the statement's
		/// columns and columnInfos, so both must have the same order.
		/// </summary>
		protected internal override object R(int col, int fieldType, int flags)
		{
			if (this.d == -1)
			{
				throw new RU("CBaseResultSet", HJ.t("You must iterate through the result set and check for the next row before reading from it.", new object[0]));
			}

            EvdeFen.Sql.SqlColumn sqlColumn = c.GetColumns().Get(col);
            EvdeFen.Sql.SqlColumnMeta metadata = sqlColumn.GetMetadata();

            if (metadata == null || rows == null || rows.mR(d) == null)
            {
            	return null;
            }
            
            
            
            EE column = columnInfos[col];

            int columnIndex = column.P;

            
            String cv = null;
			
            AHA aha = rows.mR(d);
            
			
            // Masks the value when the absolute row is at or past trialRowLimit, fieldType is 16
            // and the column is not a key. The text has 17 characters, so with a column size of 10
            // it is cut to 9, giving "N/A-Trial".
            if (trialRowLimit != -1 && this.Ay() >= trialRowLimit && fieldType == 16 && !metadata.GetInfo().GetIsKey())
			{
				

				cv = "N/A-Trial Version";
				
				if (metadata.GetInfo().GetColumnSize() < "N/A-Trial Version".Length)
				{
					cv = "N/A-Trial Version".Substring(0, metadata.GetInfo().GetColumnSize() - 1);
				}
			
			}
			else
			{
				// If the row's value list is shorter than the position, cv stays null.
				if (columnIndex > -1)
				{
					ArrayList values = ((AHI)aha).OH();
					if (values.Count > columnIndex)
					{
						cv = (string)values[columnIndex];
					}
				}
				else if (!aha.lZ())
				{
					cv = ((AHI)aha).X().qJ(column.r, true);
				}
			}

            // When the function's return type equals fieldType, the evaluated object is returned
            // unconverted. Otherwise it is turned into text and goes through the conversion below;
            // -99 stands for no function.
            if (metadata.Formula != null && metadata.EvaluateFormula)
            {
                // calculate this formula
                try
                {
                    int nativeDataType = -99;
                        
                    EvdeFen.Sql.IFunction function = metadata.Formula.GetFunction();
                    if (function != null)
                    {
                        nativeDataType = metadata.Formula.GetFunction().GetReturnDataType();
                    }

                    Object cr = metadata.Formula.Evaluate(aha);


                    if (nativeDataType == fieldType) 
                    {
                        return cr;
                    } 
                    else 
                        cv = v.tD(cr);
                }
                catch (Exception ex)
                {
                    throw new RU("", Agc.h(ex));
                }
            }
            else if (metadata.SqlConstant != null && metadata.EvaluateConstant)
            {
                cv = metadata.SqlConstant.GetValueAsString(null);
            }

            EvdeFen.Sql.ColumnInfo columnInfo = metadata.GetInfo();

            // fieldType 1 on a column with data type 1 and binary data type 3 is read through the
            // connection's converter, if there is one.
            if (fieldType == 1)
            {
                if (columnInfo.GetDataType() == 1 && columnInfo.GetBinaryDataType() == 3)
                {
                    UH fileConverter = (this.Y == null) ? null : this.Y.j();

                    if (fileConverter != null)
                    {
                        return ReadFileColumn(fileConverter, columnInfo, col, cv);
                    }

                }
            }


            // For fieldType 16, the text is parsed as the column's native type and formatted back.
            // Type 5 uses "yyyy-MM-dd"; type 17 uses "HH:mm:ss", adding ".fff" only when td.Dw()
            // is positive; type 1 passes through unchanged.
            try
            {
				if (fieldType == 16)
				{
                    if (columnInfo != null)
                    {
                        int nativeDataType = columnInfo.GetDataType();

                        if (nativeDataType == 6)
                        {
                            if (Rz.xA(columnInfo.GetExtraInfo("useIndependentTime"), false))
                            {
                                RF idd = (RF)v.j(cv, nativeDataType, flags, false);

                                return J.tD(idd);
                            }
                            else
                            {
                                RF dd = (RF)v.D(cv, nativeDataType, flags);

                                return J.tD(dd);
                            }
                        }
                        else if (nativeDataType == 5)
                        {
                            RF dd = (RF)v.D(cv, nativeDataType, flags);

                            return J.L(dd, "yyyy-MM-dd");
                        }
                        else if(nativeDataType == 17)
                        {
                            RF td = (RF)v.D(cv, nativeDataType, flags);

                            String format = "HH:mm:ss";
                            if(td.Dw() > 0) {
                            	format = "HH:mm:ss.fff";
                            }

                            return J.L(td, format);
                        }
                        else if(nativeDataType == 1)
                        {
                            return cv;
                        }
                        else
                        {
                            Object ocv = v.D(cv, nativeDataType, flags);

                            return J.tD(ocv);
                        }


                    }
				}
				else if (fieldType == 5 || fieldType == 6 || fieldType == 17)
				{
					// Null or empty text yields the minimum RF value when the MinimumDateTime
					// setting is on, null for nullable columns, and the minimum RF otherwise.
					// Other native types fall through to the generic conversion.
					if (columnInfo != null)
					{
						if (cv != null && !cv.Equals(""))
						{
							int nativeDataType = columnInfo.GetDataType();

					        bool useIndependentTime = false;
					        if (nativeDataType == 6)
					        {
								useIndependentTime = Rz.xA(columnInfo.GetExtraInfo("useIndependentTime"), false);
					        }

					        if (useIndependentTime)
					        {
					            return v.j(cv, nativeDataType, flags, false);
					        }
					        else if(nativeDataType == 5 || nativeDataType == 6)
					        {
					            return v.D(cv, nativeDataType, flags);
					        }
						}
						else
						{
							if (U.h("MinimumDateTime", false))
							{
								return new RF(1, 1, 1, 0, 0, 0, 0);
							}
							else if (columnInfo.GetIsNullable())
							{
								return null;
							}
							else
							{
								return new RF(1, 1, 1, 0, 0, 0, 0);
							}
						}
					}
				}

				return v.D(cv, fieldType, flags);
			}
			catch (Exception e4)
			{
                // Conversion errors are logged and turned into null only when p(fieldType) allows
                // it; otherwise the exception propagates.
                if (p(fieldType))
                {
                    if(U != null)
                        U.HF(Agc.h(e4), 0);
                    return null;
                }
                else
			    {
                    throw e4;
                }
			}
        }
		
		internal AAE<AHA> Q()
		{
			return rows;
		}
		/// <summary>
		/// Counts the rows in the current page only.
		/// </summary>
		public override int AI()
		{
			return rows == null ? 0 : rows.L();
		}
		
		
		/// <summary>
		/// Builds columnInfos for the current page. If the first row reports lZ(), its Ow() table
		/// gives column positions, matched first by the lowercased key and then by the exact
		/// OriginalName. For example, a join with alias "o" and column "Id" uses "o.id". Otherwise
		/// P is -1 and r is resolved from the name.
		/// </summary>
		protected internal void f()
		{
			Hashtable includedColumns = null;


			if (rows != null)
			{
				if (rows.L() > 0) 
				{
					if (((AHI)rows.mR(0)).lZ())
					{
						includedColumns = ((AHI)rows.mR(0)).Ow();
					}
				}

			}

			// With no statement there are no columns, and R cannot index any.
			if (c == null)
			{
				columnInfos = new EE[0];
				return;
			}

			columnInfos = new EE[c.GetColumns().Size()];

			bool isJoinQuery = c.IsJoinQuery();


			for (int i = 0; i < c.GetColumns().Size(); i++)
			{
				EE info = new EE();

				EvdeFen.Sql.SqlColumnMeta sqlColumnMeta = c.GetColumns().Get(i).GetMetadata();

				if (includedColumns != null && sqlColumnMeta.OriginalName != null)
				{
			
					string includedColumnName;

					if (!plainColumnNames && isJoinQuery && sqlColumnMeta.Formula == null)
					{
						String tableName = useTableAlias ? sqlColumnMeta.GetInfo().GetTableAlias() : sqlColumnMeta.GetInfo().GetTableName();
						includedColumnName = (tableName + "." + sqlColumnMeta.OriginalName).ToLower();
					}
					else
					{
						includedColumnName = (sqlColumnMeta.OriginalName).ToLower();
					}

					// is this column included in the select list? (only applies with join queries)
					Object columnIndex = null;

					if (includedColumns.ContainsKey(includedColumnName))
					{
						columnIndex = includedColumns[includedColumnName];
	                }
	                else 
	                {
						if (includedColumns.ContainsKey(sqlColumnMeta.OriginalName))
						{
							columnIndex = includedColumns[sqlColumnMeta.OriginalName];
						}
					}

					if (columnIndex != null)
					{
                        info.P = (int)columnIndex;
                    }
    				else
    				{
                        info.P = -1;
                    }
            
				}
				else
				{
                    info.P = -1;
                    
                    string originalColumnName;
					// This path always uses the real table name, falling back to the statement's
					// table; a null name concatenates as empty, giving ".Name".
					if (isJoinQuery)
					{
						String tableName = sqlColumnMeta.GetInfo().GetTableName();
						if (tableName == null)
						{
							EvdeFen.Sql.SqlTable t = c.GetTable();
							if (t != null)
							{
								tableName = t.GetName();
							}
						}
						originalColumnName = tableName + "." + sqlColumnMeta.OriginalName;
					}
					else
					{
						originalColumnName = sqlColumnMeta.OriginalName;
					}

                    if (originalColumnName != null)
                    {
						// This section is for queries of the form [TableName][ColumnName] instead of the alias.ColumnName
        	            originalColumnName = Rz.xH(originalColumnName, true);
                    
						// If the qualified name does not resolve, OriginalName on the shared
						// metadata is rewritten by Rz.bQ and resolved again, so the change
						// persists into later pages.
						if (sqlColumnMeta != null && (info.r = AOg.jG(originalColumnName)) == null)
            	        {
                            sqlColumnMeta.OriginalName = Rz.bQ(sqlColumnMeta.OriginalName);
							info.r = AOg.jG(sqlColumnMeta.OriginalName);
						}
					}
				}

				columnInfos[i] = info;
			}

		}
			
		
		/// <summary>
		/// pageIndex is incremented first, even when no page follows. On success the cursor lands
		/// on row 0, so Next returns true already pointing at the new row.
		/// </summary>
		private bool LoadNextPage()
		{
			pageIndex++;
			
			if (pageCache != null && pageIndex < pageCache.K())
			{
				Ey jdbcCachedResultSet = (Ey)pageCache.o(pageIndex);
				// pageOffset advances by the size of the page being left, before rows is replaced.
				pageOffset += rows == null ? 0 : rows.L();
				columnInfos = jdbcCachedResultSet.G;
				rows = jdbcCachedResultSet.M;
				d = 0;
				
				return true;
			}
			
			AAE<AHA> rs = FetchNextPage();
			
			// At the end, rows becomes an empty list and false is returned; pageOffset is not
			// advanced.
			if (rs == null || rs.L() == 0)
			{
				rows = new AAE<AHA>();
				d = 0;
				
				return false;
			}
			
			pageOffset += rows == null ? 0 : rows.L();
			rows = rs;
			
			// Pages fetched from the pager may include different columns, so the map is rebuilt
			// and then saved with the rows in the cache.
			f();
			d = 0;
			    	
	        if (pageCache != null)
	        {
	            pageCache.M(new Ey(columnInfos, rows));
	        }

			return true;
        }
        /// <summary>
        /// Returns null when there is no pager or pager.qx() is false. Watchers are notified before
        /// pager.qR() fetches the page, and any error is logged and rethrown wrapped in RU.
        /// </summary>
        private AAE<AHA> FetchNextPage()
        {
            if (pager == null)
			{
			    return null;
			}
			try
			{
                if (!pager.qx())
                {
                    return null;
                }

                for (int i = 0; i < apm.L(); i++)
                {
                    apm.mR(i).OnNextPage();
                }

                return pager.qR();
			}
			catch (Exception e)
			{
                U.HF("Error: " + Rz.XK(e), 0);

				throw new RU("", Agc.h(e));
			}
        }
		/// <summary>
		/// Keeps one slot per column for the current absolute row; moving to another row discards
		/// the array. A cached byte array is returned directly, and DBNull marks a null result so
		/// the converter is not called again for that cell.
		/// </summary>
		private object ReadFileColumn(UH converter, EvdeFen.Sql.ColumnInfo info, int col, string value)
        {

			if (binaryCache == null || cachedRow != this.Ay())
            {
             	binaryCache = new object[GetColumnCount()];
            }
            else
            {

                object oc = binaryCache[col];
                if(oc is byte[]) {
                	return oc;
                } else if(oc == System.DBNull.Value) {
                	return null;
                }
            }

            // The converter receives a new row holding the raw text under the key "Value".
            AHA row = PA.a();

			row.mm("Value", value);
			
            // Store the value of the Input Stream in the cache for this row
			object result = converter.T(U, info, row);




            cachedRow = this.Ay();

            cachedColumn = col;

            if (result != null)
            {
                MemoryStream mem = new MemoryStream();

                AnW inStream = (AnW)result;

				int r;
				byte[] bytes = new byte[1024];
                // The stream is copied in 1024-byte chunks until He returns 0 or less, then le()
                // is called on it.
                while ((r = inStream.He(bytes, 0, 1024)) > 0)
                {
                    mem.Write(bytes, 0, r);
                }
				
				inStream.le();

                result = mem.ToArray();
            }
            
            binaryCache[col] = result == null ? System.DBNull.Value : result;

            return result;
        }

        /// <summary>
        /// Errors from binaryStream.le() are ignored, and the field is cleared either way.
        /// </summary>
        private void ReleaseBinaryCache()
        {
            if (binaryStream != null)
            {
                try
                {
                    binaryStream.le();
                }
                catch (Exception)
                {
                }
                finally
                {
                    binaryStream = null;
                }
            }
			cachedRow = -1;
            cachedColumn = -1;
			binaryCache = null;
        }
		

	}
}
