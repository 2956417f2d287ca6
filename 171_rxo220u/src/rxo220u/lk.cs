/*
 * Runs version queries backed by a per-table cache, keyed by the quoted full name. The cache notes
 * whether DBA_FLASHBACK_ARCHIVE_TABLES lists the table as enabled and the lowest and highest
 * versions_startscn. sQ(command, ...) consults the cache and rewrites the single-table select into
 * a VERSIONS BETWEEN SCN query with a delete flag right after the version. It runs that query and
 * hands the result, with the table's original columns, to lG. P compares a caller's version with
 * the cached range, and each run as well as Q drops the table's entry so it is reloaded on the
 * next lookup.
 */
using System;
using rxo220u;

namespace rxo220u
{
    internal sealed class lk : le
    {
        private dX mConnection;
        /// <summary>
        /// Entries are added only on a lookup miss, so a table has at most one entry at a time.
        /// </summary>
        private JQl<lk.OpenInfo> mOpenInfos = new JQl<lk.OpenInfo>();
        public lk(dX a)
        {
            mConnection = a;
        }

        public void sP(object obj, object eventArgs)
        {
        }

        /// <summary>
        /// The first lookup for a table runs the status and range queries before the value is
        /// returned as text via pO.YI.
        /// </summary>
        public string st(string catalog, string schema, string table)
        {
            string result = pO.YI(GetFlashbackOpenInfo(catalog, schema, table).mStartscn);
            return result;
        }

        public string sP(string catalog, string schema, string table)
        {
            string result = pO.YI(GetFlashbackOpenInfo(catalog, schema, table).mCurrscn);
            return result;
        }

        public string sQ(string catalog, string schema, string table)
        {
            string curVerColumnName = lk.VersionColumn;
            return curVerColumnName;
        }

        public lO sQ(XZ command, JGp originalParameters)
        {
            lO retDataReader = null;
            JOl[] originalColumns = null;

            // Without the full Hy().G().E() chain no database call is made and lG receives null
            // for both arguments.
            bool canProcess = command != null &&
               command.Hy() != null &&
               command.Hy().G() != null &&
               command.Hy().G().E() != null;

            if (canProcess)
            {
                JMk table = command.Hy().G().E().og();

                OpenInfo openInfo = GetFlashbackOpenInfo(table.f(), table.A(), table.G());
                bool isEnabled = openInfo != null && openInfo.mEnabled;

                if (isEnabled)
                {

                    originalColumns = mConnection.X(table.f(), table.A(), table.G());

                    Jhp<JhX> columnNames = command.Hy().G().E().oX();

                    JOl[] oriColumnsToQuery = new JOl[columnNames.w()];
                    for (int iName = 0; iName < columnNames.w(); iName++)
                    {
                        JhX columnName = columnNames.w(iName);

                        // The wildcard is accepted only as the sole entry, and then every table
                        // column is requested; combined with named columns it throws Af naming the
                        // table.
                        if (columnName is Jtn)
                        {
                            if (columnNames.w() > 1)
                            {
                                throw (new Af("OracleFlashback", "Cannot support replicating both wildcard column and general columns, table: " + table.j()));
                            }

                            oriColumnsToQuery = originalColumns;
                        }
                        else
                        {
                            // A named column fills the slot at its own position, so the query
                            // lists columns in the order the statement named them.
                            foreach (JOl oriColumn in originalColumns)
                            {
                                if (pO.QN(oriColumn.T(), columnName.G()))
                                {
                                    oriColumnsToQuery[iName] = oriColumn;
                                }
                            }
                        }
                    }

                    JhI selection = command.Hy().G().E().oZ();

                    if (selection != null)
                    {
                        // A "version" parameter in the selection moves the cached start SCN to
                        // that value, so only changes after the caller's version are returned;
                        // pO.QP gets the old start as second argument.
                        JGB param = IV.C(originalParameters, (JtX)IV.G(selection, "version", false));

                        openInfo.mStartscn = pO.QP(param.j(), openInfo.mStartscn);
                    }

                    string txt = TransformFlashCommandText(openInfo, oriColumnsToQuery);

                    command.II(new JGh(JMV.R(txt), 1));
                }
                else
                {
                    // A table not listed as enabled stops the call with Af before anything runs.
                    throw (new Af("OracleFlashBack", "The feature is disabled"));
                }

                retDataReader = mConnection.sD(command, null, 0);

                // The start SCN altered above lives only for this call, because the entry is
                // dropped right after the run.
                CheckFlashback(table.f(), table.A(), table.G());
            }

            lO outputDataReader = new lG(retDataReader, originalColumns);
            return outputDataReader;
        }

