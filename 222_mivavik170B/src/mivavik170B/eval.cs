/*
 * Turns parsed SQL statements into execution strategies and carries out three of them: an eval
 * command sent over the connection whose single reply becomes one row, a select from a view read
 * through cursor.firstBatch and cursor.nextBatch, and a CreateSchema call that writes a column
 * description script to a file. The factory classes gVC, gVJ and gVf pick a strategy by the
 * runtime type of the statement and, for stored-procedure calls, by procedure name, returning null
 * when nothing matches. gVA holds statement checks, id generation and value conversion. gVz walks
 * a gDw path down a gwB tree to fetch column values, and gDR builds such a tree from a path. gVI
 * turns insert failures into per-document result rows.
 */
using EvdeFen.Sql;
using System;
using System.Diagnostics;
using System.Security.Cryptography;

namespace mivavik170B {

  /**
   * Strategy for the eval stored procedure.
   */
  sealed class gVN : gHJ {
    protected internal gVN(EvdeFen.Sql.IDataConnection connection, gHw catalog, EvdeFen.Sql.SqlStatement statement, EvdeFen.Sql.QueryParameterCollection queryParameters)
        : base(connection, catalog, statement, queryParameters) {
    }

    /// <summary>
    /// Runs the eval procedure. It prepares h from this.o and c, sends the command through
    /// EvalRequest and asks gwJ for the columns it reports under "EVAL". It then copies the one
    /// reply document into a single row that follows that column list, so the result set always
    /// holds exactly one row.
    /// </summary>
    protected internal override EvdeFen.Sql.IResultSet oB() {
            h = new ggk(this.o, c);
            // h must be configured with the statement B before it goes into EvalRequest, because
            // oK reads h.oN() and h.od() when it builds the request bytes.
            h.oI(B);

            EvalRequest request = new EvalRequest(R, h, G);

            gwC returnColInfo = new gwJ(R, this.o.GetCatalogName());
            // The reader is given the request before fI is asked for the column list. EvalRequest
            // caches its reply, so any later oK call, including the one below, returns the same
            // list without resending the command.
            returnColInfo.T(request);
            EvdeFen.Sql.ColumnInfo[] columrInfo = returnColInfo.fI(G, "EVAL");


            wxs row = NI.i();
            // Get row data and map it back to the requested columns
            gwB evalResults = request.oK().fe(0);
            Object[] returnedCols = new Object[columrInfo.Length];
            for (int x = 0; x < columrInfo.Length; x++)
            {
                EvdeFen.Sql.ColumnInfo ci = columrInfo[x];
                // Each column gets its own gDw path with bqg set to the loop index x, because
                // gVz.C writes the found value into returnedCols[path.bqg]. For example, the third
                // column's value lands in returnedCols[2], and a column not found in the reply
                // leaves null there.
                gDw evalColName = gDw.T(ci.GetColumnName(), ci.GetColumnName(), ",", c.bpw[0]);
                evalColName.bqg = x;
                gVz.C(returnedCols, evalResults, evalColName, c.l, c.D);
                String colName = VD.vB(ci.GetColumnName());
                // The row stores the value under the name from VD.vB, while the metadata in
                // columrInfo keeps the name from GetColumnName.
                row.ff(colName, (String)returnedCols[x]);
            }
            // Take the column info and rows and return the result set
            gDA resultSetMetaData = new gDA(columrInfo);
            // Only one row is ever added, matching the single reply document.
            resultSetMetaData.j.Add(row);
            EvdeFen.Sql.IResultSet rs = new gDf(resultSetMetaData);
            return rs;
        }     

        /// <summary>
        /// Sends one command built from h's values to the database named by dbName, reads the
        /// single reply, checks its ok field and exposes retval as a one-element list.
        /// </summary>
        internal sealed class EvalRequest : gHE {

            readonly gHw bson;

            /// <summary>
            /// Taken from innerConnection.C() in the constructor. oK registers the request id and
            /// output on it before sending, and hands it re.m().D() after reading.
            /// </summary>
            readonly gDx command;

            readonly gwI connection;

            readonly String databaseName;

            /// <summary>
            /// Null until the first successful oK, after which oK returns this list without sending
            /// again. A call that throws leaves it null, so the next call sends a fresh request.
            /// </summary>
            wgD<gwB> resultCache;

            /// <summary>
            /// A 4096-byte buffer allocated once per request object and passed to gHx.h when the
            /// reply is read.
            /// </summary>
            readonly byte[] replyData = new byte[4 * 1024];

            /// <summary>
            /// innerConnection supplies both the sending side (bson) and the command object, and
            /// innerRequest supplies the two values placed in the request bytes.
            /// </summary>
            public EvalRequest(gHw innerConnection, gwI innerRequest, String dbName) {
                this.bson = innerConnection;
                this.command = innerConnection.C();
                this.connection = innerRequest;
                this.databaseName = dbName;
            }

