/*
 * Reads row changes for one table out of Oracle redo and archived logs through LogMiner and
 * returns them as rows. sP(Object, Object) fixes the start position, either works out an end SCN
 * or starts a LogMiner session over the needed log files, and records that start. sQ(XZ, JGp) then
 * rewrites the caller's SELECT into a query over V$LOGMNR_CONTENTS and runs it through the dX
 * source passed to the constructor. DF ends the session and clears the positions, so the next sP
 * call starts LogMiner again. All SQL, statements and readers go through that shared source.
 */
using System;
using rxo220u;
using rxu220u;

namespace rxo220u {
	class lR: le {
		/// <summary>
		/// The source is kept for every metadata lookup, PL/SQL call and query in this class, so it
		/// must not be null.
		/// </summary>
		public lR(dX source) {
			this.cdc = source;
		}

		#region 
		/// <summary>
		/// 設置日志内容
		/// </summary>
		/// <param name="start">日志起始值</param>
		/// <param name="end">日志提交值</param>
		public void sP(Object start, Object end) {
			// A null start falls back to DefaultPosition. Any other value must be a string, and
			// GetStartPosition may move it forward to the oldest SCN still held in the logs.
			if (start == null) {
				this.startPosition = DefaultPosition;
			} else {
				this.startPosition = GetStartPosition((String)start);
			}
			// P returns dX.aun for a null end or an end before startPosition, and only then is an
			// end SCN fetched. For example, with start 1000 and end 1200 the else branch runs.
			if (this.P(null, null, null, end) == dX.aun) {
				this.endPosition = GetEndScn();
			} else {
				this.endPosition = null;
				// LogMiner starts once per session and never from the default "0" position. For
				// example, start "1000" mines from SCN 1001 onward.
				if (this.needStartLogMiner && !pO.QN(this.startPosition, DefaultPosition)) {
					this.CheckDatabaseLogMode();
					String[] logFiles = GetLogFiles(this.startPosition);
					String startScn = Convert.ToString(pO.QP(this.startPosition, 0) + 1);
					this.StartLogMiner(logFiles, startScn);
					this.needStartLogMiner = false;
				}

			}
		}
		#endregion
		/// <summary>
		/// The three lookups below ignore their arguments and return shared per-instance state.
		/// </summary>
		public string st(String catalog, String schema, String table) {
			String position = startPosition;
			return position;
		}
		public String sP(String catalog, String schema, String table) {
			String position = endPosition;
			return position;
		}
		public String sQ(String catalog, String schema, String table) {
			String column = ScnColumn;
			return column;
		}

		#region 
		public lO sQ(XZ statement, JGp parameters) {
			lO reader = null;
			String owner = null, tableName = null;
			// Without a fully built query tree, no rewrite happens and lG wraps a null reader.
			if (statement != null && statement.Hy() != null && statement.Hy().G() != null && statement.Hy().G().E() != null) {
				JMt query = statement.Hy().G().E();
				Jhp<JhX> columns = query.oX();
				JMk table = query.og();
				// A single Jtn entry in the select list is expanded into every column the source
				// reports for the table.
				if (columns.w() == 1 && columns.w(0) is Jtn) {
					JOl[] allColumns = this.cdc.X(table.f(), table.A(), table.G());
					columns.Clear();
					foreach (JOl column in allColumns) {
						columns.Add(new Jnd(column.T()));
					}
				}
				JGM[] tables = this.cdc.y(table.f(), table.A(), table.G(), new String[] { "table" });
				// Exactly one match is required; zero or several names raise an Af.
				if (tables != null && tables.Length == 1) {
					owner = tables[0].m();
					tableName = tables[0].C();
				} else {
					throw new Af(CdcSource, pO.rG("The table {0} does not exist.", table.G()));
				}
				JhI condition = statement.Hy().G().E().oZ();
				JGp queryParams = new JGp();
				if (condition != null) {
					// Only the condition's bound value on the SCN column is carried into the
					// rewritten query as a parameter.
					JGB params_ = IV.C(parameters, IV.G(condition, ScnColumn, false));
					queryParams.Add(params_);
				}
				// LogMiner's MINE_VALUE needs every column in the redo, so tables without ALL
				// COLUMN LOGGING are rejected before any SQL is built.
				if (!this.IsAllColumnLoggingEnabled(owner, tableName)) {
					throw new Af(CdcSource, pO.rG("The table {0} need to enable the ALL COLUMNS SUPPLEMENTAL LOG.", tableName));
				}
				String sql = U(owner, tableName, columns, this.cdc.Z(null, owner, tableName));
				statement.II(new JGh(JMV.R(this.BuildParameterizedSql(sql)), 1));
				reader = this.cdc.sD(statement, queryParams, 0);
			}

			lO result = new lG(reader, this.cdc.X(null, owner, tableName));
			return result;
		}
		#endregion
		public int P(String catalog, String schema, String table, Object position) {
			int state;
			if (position == null) {
				state = dX.aun;
			} else {
				if (this.CompareScn(startPosition, (string)position) <= 0) {
					state = dX.aum;
				} else {
					state = dX.aun;
				}
			}
			return state;
		}
		public void Q(String catalog, String schema, String table, Object position) {

		}
		private static String DefaultPosition = "0";

