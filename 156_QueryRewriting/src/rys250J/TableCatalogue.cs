using System;

namespace rys250J
{
    /// <summary>
    /// This is an Iterator to be used when getting Table information
    /// from SAP Tables.  It will typically retrieve from DD02L (SAP Data Dictionary table for Table Information).
    /// </summary>
    class TableCatalogue : SAPCatalogIterator, ResultSetIterator
    {
        private static string[] viewInfoData;
        private static string[] viewInfoView;

        private string[] specifictoincludetables;
        private string[] tableandviewnames;

        /// <summary>
        /// Runs up to two paged passes. The first caches table labels from DD02T when labels are
        /// on; the second fires one row per DD02L table. Each pass loops while a block ends full.
        /// </summary>
        public void Restart(Request o_cx) {
            init(o_cx);

            paginationScheme = props.GetProperty("PaginationScheme");
            simpleNames = props.GetBool("UseSimpleNames", simpleNames);

            string lstable = props.GetProperty("Tables");
            if (!Util.IsEmpty(lstable))
            {
                // Both lists come from comma-separated properties. An entry of "*" in either list
                // drops every name from the filter.
                specifictoincludetables = Util.parseString(lstable, true, ',', true, true);
            }

            string l_view = props.GetProperty("Views");
            if (!Util.IsEmpty(l_view))
            {
                tableandviewnames = Util.parseString(l_view, true, ',', true, true);
            }

            string labeltype = props.GetProperty("UseLabels");
            usetableslabels = Util.EqualsSimple(labeltype, "Tables") || Util.EqualsSimple(labeltype, "TablesAndColumns");
            if (usetableslabels)
            {
                char language = getLanguage(props.GetProperty("Language"));

                // First cache the table labels.
                while (!complete)
                {
                    // startBlock sets complete to true. resultSetData sets it back to false only
                    // when a block returns exactly usablerows rows, which means another page may
                    // exist.
                    startBlock(true);
                    queryTableNames(language);
                }
            }

            // The offset is reset between passes so the table pass starts from the first row
            // instead of continuing from where the label pass stopped.
            tableoffsetcomparison = "";
            complete = false;
            while (!complete)
            {
                startBlock(false);
                fetchNextTableBlock();
            }
        }

        /// <summary>
        /// Event method used to handle a Resultset that contains information about 
        /// one table.  In the label pass the table descriptions are cached, otherwise
        /// a row is fired for the table.
        /// </summary>
        /// <param name="resultset">The resultset.</param>
        public void  resultSetData(ResultSetIf resultset)
        {
            SimpleData data = (SimpleData)resultset.getValues();

            String ltable = ((String) data.getValue(0)).Trim();
            String lvalue = ((String) data.getValue(1)).Trim();

            this.currentrow++;

            // Reaching the page size moves the offset forward by the rows already seen. With
            // Offset paging, for example, 50000 + 50000 gives a next offset of "100000". With Key
            // paging the last name read is kept as well, for example "50000|TABNAME > 'ZTAB'".
            if ((this.usablerows > 0) && (this.currentrow == this.usablerows))
            {
                // Calculate the new offset comparison value.
                int lrowoffset = this.getOffsetCount(tableoffsetcomparison, paginationScheme) + this.currentrow;
                tableoffsetcomparison = this.buildOffset(lrowoffset, paginationScheme, ltable);

                this.complete = false;
            }

            if (fetchinglabels)
            {
                // A repeated table name overwrites its earlier description, so the last label read
                // is kept.
                lookuptabledescrip.put(ltable, lvalue);
            }
            else
            {
                string lname = simpleNames ? Util.shortFieldName(ltable) : ltable;
                if (usetableslabels)
                {
                    string ldescription = lookuptabledescrip.tryGet(ltable);
                    if (!Util.IsEmpty(ldescription))
                    {
                        lname = simpleNames ? Util.shortFieldName(ldescription) : ldescription;
                        rowData.setProperty("Description", ldescription);
                    }
                }

                rowData.setProperty("TableName", lname);
                rowData.setProperty("other:internaltablename", ltable);
                rowData.setProperty("other:tableClass", lvalue);
                rowData.setProperty("other:saptabletype", "SAPTable");
                // The check is made against the internal name, not the exposed label or shortened
                // name. Only names listed in the Tables property count as TABLE; everything else
                // is reported as VIEW.
                if (isTransparentTable(ltable))
                {
                    rowData.setProperty("TableType", "TABLE");
                } else {
                    rowData.setProperty("TableType", "VIEW");
                }
                rowData.setProperty("IsInsertable", "false");
                rowData.setProperty("IsUpdateable", "false");
                rowData.setProperty("IsDeletable", "false");
                rowData.fireRowEvent();
            }
        }