        /// <summary>
        /// With start 100 and current 250, "120" or "100" give dX.aum, "250" gives dX.D, and "99",
        /// "251" or a null version give dX.aun.
        /// </summary>
        public int P(string catalog, string schema, string tableName, object currentVersion)
        {
            if (currentVersion == null)
            {
                return dX.aun;
            }
            else
            {
                long deleted = GetFlashbackOpenInfo(catalog, schema, tableName).mStartscn;
                long current = GetFlashbackOpenInfo(catalog, schema, tableName).mCurrscn;
                long curVer = pO.QP((string)currentVersion, -1);
                if (curVer >= deleted && curVer < current)
                {
                    return dX.aum;
                }
                else if (curVer == current) //same
                {
                    return dX.D;
                }
                else
                {
                    return dX.aun;
                }

            }
        }

        public void Q(string catalog, string schema, string tableName, object currentVersion)
        {
            CheckFlashback(catalog, schema, tableName);
        }

        public bool Dk()
        {
            bool res = false;
            return res;
        }

        public bool DM()
        {
            bool res = false;
            return res;
        }

        public bool DJ()
        {
            bool res = true;
            return res;
        }

        public void DF() { }

        /// <summary>
        /// A hit returns the cached object itself, so sQ's change to mStartscn is seen until
        /// CheckFlashback removes it. On a miss, status is read before the range, and the entry is
        /// cached whatever those queries returned.
        /// </summary>
        private OpenInfo GetFlashbackOpenInfo(string catalog, string schema, string tableName)
        {
            string fullName = MakeFullName(catalog, schema, tableName);
            for (int index = 0; (mOpenInfos != null && mOpenInfos.oc() > 0) && (index < mOpenInfos.oc()); index++)
            {
                if (pO.QN(mOpenInfos.Nu(index).mName, fullName))
                {
                    return mOpenInfos.Nu(index);
                }
            }

            OpenInfo newInfo = new OpenInfo();
            newInfo.mName = fullName;
            newInfo.mEnabled = GetFlashbackOpenStatus(tableName); //"ENABLED"
            LoadOpenInfo(newInfo);
            mOpenInfos.Add(newInfo);

            return newInfo;
        }

        private bool GetFlashbackOpenStatus(string tableName)
        {
            lO dataReader = null;
            XZ command = null;
            string status = "";
            try
            {
                JGp parameters = new JGp();
                parameters.Add(new JGB("@p1", 16, tableName));
                parameters.Add(new JGB("@p2", 16, "ENABLED"));

                Jhf condition = new Jhf(new Jnd("TABLE_NAME"), JXY.EQ, new JtX("@p1"));
                Jhf condition2 = new Jhf(new Jnd("STATUS"), JXY.EQ, new JtX("@p2"));
                Jhe whereclause = new Jhe(condition, Jnf.AND, condition2);

                Jhp<JhX> list = new Jhp<JhX>();
                list.Add(new Jnd("TABLE_NAME", "TABLE_NAME"));

                JMR selectSQL = new JMR(null);
                selectSQL.es(new JMk("", "", "DBA_FLASHBACK_ARCHIVE_TABLES"));
                selectSQL.Ng(list);
                selectSQL.NZ(whereclause);//where

                JhJ lastSQL = JhJ.h();
                lastSQL.b(selectSQL);
                command = mConnection.sZ(new JGh(JMV.R(lastSQL.V()), 1));

                dataReader = mConnection.sD(command, parameters, 0);
                if (dataReader.DB())
                {
                    status = (string)dataReader.sg(0, 16);
                }
            }
            catch (Exception ex)
            {
                mConnection.E(pO.Fh(ex), 2);
            }
            finally
            {
                if (dataReader != null)
                {
                    try
                    {
                        dataReader.Dt();
                    }
                    catch (Exception ex) { }
                }
                if (command != null)
                {
                    try
                    {
                        command.HN();
                    }
                    catch (Exception ex) { }
                }
            }

            return pO.QN(status, tableName);
        }