		#region 
		public Boolean Dk() {
			Boolean result = true;
			return result;
		}
		#endregion

		#region 
		public Boolean DM() {
			return false;
		}
		#endregion

		#region 
		public Boolean DJ() {
			Boolean result = true;
			return result;
		}
		#endregion
		/// <summary>
		/// 結束
		/// </summary>
		public void DF() {
			try {
				this.EndLogMiner();
			} catch (Exception resultException) {
				this.cdc.E(pO.Fh(resultException), dX.B);
			}
			this.needStartLogMiner = true;
			this.startPosition = null;
			this.endPosition = null;
		}

		/// <summary>
		/// The first argument fills SEG_OWNER and the first part of each MINE_VALUE path, and the
		/// second fills SEG_NAME and the second part. varsion lists the key columns that group
		/// changes.
		/// </summary>
		public static string U(string tableName, string columnName, Jhp<JhX> columns, JGA[] varsion) {
			tableName = EscapeLiteral(tableName);
			columnName = EscapeLiteral(columnName);
			// The SCN > ? filter is written into both subqueries, so each copy needs a bound
			// value.
			string formatSql = " FROM V$LOGMNR_CONTENTS WHERE SEG_OWNER = '{0}' AND SEG_NAME = '{1}' AND OPERATION IN ('DELETE','INSERT','UPDATE') AND " + ScnColumn + " > ?";

			ckS sb = new ckS();
			sb.Mg("SELECT ").Mg(ScnColumn).Mg(", ");
			sb.Mg("_cdatasync_deleted").Mg(", ");
			for (int i = 0; i < columns.w(); i++) {
				sb.Mg(columns.w(i).G());
				if (i < columns.w() - 1) {
					sb.Mg(", ");
				}
			}
			sb.Mg(" FROM (");
			sb.Mg("SELECT ").Mg(ScnColumn);
			// Deleted rows get _cdatasync_deleted = 1 and report their before image from
			// UNDO_VALUE. Inserts and updates read REDO_VALUE. For example, owner HR, table EMP
			// and column ID give the path 'HR.EMP.ID'.
			sb.Mg(", CASE WHEN OPERATION = 'DELETE' THEN 1 ELSE 0 END AS ");
			sb.Mg("_cdatasync_deleted").Mg(", ");
			sb.Mg("SEQUENCE#, ");
			for (int i = 0; i < columns.w(); i++) {
				sb.Mg("CASE WHEN OPERATION = 'DELETE' THEN DBMS_LOGMNR.MINE_VALUE(UNDO_VALUE, ");
				sb.Mg("'").Mg(tableName).Mg(".").Mg(columnName).Mg(".").Mg(EscapeLiteral(columns.w(i).G())).Mg("') ");
				sb.Mg("ELSE DBMS_LOGMNR.MINE_VALUE(REDO_VALUE, ");
				sb.Mg("'").Mg(tableName).Mg(".").Mg(columnName).Mg(".").Mg(EscapeLiteral(columns.w(i).G())).Mg("') ");
				sb.Mg("END AS ").Mg(columns.w(i).G());
				if (i < columns.w() - 1) {
					sb.Mg(", ");
				}
			}
			sb.Mg(pO.rr(formatSql, tableName, columnName));
			// The second subquery keeps only the newest change per key value. It ranks by SCN then
			// SEQUENCE#, both descending, and keeps rank 1. The RIGHT JOIN on SCN and sequence
			// then returns one row per changed key.
			sb.Mg(") subQuery1 RIGHT JOIN (");
			sb.Mg("SELECT ").Mg(ScnColumn).Mg(" AS LAST_SCN, SEQUENCE# AS LAST_SEQUENCE FROM (");
			sb.Mg("SELECT ").Mg(ScnColumn).Mg(", SEQUENCE#, ");
			sb.Mg("ROW_NUMBER() OVER(PARTITION BY ");
			for (int i = 0; i < varsion.Length; i++) {
				sb.Mg(varsion[i].R());
				if (i != varsion.Length - 1) {
					sb.Mg(",");
				}
			}

			sb.Mg(" ORDER BY ").Mg(ScnColumn).Mg(" desc, SEQUENCE# desc) AS _INDEX FROM (");
			sb.Mg("SELECT ").Mg(ScnColumn).Mg(", SEQUENCE#, ");
			for (int i = 0; i < varsion.Length; i++) {
				sb.Mg("CASE WHEN OPERATION = 'DELETE' THEN DBMS_LOGMNR.MINE_VALUE(UNDO_VALUE, ");
				sb.Mg("'").Mg(tableName).Mg(".").Mg(columnName).Mg(".").Mg(EscapeLiteral(varsion[i].R())).Mg("') ");
				sb.Mg("ELSE DBMS_LOGMNR.MINE_VALUE(REDO_VALUE, ");
				sb.Mg("'").Mg(tableName).Mg(".").Mg(columnName).Mg(".").Mg(EscapeLiteral(varsion[i].R())).Mg("') ");
				sb.Mg("END AS ").Mg(varsion[i].R());
				if (i != varsion.Length - 1) {
					sb.Mg(", ");
				}
			}
			sb.Mg(pO.rr(formatSql, tableName, columnName));
			sb.Mg(")) WHERE _INDEX = 1");
			sb.Mg(") subQuery2 ON subQuery1.").Mg(ScnColumn).Mg("  = subQuery2.LAST_SCN");
			sb.Mg(" AND subQuery1.SEQUENCE# = subQuery2.LAST_SEQUENCE");

			return sb.ToString();
		}