        /// <summary>
        /// Fetches the next table block.
        /// </summary>
        private void fetchNextTableBlock()
        {
            // When TableMode is unset it defaults to the first mode name, TransparentApplication.
            // "None" skips fetching entirely, which leaves complete true and ends the loop.
            string searchfilter = Util.tldefault(props.GetProperty("TableMode"), viewInfoView[0]);
            if (Util.EqualsSimple(searchfilter, "None"))
            {
                // If "none" table types are specified for what tables the user wants 
                // to include in the schema, there is nothing to do here.
                return;
            }

            blockReq.setBlockProperty("Cols", "TABNAME, TABCLASS");
            blockReq.setBlockProperty("Table", "DD02L");

            QueryClauseBuilder qb = getQueryClause(searchfilter);
            // Under Key paging the name comparison is appended with AND after the whole clause. A
            // clause built from OR'd names is grouped, so the AND applies to every name.
            addTableOffsetComparison(tableoffsetcomparison, paginationScheme, qb);
            blockReq.setBlockProperty("Query", qb.ToString());

            ((IBlockExecutor)rowData).executeBlockRequest(new SAPConnectionWorker(), blockReq, this);
        }

        /// <summary>
        /// Queries the table names for Labels.
        /// </summary>
        /// <param name="language">The language.</param>
        private void queryTableNames(char language)
        {
            blockReq.setBlockProperty("Cols", "TABNAME,DDTEXT");
            blockReq.setBlockProperty("Table", "DD02T");

            QueryClauseBuilder qb = getLanguageQueryClause(language);
            addTableOffsetComparison(tableoffsetcomparison, paginationScheme, qb);
            blockReq.setBlockProperty("Query", qb.ToString());

            ((IBlockExecutor)rowData).executeBlockRequest(new SAPConnectionWorker(), blockReq, this);
        }

        /// <summary>
        /// Requests sorted results when the pagination scheme needs them.
        /// </summary>
        private void setSortOrder(string scheme)
        {
            // Offset and Key paging both depend on a stable order. Server-side sorting is
            // preferred and ORDER BY is the fallback. When neither is supported, no sort is
            // requested.
            if (Util.EqualsSimple(scheme, SAPCatalogIterator.PaginationOffset) || Util.EqualsSimple(scheme, SAPCatalogIterator.PaginationKey))
            {
                if (Util.GetBool(blockReq.getProperty("SUPPORT_GET_SORTED"), false))
                {
                    blockReq.setBlockProperty("GET_SORTED", "true");
                }
                else if (Util.GetBool(blockReq.getProperty("SupportOrderBy"), false))
                {
                    blockReq.setBlockProperty("OrderBy", "TABNAME ASCENDING");
                }
            }
        }

        /// <summary>
        /// Gets the number of rows fetched in one block.
        /// </summary>
        private int getPageSize(string scheme)
        {
            int result;
            if (Util.EqualsSimple(scheme, SAPCatalogIterator.PaginationNone))
            {
                result = 0;
            }
            else
            {
                // Values of 0 or less become 0. With "None" paging the RowCount is 0, and
                // usablerows 0 never triggers another block, so a single block is fetched.
                int pagesize = props.GetInt("PageSize", 50000);
                if (pagesize <= 0)
                {
                    pagesize = 0;
                }
                result = pagesize;
            }
            return result;
        }

