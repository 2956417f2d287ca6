namespace rvp220H {
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Dynamic;
    using System.IO;
    using System.Security.Cryptography;
    using System.Web;
    using System.Web.Caching;
    using System.Web.Security;
    using System.Windows.Forms;
    using System.Windows.Forms.VisualStyles;

    internal class PCY : ell {
        protected internal etC R;
        private PIC writer;
        private Stu connection;
        private string keyColumn;
        /// <summary>
        /// These are the rows to write or the rows the statement affects. They come from reading
        /// the document, or they are built from the WHERE clause and column values.
        /// </summary>
        private IlW[] modifiedRows = null;
        private string documentPath = null;
        private CSe[] columnInfos = null;
        private eKe<string> columnNames = null;
        /// <summary>
        /// Set through e before Xc and passed to the writer as soon as it is created. It stays null
        /// if e was never called.
        /// </summary>
        private int[] columnIndexes = null;
        private int partSize = -1;
        private bool hideRowNumber = false;
        /// <summary>
        /// Setting this through n(true) makes GetColumnNames rebuild its cached list on the next
        /// call.
        /// </summary>
        private bool refreshColumns = false;
        #region Public Methods

        public void Xc(CWh req)
        {
            connection = (Stu)req.jY("connection");

            this.connection.S(eSX.a, "CSVWrite");

            this.writer = new PIC();
            // Each call to Xc creates a new writer, replacing any earlier one held by this
            // instance.
            this.writer.W(this.columnIndexes);

            partSize = ShP.yR(req.jp("PartSize"), partSize);
            hideRowNumber = ShP.yO(req.jp("HideRowNumber"), false);

            bool useHeader = ShP.yO(req.jp("HDR"), false);
            object queryObject = req.jY("query");

            // A parsed statement object in the request takes precedence over the "query" text.
            if (queryObject != null)
            {
                this.R = (etC)queryObject;
            }
            else
            {
                String q = req.jp("query");
                this.R = etC.o(q);
            }

            eYK clause = this.R.D();

            // Must run before A, because LoadModifiedRows and the key lookup read columnInfos.
            this.LoadColumnInfo(req, useHeader, clause);

            IlW props = req.st();

            ShP.bW(req.sL(), props, false);

            // HDR is normalised to "true" or "false" and defaults to "true" in the writer
            // properties. The earlier useHeader flag instead defaults to false when the request
            // has no HDR.
            props.cY("HDR", ("" + ShP.yO(props.jE("HDR"), true)));

            if (this.R.W() != eub.Insert)
            {
                if (ShP.wL(props.jE("InputStreamURI")))
                {
                    // Only non-insert statements need to read the existing document, so only they
                    // get a default InputStreamURI derived from the table name.
                    props.cY("InputStreamURI", ("" + SoS.r(clause.n())));
                }
            }

            if (this.R.W() == eub.Insert)
            {
                if (ShP.wL(props.jE("OutputStreamURI")))
                {
                    props.cY("OutputStreamURI", ("" + SoS.r(clause.n())));
                }
            }
            else
            {
                if (ShP.wL(props.jE("OutputStreamURI")))
                {
                    // Updates and deletes write to the table name plus "_target", so the writer
                    // does not write into the stream it is reading. For example, table "orders"
                    // resolves from "orders_target".
                    props.cY("OutputStreamURI", ("" + SoS.r(clause.n() + "_target")));
                }
            }

            try
            {
                this.A(req, props);
            }
            catch
            {
                // If setup fails, the new writer is closed before the error is rethrown.
                this.writer.C();
                throw;
            }

            bool written = false;
            try
            {
                // erC is the insert clause, as the check in LoadModifiedRows also shows. Any
                // clause that is not erC, etu or eQr is rejected with code 300.
                if (clause is erC)
                {
                    this.InsertRows();
                }
                else if (clause is etu)
                {
                    this.UpdateRows();
                }
                else if (clause is eQr)
                {
                    this.DeleteRows();
                }
                else
                {
                    throw new SFC("300", ("Support for `" + SoS.Ji(R.W()) + "` is unavailable."));
                }
                written = true;

                // A single affected-rows count of 1 is emitted only when there is no document
                // path. With a path, l reports the keys instead.
                if (ShP.wL(this.documentPath))
                {
                    IlW output = req.sU();
                    output.cY("@affectedrows", "" + 1);

                    req.sk();
                }
            }
            catch (IOException exc1)
            {
                throw new SFC("300", "An Input/Output exception has happened : " + ShP.YR(exc1));
            }
            finally
            {
                // The writer is closed on every path, but keys are reported only when the write
                // finished without throwing.
                this.writer.C();

                // Caching Key, reported only when the write completed.
                if (written)
                {
                    PCY.l(this.documentPath, connection, modifiedRows, req);
                }
            }
        }
        public void A(CWh req, IlW props)
        {
            // The writer is given the properties and the request before documentPath is set.
            this.writer.m(props);
            this.writer.S(req);

            eYK clause = this.R.D();
            this.documentPath = SoS.JP(clause);
            try
            {
                this.LoadModifiedRows(req, clause);
            }
            catch (Exception)
            {
                // Any failure while collecting the affected rows is replaced by SFC "500", and the
                // original exception is dropped.
                throw new SFC("500", "Could not get the Keys of the rows which will be modified.");
            }
        }
        private void LoadModifiedRows(CWh req, eYK clause)
        {
            // Rows already in the document come first. When some exist and the statement is not an
            // insert, the key column is the table's primary key.
            modifiedRows = H(req, this.connection, R, new eld(columnInfos), documentPath);

            if (modifiedRows.Length > 0)
            {
                if (!(clause is erC)) // not an insert.
                {
                    keyColumn = GetPrimaryKeyColumn(req.jp("table"));
                }
            }
            else if (clause.Bt() != null || this.R.W() == eub.Insert)
            {
                IlW values = req.st();
                values.jZ(true);

                if (clause.Bt() != null)
                {
                    eQC stuff = ((eQn)clause.Bt()).A();
                    eQC eqr = ((eQn)clause.Bt()).u();

                    // When both sides of the condition are euI, the method returns early, leaving
                    // modifiedRows empty and values unused.
                    if ((stuff is euI) && (eqr is euI))
                    {
                        return;
                    }

                    eQC main, another;
                    // The operand order is normalised so that another is the erl side, which gives
                    // the key column name. The code casts that side to erl, so the condition must
                    // contain one.
                    if (stuff is erl)
                    {
                        main = eqr;
                        another = stuff;
                    }
                    else
                    {
                        main = stuff;
                        another = eqr;
                    }

                    string columnName = ((erl)another).F();
                    this.keyColumn = columnName;

                    // For WHERE Id = 5 with Id as the erl side, keyColumn becomes "Id" and the row
                    // gets Id = "5", evaluated through Bh().F("").
                    values.cY("" + columnName, ("" + main.Bh().F("")));
                }

                eYZ<eQI> cols = clause.Bf();
                if (cols != null && cols.J() > 0)
                {
                    using (eQS<eQI> lI1 = cols.l())
                    {
                        while (lI1.MoveNext())
                        {
                            eQI csc = lI1.Current;

                            // Columns whose BY() is null are left out of the row.
                            if (csc.BY() != null)
                            {
                                values.cY("" + csc.F(), ("" + csc.BY().Bh().F("")));
                            }
                        }
                    }
                }

                // Convert to IlW[]
                this.modifiedRows = new IlW[] {
                    values
                };
            }
        }
        /// <summary>
        /// Reads the document at documentPath through the connection and converts each result row
        /// into an IlW. Sov maps each output column name from ees[i].x() to a result column index
        /// through f[i]. Returns an empty array when the result has no rows, and wraps query
        /// failures in Snh.
        /// </summary>
        public static IlW[] H(CWh req, Stu conn, etC stmt, eld excludeColumns, string documentPath)
        {
            IlW[] rows = new IlW[] {
            };

            Sod result = null;
            try
            {
                result = conn.wL().S(new etK(documentPath));
            }
            catch (Exception e)
            {
                throw new Snh(IIY.H(e));
            }

            if (result.Yw() > 0)
            {
                Sov mapping = new Sov(result, stmt, excludeColumns, conn);

                // The array is sized from Yw(), and rows are filled in order while YN() keeps
                // advancing.
                rows = new IlW[result.Yw()];
                int rowIndex = 0;

                while (rowIndex < result.Yw() && result.YN())
                {
                    IlW row = req.st();
                    row.jZ(true);

                    for (int i = 0; i < mapping.f.Length;i++)
                    {
                        string columnName = mapping.ees[i].x();
                        string value = result.YZ(result.Yj(mapping.f[i]));

                        row.cY("" + columnName, value);
                    }

                    rows[rowIndex] = row;

                    rowIndex++;
                }
            }

            return rows;
        }
        private string GetPrimaryKeyColumn(string tableName)
        {
            // Returns the first column marked by ET(). When none is marked, it throws SFC "500"
            // naming the table.
            foreach (CSe column in columnInfos)
            {
                if (column.ET())
                {
                    return column.x();
                }
            }

            throw new SFC("500", ("Could not find a Primary Key in table `" + tableName + "`."));
        }
        /// <summary>
        /// Does nothing until Xc has created a writer. Transaction commit reaches this method
        /// through QU.H.
        /// </summary>
        public void I(CWh req)
        {
            if (writer == null)
            {
                return;
            }

            writer.J();
        }
        private void InsertRows()
        {
            if (writer == null)
            {
                return;
            }

            eKe<string> cols = this.GetColumnNames();
            foreach (IlW row in modifiedRows)
            {
                // Each row's values are produced in the same column order as cols, and both lists
                // skip RowNumber when hideRowNumber is set.
                writer.J(cols, GetRowValues(row));
            }
        }
        private void DeleteRows()
        {
            if (writer == null)
            {
                return;
            }

            // Deletion passes only the key values, so keyColumn must already be set by
            // LoadModifiedRows.
            writer.A(keyColumn, GetKeyValues());
        }
        private void UpdateRows()
        {
            if (writer == null)
            {
                return;
            }

            // The update passes the key values plus a map of full rows looked up by lower-cased
            // key.
            writer.V(keyColumn, GetKeyValues(), GetRowsByKey());
        }
        private void LoadColumnInfo(CWh req, bool useHeader, eYK statement)
        {
            // The cache key combines the connection's AX() with the query id, which defaults to
            // "0". Once the flag is stored, later calls for the same query use the statement's own
            // columns.
            string cacheKey = "ExtractColumnInfoListFromStatementColumns:" + this.connection.AX() + ":" + ShP.yP(req.jp("queryid"), "0");
            eag cache = SoS.JN(req);

            bool flag = ShP.yO((string)SoS.OQ(cache, cacheKey), false);

            try
            {
                if (!flag && useHeader)
                {
                    // the method below doesn't check if we need to honor the
                    // URI parameters on the HDR, so we need to get the actual
                    // column names even if HDR=true.
                    columnInfos = SoS.g(req, statement.n()).P();
                }
                else
                {
                    columnInfos = y(statement.Bf());
                    SoS.T(cache, cacheKey, "true");
                }
            }

            catch (SFC)
            {
                // If reading from the resource fails with SFC, the code falls back to the
                // statement columns and caches that choice.
                columnInfos = y(statement.Bf());
                SoS.T(cache, cacheKey, "true");
            }
        }
        public string XL() {

            string topText = null;
            return topText;
        }
        #endregion
        #region Private methods

        /// <summary>
        /// Builds one CSe for each statement column from its name, its type name, the type code
        /// from Bh().A() and 2000.
        /// </summary>
        public static CSe[] y(eYZ<eQI> stuff)
        {
            CSe[] infos = new CSe[stuff.J()];

            for (int index = 0; index < stuff.J(); index++)
            {
                eQI csc = stuff.Gd(index);

                euC columnType = csc.Bh();
                int typeCode = columnType.A();

                string columnName = csc.F();
                string typeName = csc.l();

                infos[index] = new CSe(columnName, typeName, typeCode, 2000);
            }

            return infos;
        }
        private eKe<string> GetKeyValues()
        {
            eKe<string> list = new eKe<string>(modifiedRows.Length);

            foreach (IlW row in modifiedRows)
            {
                // Values are kept in modifiedRows order, one for each row, so duplicates stay.
                list.Add(row.jE(this.keyColumn));
            }

            return list;
        }
        private Cdl<string, Cdl<string, string>> GetRowsByKey()
        {
            Cdl<string, Cdl<string, string>> r = new Cdl<string, Cdl<string, string>>();
            foreach (IlW row in modifiedRows)
            {
                String key = row.jE(this.keyColumn);
                Cdl<string, string> hashtable = new Cdl<string, string>();
                string[] colNames = row.jR("*");
                foreach (string colName in colNames)
                {
                    //PEA1369: Select columns with case insensitive is not working.
                    hashtable.pZ(colName.ToLower(), row.jE(colName));
                }
                // The key is lower-cased like the column names, so a later lookup by key also
                // ignores case.
                r.pZ(key.ToLower(), hashtable);
            }

            return r;
        }
        private eKe<string> GetColumnNames()
        {
            // The list is cached after the first build and is rebuilt only when n(true) has set
            // refreshColumns.
            if (columnNames == null || refreshColumns)
            {
                refreshColumns = false;
                columnNames = new eKe<string>(columnInfos.Length);
                foreach (CSe csInfo in columnInfos)
                {
                    if (!hideRowNumber || !ShP.yW(csInfo.x(), "RowNumber"))
                    {
                        columnNames.Add(csInfo.x());
                    }
                }
            }

            return columnNames;
        }
        private eKe<string> GetRowValues(IlW dc)
        {
            eKe<string> list = new eKe<string>(columnInfos.Length);
            foreach (CSe csInfo in columnInfos)
            {
                if (!hideRowNumber || !ShP.yW(csInfo.x(), "RowNumber"))
                {
                    string valueStr = dc.jE(csInfo.x());
                    // A missing value is written as an empty string, so each row keeps the same
                    // number of fields as the column list.
                    list.Add((valueStr == null ? "" : valueStr));
                }
            }

            return list;
        }
        /// <summary>
        /// Reports the keys of the written rows through SoS.u. It returns at once when there is no
        /// document path. Every row is marked Success "true", and only a non-empty list is
        /// reported.
        /// </summary>
        public static void l(string documentPath, Stu conn, IlW[] modifiedKeys, CWh req)
        {
            if (ShP.wL(documentPath))
            {
                return;
            }

            bool useRowNumbers = ShP.yO(req.jp("UseRowNumbers"), false);
            ICS<IlW> keys = new ICS<IlW>(modifiedKeys.Length);

            foreach (IlW key in modifiedKeys)
            {
                if (useRowNumbers)
                {
                    key.cY("RowNumber", key.jE("RowNumber"));
                }

                key.cY("Success", "true");
                keys.Add(key);
            }

            if (keys.u() > 0)
            {
                CSe[] keysInfo = null;
                // keysInfo stays null unless UseRowNumbers is set, in which case a single
                // RowNumber column describes the keys.
                if (useRowNumbers)
                {
                    keysInfo = new CSe[] {
                        new CSe("RowNumber", "RowNumber")
                    };
                }

                SoS.u(keysInfo, conn.wL(), keys);
            }
        }
        public void e(int[] value)
        {
            this.columnIndexes = value;
        }
        public void n(bool refresh)
        {
            this.refreshColumns = refresh;
        }
        #endregion
    }
}
