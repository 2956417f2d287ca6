/*
 * Serves version queries for a table, keeping a per-table cache keyed by the quoted full name. The
 * cache records whether DBA_FLASHBACK_ARCHIVE_TABLES lists the table as enabled, plus the lowest
 * and highest versions_startscn it holds. sQ(command, ...) uses that entry to rewrite a
 * single-table select into a VERSIONS BETWEEN SCN query, runs it through the connection and wraps
 * the result in QY. P ranks a caller's version against the cached range. After each run, and
 * whenever Q is called, the table's entry is dropped, so the next lookup queries the database
 * again.
 */
using System;

using rxo220u;

namespace rxo220u
{
    internal sealed class lZ : le
    {
        private dX mConnection;
        /// <summary>
        /// Entries are added by GetFlashbackCreateInfo on a lookup miss and removed by
        /// CheckFlashback.
        /// </summary>
        private JQl<lZ.CreateInfo> mCreateInfos = new JQl<lZ.CreateInfo>();
        public lZ(dX a)
        {
            mConnection = a;
        }


        public void sP(object obj, object eventArgs)
        {

        }

        public string st(string catalog, string schema, string table)
        {
            string result = pO.YI(GetFlashbackCreateInfo(catalog, schema, table).mStartscn);

            return result;
        }

        public string sP(string catalog, string schema, string table)
        {
            string result = pO.YI(GetFlashbackCreateInfo(catalog, schema, table).mCurrscn);

            return result;
        }

        /// <summary>
        /// Every table gets the same name, the alias TransformFlashCommandText gives to
        /// versions_startscn.
        /// </summary>
        public string sQ(string catalog, string schema, string table)
        {
            string curVerColumnName = lZ.VersionColumn;
            return curVerColumnName;
        }