        /// <summary>
        /// Gets the row index to start the next block from.
        /// </summary>
        private int getRowIndex(string offset, string scheme)
        {
            int result;
            // Key paging moves through the data by name comparison, so RowIndex stays at 0. Offset
            // paging skips by row count instead.
            if (Util.EqualsSimple(scheme, SAPCatalogIterator.PaginationKey) || Util.EqualsSimple(scheme, SAPCatalogIterator.PaginationNone))
            {
                result = 0;
            }
            else
            {
                result = Util.ParseInt(offset, 0);
            }
            return result;
        }

        /// <summary>
        /// Gets the number of rows already fetched, as stored in the offset value.
        /// </summary>
        private int getOffsetCount(string offset, string scheme)
        {
            if (Util.IsEmpty(offset))
            {
                return 0;
            }

            int count = -1;
            if (Util.EqualsSimple(scheme, SAPCatalogIterator.PaginationNone))
            {
                count = 0;
            }
            else if (Util.EqualsSimple(scheme, SAPCatalogIterator.PaginationKey))
            {
                // Key offsets have the form "count|clause". Any other shape counts as 0 rows.
                string[] parts = Util.Split(offset, "|");
                if (parts != null && parts.Length == 2)
                {
                    count = Util.ParseInt(parts[0], 0);
                }
                else
                {
                    count = 0;
                }
            }
            else
            {
                count = Util.ParseInt(offset, 0);
            }
            return count;
        }

        /// <summary>
        /// Builds the offset value for the next block.
        /// </summary>
        private string buildOffset(int count, string scheme, string tablename)
        {
            string result;
            if (Util.EqualsSimple(scheme, SAPCatalogIterator.PaginationKey))
            {
                // The table name is escaped because this text is later put straight into the WHERE
                // clause.
                result = count + "|TABNAME > '" + escapeLiteral(tablename) + "'";
            }
            else
            {
                result = Util.IntToString(count);
            }
            return result;
        }

        /// <summary>
        /// Adds the key comparison of the offset value to the query clause.
        /// </summary>
        private void addTableOffsetComparison(string offset, string scheme, QueryClauseBuilder qb)
        {
            if (Util.EqualsSimple(scheme, SAPCatalogIterator.PaginationKey) && !Util.IsEmpty(offset))
            {
                string[] parts = Util.Split(offset, "|");
                // Only the part after the first "|" is used. A name containing "|" would split
                // into more parts, and then no comparison is added.
                if (parts.Length == 2)
                {
                    qb.append(" AND ").append(parts[1]);
                }
            }
        }

        /// <summary>
        /// Prepares the block request for the next block of rows.
        /// </summary>
        /// <param name="labelpass">if set to <c>true</c> the table labels are fetched.</param>
        private void startBlock(bool labelpass)
        {
            fetchinglabels = labelpass;
            // complete starts as true here, so a block that comes back short ends the loop.
            complete = true;
            currentrow = 0;
            setSortOrder(paginationScheme);
            usablerows = getPageSize(paginationScheme);
            int rowindex = getRowIndex(tableoffsetcomparison, paginationScheme);
            blockReq.setBlockProperty("RowCount", Util.IntToString(usablerows));
            blockReq.setBlockProperty("RowIndex", Util.IntToString(rowindex));
        }