        /// <summary>
        /// One aggregate row gives the lowest and highest versions_startscn from MINVALUE to
        /// MAXVALUE. Each value is read with code 12 and cast to long, and a null keeps the field
        /// at 0.
        /// </summary>
        private void LoadOpenInfo(OpenInfo openInfo)
        {
            lO dataReader = null;
            XZ command = null;
            try
            {

                ckS sql = new ckS();

                sql.Mg("SELECT MIN(versions_startscn) AS MINIMUM_VERSION, MAX(versions_startscn) AS CURRENT_VERSION FROM ");

                sql.Mg(openInfo.mName);
                sql.Mg(" versions between SCN MINVALUE AND MAXVALUE");

                JMX selectSQL = new JMX(new Jtc(sql.ToString()), null);

                JhJ lastSQL = JhJ.h();
                lastSQL.b(selectSQL);
                command = mConnection.sZ(new JGh(JMV.R(lastSQL.V()), 1));

                dataReader = mConnection.sD(command, null, 0);
                OY dr = new OY(dataReader.DP());
                // Ordinals are looked up by alias, and -1 skips that read, so a field changes only
                // when its column is present.
                int iMin = dr.R("MINIMUM_VERSION", null);
                int iCurr = dr.R("CURRENT_VERSION", null);

                if (dataReader.DB())
                {
                    if (iMin > -1)
                    {
                        object obj = dataReader.sg(iMin, 12);
                        if (obj != null)
                        {
                            openInfo.mStartscn = (long)obj;
                        }
                    }

                    if (iCurr > -1)
                    {
                        object obj = dataReader.sg(iCurr, 12);
                        if (obj != null)
                        {
                            openInfo.mCurrscn = (long)obj;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                mConnection.E(pO.Fh(ex), 2);
            }
            finally
            {
                if (dataReader != null)
                {
                    try
                    {
                        dataReader.Dt();
                    }
                    catch (Exception ex) { }
                }
                if (command != null)
                {
                    try
                    {
                        command.HN();
                    }
                    catch (Exception ex) { }
                }
            }
        }

        /// <summary>
        /// For catalog C, schema S and table T this gives "C"."S"."T"; a part for which pO.YF is
        /// true is left out with its dot, while the table part is always written.
        /// </summary>
        private string MakeFullName(string catalog, string schema, string tableName)
        {
            ckS sb = new ckS();
            if (!pO.YF(catalog))
            {
                sb.Mg("\"").Mg(EscapeIdentifier(catalog)).Mg("\".");
            }
            if (!pO.YF(schema))
            {
                sb.Mg("\"").Mg(EscapeIdentifier(schema)).Mg("\".");
            }
            sb.Mg("\"").Mg(EscapeIdentifier(tableName)).Mg("\"");

            string str = sb.ToString();
            return str;
        }

        private static string EscapeIdentifier(string name)
        {
            // Doubling keeps a name containing a double quote inside one quoted identifier: x"y
            // becomes x""y.
            return name == null ? null : name.Replace("\"", "\"\"");
        }

        /// <summary>
        /// Drops entries matching the table's full name, so the next lookup queries status and
        /// range again.
        /// </summary>
        private void CheckFlashback(string catalog, string schema, string tableName)
        {
            string fullName = MakeFullName(catalog, schema, tableName);
            for (int index = 0; (mOpenInfos != null && mOpenInfos.oc() > 0) && index < mOpenInfos.oc(); index++)
            {
                if (pO.QN(mOpenInfos.Nu(index).mName, fullName))
                {
                    mOpenInfos.R(index);
                }
            }
        }

        /// <summary>
        /// With columns ID and NAME on "HR"."EMP", start 100 and current 250 this gives SELECT
        /// versions_startscn AS "version", CASE ... AS "_cdatasync_deleted", "ID", "NAME" FROM
        /// "HR"."EMP" VERSIONS BETWEEN SCN 100 AND 250 with the filter below. The flag therefore
        /// sits at ordinal 1 and table columns start at ordinal 2.
        /// </summary>
        private string TransformFlashCommandText(OpenInfo openInfo, JOl[] columns)
        {
            ckS sb = new ckS();
            sb.Mg("SELECT versions_startscn AS \"").Mg(lk.VersionColumn).Mg("\", ");
            sb.Mg("CASE versions_operation when 'D' THEN 1 ELSE 0 END AS \"").Mg(lk.DeletedColumn).Mg("\", ");
            for (int i = 0; i < columns.Length; i++)
            {
                sb.Mg("\"").Mg(EscapeIdentifier(columns[i].T())).Mg("\"");

                if (i < columns.Length - 1)
                {
                    sb.Mg(", ");
                }
            }

            sb.Mg(" FROM ").Mg(openInfo.mName).Mg(" VERSIONS BETWEEN SCN ");

            sb.Mg(openInfo.mStartscn).Mg(" AND ").Mg(openInfo.mCurrscn);

            // Returns open, transactional non-delete versions and all delete versions, and the
            // trailing versions_startscn > start drops any version that began at the start SCN
            // itself.
            sb.Mg(" where  ((versions_endscn IS NULL AND versions_xid IS NOT NULL AND versions_operation != 'D') or ");
            sb.Mg(" (versions_operation = 'D')) ");
            sb.Mg(" AND versions_startscn > ").Mg(openInfo.mStartscn);

            string str = sb.ToString();
            return str;
        }

        private const string VersionColumn = "version"; //pseudo column
        private const string DeletedColumn = "_cdatasync_deleted";
        internal sealed class OpenInfo
        {
            public string mName;
            /// <summary>
            /// mStartscn begins as the table's lowest SCN and may be replaced by the caller's
            /// version in sQ; mCurrscn is the highest at load time.
            /// </summary>
            public long mStartscn;
            public long mCurrscn;
            public bool mEnabled = false;
        }
    }
}