        public lO sQ(XZ command, JGp originalParameters)
        {
            lO retDataReader = null;
            JOl[] originalColumns = null;

            // Without the full Hy().G().E() chain nothing is queried and retDataReader stays null.
            bool canProcess = command != null &&
               command.Hy() != null &&
               command.Hy().G() != null &&
               command.Hy().G().E() != null;

            if (canProcess)
            {
                JMk table = command.Hy().G().E().og();

                CreateInfo createInfo = GetFlashbackCreateInfo(table.f(), table.A(), table.G());
                bool isEnabled = createInfo != null && createInfo.mEnabled;

                if (isEnabled)
                {

                    originalColumns = mConnection.X(table.f(), table.A(), table.G());

                    Jhp<JhX> columnNames = command.Hy().G().E().oX();

                    JOl[] oriColumnsToQuery = new JOl[columnNames.w()];
                    for (int iName = 0; iName < columnNames.w(); iName++)
                    {
                        JhX columnName = columnNames.w(iName);

                        // A wildcard entry is accepted only on its own and then requests every
                        // table column; mixed with named columns it throws Af. A named entry fills
                        // slot iName with the original column whose name pO.QN matches, keeping
                        // the statement's order.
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

                    // A "version" parameter in the selection replaces the cached start SCN, with
                    // the old start as pO.QP's second argument, so the rewritten query begins at
                    // the caller's version rather than the table's lowest.
                    if (selection != null)
                    {
                        JGB param = IV.C(originalParameters, (JtX)IV.G(selection, "version", false));

                        createInfo.mStartscn = pO.QP(param.j(), createInfo.mStartscn);
                    }

                    string txt = TransformFlashCommandText(createInfo, oriColumnsToQuery);

                    // The command text is replaced in place. It is then run with null parameters,
                    // since the SCN bounds are literals in the text.
                    command.II(new JGh(JMV.R(txt), 1));
                }
                else
                {
                    throw (new Af("OracleFlashBack", "The feature is disabled"));
                }

                retDataReader = mConnection.sD(command, null, 0);

                // Dropping the entry after the run discards the start SCN changed above, and the
                // next call reads status and range again.
                CheckFlashback(table.f(), table.A(), table.G());
            }

            lO outputDataReader = new QY(retDataReader, originalColumns);
            return outputDataReader;
        }

        /// <summary>
        /// Ranks currentVersion against the cached range. With start 100 and current 250, "180" or
        /// "100" give dX.aum, "250" gives dX.D, and "50", "300" or a null version give dX.aun.
        /// </summary>
        public int P(string catalog, string schema, string tableName, object currentVersion)
        {
            if (currentVersion == null)
            {
                return dX.aun;
            }
            else
            {
                long start = GetFlashbackCreateInfo(catalog, schema, tableName).mStartscn;
                // This second lookup finds the entry the first one cached.
                long current = GetFlashbackCreateInfo(catalog, schema, tableName).mCurrscn;
                long curVer = pO.QP((string)currentVersion, -1);
                if (curVer >= start && curVer < current)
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
        /// A linear scan by full name. On a miss the entry gets mEnabled and the SCN range and is
        /// cached even if those queries failed.
        /// </summary>
        private CreateInfo GetFlashbackCreateInfo(string catalog, string schema, string tableName)
        {
            string fullName = MakeFullName(catalog, schema, tableName);
            for (int index = 0; (mCreateInfos != null && mCreateInfos.oc() > 0) && (index < mCreateInfos.oc()); index++)
            {
                if (pO.QN(mCreateInfos.Nu(index).mName, fullName))
                {
                    return mCreateInfos.Nu(index);
                }
            }

            CreateInfo newInfo = new CreateInfo();
            newInfo.mName = fullName;
            newInfo.mEnabled = GetFlashbackCreateStatus(tableName); // "ENABLED"
            LoadCreateInfo(newInfo);
            mCreateInfos.Add(newInfo);

            return newInfo;
        }

        private bool GetFlashbackCreateStatus(string tableName)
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
        /// Reads MIN and MAX of versions_startscn over all versions into mStartscn and mCurrscn. An
        /// alias not found (ordinal -1), no row or a null value leaves a field at 0, and failures
        /// are logged through mConnection.E.
        /// </summary>
        private void LoadCreateInfo(CreateInfo createInfo)
        {
            lO dataReader = null;
            XZ command = null;
            try
            {
                ckS sql = new ckS();

                sql.Mg("SELECT MIN(versions_startscn) AS MINIMUM_VERSION, MAX(versions_startscn) AS CURRENT_VERSION FROM ");

                sql.Mg(createInfo.mName);
                sql.Mg(" versions between SCN MINVALUE AND MAXVALUE");

                JMX selectSQL = new JMX(new Jtc(sql.ToString()), null);

                JhJ lastSQL = JhJ.h();
                lastSQL.b(selectSQL);
                command = mConnection.sZ(new JGh(JMV.R(lastSQL.V()), 1));

                dataReader = mConnection.sD(command, null, 0);
                OY dr = new OY(dataReader.DP());

                int iMin = dr.R("MINIMUM_VERSION", null);
                int iCurr = dr.R("CURRENT_VERSION", null);

                if (dataReader.DB())
                {
                    if (iMin > -1)
                    {
                        object obj = dataReader.sg(iMin, 12);
                        if(obj!=null)
                        {
                            createInfo.mStartscn =  (long)obj;
                        }
                    }

                    if (iCurr > -1)
                    {
                        object obj = dataReader.sg(iCurr, 12);
                        if (obj != null)
                        {
                            createInfo.mCurrscn = (long)obj;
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
        /// Builds "catalog"."schema"."table", each part escaped and quoted; catalog and schema are
        /// prefixed only when pO.YF is false for them. With the catalog left out, schema HR and
        /// table EMP give "HR"."EMP".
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

        /// <summary>
        /// Doubles embedded double quotes, so a"b becomes a""b inside its quotes; null stays null.
        /// </summary>
        private static string EscapeIdentifier(string name)
        {
            return name == null ? null : name.Replace("\"", "\"\"");
        }

        /// <summary>
        /// Removes cache entries whose name matches the table's full name; other tables keep
        /// theirs.
        /// </summary>
        private void CheckFlashback(string catalog, string schema, string tableName)
        {
            string fullName = MakeFullName(catalog, schema, tableName);
            for (int index = 0; (mCreateInfos != null && mCreateInfos.oc() > 0) && index < mCreateInfos.oc(); index++)
            {
                if (pO.QN(mCreateInfos.Nu(index).mName, fullName))
                {
                    mCreateInfos.R(index);
                }
            }
        }

        /// <summary>
        /// With columns ID and NAME on "HR"."EMP", start 100 and current 250 the text starts SELECT
        /// versions_startscn AS "version", "ID", "NAME", CASE ... AS "_cdatasync_active",
        /// versions_starttime AS "_cdatasync_start" FROM "HR"."EMP" VERSIONS BETWEEN SCN 100 AND
        /// 250 and ends with AND versions_startscn &gt; 100.
        /// </summary>
        private string TransformFlashCommandText(CreateInfo createInfo, JOl[] columns)
        {
            ckS sb = new ckS();
            sb.Mg("SELECT versions_startscn AS \"").Mg(lZ.VersionColumn).Mg("\", ");

            for (int i = 0; i < columns.Length; i++)
            {
                sb.Mg("\"").Mg(EscapeIdentifier(columns[i].T())).Mg("\"");

                if (i < columns.Length - 1)
                {
                    sb.Mg(", ");
                }
            }

            sb.Mg(", ");
            sb.Mg("CASE versions_operation when 'D' THEN 1 ELSE 0 END AS \"").Mg(lZ.ActiveColumn).Mg("\", ");
            sb.Mg("versions_starttime AS \"").Mg(lZ.StartColumn).Mg("\"");

            sb.Mg(" FROM ").Mg(createInfo.mName).Mg(" VERSIONS BETWEEN SCN ");

            sb.Mg(createInfo.mStartscn).Mg(" AND ").Mg(createInfo.mCurrscn);

            // Keeps still-open versions (no end SCN) from a transaction that are not deletes, plus
            // every delete version. The strict > drops versions that began exactly at the start
            // SCN.
            sb.Mg(" where  ((versions_endscn IS NULL AND versions_xid IS NOT NULL AND versions_operation != 'D') or ");
            sb.Mg(" (versions_operation = 'D')) ");
            sb.Mg(" AND versions_startscn > ").Mg(createInfo.mStartscn);

            string str = sb.ToString();
            return str;
        }

        private const string VersionColumn = "version"; //pseudo column
        private const string ActiveColumn = "_cdatasync_active";
        private const string StartColumn = "_cdatasync_start";
        internal sealed class CreateInfo
        {
            public string mName;
            /// <summary>
            /// Both stay 0 until LoadCreateInfo reads a value; sQ can overwrite mStartscn before
            /// the query text is built.
            /// </summary>
            public long mStartscn;
            public long mCurrscn;
            public bool mEnabled = false;
        }
    }
}