		/// <summary>
		/// Doubles single quotes so a value can sit inside a SQL string literal, for example O'NEIL
		/// becomes O''NEIL. Null stays null.
		/// </summary>
		private static string EscapeLiteral(string value) {
			return value == null ? null : value.Replace("'", "''");
		}

		private void CheckDatabaseLogMode() {
			XZ statement = null;
			lO reader = null;
			try {
				String sql = "SELECT LOG_MODE, SUPPLEMENTAL_LOG_DATA_MIN FROM V$DATABASE";
				statement = this.cdc.sZ(new JGh(JMV.R(sql), 1));
				reader = this.cdc.sD(statement, (JGp)null, 0);
				// If V$DATABASE returns no row, the check passes without error. The Af errors
				// thrown inside the try are caught below and wrapped as the inner exception of a
				// general failure.
				if (reader.DB()) {
					//检查Log位置
					if (!pO.QN((string)reader.DN(0), "ARCHIVELOG")) {
						throw new Af(CdcSource, "It is necessary to enable the ARCHIVELOG");
					}
					/// 检查SUPPLEMENTAL_LOG_DATA_MIN是否开启
					if (!pO.QN((string)reader.DN(1), "YES")) {
						throw new Af(CdcSource, "It is necessary to enable the SUPPLEMENTAL LOG");
					}
				}

			} catch (Exception resultException) {
				
				throw new Af(CdcSource, "Failed to check the database log mode", resultException);
			}
			finally {
				if (reader != null) {
					try {
						reader.Dt();
					} catch (Exception) { }
				}
				if (statement != null) {
					try {
						statement.HN();
					} catch (Exception) { }
				}
			}
		}
		private Boolean IsAllColumnLoggingEnabled(String owner, String tableName) {
			String sql = "SELECT LOG_GROUP_TYPE FROM DBA_LOG_GROUPS WHERE OWNER = ? AND TABLE_NAME = ?";
			JGp parameters = new JGp();
			parameters.Add(new JGB("@1", owner));
			parameters.Add(new JGB("@2", tableName));
			XZ statement = null;
			lO reader = null;
			try {
				statement = this.cdc.sZ(new JGh(JMV.R(sql), 1));
				reader = this.cdc.sD(statement, parameters, 0);
				// Scans every log group of the table and stops at the first ALL COLUMN LOGGING
				// entry. The finally block still closes the reader and statement on that early
				// return.
				while (reader.DB()) {
					if (pO.QN((string)reader.DN(0), "ALL COLUMN LOGGING")) {
						return true;
					}
				}
			} catch (Exception resultException1) {
				throw new Af(CdcSource, "Failed to check the table-level SUPPLEMENTAL logging", resultException1);
			}
			finally {
				if (reader != null) {
					reader.Dt();
				}

				if (statement != null) {
					statement.HN();
				}
			}
			return false;
		}
		private void StartLogMiner(String[] logs, String start) {
			XZ statement = null;
			ckS sb = new ckS();
			sb.Mg("BEGIN ");
			// Every file is registered in one anonymous PL/SQL block before START_LOGMNR runs in
			// that same block.
			for (int j = 0; j < logs.Length; j++) {
				sb.Mg("DBMS_LOGMNR.ADD_LOGFILE(LOGFILENAME => '").Mg(EscapeLiteral(logs[j]));
				sb.Mg("' , OPTIONS => ").Mg(AddFileOption.ToString()).Mg(" );");
			}
			sb.Mg("DBMS_LOGMNR.START_LOGMNR(OPTIONS => ");
			// Both values are ints, so they are summed: 16 + 2 gives 18, which sets both flag bits
			// in one OPTIONS value.
			sb.Mg(DictFromOnlineCatalog + CommittedDataOnly);
			sb.Mg("").Mg(start).Mg(");");
			sb.Mg("END;");
			try {
				statement = this.cdc.sZ(new JGh(JMV.R(sb.ToString()),1));
				this.cdc.sD(statement, (JGp)null, 0);

			} catch (Exception resultException) {
				
				throw new Af(CdcSource, "Failed to start the LogMiner", resultException);
			}
			finally {
				if (statement != null) {
					try {
						statement.HN();
					} catch (Exception) { }
				}
			}
		}