            public wgD<gwB> oK() {
                if (resultCache != null) {
                    return resultCache;
                }
                // One fresh id ties together the registration on command, the bytes sent and the
                // reply lookup in gDg.O, so all three must use the same requestID.
                int requestID = bson.w();
                ggJ output = ggJ.k(1);
                command.D(requestID, output);
                byte[] requestBytes = gHu.g(requestID, databaseName, gHu.C, connection.oN(),
                        connection.od(), 0, -1, false);
                // output is registered on command under requestID before the bytes are sent, and
                // the reply is then read from that same output.
                bson.q(requestBytes);

                // Get Reply
                gDg re = gDg.O(output, requestID);
                gwL replyReaderRT = new gwL((gwD)null);
                // gHx.h reads the reply from output into replyReaderRT using replyData as its
                // buffer, and gHx.n runs on the reader only when re.F() is true.
                gHx.h(output, replyReaderRT, replyData);
                if (re.F()) {
                    gHx.n(replyReaderRT);
                }
                // command.E receives re.m().D() after the read, whether or not gHx.n ran.
                command.E(re.m().D());

                // Get Document
                gwB document = replyReaderRT.J().fe(0);

                // Get Status
                gwB okStatus = gVz.v(document, gDw.T("ok", "ok"));
                // ok is parsed as a double, so "0" and "0.0" both count as failure and raise HY
                // with the reply's errmsg text. Any other number lets the method continue, and on
                // failure the cache stays empty.
                if (double.Parse(okStatus.i) == 0) {
                    gwB statusMessage = gVz.v(document, gDw.T("errmsg", "errmsg"));
                    throw new HY("EvalSimpleRS", statusMessage.i);
                }

                // Get retval, wrapped in an object if needed
                gwB resultVal = gVz.v(document, gDw.T("retval", "retval"));
                // Type 3 is the kind gDR marks Object. An object retval is used as it is with its
                // name y cleared. Any other retval, such as a plain number, becomes the single
                // child of a new type-3 node, so callers always get an object to map columns from.
                if (resultVal.N == 3) {
                    resultVal.y = null;
                } else {
                    gwB resultValWrapper = new gwB();
                    resultValWrapper.N = 3;
                    resultValWrapper.A.Add(resultVal);
                    resultVal = resultValWrapper;
                }

                // The cached list always holds exactly one node.
                resultCache = new wgD<gwB>();
                resultCache.Add(resultVal);
                return resultCache;
            }
        }
  }

  /**
   * Strategy for selecting from a view.
   */
  sealed class gVP : gHJ {
    protected internal gVP(EvdeFen.Sql.IDataConnection connection, gHw catalog, EvdeFen.Sql.SqlStatement statement, EvdeFen.Sql.QueryParameterCollection queryParameters)
        : base(connection, catalog, statement, queryParameters) {
    }

    /// <summary>
    /// Selects from a view. It configures h (a ggE) with the statement, fills the QueryRequest K
    /// from h and asks gLD for the column info. It returns a gDD result set that pulls rows through
    /// ggY, using one reader for the first cursor batch and another for later batches.
    /// </summary>
    protected internal override EvdeFen.Sql.IResultSet oB() {
            h = new ggE(this.o, c);
            h.oI(B);
            K = new QueryRequest(G, B.GetTableName(), c.v);
            K.S = h.oN();
            K.Q = h.od();
            K.h = -1;

            // Run command
            g = new gLD(R, this.o.GetCatalogName());

            EvdeFen.Sql.ColumnInfo[] columnInfo = g.fp(G, B);
            // Four status paths, given as one comma-separated list, are shared by both batch
            // readers, and their slots come before the select columns in each row array.
            gDw[] errorPath = gDw.y("ok, code, errmsg, cursor.id", "ok, code, errmsg, cursor.id");
            gDw path1 = gDw.T("cursor.firstBatch", "cursor.firstBatch");
            gDw path2 = gDw.T("cursor.nextBatch", "cursor.nextBatch");
            gDw[] docPaths = new gDw[B.GetColumns().Size()];
            for (int x = 0; x < B.GetColumns().Size(); x++)
            {
                SqlColumn sc = B.GetColumns().Get(x);
                gDw docPath = gDw.T(sc.GetColumnName(), sc.GetAlias(), ",", c.bpw[0]);
                // Column positions are shifted past the status slots. With four errorPath entries,
                // select column 0 lands at index 4 and column 2 at index 6 of the row array.
                docPath.bqg = x + errorPath.Length;
                docPaths[x] = docPath;
            }
            // re1 reads documents under cursor.firstBatch and re2 under cursor.nextBatch. Both use
            // the same column and status paths, so rows from either batch share one layout.
            gDo re1 = new gDY(c, path1, docPaths, errorPath);
            gDo re2 = new gDY(c, path2, docPaths, errorPath);

            // ggY gets errorPath.Length - 1, which is 3: the index of the last status path,
            // cursor.id in the list string. gDD gets errorPath.Length, which is 4: the number of
            // leading status slots.
            EvdeFen.Sql.IResultSet result = new gDD(columnInfo, new ggY(R, K, re1, re2,
                    errorPath.Length - 1), errorPath.Length, this.o);
            return result;
    }

  }

  /**
   * Strategy for the CreateSchema stored procedure.
   */
  sealed class gVM : gHJ {
    protected internal gVM(EvdeFen.Sql.IDataConnection connection, gHw catalog, EvdeFen.Sql.SqlStatement statement, EvdeFen.Sql.QueryParameterCollection queryParameters)
        : base(connection, catalog, statement, queryParameters) {
    }