        /// <summary>
        /// Creates a clause to be passed in for the WHERE clause to the SELECT statement.
        /// 
        /// Choices are the following:
        /// '*': Any and all Tables.
        /// Any of TransparentApplication, TransparentCustomer, TransparentSystem, Pooled, Cluster
        /// and All, or a custom WHERE clause.
        /// </summary>
        private QueryClauseBuilder getQueryClause(string tablemode)
        {
            QueryClauseBuilder qb = new QueryClauseBuilder();

            // Listed names are joined with OR. For example, A and B give "TABNAME = 'A' OR TABNAME
            // = 'B'". A "*" clears the clause, and the names after it are not added.
            if (specifictoincludetables != null)
            {
                for (int i = 0; i < specifictoincludetables.Length; i++) {
                    if (Util.EqualsSimple(specifictoincludetables[i], "*")) {
                        qb.setLength(0);
                        break;
                    } else {
                        qb.append("TABNAME = \'");
                        qb.append(escapeLiteral(specifictoincludetables[i]));
                        qb.append("\'");

                        if (i < specifictoincludetables.Length - 1) 
                        {
                            qb.append(" OR ");
                        }
                    }
                }
            }

            if (tableandviewnames != null) 
            {
                // A "*" in the Views list clears the names already added from the Tables list as
                // well.
                if (qb.Length() > 0)
                {
                    qb.append(" OR ");
                }
                for (int i = 0; i < tableandviewnames.Length; i++) {
                    if (Util.EqualsSimple(tableandviewnames[i], "*")) {
                        qb.setLength(0);
                        break;
                    } else {
                        qb.append("TABNAME = \'");
                        qb.append(escapeLiteral(tableandviewnames[i]));
                        qb.append("\'");

                        if (i < tableandviewnames.Length - 1)
                        {
                            qb.append(" OR ");
                        }
                    }
                }
            }

            if (qb.Length() > 0)
            {
                string lnames = qb.ToString();
                qb.setLength(0);
                qb.append("( ").append(lnames).append(" )");
            }

            // With no name filter, the table mode picks a predefined clause by position in
            // viewInfoView. "*" and "All" both select every active table.
            if (qb.Length() == 0) 
            {
                if (Util.EqualsSimple(tablemode, "*")) 
                {
                  qb.append(viewInfoData[5]);
                }
                else
                {
                    bool found = false;

                    // The loop covers only the six clauses. "None" at index 6 has no clause, but
                    // it is handled earlier and never reaches this point.
                    for (int i = 0; i < viewInfoData.Length; i++)
                    {
                        if (Util.EqualsSimple(viewInfoView[i], tablemode))
                        {
                            qb.append(viewInfoData[i]);
                            found = true;
                            break;
                        }
                    }

                    if (!found)
                    {
                      // Any text that is not a known mode is used as a raw WHERE clause, with a
                      // leading "where " removed without regard to case.
                      if (Util.StartsWithSimple(tablemode, "where ", true))
                      {
                        tablemode = StringHelper.RemovePrefix(tablemode, "where ".Length);
                      }
                        qb.append(tablemode);
                    }
                }
            }

            return qb;
        }

        /// <summary>
        /// Creates the query clause to get Label information from SAP.  This clause may contain
        /// specific table names and specific view names.  The language is a one
        /// character string to distinguish the user's language for which Tables we want to retrieve information about.
        /// </summary>
        /// <param name="language">The language.</param>
        /// <returns></returns>
        private QueryClauseBuilder getLanguageQueryClause(char language)
        {
            QueryClauseBuilder qb = new QueryClauseBuilder();


            if (specifictoincludetables != null)
            {
                for (int i = 0; i < specifictoincludetables.Length; i++) {
                    if (Util.EqualsSimple(specifictoincludetables[i], "*")) {
                        qb.setLength(0);
                        break;
                    } else {

                        // Each list is wrapped in parentheses so the language condition added
                        // below applies to the whole list. Without them, AND would bind only to
                        // the last name.
                        if (i == 0)
                        {
                            qb.append(" ( ");
                        }

                        qb.append(" TABNAME = \'");
                        qb.append(escapeLiteral(specifictoincludetables[i]));
                        qb.append("\'");

                        if (i < specifictoincludetables.Length - 1) 
                        {
                            qb.append(" OR ");
                        } else {
                            qb.append(" ) ");
                        }
                    }
                }
            }

            if (tableandviewnames != null) 
            {
                if (qb.Length() > 0)
                {
                    qb.append(" OR ");
                }
                for (int i = 0; i < tableandviewnames.Length; i++) {
                    if (Util.EqualsSimple(tableandviewnames[i], "*")) {
                        qb.setLength(0);
                        break;
                    } else {

                        if (i == 0)
                        {
                            qb.append(" ( ");
                        }

                        qb.append(" TABNAME = \'");
                        qb.append(escapeLiteral(tableandviewnames[i]));
                        qb.append("\'");

                        if (i < tableandviewnames.Length - 1)
                        {
                            qb.append(" OR ");
                        } else {
                            qb.append(" ) ");
                        }
                    }
                }
            }

            // Names and language are joined with AND. With no names, only the language and
            // active-version condition is left.
            if (qb.Length() > 0) 
            {
                string lnames = qb.ToString();
                qb.setLength(0);
                qb.append(" ( ").append(lnames).append(" ) ");
                qb.append(" AND ");
            }

              // Check the language argument.
            qb.append(" ( DDLANGUAGE = \'").append(language).append("\' AND AS4LOCAL = \'A\' )");

            return qb;
        }

