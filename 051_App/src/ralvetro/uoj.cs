/*
 * Adapts the Ueg base to the provider named "System.Data.CData.Teradata", the string that O
 * matches against a DSN and that lQ returns. yf builds a temp table from the column list lj
 * reports for a source table, and can drop that table first. lk reads the same column list and
 * hands it to MergeTables, which builds one MERGE statement and runs it on a connection it closes
 * itself. jk lists the column type descriptors. jg returns a SchemaModifier, whose lc issues an
 * ALTER that widens a column using two of the type codes jk assigns.
 */
using System;

namespace ralvetro
{
	internal class Uoj : Ueg
	{
        public Uoj(Upa o) : base(o) { }


        protected internal override Uez jB()
        {
            Uez uez = new Uez(this, false, true);
            return uez;
        }

        /// <summary>
        /// The returned name is rebuilt from the temp table's U(), Y() and n(), each passed through
        /// NN, so callers should use the result rather than fbkTempTable. A failed drop is only
        /// logged, so creation is still tried when there was nothing to drop.
        /// </summary>
        public override fBk yf(fBk fbkSourceTable, fBk fbkTempTable, bool bDropTempIfExist, wmo woqInputObj)
        {
            fBk fbkTempTableNoCatalog = new fBk(NN(fbkTempTable.U()), NN(fbkTempTable.Y()), NN(fbkTempTable.n()));
            if (bDropTempIfExist)
            {
                string sTempTable = fbkTempTableNoCatalog.p();
                // The drop text uses p() of the rebuilt name, so it targets the same name that is
                // created below.
                string sSql = UnV.CL("DROP TABLE {0} ALL", sTempTable);
                fBf fBfGeneral = new fBf(sSql, null, fTh.Default);
                try
                {
                    this.a(new fzV(fBfGeneral, 1), null, 0);
                }
                catch (Exception e)
                {
                    this.n(Una.m, "Unable to drop the temp table[{0}], error: {1}", new string[]
                    {
                        sTempTable,
                        UnV.wA(e)
                    });
                }
            }
            try
            {
                // A missing name on either side throws here, and the catch below rewraps it like
                // any other failure.
                if (fbkSourceTable == null || UnV.QF(fbkSourceTable.n()) || fbkTempTableNoCatalog == null || UnV.QF(fbkTempTableNoCatalog.n()))
                {
                    throw new Exception("Lack of the original table name or temp table name.");
                }
                fYU[] aColInfo = this.lj(fbkSourceTable.U(), fbkSourceTable.Y(), fbkSourceTable.n());
                // A null or empty column list also throws, so UeQ.M is never called with no
                // columns.
                if (aColInfo == null || aColInfo.Length < 1)
                {
                    throw new Exception("Lack of the column information.");
                }
                // The words "GLOBAL TEMPORARY" and "PRESERVE" go to UeQ.M along with the rebuilt
                // name and the source table's columns.
                UeQ.M(this, fbkTempTableNoCatalog, aColInfo, "GLOBAL TEMPORARY", "PRESERVE", woqInputObj);
            }
            catch (Exception e)
            {
                // Every failure in the try block, including the two checks above, leaves as one
                // Ukw.i exception that carries the temp name and the wA text of the cause.
                throw Ukw.i(this.jV(), "Failed to create the temp table '{0}'. Error message: [{1}].", new object[]
                {
                    (fbkTempTableNoCatalog == null) ? "" : fbkTempTableNoCatalog.p(),
                    UnV.wA(e)
                });
            }
            fBk result = fbkTempTableNoCatalog;
            return result;
        }