    /// <summary>
    /// Handles CreateSchema. It reads the schema, table and output path from the call parameters,
    /// looks up the columns and writes an rsb:info script describing them to a file derived from
    /// the path. It returns an empty gDV result set whether or not the write succeeded.
    /// </summary>
    protected internal override EvdeFen.Sql.IResultSet oB() {
            String schemaName = null;
            String tableName = "";
            String schemaPath = "";
            // The parameter layout depends on the count. Four or more uses parameters 1, 2 and 3
            // and skips parameter 0; exactly three uses 0, 1 and 2; exactly two takes the schema
            // from c.K and uses 0 and 1 for table and path. With one parameter or none, table and
            // path stay empty strings and schemaName stays null.
            if (B.GetParameterList().Size() > 3)
            {
                schemaName = B.GetParameterList().Get(1).Evaluate().GetValueAsString("");
                tableName = B.GetParameterList().Get(2).Evaluate().GetValueAsString("");
                schemaPath = B.GetParameterList().Get(3).Evaluate().GetValueAsString("");
            }
            else if (B.GetParameterList().Size() > 2)
            {
                schemaName = B.GetParameterList().Get(0).Evaluate().GetValueAsString("");
                tableName = B.GetParameterList().Get(1).Evaluate().GetValueAsString("");
                schemaPath = B.GetParameterList().Get(2).Evaluate().GetValueAsString("");
            }
            else if (B.GetParameterList().Size() > 1)
            {
                schemaName = c.K;
                tableName = B.GetParameterList().Get(0).Evaluate().GetValueAsString("");
                schemaPath = B.GetParameterList().Get(1).Evaluate().GetValueAsString("");
            }
            // When VD.vQ reports true for schemaName, c.K replaces it. The two-parameter branch
            // has already set c.K.
            if (VD.vQ(schemaName))
            {
                schemaName = c.K;
            }

            // A non-null collectionInfo selects gLw as the column reader and also changes which
            // columns get a bsonpath below.
            gLg collectionInfo = gLg.R(new EvdeFen.Sql.SqlTable(this.o.GetCatalogName(), schemaName, tableName), this.o);

			// Return column name and SQL type
            gwC columnReader;

            if (collectionInfo != null)
            {
                columnReader = new gLw(R, this.o.GetCatalogName());
            }
            else
            {
                // This will query the information row and return the basic data types below
                columnReader = new gwJ(R, this.o.GetCatalogName());
            }

            EvdeFen.Sql.ColumnInfo[] columns = columnReader.fI(schemaName, tableName);

            //Build formatted scheme
			wuq script = new wuq();
			script.rp("");
			script.rp("  <rsb:info title=\"" + tableName + "\" desc=\"" + SchemaDescription + "\">\n");
			script.rp("    <!-- You can modify the name, type, and column size here.  The name must match the values in the rsb:script block below -->\n");
			// Each column yields one attr element. key appears only for key columns and columnsize
			// only when the size is above 0. readonly is always written as true or false, and the
			// data source type is added when VD.vQ is false for the type name.
			foreach (EvdeFen.Sql.ColumnInfo column in columns)
			{
				wuq attribute = new wuq();
				attribute.rp("    <attr name=\"" + column.GetColumnName() + "\" " + "xs:type=\"" + column.GetDataTypeName() + "\"");

				if (column.GetIsKey())
				{
					attribute.rp(" key = \"true\"");
				}
				if (column.GetColumnSize() > 0)
				{
					attribute.rp(" columnsize = \"" + column.GetColumnSize() + "\"");
				}
				if (column.GetIsReadonly())
				{
					attribute.rp(" readonly = \"true\"");
				}
				else
				{
					attribute.rp(" readonly = \"false\"");
				}
				if (!VD.vQ(column.GetDataTypeName()))
				{
					attribute.rp(" other:datasourcedatatype = \"" + column.GetDataTypeName() + "\"");
				}

				if (collectionInfo != null)
				{
					// With collection info, columns named P_id or _index, as VD.Z compares them,
					// get no bsonpath. Without it, every column gets $. followed by its name, so a
					// column price gets $.price.
					if (!VD.Z("P_id", column.GetColumnName()) && !VD.Z("_index", column.GetColumnName()))
					{
						attribute.rp(" other:bsonpath = \"$." + column.GetColumnName() + "\"");
					}
				}
				else
				{
					attribute.rp(" other:bsonpath = \"$." + column.GetColumnName() + "\"");
				}

				attribute.rp("/>\n");
				script.rp(attribute.ToString());
			}
			script.rp("  </rsb:info>\n\n");
			script.rp("  <rsb:set attr=\"collection\" value=\"" + tableName + "\"/>\n");
			script.rp("  <rsb:set attr=\"schema\" value=\"" + schemaName + "\"/>\n");
			script.rp("</rsb:script>");

			try
			{
				// The output path is rebuilt from schemaPath. dirName is the text before the last
				// occurrence of fileName, and the new path joins dirName, fileName and
				// VD.F(schemaPath).
				string fileName = VD.C(schemaPath);
				int score = schemaPath.LastIndexOf(fileName);
				String dirName = wuo.F(schemaPath, 0, score);
				String newSchemaPath = dirName + fileName + VD.F(schemaPath);
				// The file is written only when VD.n reports false for the new path.
				if (!VD.n(newSchemaPath))
				{
					VD.A(script.ToString(), newSchemaPath);
				}
			}
			catch (Exception ex)
			{
                // Any exception while building the path or writing is logged through R.fB with 0
                // as the second argument and is not rethrown, so the caller still gets the empty
                // result set.
                R.fB(VD.lk(ex), 0);
			}
			EvdeFen.Sql.IResultSet rs = new gDV();
			return rs;
		}