		/// <summary>
		/// END_LOGMNR
		/// </summary>
		private void EndLogMiner() {
			String sql = "BEGIN DBMS_LOGMNR.END_LOGMNR(); END;";
			XZ statement = null;
			try {
				statement = this.cdc.sZ(new JGh(JMV.R(sql),1));
				// Errors here are rethrown as Af. DF catches them and reports them through the
				// source instead.
				this.cdc.sD(statement,new JGp(),0);

			} catch (Exception e) {
				throw new Af(CdcSource, "Failed to end the LogMiner", e);
			}
			finally {
				if (statement != null) {
		        	try {
						statement.HN();
					} catch (Exception) { }
		        }
			}
		}
		private string[] GetLogFiles(string changeScn) {
			JQl<string> shuChList = new JQl<string>();
			XZ statement = null;
			lO reader = null;
			
			try {
				JGp params_ = new JGp();
				params_.Add(new JGB("@1", changeScn));
				// Collects archived logs that still hold changes after the given SCN, in sequence
				// order. For example, with changeScn 1000 and logs ending at 900, 1200 and 1500,
				// only the last two are kept.
				String sql = "SELECT NAME FROM V$ARCHIVED_LOG WHERE STATUS = 'A' and NEXT_CHANGE# > ? order by SEQUENCE#";
				statement = this.cdc.sZ(new JGh(JMV.R(sql), 1));
				reader = this.cdc.sD(statement, params_, 0);
				while (reader.DB()) {
					shuChList.Add((string)reader.DN(0));
				}
				
				String sql1 = "SELECT b.MEMBER,a.FIRST_CHANGE# from V$LOG a left join V$LOGFILE b on a.GROUP# = b.GROUP# where a.ARCHIVED = 'NO'";
				statement = this.cdc.sZ(new JGh(JMV.R(sql1), 1));
				reader = this.cdc.sD(statement, null, 0);
				// Only the first row of the unarchived online-log join is added.
				if (reader.DB()) {
					shuChList.Add((string)reader.DN(0));
				}
			} catch (Exception resultException) {
				
				throw new Af(CdcSource, "Failed to get the redo log files", resultException);
			}
			finally {
				if (reader != null) {
					reader.Dt();
				}
				if (statement != null) {
					statement.HN();
				}
			}
			String[] files = pO.Fp(shuChList);
			return files;
		}
		