        /// <summary>
        /// Both names are required, and a missing one throws before any lookup, with "UNKNOWN" in
        /// place of both table names.
        /// </summary>
        public override void lk(fBk fbkSourceTable, fBk fbkTempTable, wmo woqInputObj)
        {
            if (fbkSourceTable == null || UnV.QF(fbkSourceTable.n()) || fbkTempTable == null || UnV.QF(fbkTempTable.n()))
            {
                throw Ukw.i(this.jV(), "Failed to merge temp table '{0}' to table '{1}'. Error message: [{2}].", new object[]
                {
                    "UNKNOWN",
                    "UNKNOWN",
                    "Both the source table name and the temp table name are required."
                });
            }
            fYU[] aColInfo = null;
            Exception exceptionLogOnly = null;
            // The temp name is rebuilt the same way yf rebuilds it, so both methods address the
            // same table.
            fBk fbkTableSchemaNoCatalog = new fBk(NN(fbkTempTable.U()), NN(fbkTempTable.Y()), NN(fbkTempTable.n()));
            try
            {
                // An exception from the lookup is kept rather than thrown, so the finally block
                // can report it in the common message format.
                aColInfo = this.lj(fbkSourceTable.U(), fbkSourceTable.Y(), fbkSourceTable.n());
            }
            catch (Exception exceptionLogger)
            {
                exceptionLogOnly = exceptionLogger;
            }
            finally
            {
                // This throws after an empty result and also after a caught exception; the message
                // uses the exception's text when there is one, else the fixed text.
                if (aColInfo == null || aColInfo.Length == 0)
                {
                    string moreInfo = "Failed to retrieve the source table schema";
                    throw Ukw.i(this.jV(), "Failed to merge temp table '{0}' to table '{1}'. Error message: [{2}].", new object[]
                    {
                        fbkSourceTable.p(),
                        NP(fbkTableSchemaNoCatalog),
                        (exceptionLogOnly == null) ? moreInfo : UnV.wA(exceptionLogOnly)
                    });
                }
            }
            try
            {
                // Any failure while building or running the MERGE is rewrapped with both table
                // names.
                this.MergeTables(this, fbkSourceTable, aColInfo, fbkTableSchemaNoCatalog, woqInputObj);
            }
            catch (Exception e)
            {
                throw Ukw.i(this.jV(), "Failed to merge temp table '{0}' to table '{1}'. Error message: [{2}].", new object[]
                {
                    fbkSourceTable.p(),
                    NP(fbkTableSchemaNoCatalog),
                    UnV.wA(e)
                });
            }
        }


        /// <summary>
        /// When J() returns a connection, the work is delegated to it. Otherwise the input is
        /// wrapped in fBf and passed to T.No if T is set, and the text from e() goes through a
        /// parser made from a new wDh, whose Gb result is returned.
        /// </summary>
        public override string Nl(fkk fkkInput)
        {
            Una conn = this.J();
            fBf fbk;
            if (conn != null)
            {
                return conn.Nl(fkkInput);
            }
            fbk = new fBf(fkkInput);
            if (this.T != null)
            {
                this.T.No(fbk);
            }
            Uka snoOpts = new wDh();
            fkB parser = fkB.G(snoOpts);

            return parser.Gb(fbk.e());
        }

        /// <summary>
        /// True only for a non-empty DSN that UnV.pJ accepts against the provider name.
        /// </summary>
        public static bool O(string stdDsn)
        {
            return !UnV.QF(stdDsn) && UnV.pJ(stdDsn, "System.Data.CData.Teradata");
        }
        protected internal override UnY lQ(string str, string str2, wez<string, string> woqSchemaItems)
        {
            // All three arguments are ignored, so the result depends only on the provider name.
            UnY result = UnY.X("System.Data.CData.Teradata");
            return result;
        }

        protected internal override UnT jg()
        {
            UnT result = new Uoj.SchemaModifier(this, dny.AB());
            return result;
        }