		/// <summary>
		/// Written into the desc attribute of the generated rsb:info element.
		/// </summary>
		private static readonly string SchemaDescription = "generation schema";
  }

  /**
   * Helpers for reporting the results of inserted documents.
   */
  sealed class gVI {
    private gVI() {
    }

    /// <summary>
    /// Appends one LastResultInfo row per inserted document, in document order. A document counts
    /// as failed when a failure row's gDf.B value equals its index as a string; a failure with
    /// gDf.B "2" marks the third document. The first matching failure wins, and each document scans
    /// the whole failure list.
    /// </summary>
    public static void y(EH results, wxs[] docsInserted, wgD<wxs> failures)
    {
        // The _id column is registered only on the first call, so repeated calls add rows under
        // the same column set.
        if (!results.C("LastResultInfo"))
        {
            EvdeFen.Sql.ColumnInfo idColumn = new EvdeFen.Sql.ColumnInfo("_id", 16, 2000);
            results.u(new EvdeFen.Sql.ColumnInfo[] { idColumn });
        }
        for (int index = 0; index < docsInserted.Length; index++)
        {
            wxs error = null;
            foreach (wxs doc in failures)
            {
                String errId = doc.rl(gDf.B);
                if (VD.Z(index + "", errId))
                {
                    error = doc;
                    break;
                }
            }
            wxs resultRow = NI.i();
            if (error != null)
            {
                resultRow.ff("Success", "false");
                resultRow.ff("ErrorStatusCode", error.rl(gDf.R));
                resultRow.ff("ErrorDescription", error.rl(gDf.j));
            }
            else
            {
                resultRow.ff("Success", "true");
            }
            // _id is copied from the inserted document whether it succeeded or failed.
            resultRow.ff("_id", docsInserted[index].rl("_id"));

            results.F("LastResultInfo", resultRow);
        }
    }

		/// <summary>
		/// Drains failures while oM() is true. Each entry's fields 0, 1 and 2 are logged and copied
		/// into a row under gDf.B, gDf.R and gDf.j, the same keys y reads, so y matches these rows
		/// by the index string in field 0.
		/// </summary>
		public static void D(gHR logger, gDB failures, wgD<wxs> to)
		{
			while (failures.oM())
			{
				logger.fB(gHo.C("Error Message: index:{0}, code:{1}, errmsg: \"{2}\".", new object[] { failures.oe(0), failures.oe(1), failures.oe(2) }), 0);
				wxs failure = NI.i();
				// The casts require each field to be a string or null.
				failure.ff(gDf.B, (string)failures.oe(0));
				failure.ff(gDf.R, (string)failures.oe(1));
				failure.ff(gDf.j, (string)failures.oe(2));
				to.Add(failure);
			}
    }
  }


  /**
   * Provides a factory for creating ExecutionStrategy objects.
   */
  sealed class gVC : gVs {

    /// <summary>
    /// Passed unchanged to every strategy constructor, and also used for the view lookup.
    /// </summary>
    readonly EvdeFen.Sql.IDataConnection parameters;

    readonly gHw catalog;

    readonly object query;

    /// <summary>
    /// Forwarded only to strategies that take a QueryParameterCollection. The drop, create-table,
    /// gDM and with-select variants do not receive it.
    /// </summary>
    readonly EvdeFen.Sql.QueryParameterCollection includeMakeColumns;

    readonly bool useNameTranslation;

    /**
     * Creates the factory for the given statement.
     * 
     * @param useNameTranslation
     *            true if using name
     *            translation, false
     *            otherwise
     */
    protected internal gVC(EvdeFen.Sql.IDataConnection parameters, gHw catalog,
        Object query, EvdeFen.Sql.QueryParameterCollection includeMakeColumns,
        bool useNameTranslation) {
            this.parameters = parameters;
            this.catalog = catalog;
            this.query = query;
            this.includeMakeColumns = includeMakeColumns;
            this.useNameTranslation = useNameTranslation;
    }