        /// <summary>
        /// Determines whether [is transparent table] [the specified lview].
        /// </summary>
        /// <param name="lview">The lview.</param>
        /// <returns>
        /// 	<c>true</c> if [is transparent table] [the specified lview]; otherwise, <c>false</c>.
        /// </returns>
        private bool isTransparentTable(string lview)
        {
            bool boolresult = false;

            if (specifictoincludetables != null && specifictoincludetables.Length > 0)
            {
                foreach (string l in specifictoincludetables) {
                    if (Util.EqualsSimple(l, lview)) {
                        boolresult = true;
                        break;
                    }
                }
            }

            return boolresult;
        }

        private static string escapeLiteral(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        private bool simpleNames = false;
        private bool usetableslabels = false;
        private bool fetchinglabels = false;
        private MapLike<string, string> lookuptabledescrip = new MapLike<string, string>();
        private bool complete = false;
        private string tableoffsetcomparison = null;
        private int currentrow = 0;
        private int usablerows = 0;
        private string paginationScheme = SAPCatalogIterator.PaginationOffset;

        public TableCatalogue()
        {
        }

        static TableCatalogue()
        {
          {
            string[] temp = new string[6];
            temp[0] = "NOT TABNAME LIKE \'%/%\' AND TABCLASS = \'TRANSP\' AND CONTFLAG = \'A\' AND AS4LOCAL = \'A\'"
                ;
            temp[1] = "NOT TABNAME LIKE \'%/%\' AND TABCLASS = \'TRANSP\' AND ( CONTFLAG = \'C\' OR CONTFLAG = \'G\' ) AND AS4LOCAL = \'A\'"
                ;
            // In this clause the AS4LOCAL test sits outside the parentheses, so it applies to
            // every CONTFLAG test.
            temp[2] = "NOT TABNAME LIKE \'%/%\' AND TABCLASS = \'TRANSP\' AND ( CONTFLAG = \'E\' OR CONTFLAG = \'S\' OR CONTFLAG = \'W\' ) AND AS4LOCAL = \'A\'"
                ;
            temp[3] = "NOT TABNAME LIKE \'%/%\' AND TABCLASS = \'POOL\' AND AS4LOCAL = \'A\'"
                ;
            temp[4] = "NOT TABNAME LIKE \'%/%\' AND TABCLASS = \'CLUSTER\' AND AS4LOCAL = \'A\'"
                ;
            temp[5] = "AS4LOCAL = \'A\'"
                ;
            viewInfoData = temp;
          }

          {
            // The order must match viewInfoData, because getQueryClause uses the index of a mode
            // name to pick its clause.
            string[] temp = new string[7];
            temp[0] = "TransparentApplication";
            temp[1] = "TransparentCustomer";
            temp[2] = "TransparentSystem";
            temp[3] = "Pooled";
            temp[4] = "Cluster";
            temp[5] = "All";
            temp[6] = "None";
            viewInfoView = temp;
          }
        }
    }
}