        /// <summary>
        /// Returns twelve descriptors in a fixed order. Two entries are both named VARCHAR but
        /// differ in q (16 and 9) and L (2000 and 16), and only the first has the "uuid" alias.
        /// DECIMAL is the only entry whose w has {0},{1} placeholders and whose Q is "precision,
        /// scale". It is also the only one with U false and with dsk and dsl set, to "38" and "0".
        /// The q values 16 and 7 are the codes that SchemaModifier.lc tests.
        /// </summary>
        protected internal override wzz jk()
        {
            wzz dttList = new wzz();
            UkU df = new UkU();
            df.E = "VARCHAR";
            df.q = 16;
            df.L = 2000;
            df.w = "VARCHAR";
            df.Q = "length";
            df.d = "VARCHAR";
            df.X = false;
            df.U = true;
            df.dsk = null;
            df.dsl = null;
            df.dsm = new string[]
            {
                "uuid"
            };
            dttList.Add(df);

            UkU db= new UkU();
            db.E = "BYTEINT";
            db.q = 3;
            db.L = 1;
            db.w = "BYTEINT";
            db.Q = null;
            db.d = "BYTEINT";
            db.X = true;
            db.U = true;
            db.dsk = null;
            db.dsl = null;
            dttList.Add(db);

            UkU dh = new UkU();
            dh.E = "VARBYTE";
            dh.q = 1;
            dh.L = 64000;
            dh.w = "VARBYTE";
            dh.Q = "length";
            dh.d = "VARBYTE";
            dh.X = false;
            dh.U = true;
            dh.dsk = null;
            dh.dsl = null;
            dttList.Add(dh);

            UkU da = new UkU();
            da.E = "BIGINT";
            da.q = 12;
            da.L = 19;
            da.w = "BIGINT";
            da.Q = null;
            da.d = "BIGINT";
            da.X = true;
            da.U = true;
            da.dsk = null;
            da.dsl = null;
            dttList.Add(da);

            UkU dj = new UkU();
            dj.E = "INTEGER";
            dj.q = 11;
            dj.L = 0;
            dj.w = "INTEGER";
            dj.Q = null;
            dj.d = "INTEGER";
            dj.X = true;
            dj.U = true;
            dj.dsk = null;
            dj.dsl = null;
            dttList.Add(dj);

            UkU du = new UkU();
            du.E = "SMALLINT";
            du.q = 10;
            du.L = 5;
            du.w = "SMALLINT";
            du.Q = null;
            du.d = "SMALLINT";
            du.X = true;
            du.U = true;
            du.dsk = null;
            du.dsl = null;
            dttList.Add(du);

            UkU dm = new UkU();
            dm.E = "FLOAT";
            dm.q = 15;
            dm.L = 24;
            dm.w = "FLOAT";
            dm.Q = null;
            dm.d = "FLOAT";
            dm.X = true;
            dm.U = true;
            dm.dsk = null;
            dm.dsl = null;
            dm.dsm = new string[]
            {
                "float",
                "double",
                "real"
            };
            dttList.Add(dm);

            UkU dp = new UkU();
            dp.E = "DECIMAL";
            dp.q = 7;
            dp.L = 38;
            dp.w = "DECIMAL({0},{1})";
            dp.Q = "precision, scale";
            dp.d = "DECIMAL";
            dp.X = true;
            dp.U = false;
            dp.dsk = "38";
            dp.dsl = "0";
            dttList.Add(dp);

            UkU dt = new UkU();
            dt.E = "DATE";
            dt.q = 5;
            dt.L = 3;
            dt.w = "DATE";
            dt.Q = null;
            dt.d = "DATE";
            dt.X = true;
            dt.U = true;
            dt.dsk = null;
            dt.dsl = null;
            dttList.Add(dt);

            UkU dv = new UkU();
            dv.E = "TIME";
            dv.q = 17;
            dv.L = 5;
            dv.w = "TIME";
            dv.Q = null;
            dv.d = "TIME";
            dv.X = true;
            dv.U = true;
            dv.dsk = null;
            dv.dsl = null;
            dttList.Add(dv);

            UkU dy = new UkU();
            dy.E = "TIMESTAMP";
            dy.q = 6;
            dy.L = 8;
            dy.w = "TIMESTAMP";
            dy.Q = null;
            dy.d = "TIMESTAMP";
            dy.X = true;
            dy.U = true;
            dy.dsk = null;
            dy.dsl = null;
            dttList.Add(dy);

            UkU ei = new UkU();
            ei.E = "VARCHAR";
            ei.q = 9;
            ei.L = 16;
            ei.w = "VARCHAR";
            ei.Q = "length";
            ei.d = "VARCHAR";
            ei.X = false;
            ei.U = true;
            ei.dsk = null;
            ei.dsl = null;
            dttList.Add(ei);

            return dttList;
        }