    #region ExecutionStrategyFactory members
    /**
     * Creates an ExecutionStragegy subclass based on the type of this.query.
     * 
     * @return An implementing class of ExecutionStrategy
     */
    public gHJ oe() {
            // Returns the strategy for query's runtime type. It returns null (xj) for any other
            // type and for a stored-procedure call whose name matches none of the five handled
            // names.
            gHJ xj = null;
            if (query is EvdeFen.Sql.SqlQueryStatement) {
                EvdeFen.Sql.SqlQueryStatement ra = (EvdeFen.Sql.SqlQueryStatement)query;
                // Aggregates from bqe, DISTINCT or GROUP BY send the query to gHz. Only plain
                // selects reach the view check, which decides between gVP and gHf.
                if (gVA.y(ra, gVA.bqe)
                        || ra.IsDistinct()
                        || ra.GetGroupBy().Size() > 0) {
                    return new gHz(parameters, this.catalog, ra, includeMakeColumns);
                } else {
                    EvdeFen.Sql.SqlTable table = ((EvdeFen.Sql.SqlQueryStatement)query).GetTable();
                    // The schema comes from the table or, when the table has none, from the K of
                    // this.catalog.m().
                    String schema = gVA.i(table,
                            this.catalog.m());
                    bool isView = gVA.h(parameters, schema,
                            table.GetName());
                    if (isView) {
                        return new gVP(parameters, this.catalog, ra,
                                includeMakeColumns);
                    } else {
                        return new gHf(parameters, this.catalog,
                                (EvdeFen.Sql.SqlStatement)ra, includeMakeColumns);
                    }
                }
            } else if (query is EvdeFen.Sql.SqlInsertStatement)
            {
                EvdeFen.Sql.SqlInsertStatement ra = (EvdeFen.Sql.SqlInsertStatement)query;
                // Insert, update and delete each split on GetSelect(). With a select they go to
                // gVD, gVx or gVk without the query parameters; without one they go to gVH, gVE or
                // gVB with them.
                if (ra.GetSelect() != null)
                {
                    return new gVD(parameters, this.catalog, (EvdeFen.Sql.SqlStatement)query);
                }
                else
                {
                    return new gVH(parameters, this.catalog, (EvdeFen.Sql.SqlStatement)query,
                            includeMakeColumns);
                }
            }
            else if (query is EvdeFen.Sql.SqlUpdateStatement)
            {
                EvdeFen.Sql.SqlUpdateStatement update = (EvdeFen.Sql.SqlUpdateStatement)query;
                if (update.GetSelect() != null)
                {
                    return new gVx(parameters, this.catalog, update);
                }
                else
                {
                    return new gVE(parameters, this.catalog, update,
                          includeMakeColumns);
                }
            }
            else if (query is EvdeFen.Sql.SqlDeleteStatement)
            {
                EvdeFen.Sql.SqlDeleteStatement delete = (EvdeFen.Sql.SqlDeleteStatement)query;
                if (delete.GetSelect() != null)
                {
                    return new gVk(parameters, this.catalog, delete);
                }
                else
                {
                    return new gVB(parameters, this.catalog, delete,
                           includeMakeColumns);
                }
            }
            else if (query is EvdeFen.Sql.SqlCreateTableStatement)
            {
                return new gVT(parameters, this.catalog,
                        (EvdeFen.Sql.SqlCreateTableStatement)query);
            }
            else if (query is EvdeFen.Sql.SqlCallSPStatement) {
            EvdeFen.Sql.SqlCallSPStatement ra = (EvdeFen.Sql.SqlCallSPStatement)query;
            String functionName = ra.GetSPName();
            // Names are compared with VD.Z in the order AddDocument, GetDocument, SearchDocument,
            // eval, CreateSchema, and the first match picks the strategy.
            if (VD.Z("AddDocument", functionName))
            {
                return new gVu(parameters, this.catalog, ra,
                includeMakeColumns);
            }
            else if (VD.Z("GetDocument", functionName))
            {
                return new gVY(parameters, this.catalog, ra,
                includeMakeColumns);
            }
            else if (VD.Z("SearchDocument", functionName))
            {
                return new gVq(parameters, this.catalog, ra,
                includeMakeColumns);
            }
            else if (VD.Z("eval", functionName))
            {
                return new gVN(parameters, this.catalog, ra,
                includeMakeColumns);
            }
            else if (VD.Z("CreateSchema", functionName))
            {
                return new gVM(parameters, this.catalog, ra,
                includeMakeColumns);
            }
        }
            else if (query is EvdeFen.Sql.SqlDropStatement)
            {
                return new gVo(parameters, this.catalog,
                        (EvdeFen.Sql.SqlDropStatement)query);
            }
            else if (query is gDM)
            {
                return new gVR(parameters, this.catalog, (gDM)query);
            }
            return xj;
    }

    #endregion
  }

  /**
   * Provides a factory for creating ExecutionStrategy objects.
   */
  sealed class gVJ : gVs {

    readonly EvdeFen.Sql.IDataConnection parameters;

    readonly gHw catalog;

    readonly object query;

    readonly EvdeFen.Sql.QueryParameterCollection queryParameters;

		/**
		 * Creates the factory for the given statement.
		 * 
		 * @param query
		 *            the query statement being executed
		 */
		protected internal gVJ(EvdeFen.Sql.IDataConnection parameters, gHw catalog, Object query, EvdeFen.Sql.QueryParameterCollection queryParameters) 
        {
            this.parameters = parameters;
            this.catalog = catalog;
            this.query = query;
            this.queryParameters = queryParameters;
		}

		#region ExecutionStrategyFactory members
		/**
		 * Creates an ExecutionStragegy subclass based on the type of this.query.
		 * 
		 * @return An implementing class of ExecutionStrategy
		 */
		public gHJ oe() {
			// Covers fewer statement kinds than gVC. Every select goes to gHA, inserts split on
			// GetSelect(), gDM goes to gVg, and anything else yields null.
			gHJ xj = null;
			if (query is EvdeFen.Sql.SqlQueryStatement) {
				xj = new gHA(parameters, this.catalog, (EvdeFen.Sql.SqlStatement)query, queryParameters);
			} else if (query is EvdeFen.Sql.SqlInsertStatement)
			{
				EvdeFen.Sql.SqlInsertStatement jH = (EvdeFen.Sql.SqlInsertStatement)query;
				if (jH.GetSelect() != null) {
					return new gVL(parameters, this.catalog, jH);
				} else {
					return new gVV(parameters, this.catalog, jH, queryParameters);
				}
			} else if (query is gDM) {
				return new gVg(parameters, this.catalog,
						(gDM)query);
			}
			return xj;
		}

