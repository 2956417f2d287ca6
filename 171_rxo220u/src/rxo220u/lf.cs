/*
 * Reads change data for one table from Oracle LogMiner. sP(position, current) settles a start SCN,
 * then takes one of two branches. One records the first change of the open online log as the end
 * position. The other, on the first such call since construction or DF, checks the database log
 * settings, adds the needed log files and starts a LogMiner session. sQ(statement, parameters)
 * rewrites an incoming select into a V$LOGMNR_CONTENTS query built by m, runs it and wraps the
 * reader in lu. DF ends the session and clears the shared positions so the next sP starts over.
 */
using System;
namespace rxo220u
{
    sealed class lf:le
    {
        /// <summary>
        /// Start position used when sP gets no position; while the start stays "0", sP does not
        /// start LogMiner.
        /// </summary>
        private static string DefaultPosition = "0";
        /// <summary>
        /// Change-number column of V$LOGMNR_CONTENTS; used in the generated SELECT, its filter and
        /// its join, and returned by sQ(string, string, string).
        /// </summary>
        private static string ScnColumn = "SCN";
        /// <summary>
        /// Passed as OPTIONS to each DBMS_LOGMNR.ADD_LOGFILE call in StartLogMiner.
        /// </summary>
        private static int AddFileOption = 3;
        /// <summary>
        /// Added to CommittedDataOnly, so START_LOGMNR receives OPTIONS 18 (16 + 2).
        /// </summary>
        private static int DictFromOnlineCatalog = 16;
        private static int CommittedDataOnly = 2;
        private dX connection;
        private string startPosition;
        private string endPosition;
        /// <summary>
        /// Set back to true only by DF, so at most one LogMiner session is started between resets
        /// however often sP runs.
        /// </summary>
        private bool needsStart = true;
        public lf(dX connection)
            : base()
        {
            this.connection = connection;
        }
        public void sP(object position, object current)
        {
            if (position != null)
            {
                // GetStartPosition may move the caller's position forward to the first change the
                // logs still hold.
                this.startPosition = this.GetStartPosition((string)position);
            }
            else
            {
                this.startPosition = lf.DefaultPosition;
            }
            // P with null catalog, schema and table compares the start against current. dX.aun,
            // which P also gives for a null current, leads to reading the end position; dX.aum
            // leads to starting LogMiner if still needed.
            if (this.P(null, null, null, current) == dX.aun)
            {
                this.endPosition = this.GetEndPosition();
            }
            else
            {
                this.endPosition = null;
                if (this.needsStart && !pO.QN(this.startPosition, lf.DefaultPosition))
                {
                    this.CheckLogMode();
                    string[] logFiles = this.GetLogFiles(this.startPosition);
                    // LogMiner starts one above the start: the value passed on is pO.QP of the
                    // start with 0L as second argument, plus 1, as text. E.g. a start of 5000
                    // becomes "5001".
                    string startScn = System.Convert.ToString(pO.QP(this.startPosition, 0L) + 1L);
                    this.StartLogMiner(logFiles, startScn);
                    this.needsStart = false;
                }
            }
        }
        /// <summary>
        /// These three overloads ignore catalog, schema and table and return state shared by every
        /// table: the start position, the end position and the fixed SCN column name.
        /// </summary>
        public string st(string catalog, string schema, string table)
        {
            string result = this.startPosition;
            return result;
        }
        public string sP(string catalog, string schema, string table)
        {
            string result = this.endPosition;
            return result;
        }
        public string sQ(string catalog, string schema, string table)
        {
            string result = lf.ScnColumn;
            return result;
        }
        /// <summary>
        /// A statement is rewritten and run only when its Hy().G().E() chain holds no null; the
        /// reader is then replaced by one over the mined log contents.
        /// </summary>
        public lO sQ(XZ statement, JGp parameters)
        {
            lO reader = null;
            string owner = null;
            string table = null;
            if (statement != null && statement.Hy() != null && statement.Hy().G() != null && statement.Hy().G().E() != null)
            {
                JMt select = statement.Hy().G().E();
                Jhp<JhX> columns = select.oX();
                JMk tableRef = select.og();
                // A select list of exactly one Jtn entry is replaced by one Jnd per column the
                // connection reports for the table, so m names each column explicitly.
                if (columns.w() == 1 && columns.w(0) is Jtn)
                {
                    JOl[] tableColumns = this.connection.X(tableRef.f(), tableRef.A(), tableRef.G());
                    columns.Clear();
                    foreach (JOl column in tableColumns)
                    {
                        columns.Add(new Jnd(column.T()));
                    }
                }
                JGM[] tables = this.connection.y(tableRef.f(), tableRef.A(), tableRef.G(), new string[]
				{
					"table"
				});
                // The table must resolve to exactly one entry of kind "table"; zero or several
                // entries throw Af. The single entry supplies the owner (m()) and name (C()) used
                // by every later query.
                if (tables != null && tables.Length == 1)
                {
                    owner = tables[0].m();
                    table = tables[0].C();
                }
                else
                {
                    throw new Af("[Oracle CDC]", pO.rG("The table {0} does not exist.", tableRef.G()));
                }
                JhI where = statement.Hy().G().E().oZ();
                JGp whereParameters = new JGp();
                if (where != null)
                {
                    // The where clause goes with the SCN column name through IV.G, then IV.C with
                    // the caller's parameters, and the result becomes the only parameter of the
                    // rewritten query; with no where clause the list stays empty.
                    JGB condition = IV.C(parameters, IV.G(where, lf.ScnColumn, false));
                    whereParameters.Add(condition);
                }
                // The table's DBA_LOG_GROUPS rows must include ALL COLUMN LOGGING before the mined
                // query runs, or Af is thrown.
                if (!this.HasAllColumnLogging(owner, table))
                {
                    throw new Af("[Oracle CDC]", pO.rG("The table {0} need to enable the ALL COLUMNS SUPPLEMENTAL LOG.", table));
                }
                // The key columns from connection.Z become the ROW_NUMBER partition in m, which
                // decides which change per row survives.
                string query = lf.m(owner, table, columns, this.connection.Z(null, owner, table));
                statement.II(new JGh(JMV.R(this.ReplaceParameters(query)), 1));
                reader = this.connection.sD(statement, whereParameters, 0);
            }
            // lu gets the table's columns, appends _cdatasync_end metadata and turns
            // _cdatasync_active into a flag in sg.
            lO result = new lu(reader, this.connection.X(null, owner, table));
            return result;
        }
        /// <summary>
        /// A null position gives dX.aun. Otherwise CompareScn(start, position) &lt;= 0 gives
        /// dX.aum, and a start ahead of the position gives dX.aun. E.g. start 5000 and position
        /// 5200 give -200, so dX.aum.
        /// </summary>
        public int P(string catalog, string schema, string table, object position)
        {
            int result;
            if (position == null)
            {
                result = dX.aun;
            }
            else
            {
                if (this.CompareScn(this.startPosition, (string)position) <= 0L)
                {
                    result = dX.aum;
                }
                else
                {
                    result = dX.aun;
                }
            }
            return result;
        }
        public void Q(string catalog, string schema, string table, object position)
        {
        }
        public bool Dk()
        {
            bool result = true;
            return result;
        }
        public bool DM()
        {
            bool result = false;
            return result;
        }
        public bool DJ()
        {
            bool result = true;
            return result;
        }
        public void DF()
        {
            // Failures to end LogMiner are passed to connection.E with dX.B instead of being
            // thrown, so the reset below always runs and the next sP starts a fresh session.
            try
            {
                this.EndLogMiner();
            }
            catch (System.Exception ex)
            {
                this.connection.E(pO.Fh(ex), dX.B);
            }
            this.needsStart = true;
            this.startPosition = null;
            this.endPosition = null;
        }
        /// <summary>
        /// Builds the mined-changes SQL. E.g. owner HR, table EMP, columns ID and NAME, key ID: the
        /// query selects SCN, ID, NAME, _cdatasync_active and _cdatasync_start from a per-change
        /// subquery. There ID reads DBMS_LOGMNR.MINE_VALUE(UNDO_VALUE, 'HR.EMP.ID') for a delete
        /// and REDO_VALUE otherwise. That subquery is right-joined to a subquery holding the latest
        /// SCN and SEQUENCE# per ID.
        /// </summary>
        public static string m(string owner, string table, Jhp<JhX> columns, JGA[] keys)
        {
            // Appended to both subqueries, so the finished SQL holds two ? markers for the SCN.
            // SEG_OWNER and SEG_NAME use the names as given, while the MINE_VALUE paths below are
            // uppercased.
            string fromClause = " FROM V$LOGMNR_CONTENTS WHERE SEG_OWNER = '{0}' AND SEG_NAME = '{1}' AND OPERATION IN ('DELETE','INSERT','UPDATE') AND " + lf.ScnColumn + " > ?";
            ckS builder = new ckS();
            builder.Mg("SELECT ").Mg(lf.ScnColumn).Mg(", ");
            for (int index = 0; index < columns.w(); index++)
            {
                builder.Mg(columns.w(index).G());
                if (index != columns.w() - 1)
                {
                    builder.Mg(", ");
                }
            }
            builder.Mg(" ,").Mg("_cdatasync_active").Mg(", ");
            builder.Mg("_cdatasync_start");
            builder.Mg(" FROM (");
            builder.Mg("SELECT ").Mg(lf.ScnColumn);
            // Deletes get _cdatasync_active 1 and inserts and updates get 0. TIMESTAMP becomes
            // _cdatasync_start, and SEQUENCE# is carried for the join.
            builder.Mg(", CASE WHEN OPERATION = 'DELETE' THEN 1 ELSE 0 END AS ");
            builder.Mg("_cdatasync_active").Mg(", ");
            builder.Mg("SEQUENCE#, ");
            builder.Mg("TIMESTAMP AS _cdatasync_start").Mg(", ");
            for (int index = 0; index < columns.w(); index++)
            {
                // Deletes read the column from UNDO_VALUE, the values before the change; inserts
                // and updates read it from REDO_VALUE, the values after it.
                builder.Mg("CASE WHEN OPERATION = 'DELETE' THEN DBMS_LOGMNR.MINE_VALUE(UNDO_VALUE, ");
                builder.Mg("'").Mg(lf.QuoteLiteral(owner.ToUpper())).Mg(".").Mg(lf.QuoteLiteral(table.ToUpper())).Mg(".").Mg(lf.QuoteLiteral(columns.w(index).G().ToUpper())).Mg("') ");
                builder.Mg("ELSE DBMS_LOGMNR.MINE_VALUE(REDO_VALUE, ");
                builder.Mg("'").Mg(lf.QuoteLiteral(owner.ToUpper())).Mg(".").Mg(lf.QuoteLiteral(table.ToUpper())).Mg(".").Mg(lf.QuoteLiteral(columns.w(index).G().ToUpper())).Mg("') ");
                builder.Mg("END AS ").Mg(columns.w(index).G());
                if (index != columns.w() - 1)
                {
                    builder.Mg(", ");
                }
            }
            builder.Mg(pO.rr(fromClause, new string[]
			{
				lf.QuoteLiteral(owner),
				lf.QuoteLiteral(table)
			}));
            builder.Mg(") subQuery1 RIGHT JOIN (");
            builder.Mg("SELECT ").Mg(lf.ScnColumn).Mg(" AS LAST_SCN, SEQUENCE# AS LAST_SEQUENCE FROM (");
            builder.Mg("SELECT ").Mg(lf.ScnColumn).Mg(", SEQUENCE#, ");
            // Rows are numbered within each key combination by SCN descending, then SEQUENCE#
            // descending, so _INDEX = 1 marks the newest change. E.g. ID 7 updated at SCN 5100,
            // then deleted at 5300: only the 5300 row survives, with _cdatasync_active 1.
            builder.Mg("ROW_NUMBER() OVER(PARTITION BY ");
            for (int index = 0; index < keys.Length; index++)
            {
                builder.Mg(keys[index].R());
                if (index != keys.Length - 1)
                {
                    builder.Mg(",");
                }
            }
            builder.Mg(" ORDER BY ").Mg(lf.ScnColumn).Mg(" desc, SEQUENCE# desc) AS _INDEX FROM (");
            builder.Mg("SELECT ").Mg(lf.ScnColumn).Mg(", SEQUENCE#, ");
            for (int index = 0; index < keys.Length; index++)
            {
                builder.Mg("CASE WHEN OPERATION = 'DELETE' THEN DBMS_LOGMNR.MINE_VALUE(UNDO_VALUE, ");
                builder.Mg("'").Mg(lf.QuoteLiteral(owner.ToUpper())).Mg(".").Mg(lf.QuoteLiteral(table.ToUpper())).Mg(".").Mg(lf.QuoteLiteral(keys[index].R().ToUpper())).Mg("') ");
                builder.Mg("ELSE DBMS_LOGMNR.MINE_VALUE(REDO_VALUE, ");
                builder.Mg("'").Mg(lf.QuoteLiteral(owner.ToUpper())).Mg(".").Mg(lf.QuoteLiteral(table.ToUpper())).Mg(".").Mg(lf.QuoteLiteral(keys[index].R().ToUpper())).Mg("') ");
                builder.Mg("END AS ").Mg(keys[index].R());
                if (index != keys.Length - 1)
                {
                    builder.Mg(", ");
                }
            }
            builder.Mg(pO.rr(fromClause, new string[]
			{
				lf.QuoteLiteral(owner),
				lf.QuoteLiteral(table)
			}));
            builder.Mg(")) WHERE _INDEX = 1");
            // Joining on both SCN and SEQUENCE# keeps, per key, only the change row matching that
            // newest pair.
            builder.Mg(") subQuery2 ON subQuery1.").Mg(lf.ScnColumn).Mg("  = subQuery2.LAST_SCN");
            builder.Mg(" AND subQuery1.SEQUENCE# = subQuery2.LAST_SEQUENCE");
            string result = builder.ToString();
            return result;
        }
        /// <summary>
        /// Doubles single quotes so a name stays inside its SQL literal, e.g. O'HARA becomes
        /// O''HARA; null stays null.
        /// </summary>
        private static string QuoteLiteral(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }
        /// <summary>
        /// Requires LOG_MODE ARCHIVELOG and SUPPLEMENTAL_LOG_DATA_MIN YES. If no row comes back,
        /// nothing is checked. Every failure, including the two Af thrown here, is rethrown as a
        /// new Af with the generic message, so the specific cause sits in the inner exception.
        /// Errors while closing are ignored.
        /// </summary>
        private void CheckLogMode()
        {
            XZ statement = null;
            lO reader = null;
            try
            {
                string query = "SELECT LOG_MODE, SUPPLEMENTAL_LOG_DATA_MIN FROM V$DATABASE";
                statement = this.connection.sZ(new JGh(JMV.R(query), 1));
                reader = this.connection.sD(statement, null, 0);
                if (reader.DB())
                {
                    if (!pO.QN((string)reader.DN(0), "ARCHIVELOG"))
                    {
                        throw new Af("[Oracle CDC]", "It is necessary to enable the ARCHIVELOG");
                    }
                    if (!pO.QN((string)reader.DN(1), "YES"))
                    {
                        throw new Af("[Oracle CDC]", "It is necessary to enable the SUPPLEMENTAL LOG");
                    }
                }
            }
            catch (System.Exception ex)
            {
                throw new Af("[Oracle CDC]", "Failed to check the database log mode", ex);
            }
            finally
            {
                if (reader != null)
                {
                    try
                    {
                        reader.Dt();
                    }
                    catch (System.Exception)
                    {
                    }
                }
                if (statement != null)
                {
                    try
                    {
                        statement.HN();
                    }
                    catch (System.Exception)
                    {
                    }
                }
            }
        }
        /// <summary>
        /// Returns true at the first ALL COLUMN LOGGING row and false when none appears; the early
        /// return still runs the finally block. Unlike CheckLogMode, a failure while closing here
        /// propagates.
        /// </summary>
        private bool HasAllColumnLogging(string owner, string table)
        {
            XZ statement = null;
            lO reader = null;
            try
            {
                string query = "SELECT LOG_GROUP_TYPE FROM DBA_LOG_GROUPS WHERE OWNER = ? AND TABLE_NAME = ?";
                JGp parameters = new JGp();
                parameters.Add(new JGB("@1", owner));
                parameters.Add(new JGB("@2", table));
                statement = this.connection.sZ(new JGh(JMV.R(query), 1));
                reader = this.connection.sD(statement, parameters, 0);
                while (reader.DB())
                {
                    if (pO.QN((string)reader.DN(0), "ALL COLUMN LOGGING"))
                    {
                        return true;
                    }
                }
            }
            catch (System.Exception ex)
            {
                throw new Af("[Oracle CDC]", "Failed to check the table-level SUPPLEMENTAL logging", ex);
            }
            finally
            {
                if (reader != null)
                {
                    reader.Dt();
                }
                if (statement != null)
                {
                    statement.HN();
                }
            }
            return false;
        }
        /// <summary>
        /// Puts every ADD_LOGFILE call and the START_LOGMNR call into one anonymous PL/SQL block,
        /// so all files are added before the session starts, in a single execution.
        /// </summary>
        private void StartLogMiner(string[] logFiles, string startScn)
        {
            XZ statement = null;
            ckS builder = new ckS();
            builder.Mg("BEGIN ");
            for (int index = 0; index < logFiles.Length; index++)
            {
                builder.Mg("DBMS_LOGMNR.ADD_LOGFILE(LOGFILENAME => '").Mg(lf.QuoteLiteral(logFiles[index]));
                builder.Mg("' , OPTIONS => ").Mg(lf.AddFileOption).Mg(" );");
            }
            builder.Mg("DBMS_LOGMNR.START_LOGMNR(OPTIONS => ");
            builder.Mg(lf.DictFromOnlineCatalog + lf.CommittedDataOnly);
            builder.Mg("").Mg(startScn).Mg(");");
            builder.Mg("END;");
            try
            {
                statement = this.connection.sZ(new JGh(JMV.R(builder.ToString()), 1));
                this.connection.sD(statement, null, 0);
            }
            catch (System.Exception ex)
            {
                throw new Af("[Oracle CDC]", "Failed to start the LogMiner", ex);
            }
            finally
            {
                if (statement != null)
                {
                    try
                    {
                        statement.HN();
                    }
                    catch (System.Exception)
                    {
                    }
                }
            }
        }
        /// <summary>
        /// Any failure is rethrown as Af; DF, the only caller, catches it.
        /// </summary>
        private void EndLogMiner()
        {
            string query = "BEGIN DBMS_LOGMNR.END_LOGMNR(); END;";
            XZ statement = null;
            try
            {
                statement = this.connection.sZ(new JGh(JMV.R(query), 1));
                this.connection.sD(statement, new JGp(), 0);
            }
            catch (System.Exception ex)
            {
                throw new Af("[Oracle CDC]", "Failed to end the LogMiner", ex);
            }
            finally
            {
                if (statement != null)
                {
                    try
                    {
                        statement.HN();
                    }
                    catch (System.Exception)
                    {
                    }
                }
            }
        }
        /// <summary>
        /// Returns the archived logs with status A whose NEXT_CHANGE# is past the position, in
        /// SEQUENCE# order, followed by the MEMBER of the first unarchived online log row read.
        /// </summary>
        private string[] GetLogFiles(string position)
        {
            JQl<string> files = new JQl<string>();
            XZ statement = null;
            lO reader = null;
            try
            {
                JGp parameters = new JGp();
                parameters.Add(new JGB("@1", position));
                string archivedQuery = "SELECT NAME FROM V$ARCHIVED_LOG WHERE STATUS = 'A' and NEXT_CHANGE# > ? order by SEQUENCE#";
                statement = this.connection.sZ(new JGh(JMV.R(archivedQuery), 1));
                reader = this.connection.sD(statement, parameters, 0);
                while (reader.DB())
                {
                    files.Add((string)reader.DN(0));
                }
                string onlineQuery = "SELECT b.MEMBER,a.FIRST_CHANGE# from V$LOG a left join V$LOGFILE b on a.GROUP# = b.GROUP# where a.ARCHIVED = 'NO'";
                statement = this.connection.sZ(new JGh(JMV.R(onlineQuery), 1));
                reader = this.connection.sD(statement, null, 0);
                if (reader.DB())
                {
                    files.Add((string)reader.DN(0));
                }
            }
            catch (System.Exception ex)
            {
                throw new Af("[Oracle CDC]", "Failed to get the redo log files", ex);
            }
            finally
            {
                if (reader != null)
                {
                    reader.Dt();
                }
                if (statement != null)
                {
                    statement.HN();
                }
            }
            return pO.Fp(files);
        }
        /// <summary>
        /// Only the sign is used: negative when the first is behind. Both sides go through pO.QP
        /// with long.MaxValue as second argument.
        /// </summary>
        private long CompareScn(string first, string second)
        {
            return pO.QP(first, long.MaxValue) - pO.QP(second, long.MaxValue);
        }
        /// <summary>
        /// The end position is FIRST_CHANGE# of the first unarchived online log row, as text
        /// through pO.WV; null when no such row exists.
        /// </summary>
        private string GetEndPosition()
        {
            XZ statement = null;
            lO reader = null;
            try
            {
                string query = "SELECT a.FIRST_CHANGE# from V$LOG a left join V$LOGFILE b on a.GROUP# = b.GROUP# where a.ARCHIVED = 'NO'";
                statement = this.connection.sZ(new JGh(JMV.R(query), 1));
                reader = this.connection.sD(statement, null, 0);
                if (reader.DB())
                {
                    string result = pO.WV(reader.DN(0));
                    return result;
                }
            }
            catch (System.Exception ex)
            {
                throw new Af("[Oracle CDC]", "Failed to get the end SCN", ex);
            }
            finally
            {
                if (reader != null)
                {
                    reader.Dt();
                }
                if (statement != null)
                {
                    statement.HN();
                }
            }
            return null;
        }
        private string GetStartPosition(string position)
        {
            string result = null;
            XZ statement = null;
            lO reader = null;
            try
            { 
                JGp parameters = new JGp();
                parameters.Add(new JGB("@1", position));
                 // Finds the earliest FIRST_CHANGE# among archived logs still reaching past the
                 // position, and keeps the later of the two. E.g. position 5000 against 4800 keeps
                 // "5000", while 5200 would replace it.
                 string   archivedQuery = "SELECT MIN(FIRST_CHANGE#) FROM V$ARCHIVED_LOG WHERE STATUS = 'A' and NEXT_CHANGE# > ? order by SEQUENCE#";
                 statement = this.connection.sZ(new JGh(JMV.R(archivedQuery), 1));
                reader = this.connection.sD(statement, parameters, 0);
                if (reader.DB())
                {
                    string firstChange = (string)reader.sg(0, 16);
                    if (this.CompareScn(position, firstChange) >= 0L)
                    {
                        result = position;
                    }
                    else
                    {
                        result = firstChange;
                    }
                }
                // When pO.YF holds for the result, the same comparison is made against the first
                // unarchived online log instead.
                if (pO.YF(result))
                {
                    string onlineQuery = "SELECT a.FIRST_CHANGE# from V$LOG a left join V$LOGFILE b on a.GROUP# = b.GROUP# where a.ARCHIVED = 'NO'";
                    statement = this.connection.sZ(new JGh(JMV.R(onlineQuery), 1));
                    reader = this.connection.sD(statement, null, 0);
                    if (reader.DB())
                    {
                        string onlineChange = (string)reader.sg(0, 16);
                        if (this.CompareScn(position, onlineChange) >= 0L)
                        {
                            result = position;
                        }
                        else
                        {
                            result = onlineChange;
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                throw new Af("[Oracle CDC]", "Failed to get the Start Position", ex);
            }
            finally
            {
                if (reader != null)
                {
                    reader.Dt();
                }
                if (statement != null)
                {
                    statement.HN();
                }
            }
            string startScn = result;
            return startScn;
        }
        private string ReplaceParameters(string query)
        {
            JXI format = JXI.h;
            format.f("@replparam{0}");
            JhJ writer = JhJ.h();
            writer.mm(format);
            string result = writer.mT(JMV.R(query).O());
            return result;
        }
    }
}