        #region "Private Functions"
        /// <summary>
        /// Aliases fbkSourceTable as S and the fbkTempTable name as D, so the statement merges rows
        /// from fbkSourceTable into the table named by fbkTempTable. Five builders collect the key
        /// match, the full non-key match, the SET list and the two INSERT lists. A separator is
        /// added only once its builder is non-empty.
        /// </summary>
        private void MergeTables(Una une, fBk fbkSourceTable, fYU[] odcSchema, fBk fbkTempTable, wmo woqInputObj)
        {
            string odbsSource = une.NP(fbkSourceTable);
            string S = "S";
            string odbsTarget = une.NP(fbkTempTable);
            string T = "D";

            mXR keyConditions = new mXR();
            mXR allConditions = new mXR();
            mXR updateSets = new mXR();
            mXR insertColumns = new mXR();
            mXR insertValues = new mXR();

            // Example: columns Id (key per UeQ.p) and Name give the key match "D.Id=S.Id", the
            // full match "D.Name=S.Name", the set "Name=S.Name", insert columns "Id, Name" and
            // values "S.Id, S.Name". Key columns never enter the SET list.
            foreach (fYU column in odcSchema)
            {
                string text = une.NG(column.p());
                string expressionList = text;

                if (UeQ.p(column, woqInputObj))
                {
                    if (keyConditions.G() > 0)
                    {
                        keyConditions.fV(" AND ");
                    }
                    keyConditions.fV(T).fV(".").fV(expressionList);
                    keyConditions.fV("=");
                    keyConditions.fV(S).fV(".").fV(text);

                }
                else
                {
                    //D.Col1=S.Col1 AND D.Col2=S.Col2 AND D.Col3=S.Col3
                    if (allConditions.G()>0)
                    {
                        allConditions.fV(" AND ");
                    }
                    allConditions.fV(T).fV(".").fV(expressionList);
                    allConditions.fV("=");
                    allConditions.fV(S).fV(".").fV(text);

                    if (updateSets.G() > 0)
                    {
                        updateSets.fV(", ");
                    }

                    updateSets.fV(expressionList);
                    updateSets.fV("=");
                    updateSets.fV(S).fV(".").fV(text);

                }
                if (insertColumns.G() > 0)
                {
                    insertColumns.fV(", ");
                }
                insertColumns.fV(expressionList);

                if (insertValues.G() > 0)
                {
                    insertValues.fV(", ");
                }
                insertValues.fV(S).fV(".").fV(text);
            }

            // When une.dnx.e is set and woqInputObj.X exists, the key match is rebuilt only from
            // entries of X where UV(i) holds, replacing what the loop built. If no entry qualifies
            // it stays empty, and the ON clause uses the full match.
            if (une.dnx.e && woqInputObj.X != null)
            {
                keyConditions = new mXR();

                Ujk keyColumns = woqInputObj.X;
                int columnCount = keyColumns.X();
                for (int i = 0; i < columnCount; i++)
                {
                    string text2 = une.NG(keyColumns.p(i));
                    string expressionList2 = text2;

                    if (keyColumns.UV(i))
                    {
                        if (keyConditions.G() > 0)
                        {
                            keyConditions.fV(" AND ");
                        }
                        keyConditions.fV(T).fV(".").fV(expressionList2);
                        keyConditions.fV("=");
                        keyConditions.fV(S).fV(".").fV(text2);
                    }
                }
            }
            // MERGE INTO target AS D USING source AS S ON (...)
            // WHEN MATCHED THEN UPDATE SET ... 
            // WHEN NOT MATCHED THEN INSERT ...
            mXR mergeSql = new mXR();
            // With no key conditions the match uses every non-key column. If every column is a
            // key, the WHEN MATCHED clause is left out.
            mergeSql.fV("MERGE INTO ").fV(odbsTarget).fV(" AS ").fV(T).fV(" USING ").fV(" ")
                .fV(odbsSource).fV(" AS ").fV(S).fV(" ON (").fV((keyConditions.G() > 0) ? keyConditions : allConditions).fV(")")
                .fV(updateSets.G() > 0 ? " WHEN MATCHED THEN UPDATE SET " + updateSets : "")
                .fV(" WHEN NOT MATCHED THEN").fV(" INSERT (").fV(insertColumns).fV(")").fV(" VALUES (").fV(insertValues).fV(");");

            // Errors from jd or lB propagate to lk. The executor and then the connection are
            // closed in finally, and errors from closing are ignored, so they cannot replace the
            // first error.
            fzV mergeStatement = new fzV(fBf.U(mergeSql.ToString()), 1);
            Uko connection = null;
            UoD executor = null;
            try
            {
                connection = une.jd(mergeStatement);
                executor = une.lB(connection, new fYz(), 0);
            }
            finally
            {
                if (executor != null)
                {
                    try
                    {
                        executor.Al();
                    }
                    catch (Exception)
                    {
                    }
                }
                if (connection != null)
                {
                    try
                    {
                        connection.sH();
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }
        #endregion


        /// <summary>
        /// Changes a column's size, or the values read by S() and C(), through a generated ALTER
        /// statement; the base receives the constant 1.
        /// </summary>
        private sealed class SchemaModifier : UeX
        {
            public SchemaModifier(Una o, UYk x) : base(o, x, 1) { }

            /// <summary>
            /// Starts from a definition built by wmp.U from fColInfo and renamed to fColumn.p().
            /// For code 16 the new size is n() times lMultiplier, so 100 with a multiplier of 3
            /// gives "300". For code 7, S() and C() are each copied from fColumn only when larger
            /// than in fColInfo, so these values only grow. Any other code keeps the definition as
            /// wmp.U built it.
            /// </summary>
            protected internal override void lc(fBk fbkInputTable, fYU fColumn, fYU fColInfo, int lMultiplier)
            {
                // A null argument throws before any SQL is built.
                if (fbkInputTable == null || fColumn == null || fColInfo == null)
                {
                    throw new Exception("Lack of the table name or the column information for changing column data type or column size or scale.");
                }

                fkY<fSm> odcAlters = new fkY<fSm>();
                fSm odcAlter = wmp.U(fColInfo);
                odcAlter.i = fColumn.p();

                if (fColInfo.q() == 16)
                {
                    odcAlter.N = (fColInfo.n() * lMultiplier).ToString();
                }
                else if (fColInfo.q() == 7)
                {
                    if (fColumn.S() > fColInfo.S())
                    {
                        odcAlter.N = fColumn.S().ToString();
                    }
                    if (fColumn.C() > fColInfo.C())
                    {
                        odcAlter.q = fColumn.C().ToString();
                    }
                }

                odcAlters.Add(odcAlter);

                fpn odcAbstractColumnDefSources = new fpn(odcAlters, false, false);

                fkS odcModifyTable = new fkS(false, odcAbstractColumnDefSources);
                odcModifyTable.QH(fbkInputTable);

                // The single-entry column list becomes ALTER text through fkB.i(), K and R.
                fkB odcParser = fkB.i();
                odcParser.K(odcModifyTable);
                fzV alterStmt = new fzV(fBf.U(odcParser.R()), 1);
                // The statement text is passed to h with dps and 4 before it runs.
                h(dps, 4, alterStmt.X(), null);
                Uko connxFowAlter = null;
                UoD odcExecutor = null;
                try
                {
                    // Closing follows the same order as MergeTables: the executor first, then the
                    // connection, with errors from closing ignored.
                    connxFowAlter = dpr.jd(alterStmt);
                    odcExecutor = dpr.lB(connxFowAlter, new fYz(), 0);
                }
                finally
                {
                    if (odcExecutor != null)
                    {
                        try
                        {
                            odcExecutor.Al();
                        }
                        catch (Exception)
                        {
                        }
                    }
                    if (connxFowAlter != null)
                    {
                        try
                        {
                            connxFowAlter.sH();
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
            }
        }
    }
}