		#endregion
  }

  /**
   * Provides a factory for creating ExecutionStrategy objects for a query
   * rewritten against a configured collection.
   */
  sealed class gVf : gVs {

    readonly EvdeFen.Sql.IDataConnection parameters;

    readonly gHw catalog;

    readonly EvdeFen.Sql.SqlStatement query;

    readonly EvdeFen.Sql.QueryParameterCollection queryParameters;

    /// <summary>
    /// Rewrites the statement before any strategy is chosen. It reads the collection setting,
    /// resolves the schema, gets table metadata from kA.X and lets gDN modify the result of Clone()
    /// on the parser. query then holds the modified statement, so oe dispatches on the rewritten
    /// form.
    /// </summary>
    protected internal gVf(EvdeFen.Sql.IDataConnection parameters, gHw catalog, EvdeFen.Sql.SQLQuery sqlQuery, EvdeFen.Sql.QueryParameterCollection queryParameters)
    {
            this.parameters = parameters;
            this.catalog = catalog;
            this.queryParameters = queryParameters;
            // The cast requires the collection setting to be a string or null.
            String collection = (String)sqlQuery.GetSettings().y("collection");
            EvdeFen.Sql.SqlTable table = sqlQuery.GetQuery().GetStatement().GetTable();
            String schema = gVA.i(table, catalog.m());
            xP tableMetadata = kA.X(this.parameters, this.parameters.GetCatalogName(), schema, table.GetName());
            gDN modifier = new gDN(tableMetadata, collection);
            EvdeFen.Sql.SqlParser parser = (EvdeFen.Sql.SqlParser)sqlQuery.GetQuery().Clone();
            modifier.Modify(parser);
            this.query = parser.GetStatement();
    }

    #region StatementStrategy members

    /// <summary>
    /// Selects go to gHA when gLg.R finds collection info for the table, and to gHf otherwise.
    /// Inserts and xserts share gVH, update and delete split on GetSelect(), drop goes to gVo, and
    /// other types yield null.
    /// </summary>
    public gHJ oe() {
            gLg ingoingCollection;
            gHJ xj = null;
            if (query is EvdeFen.Sql.SqlQueryStatement)
            {
                EvdeFen.Sql.SqlQueryStatement ra = (EvdeFen.Sql.SqlQueryStatement)query;
                ingoingCollection = gLg.R(query.GetTable(), parameters);

                if (ingoingCollection != null)
                {
                    return new gHA(parameters, this.catalog, query, queryParameters);
                }
                return new gHf(parameters, this.catalog,
                        (EvdeFen.Sql.SqlStatement)ra, queryParameters);
            }
            else if (query is EvdeFen.Sql.SqlInsertStatement || query is EvdeFen.Sql.SqlXsertStatement)
            {
                return new gVH(parameters, this.catalog, query, queryParameters);
            }
            else if (query is EvdeFen.Sql.SqlUpdateStatement)
            {
                EvdeFen.Sql.SqlUpdateStatement update = (EvdeFen.Sql.SqlUpdateStatement)query;
                if (update.GetSelect() != null)
                {
                    return new gVx(parameters, this.catalog, update);
                }
                else
                {
                    return new gVE(parameters, this.catalog, update, queryParameters);
                }
            }
            else if (query is EvdeFen.Sql.SqlDeleteStatement)
            {
                EvdeFen.Sql.SqlDeleteStatement delete = (EvdeFen.Sql.SqlDeleteStatement)query;
                if (delete.GetSelect() != null)
                {
                    return new gVk(parameters, this.catalog, delete);
                }
                else
                {
                    return new gVB(parameters, this.catalog, delete, queryParameters);
                }
            }
            else if (query is EvdeFen.Sql.SqlDropStatement)
            {
                return new gVo(parameters, this.catalog, (EvdeFen.Sql.SqlDropStatement)query);
            }
            return xj;        

    }

    #endregion
  }

  /**
   * Statement helpers.
   */
  sealed class gVA {

    /// <summary>
    /// Names that y treats as aggregates when checking formula columns; gVC uses this list to route
    /// aggregate queries to gHz.
    /// </summary>
    public static readonly String[] bqe = new String[] { "AVG", "SUM", "MIN", "MAX", "COUNT", "COUNT_DISTINCT" };

    public static readonly String[] O = new String[] { "DOCUMENT", "TEXT" };

    private static Object syncRoot = new Object();

    /// <summary>
    /// Starts at a non-negative value from Random().Next(). E uses only its low three bytes.
    /// </summary>
    private static int counter = new Random().Next();

    private gVA() {
    }

    /**
     * Checks if all columns are renamed
     * 
     * @param ra
     *            the select query statement
     * @return if all columns are renamed
     * 
     */
    public static bool v(EvdeFen.Sql.SqlQueryStatement ra, char separator = '.') {
            // Returns false as soon as any column's name equals another column's name or starts
            // with another's name plus separator. With '.', columns a and a.b give false, while a
            // and ab give true. With no columns the result is true, and names are compared with
            // ==, so case matters.
            bool isAllRename = true;
            for (int x = 0; x < ra.GetColumns().Size(); x++) {
                SqlColumn column = ra.GetColumns().Get(x);
                bool isFound = false;
                for (int y = 0; y < ra.GetColumns().Size(); y++) {
                    SqlColumn chkCol = ra.GetColumns().Get(y);
                    if (y != x) {
                        if (column.GetColumnName() == chkCol.GetColumnName()
                            || column.GetColumnName().StartsWith(chkCol.GetColumnName() + separator)) {
                            isFound = true;
                            break;
                        }
                    }
                }
                if (isFound) {
                    isAllRename = false;
                    break;
                }
            }
            return isAllRename;
    }