		private long CompareScn(string first, string second) {
			// Only the sign matters. Callers test <= 0 or >= 0 to decide which position comes
			// first.
			long difference = pO.QP(first, long.MaxValue) - pO.QP(second, long.MaxValue);
			return difference;
		}
		private String GetEndScn() {
			XZ statement = null;
			lO reader = null;
			try {
				String sql = "SELECT a.FIRST_CHANGE# from V$LOG a left join V$LOGFILE b on a.GROUP# = b.GROUP# where a.ARCHIVED = 'NO'";
				statement = this.cdc.sZ(new JGh(JMV.R(sql), 1));
				reader = this.cdc.sD(statement, (JGp)null, 0);
				// The end is the first change number of the first unarchived online log row. With
				// no row, the method returns null.
				if (reader.DB()) {
					return pO.WV(reader.DN(0));
				}
			} catch (Exception resultException) {

				throw new Af(CdcSource, "Failed to get the end SCN", resultException);
			}
			finally {
				if (reader != null) {
					reader.Dt();
				}
				if (statement != null) {
					statement.HN();
				}
			}
			return null;
		}
		private string GetStartPosition(string position) {
			string start = null;
			XZ statement = null;
			lO reader = null;
			try {
				JGp params_ = new JGp();
				params_.Add(new JGB("@1", position));
				// MIN returns one row even when nothing matches. A requested position older than
				// the oldest archived log is raised to that log's first change. For example,
				// request 500 against minimum 800 gives 800, and request 900 gives 900.
				String sql1 = "SELECT MIN(FIRST_CHANGE#) FROM V$ARCHIVED_LOG WHERE STATUS = 'A' and NEXT_CHANGE# > ? order by SEQUENCE#";
				statement = this.cdc.sZ(new JGh(JMV.R(sql1), 1));
				reader = this.cdc.sD(statement, params_, 0);
				if (reader.DB()) {
					String minFirst = (string)reader.sg(0,16);
					if (this.CompareScn(position, minFirst) >= 0) {
						start = position;
					}else {
						start = minFirst;
					}
				}
				// When the archived-log step yields nothing usable by pO.YF, the same clamping is
				// tried against the unarchived online log.
				if (pO.YF(start)) {
					String sql2 = "SELECT a.FIRST_CHANGE# from V$LOG a left join V$LOGFILE b on a.GROUP# = b.GROUP# where a.ARCHIVED = 'NO'";
					statement = this.cdc.sZ(new JGh(JMV.R(sql2), 1));
					reader = this.cdc.sD(statement, (JGp)null, 0);
					if (reader.DB()) {
						String minFirst = (string)reader.sg(0, 16);
						if (this.CompareScn(position, minFirst) >= 0) {
							start = position;
						} else {
							start = minFirst;
						}
					}
				}

			} catch (Exception resultException1) {

				throw new Af(CdcSource, "Failed to get the Start Position", resultException1);
			}
			finally {
				if (reader != null) {
					reader.Dt();
				}
				if (statement != null) {
					statement.HN();
				}
			}
			return start;
		}

		private string BuildParameterizedSql(string sql)
{
    JXI params_ = JXI.h;
    // The SQL is parsed again and rendered with parameter names built from the @replparam{0}
    // pattern before it replaces the statement text.
    params_.f("@replparam{0}");
    JhJ jhJ = JhJ.h();
    jhJ.mm(params_);
    string value = jhJ.mT(JMV.R(sql).O());
    return value;
}
		private static string ScnColumn = "SCN";

		#region 
		/// <summary>
		/// Set to false once LogMiner has started, and set back to true by DF, so sP starts a
		/// session at most once between endings.
		/// </summary>
		private Boolean needStartLogMiner = true;
        #endregion

		#region csm
		private dX cdc;
		#endregion

		#region Positions
		/// <summary>
		/// Both positions hold SCNs as strings. DF sets them to null.
		/// </summary>
		private String startPosition;
		private String endPosition;
		#endregion

		private static int AddFileOption = 3;
		private static int DictFromOnlineCatalog = 16;

		private static int CommittedDataOnly = 2;
		private static string CdcSource = "[Oracle CDC]";
	}
}