        /// <summary>
        /// Returns true on the first formula column whose name matches any entry of aggregateList
        /// under VD.Z. Other column kinds are never checked.
        /// </summary>
        public static bool y(EvdeFen.Sql.SqlQueryStatement select, String[] aggregateList) {
            foreach (SqlColumn column in select.GetColumns()) {
                if (column is EvdeFen.Sql.SqlFormulaColumn) {
                    bool foundOne = false;
                    for (int x = 0; x < aggregateList.Length; x++) {
                        if (VD.Z(aggregateList[x], column.GetColumnName()))
                        {
                            foundOne = true;
                            break;
                        }
                    }
                    if (foundOne) {
                        return true;
                    }
                }
            }
            return false;
    }

    /**
     * Generates a unique Object ID string.
     * 
     * @return the string
     * 
     */
    public static String E() {
            // Builds a 12-byte value. Bytes 0-3 hold the seconds value low byte first, 4-6 the
            // first three bytes of the MD5 of the host name, 7-8 the low two bytes of the process
            // id, and 9-11 the low three bytes of the next counter value. VD.vm then converts
            // these bytes and the result is read as ASCII.
            long startDate = 621355968000000000L;
            byte[] bytes = new byte[12];
            Hs clock = Hs.y();
            // Division binds before &, so the difference from startDate is divided by 10,000,000
            // and then masked to its low 32 bits before the cast to int.
            int timeInSeconds = (int)(4294967295L & (clock.E() - startDate) / 10000000L);
            bytes[0] = (byte)(timeInSeconds & 0xff);
            bytes[1] = (byte)((timeInSeconds >> 8) & 0xff);
            bytes[2] = (byte)((timeInSeconds >> 16) & 0xff);
            bytes[3] = (byte)((timeInSeconds >> 24) & 0xff);
            byte[] hostHash = Hash(GetHost());
            bytes[4] = hostHash[0];
            bytes[5] = hostHash[1];
            bytes[6] = hostHash[2];
            int processID = GetProcessId();
            bytes[7] = (byte)(processID & 0xff);
            bytes[8] = (byte)((processID >> 8) & 0xff);
            int increment = NextIncrement();
            bytes[9] = (byte)(increment & 0xff);
            bytes[10] = (byte)((increment >> 8) & 0xff);
            bytes[11] = (byte)((increment >> 16) & 0xff);

            byte[] _id = VD.vm(bytes, false);
            String returnID = System.Text.Encoding.ASCII.GetString(_id);
            return returnID;
    }

    /**
     * Gets the schema of the table, or the connection's default schema.
     * 
     * @param tableName
     *            the table
     * @param connection
     *            the connection
     * @return the schema
     */
    public static String i(EvdeFen.Sql.SqlTable tableName, gHI connection) {
        // A null schema on the table falls back to connection.K, while an empty string is kept as
        // it is.
        String schema = tableName
                .GetSchema() != null ? tableName.GetSchema() : connection.K;

        return schema;
    }

    /**
     * Checks if view.
     * 
     * @param con
     *            the con
     * @param schema
     *            the schema
     * @param table
     *            the table
     * @return if view
     */
    public static bool h(EvdeFen.Sql.IDataConnection con, String schema,
        String table) {
            // A failing GetViews call is swallowed and treated as an empty list, so the table is
            // then reported as not a view. The first view name matching table under VD.Z returns
            // true.
            bool isView = false;
            EvdeFen.Sql.TableInfo[] views = new EvdeFen.Sql.TableInfo[0];
            try
            {
                views = con.GetViews(null, schema, null);
            }
            catch (Exception)
            {
            }
            foreach (EvdeFen.Sql.TableInfo info in views)
            {
                if (VD.Z(info.GetTableName(), table))
                {
                    isView = true;
                    break;
                }
            }
            return isView;
        }

        /**
         * Next int.
         * 
         * @return the int
         */
        private static int NextIncrement() {
            // Advances the shared counter inside a lock on syncRoot and returns it for use in E.
            int increment;
            lock (syncRoot) {
                counter++;
            }
            increment = counter;
            return increment;
    }

    /**
     * Gets the host.
     * 
     * @return the host
     */
    private static String GetHost()
    {
        String returnString = System.Net.Dns.GetHostName();
        return returnString;
    }

    /**
     * Gets the process id.
     * 
     * @return the process id
     */
    private static int GetProcessId() {
            int t = 0;
            Process process = Process.GetCurrentProcess();
            t = process.Id;
            int returnInt = t;
            return returnInt;
        }

    /**
     * Hash.
     * 
     * @param source
     *            the string
     * @return the byte[]
     */
    private static byte[] Hash(String source) {
            // Returns the MD5 of VD.lC(source), or the empty array when hashing throws.
            MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
            md5.Initialize();
            byte[] returnVal = new byte[] { };
            try {
                returnVal = md5.ComputeHash(VD.lC(source));
            } catch (Exception) {
            }

            return returnVal;
    }

    /// <summary>
    /// Converts value by sourceType and targetType, and null gives null. sourceType 6 uses gwT.O
    /// for target 6 and gwT.u for target 16, and otherwise passes gwT.u's text to converter.R.
    /// sourceType 1 turns the string into ISO-8859-1 bytes, returned as they are or through VD.lJ
    /// for target 16. sourceType 9 returns VD.lD's bytes for every target. Other source types pass
    /// the string, or converter.Ye's text, to converter.R with 255 as the third argument.
    /// </summary>
    public static Object y(ow converter, int sourceType, int targetType, Object value) {
        String text = "";
        if (null == value) {
            return null;
        }
        if (sourceType == 6)
        {
            if (targetType == 6)
            {
                return gwT.O(value);
            }
            if (targetType == 16)
            {
                return gwT.u(value);
            }
            text = gwT.u(value);
        }
        else if (sourceType == 1)
        {
            // The casts in the 1 and 9 branches require value to be a string.
            byte[] strArray = VD.vi((String)value, "ISO-8859-1");
            if (targetType == 16)
            {
                return VD.lJ(strArray);
            }
            return strArray;
        }
        else if (sourceType == 9)
        {
            byte[] strArray = VD.lD((String)value);
            return strArray;
        }
        else
        {
            if (value is String)
            {
                text = (String)value;
            }
            else
            {
                text = converter.Ye(value);
            }
        }
        return converter.R(text, targetType, 255);
    }

    }


  /**
   * Reads values out of BSON documents.
   */
  sealed class gVz {
    /**
     * Finds the value of a column in a document.
     * 
     * @param values
     *            the row values
     * @param document
     *            the document
     * @param path
     *            the column path
     * @param useNameTranslation
     *            , if using name
     *            translation
     * @param includeMakeColumns
     *            , if including make columns
     */
    internal static void C(Object[] values, gwB document, gDw path,
        bool useNameTranslation, bool includeMakeColumns) {
            // A null document leaves values untouched, but a path that finds nothing writes null
            // at values[path.bqg]. Nodes of type 3 or 4, marked Object and Array in gDR, are
            // turned into one value through ggs. Any other node yields its i field.
            if (null == document) {
                return;
            }
            gwB bson = v(document, path);
            Object columnValue = null;
            if (null != bson) {
                if (bson.N == 3 || bson.N == 4) {
                    ggs bt = new ggs(useNameTranslation, includeMakeColumns);
                    bt.oz(bson);
                    columnValue = bt.oS();

                } else {
                    columnValue = bson.i;
                }
            }
            values[path.bqg] = columnValue;
    }

    /**
     * Gets the document based upon the specified path.
     * 
     * @param value
     *            the bson structure to search
     * @param path
     *            the path to find
     * @return the struct
     */
    internal static gwB v(gwB value, gDw path) {
            // Walks down the path recursively. At a path with no children, value matches when
            // path.r equals value.y or is $ROOT. Otherwise only the first child of path.N is
            // followed, by looking up its r under value and recursing, and a step that is not
            // found returns null.
            if (null == value) {
                return null;
            }
            if (null == path.N) {
                if (path.r.Equals(value.y) || path.r.Equals("$ROOT"))
                    return value;
                else
                    return null;
            }
            gDw tmp = path.N.fe(0);
            gwB dBObject = value.F(tmp.r);
            return v(dBObject, tmp);
    }
  }

  /**
   * Builds BSON structures from paths.
   */
  sealed class gDR {
    /**
     * Build structure.
     * 
     * @param fbPath
     *            the path
     * @param jfValue
     *            the node to fill
     * @param sessionScript
     *            the data type of the leaf
     * @param returnValue
     *            the value
     */
    public static void i(gDw fbPath, gwB jfValue, int sessionScript,
        String returnValue) {
            // Fills jfValue along fbPath, setting the name y from fbPath.r when present. A leaf
            // path (b true) stores returnValue and sessionScript as value and type. Otherwise each
            // child path is matched to an existing node by name or gets a new one, and is then
            // filled recursively.
            if (null != fbPath.r)
            {
                jfValue.y = fbPath.r;
            }

            if (fbPath.b)
            {
                jfValue.i = returnValue;
                jfValue.N = sessionScript;
            }
            else
            {
                for (int x = 0; x < fbPath.N.C(); x++)
                {
                    gDw path = fbPath.N.fe(x);
                    gwB fB = jfValue.F(path.r);
                    if (null == fB)
                    {
                        fB = new gwB();
                        fB.y = path.r;
                        // A new node's type comes from its first grandchild: 4 when gDw.P accepts
                        // that name, otherwise 3. A node whose path has no children gets no type
                        // here, only the one set when the recursive call reaches it as a leaf.
                        if (path.N != null && path.N.C() > 0)
                        {
                            if (gDw.P(path.N.fe(0).r))
                            {
                                fB.N = 4; // Array
                            }
                            else
                            {
                                fB.N = 3; // Object
                            }
                        }
                        // Only new nodes are added, so calling i again with overlapping paths
                        // reuses the existing nodes instead of duplicating them.
                        jfValue.A.Add(fB);
                    }

                    i(path, fB, sessionScript, returnValue);

                }
            }
    }
  }

}
