/*
 * Reads MySQL binary log settings and positions over a DialectBase connection and turns them into
 * change-data cursors and readers. BinlogSource.GetBinlogInfo is the hub: on a cache miss it
 * checks log_bin and binlog_format once per instance, lists the binary log files, reads the
 * current file and position, and caches the result per lower-cased table key until Invalidate
 * removes it. GetMinVersion, GetCurrentVersion and CheckVersion build or compare cursor strings
 * from that cached data, and GetChanges opens a CdcResultSet at a caller-supplied cursor.
 * BinlogReaderSource wraps that result in SyncColumnReader, which appends bookkeeping columns and
 * works out their values per row.
 */
#region Imports

using System;
using System.Runtime.CompilerServices;

using System.Collections.Generic;

using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Data.SqlTypes;

using System.Text;

#endregion

namespace QueryEngine
{
    /// <summary>
    /// Change source for MySQL that reads the binary log settings, the binary log file list
    /// and the current binary log position, and caches them per table.
    /// </summary>
    internal class BinlogSource : IChangeSource
    {

        //
        // Private members
        //

        private DialectBase _connection;
        private IResultSource _options;

        /// <summary>
        /// Becomes true once both variable checks pass, after which GetBinlogInfo skips them on
        /// every later cache miss, for any table, in this instance; a failing check leaves it false
        /// so the next miss runs the checks again.
        /// </summary>
        private bool _reset = false;

        //cache, the key is database.owner.tablename, the value is BinlogInfo
        private ConnectionContext3 _cache = new ConnectionContext3();

        //
        // Constructors
        // 

        /// <summary>
        /// Initializes a new instance of the <see cref="BinlogSource"/> class.
        /// </summary>
        /// <param name="connection">The connection.</param>
        /// <param name="options">The options.</param>
        public BinlogSource(DialectBase connection, IResultSource options)
        {
            this._connection = connection;
            this._options = options;
        }

        #region Make some dispose calls easier

        /// <summary>
        /// Resets the specified row reader and cursor, ignoring any error.
        /// </summary>
        /// <param name="iDataTableResult">The row reader.</param>
        /// <param name="iDataReader">The cursor.</param>
        private void CloseQuietly
            (
                ResultRowReader iDataTableResult,
                IResultCursor iDataReader
            )
        {
            // Each reader is reset on its own and its error swallowed, so a failure on the first
            // still lets the second be reset, and an exception already thrown by the query in the
            // try block is not replaced by one from Reset.
            bool num1 = (bool)(iDataTableResult == null);
            if (num1 == false)
            {
                try
                {
                    iDataTableResult.Reset();
                }
                catch
                {
                }
            }
            num1 = (bool)(iDataReader == null);
            if (num1 == false)
            {
                try
                {
                    iDataReader.Reset();
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Builds the cache key from the lower-cased database, owner and table name.
        /// </summary>
        /// <param name="iSourceDatabase">The source database.</param>
        /// <param name="iSourceOwner">The source owner.</param>
        /// <param name="iSourceTableName">Name of the source table.</param>
        /// <returns></returns>
        private string BuildCacheKey
            (
                string iSourceDatabase,
                string iSourceOwner,
                string iSourceTableName
            )
        {
            // Database and owner each add a segment plus "." only when StringUtil.wF returns false
            // for them, and every part is lower-cased, so names that differ only by case share one
            // entry; when both parts pass, "Sales", "dbo", "Orders" gives "sales.dbo.orders".
            SqlBuilder local1 = new SqlBuilder();
            string local7;
            bool local5 = StringUtil.wF(iSourceDatabase);
            if (local5 == false)
            {
                local1.Py(iSourceDatabase.ToLower()).Py(".");
            }
            local5 = StringUtil.wF(iSourceOwner);
            if (local5 == false)
            {
                local1.Py(iSourceOwner.ToLower()).Py(".");
            }
            // The table name is always appended and ToLower is called on it directly, so it must
            // not be null.
            local1.Py(iSourceTableName.ToLower());
            local7 = local1.ToString();
            return local7;
        }

        /// <summary>
        /// Fills a cache miss in three ordered stages (the one-time variable checks, the binary log
        /// list, then the master status) and rethrows any stage failure as CdcException. A failure
        /// leaves the cache untouched, so a later call repeats the work. Because a hit never
        /// queries, the file list and position returned are those read when the entry was filled.
        /// </summary>
        public BinlogInfo GetBinlogInfo
            (                
                 string iSourceDatabase,
                 string iSourceOwner,
                 string iSourceTableName
            )
        {

            //check if in cache
            string cacheKey = BuildCacheKey(iSourceDatabase, iSourceOwner, iSourceTableName);
            bool b1 = _cache.ContainsKey(cacheKey);
            if (!b1)
            {
                BinlogInfo cacheValue = new BinlogInfo();
                cacheValue.database = iSourceOwner;
                cacheValue.table = iSourceTableName;

                // mcur is reused by every stage; each stage's finally resets it before the next
                // query reassigns it.
                ResultRowReader mcur = null;
                IResultCursor rmcur = null;

                bool b2 = _reset;
                if (!b2)
                {

                    //if log_bin is off or binlog_format isn't ROW, throws exception

                    string iCmdtext = "show variables like '%log_bin%'";

                    try
                    {                       
                        mcur = _connection.F(iCmdtext, (ExecutionContext)null);

                        // Only rows whose column 1 passes StringUtil.Ay against "log_bin" are
                        // checked; other variables returned by the LIKE pattern are skipped.
                        while (mcur.MoveNextRow() == true)
                        {
                            string variableName = mcur.GetString(1);

                            if (StringUtil.Ay(variableName, "log_bin"))
                            {
                                if (!StringUtil.Ay(mcur.GetString(2), "ON"))
                                {
                                    // This throw is caught by the catch below and rewrapped, so
                                    // callers see a CdcException starting with "Binlog variables
                                    // check failed" whose inner exception carries this text.
                                    throw new Exception("The variable 'log_bin' is not enabled.");
                                }
                            }
                        }

                    }
                    catch (Exception ex)
                    {
                        throw new CdcException("[MySQL CDC]", "Binlog variables check failed, error: " + StringUtil.jE(ex), ex);
                    }
                    finally
                    {
                        // Runs whether the check passed or threw, so the reader is reset before
                        // the next query reuses mcur.
                        this.CloseQuietly(mcur, rmcur);
                    }

                    try
                    {
                        iCmdtext = "show variables like '%binlog%'";

                        mcur = _connection.F(iCmdtext, (ExecutionContext)null);

                        while (mcur.MoveNextRow() == true)
                        {
                            string variableName = mcur.GetString(1);

                            // Only the binlog_format row is tested; a value that StringUtil.Ay
                            // does not accept as "ROW" stops the fill, and the rewrap below turns
                            // it into the same CdcException message as the log_bin check.
                            if (StringUtil.Ay(variableName, "binlog_format"))
                            {
                                string variableValue = mcur.GetString(2);
                                if (!StringUtil.Ay(variableValue, "ROW"))
                                {
                                    throw new Exception("Only support 'binlog_format=ROW', current value is: " + mcur.GetString(2));
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        throw new CdcException("[MySQL CDC]", "Binlog variables check failed, error: " + StringUtil.jE(ex), ex);
                    }
                    finally
                    {
                        this.CloseQuietly(mcur, rmcur);
                    }
                    // Reached only when neither check threw, so a failed check is retried on the
                    // next cache miss.
                    _reset = true;
                }

                //get the binlog file list
                try
                {
                    string iCmdtext = "show binary logs";

                    mcur = _connection.F(iCmdtext, (ExecutionContext)null);

                    // Each row adds column 1 to binlogFiles and column 2 to binlogFilePositions,
                    // so the two lists stay parallel in the order the rows arrive.
                    while (mcur.MoveNextRow() == true)
                    {
                        cacheValue.binlogFiles.Add(mcur.GetString(1));
                        cacheValue.binlogFilePositions.Add(mcur.GetString(2));
                    }
                    // An empty list throws, which GetMinVersion relies on because it reads entry 0
                    // without checking.
                    if (cacheValue.binlogFiles.CountItems() == 0)
                    {
                        throw new Exception("Binlog file list is empty.");
                    }
                }
                catch (Exception ex)
                {
                    throw new CdcException("[MySQL CDC]", "Failed to get binlog file list, error: " + StringUtil.jE(ex), ex);
                }
                finally
                {
                    this.CloseQuietly(mcur, rmcur);
                }

                //get the current file/position
                try
                {
                    string iCmdtext = "show master status";
                    mcur = _connection.F(iCmdtext, (ExecutionContext)null);

                    // If several rows arrive the last one wins; with no rows binlogFile and
                    // binlogPosition keep their default null, and GetCurrentVersion builds its
                    // cursor from those.
                    while (mcur.MoveNextRow() == true)
                    {
                        cacheValue.binlogFile = mcur.GetString(1);
                        cacheValue.binlogPosition = mcur.GetString(2);
                    }
                }
                catch (Exception ex)
                {
                    throw new CdcException("[MySQL CDC]", "Failed to get Master Status, error: " + StringUtil.jE(ex), ex);
                }
                finally
                {
                    this.CloseQuietly(mcur, rmcur);
                }
                // Stored only after all stages succeed, so a partly filled BinlogInfo is never
                // cached.
                _cache.R(cacheKey, cacheValue);
            }
            
            // Reads back through the cache on a miss too, so every caller gets the same stored
            // object.
            return (BinlogInfo)_cache.U(cacheKey);
        }

        /// <summary>
        /// Takes no action; cached positions are removed only by Invalidate.
        /// </summary>
        public void OnAcknowledged
            (
                object iArg1,
                object iArg2
            )
        {
        }

        #region start/end position, and binlog file list

        /// <summary>
        /// The start cursor is the first listed binary log at position "0", built by
        /// CdcResultSet.BuildCursor; entry 0 exists because GetBinlogInfo throws on an empty list.
        /// </summary>
        public string GetMinVersion
            (
                string iSourceDatabase,
                string iSourceOwner,
                string iSourceTableName
            )
        {
            BinlogInfo iStatus = this.GetBinlogInfo(   
                                    iSourceDatabase,
                                    iSourceOwner,
                                    iSourceTableName
                                );
            string oStartPos = CdcResultSet.BuildCursor(iStatus.binlogFiles.GetAt(0), "0");
            return oStartPos;
        }

        /// <summary>
        /// Pairs the file and position from the cached master status, so the value does not advance
        /// until Invalidate clears the entry and the next call re-queries.
        /// </summary>
        public string GetCurrentVersion
            (
                string iSourceDatabase,
                string iSourceOwner,
                string iSourceTableName
            )
        {
            BinlogInfo iStatus = this.GetBinlogInfo(   
                                    iSourceDatabase, 
                                    iSourceOwner, 
                                    iSourceTableName
                                );
            string oEndPos = CdcResultSet.BuildCursor(iStatus.binlogFile, iStatus.binlogPosition);
            return oEndPos;
        }

        /// <summary>
        /// Returns the same name for every table; SyncColumnReader looks for a column with this
        /// name to fill its version slot.
        /// </summary>
        public string GetVersionColumn
            (
                string iSourceDatabase,
                string iSourceOwner,
                string iSourceTableName
            )
        {
            string oBinlogPos = "log_pos";
            return oBinlogPos;
        }

        /// <summary>
        /// Classifies a saved end cursor against the cached binlog state and returns one of three
        /// DatabaseMetaDataBase codes.
        /// </summary>
        public int CheckVersion(
                 string iSourceDatabase,
                 string iSourceOwner,
                 string iSourceTableName,
                 object iEndPos
            )
        {                      
            int oResult;
            bool n = !(iEndPos == null);
            if (!n)
            {
                // A null cursor gets DatabaseMetaDataBase.w, the same code returned below when the
                // cursor's file is no longer listed.
                oResult = DatabaseMetaDataBase.w;
            }
            else
            {
                string iCursorLSN = GetCurrentVersion(iSourceDatabase, iSourceOwner, iSourceTableName);
                // String equality against the cached current cursor; an exact match returns dra
                // without looking at the file list.
                n = !iCursorLSN.Equals(iEndPos);
                if (!n)
                {
                    oResult = DatabaseMetaDataBase.dra;
                }
                else
                {
                    bool match = false;
                    //check if the binlog file still exists
                    string[] split = CdcResultSet.SplitCursor((string)iEndPos);
                    // Element 1 of the split cursor is taken as the file name, the same element
                    // GetChanges reads, so the cursor must split into at least two parts.
                    string logFileName = split[1];
                    BinlogInfo iStatus = GetBinlogInfo(iSourceDatabase, iSourceOwner, iSourceTableName);
                    using (ColumnEnumerator<string> logNames = iStatus.binlogFiles.CreateEnumerator())
                    {
                        // Linear scan of the cached file list: a listed file gives dqz, and a file
                        // absent from the list gives w.
                        while (logNames.MoveNext())
                        {
                            string logName = logNames.Current;
                            if (logFileName.Equals(logName))
                            {
                                match = true;
                                break;
                            }
                        }
                    }
                    n = !match;
                    if (!n)
                    {
                        oResult = DatabaseMetaDataBase.dqz;
                    }
                    else
                    {
                        oResult = DatabaseMetaDataBase.w;
                    }
                }
            }
            return oResult;
        }

        #endregion

        #region IMetaDataManager Members

        /// <summary>
        /// Builds a CdcResultSet for the table named in the reader's query, starting at the cursor
        /// held in iLSNStart. The table must resolve to exactly one entry and the cursor must be
        /// present, or a CdcException is thrown before any reader exists.
        /// </summary>
        public virtual DataReader GetChanges
            (
                IResultCursor iSourceTableDataReader,
                ExecutionContext iLSNStart
            )
        {
            TableInfo iSourceTable = iSourceTableDataReader.GetTable().C().S().fu();
            var tableSchemaCollection = _connection.ED(iSourceTable.I(), iSourceTable.V(), iSourceTable.A(), new string[] { "TABLE" });            
            // A null or empty result, more than one entry, or a null first entry all count as a
            // table that cannot be found.
            bool b0 = tableSchemaCollection == null || tableSchemaCollection.Length != 1 || tableSchemaCollection[0] == null;
            if (b0)
            {
                throw new CdcException("[MySQL CDC]", "Cannot find the target table in CDC Source, table: " + iSourceTable.g());
            }

            // The TableInfo is rebuilt from the resolved entry, and its parts feed both the column
            // lookup and the CdcResultSet.
            TableInfo sourceTable = new TableInfo(tableSchemaCollection[0].M(), tableSchemaCollection[0].V(), tableSchemaCollection[0].W());
            //get column list
            IColumnInfo[] columnSchemaCollection = null;
            // First enumerate all columns of the table to be replicated            
            var columnNameList = _connection.Eq(sourceTable.I(), sourceTable.V(), sourceTable.A(), null);
            NodeList<Expression> columns = iSourceTableDataReader.GetTable().C().S().fJ();
            // With no column list in the query, columnSchemaCollection stays null and is passed to
            // CdcResultSet as is.
            bool b1 = columns != null && columns.fv() > 0;
            if (b1)
            {
                // A lone ProjectionClause is treated as a wildcard, so every column in
                // columnNameList is used in its listed order.
                bool b2 = columns.fv() == 1 && columns.A(0) is ProjectionClause;
                if (b2)
                {
                    columnSchemaCollection = columnNameList;
                }
                else
                {
                    //Only replicate the required columns, if the column list is not a wildcard query
                    columnSchemaCollection = new IColumnInfo[columns.fv()];
                    // Requested columns keep query order; each is matched against columnNameList
                    // by StringUtil.Ay on mf(), and one with no match leaves its array slot null.
                    for (int num = 0; num < columnSchemaCollection.Length; num++)
                    {
                        Expression hk = columns.A(num);
                        // A wildcard mixed with named columns throws on the first ProjectionClause
                        // reached.
                        bool b3 = hk is ProjectionClause;
                        if (b3)
                        {
                            throw new CdcException("[MySQL CDC]", "Cannot support replicating both wildcard column and general columns, table: " + sourceTable.g());
                        }
                        var columnName = hk.e();
                        foreach (var sourceCol in columnNameList)
                        {
                            if (StringUtil.Ay(sourceCol.mf(), columnName))
                            {
                                columnSchemaCollection[num] = sourceCol;
                                break;
                            }
                        }
                    }
                }
            }

            //get start lsn
            object iLSN = null;
            // The first entry of iLSNStart must exist and have a j() value that StringUtil.wF does
            // not reject; otherwise the call fails with the empty-cursor message.
            bool b4 = iLSNStart != null && iLSNStart.fv() != 0 && iLSNStart.A(0) != null && !StringUtil.wF((string)iLSNStart.A(0).j());
            if (!b4)
            {
                throw new CdcException("[MySQL CDC]", "The starting binlog name and position cannot be empty.");
            }
            iLSN = (string)iLSNStart.A(0).j();
            // Element 1 is used as the file name and element 2 as the position, so the cursor must
            // split into at least three parts.
            string[] split = CdcResultSet.SplitCursor((string)iLSN);
            string logName = split[1];
            string position = split[2];

            var result = new CdcResultSet(_connection, sourceTable, columnSchemaCollection, columnNameList);
            result.SetPosition(0, logName, StringUtil.Aq(position, 4));

            DataReader resultReader = result;
            return resultReader;
        }

        /// <summary>
        /// Removing the key makes the next GetBinlogInfo call re-read the file list and master
        /// status, but the variable checks stay skipped once _reset is true.
        /// </summary>
        public void Invalidate
            (
                string iSourceDatabase, 
                string iSourceOwner, 
                string iSourceTableName,
                object ic
            )
        {
           
            //When this table is updated, also clear the cache
            string cacheKey = BuildCacheKey(iSourceDatabase, iSourceOwner, iSourceTableName);
            // A key that is not cached is ignored, so invalidating an unread table does nothing.
            bool b1 = _cache.ContainsKey(cacheKey);
            if (b1)
            {
                _cache.Remove(cacheKey);
            }
        }

        /// <summary>
        /// These capability flags return true for every table.
        /// </summary>
        public bool SupportsTruncate()
        {
            bool allow = true;
            return allow;
        }

        public bool SupportsBulkCopy()
        {
            bool allow = true;
            return allow;
        }

        public bool RequiresKeyColumns()
        {
            bool allow = true;
            return allow;
        }

        /// <summary>
        /// Leaves the cache and _reset as they are.
        /// </summary>
        public void Reset()
        {
        }

        #endregion Leave for sub class
        #endregion
    }

    /// <summary>
    /// Variant whose GetChanges wraps the base reader in SyncColumnReader; iTransferData decides
    /// whether operation and version columns are added.
    /// </summary>
    internal sealed class BinlogReaderSource : BinlogSource
    {
        private bool _transferData;
        public BinlogReaderSource
            (
                 DialectBase iConnection,
                 IResultSource options,
                 bool iTransferData
            )
            : base
                    (
                        iConnection,
                        options
                    )
        {
            _transferData = iTransferData;
        }

        public override DataReader GetChanges
            (
                IResultCursor iSourceTableDataReader,
                ExecutionContext iLSNStart
            )
        {

            // The cast holds because BinlogSource.GetChanges returns the CdcResultSet it builds.
            CdcResultSet baseItDataReader = (CdcResultSet)base.GetChanges(iSourceTableDataReader, iLSNStart);
            DataReader oMetaDataReader = new SyncColumnReader(baseItDataReader, _transferData);
            return oMetaDataReader;
        }
    }

    /// <summary>
    /// Reader that wraps the binlog change reader and appends the sync bookkeeping columns
    /// </summary>
    internal sealed class SyncColumnReader : DataReader
    {
        #region Private Members
        /// <summary>
        /// Stays null until the first GetColumns call builds it; FieldCount reports 0 and GetValue
        /// cannot index it before then.
        /// </summary>
        private ColumnDefinition3[] _columns;
        private CdcResultSet _reader;
        private bool _transferData;
        /// <summary>
        /// Maps each outer ordinal to an inner ordinal: copied columns keep their index,
        /// bookkeeping slots map to themselves, and the version slot points at the inner log_pos
        /// column.
        /// </summary>
        private int[] _columnMap;
        /// <summary>
        /// All five indexes stay -1 until GetColumns sets them, and -1 never equals a real ordinal,
        /// so GetMappedValue's special cases are off until then; OperationColumnIndex and
        /// VersionColumnIndex stay -1 when iTransferData is false.
        /// </summary>
        internal int ActiveColumnIndex = -1; //Index of active columns
        internal int StartColumnIndex = -1; // Index of Transaction begin column
        internal int EndColumnIndex = -1; //Index of Transaction end column
        internal int OperationColumnIndex = -1; //Index of Operation code column
        internal int VersionColumnIndex = -1; //Index of version column

        #endregion

        #region Constructors

        public SyncColumnReader
            (
                CdcResultSet iItDataReader,
                bool iTransferData
            )
        {
            this._reader = iItDataReader;
            this.ActiveColumnIndex = -1;
            this.StartColumnIndex = -1;
            this.EndColumnIndex = -1;
            this.OperationColumnIndex = -1;
            this.VersionColumnIndex = -1;
            this._transferData = iTransferData;

        }
        #endregion

        #region IMetaDataReader Methods

        /// <summary>
        /// Row movement, null checks, closing, row counts and filters pass straight to the inner
        /// CdcResultSet; only column shape and values are remapped.
        /// </summary>
        public bool Read()
        {
            bool oHasRow = this._reader.Read();
            return oHasRow;
        }

        public bool HasRows()
        {
            bool isLoaded = this._reader.HasRows();
            return isLoaded;
        }

        public bool IsNull
            (
                int iIndex
            )
        {
            // Uses the outer ordinal unmapped; copied columns share their inner index, so this
            // matches for them.
            bool oLoaded = this._reader.IsNull(iIndex);
            return oLoaded;
        }

        public void Close()
        {
            this._reader.Close();
        }

        /// <summary>
        /// Builds the outer schema on the first call and returns the cached array after that.
        /// </summary>
        public IColumnInfo[] GetColumns()
        {
            IColumnInfo[] oSchemaCollection;
            //append internal columns

            bool num = !(this._columns == null);
            if (!num)
            {
                oSchemaCollection = this._reader.GetColumns();

                // The first inner column's mw, mK, mc and mq values are reused for every appended
                // column, so the inner reader must report at least one column.
                string s0 = oSchemaCollection[0].mw();
                string s1 = oSchemaCollection[0].mK();
                string s2 = oSchemaCollection[0].mc();
                string s3 = oSchemaCollection[0].mq();
                int iNewItemIdx;
                int iNewColumnIdx;
                ColumnDefinition3[] oColumns;
                int s5;                
                num = !this._transferData;
                if (!num)
                {
                    // Transfer mode adds four slots, otherwise two, and the copy loop skips the
                    // last inner column. For example, 5 inner columns in transfer mode give 9
                    // slots: copies at 0 to 3, then active 4, start 5, end 6, operation 7, version
                    // 8. Without transfer mode they give 7 slots, ending with active 4, start 5,
                    // end 6.
                    iNewItemIdx = oSchemaCollection.Length + 4;
                    iNewColumnIdx = oSchemaCollection.Length + 4;
                }
                else
                {
                    iNewItemIdx = oSchemaCollection.Length + 2;
                    iNewColumnIdx = oSchemaCollection.Length + 2;
                }
                oColumns = new ColumnDefinition3[iNewItemIdx];
                _columnMap = new int[iNewColumnIdx];
                s5 = 0;
                num = !this._transferData;
                if (!num)
                {
                    this.VersionColumnIndex = iNewItemIdx - 1;
                    // Every inner column but the last is copied to the same ordinal, and the loop
                    // notes in _columnMap where the log_pos column landed.
                    for (int i = 0; i < oSchemaCollection.Length - 1; ++i)
                    {
                        oColumns[s5] = new ColumnDefinition3(s5, oSchemaCollection[i].mw(),
                            oSchemaCollection[i].mK(), oSchemaCollection[i].mc(),
                            oSchemaCollection[i].mc(), oSchemaCollection[i].mf(),
                            oSchemaCollection[i].mf(),
                            oSchemaCollection[i].mm(), oSchemaCollection[i].mX(),
                            oSchemaCollection[i].mr(),
                            oSchemaCollection[i].mv(), oSchemaCollection[i].mG(),
                            false, false, false, true, false, false, false, oSchemaCollection[i].Xs(), oSchemaCollection[i].Xh(), ColumnMetadata.O(oSchemaCollection[i]));
                        this._columnMap[i] = s5;
                        num = !StringUtil.Ay(oColumns[s5].mf(), "log_pos");
                        if (!num)
                        {
                            // If no column is named log_pos, the version slot keeps the array
                            // default 0 and reads inner column 0.
                            this._columnMap[VersionColumnIndex] = s5;
                        }
                        s5++;
                    }

                    // The active index equals the inner ordinal of the skipped last column, and
                    // GetMappedValue reads that inner ordinal to produce the active value.
                    this.ActiveColumnIndex = s5;
                    this._columnMap[this.ActiveColumnIndex] = s5;
                    this.StartColumnIndex = s5 + 1;
                    this._columnMap[StartColumnIndex] = s5 + 1;
                    this.EndColumnIndex = s5 + 2;
                    this._columnMap[EndColumnIndex] = s5 + 2;
                    this.OperationColumnIndex = s5 + 3;
                    this._columnMap[OperationColumnIndex] = s5 + 3;
                    oColumns[this.ActiveColumnIndex] = new ColumnDefinition3(this._columnMap[ActiveColumnIndex], s0, s1, s2, s3,
                        "_cdatasync_active", "_cdatasync_active", 3, 0,
                        2,
                        0, 0, false, false, false, true,
                        false, false, false, null, null, null);
                    oColumns[this.StartColumnIndex] = new ColumnDefinition3(this._columnMap[StartColumnIndex], s0, s1, s2, s3,
                        "_cdatasync_start", "_cdatasync_start", 6, 0, 2, 0,
                        0, false,
                        false, false, true, false, false, false, null, null, null);
                    oColumns[this.EndColumnIndex] = new ColumnDefinition3(this._columnMap[EndColumnIndex], s0, s1, s2, s3,
                        "_cdatasync_end", "_cdatasync_end", 6, 0, 2, 0, 0,
                        false,
                        false, false, true, false, false, false, null, null, null);
                    oColumns[this.OperationColumnIndex] = new ColumnDefinition3(this._columnMap[OperationColumnIndex], s0, s1, s2, s3,
                        "_cdatasync_operation", "_cdatasync_operation", 16, 0,100, 0, 0,false,
                        false, false, true, false, false, false, null, null, null);
                    oColumns[this.VersionColumnIndex] = new ColumnDefinition3(this._columnMap[VersionColumnIndex], s0, s1, s2, s3,
                        "_cdatasync_version", "_cdatasync_version", 16, 0,
                        100,
                        0,
                        0,
                        false,
                        false, false, true, false, false, false, null, null, null);

                    this._columns = oColumns;
                }
                else
                {
                    // Same copy as the transfer branch but without the log_pos lookup, leaving
                    // only active, start and end slots.
                    for (int n12 = 0; n12 < oSchemaCollection.Length - 1; ++n12)
                    {
                        oColumns[s5] = new ColumnDefinition3(s5, oSchemaCollection[n12].mw(),
                            oSchemaCollection[n12].mK(), oSchemaCollection[n12].mc(),
                            oSchemaCollection[n12].mc(), oSchemaCollection[n12].mf(),
                            oSchemaCollection[n12].mf(),
                            oSchemaCollection[n12].mm(), oSchemaCollection[n12].mX(),
                            oSchemaCollection[n12].mr(),
                            oSchemaCollection[n12].mv(), oSchemaCollection[n12].mG(),
                            false, false, false, true, false, false, false, oSchemaCollection[n12].Xs(), oSchemaCollection[n12].Xh(), ColumnMetadata.O(oSchemaCollection[n12]));
                        this._columnMap[n12] = s5;
                        s5++;
                    }
                    this.ActiveColumnIndex = s5;
                    this._columnMap[this.ActiveColumnIndex] = s5;
                    this.StartColumnIndex = s5 + 1;
                    this._columnMap[StartColumnIndex] = s5 + 1;
                    this.EndColumnIndex = s5 + 2;
                    this._columnMap[EndColumnIndex] = s5 + 2;
                    oColumns[this.ActiveColumnIndex] = new ColumnDefinition3(this._columnMap[ActiveColumnIndex], s0, s1, s2, s3,
                        "_cdatasync_active", "_cdatasync_active", 3, 0, 2,
                        0, 0,
                        false,
                        false, false, true, false, false, false, null, null, null);
                    oColumns[this.StartColumnIndex] = new ColumnDefinition3(this._columnMap[StartColumnIndex], s0, s1, s2, s3,
                        "_cdatasync_start", "_cdatasync_start", 6, 0, 2, 0,
                        0, false,
                        false, false, true, false, false, false, null, null, null);
                    oColumns[this.EndColumnIndex] = new ColumnDefinition3(this._columnMap[EndColumnIndex], s0, s1, s2, s3,
                        "_cdatasync_end", "_cdatasync_end", 6, 0, 2, 0, 0,
                        false,
                        false, false, true, false, false, false, null, null, null);
                    this._columns = oColumns;
                }
            }

            oSchemaCollection = this._columns;
            return oSchemaCollection;
        }

        public object GetValue
            (
                int iOrdinal
            )
        {
            // Reads the declared type from _columns via mm(), so GetColumns must have run before
            // any value is read.
            object oValue = this.GetMappedValue(iOrdinal, _columns[iOrdinal].mm());
            return oValue;
        }

        public object GetMappedValue
            (
                int iOrdinal,
                int iDataType
            )
        {
            object oValue;
            bool num = !(iOrdinal == this.ActiveColumnIndex);
            if (!num)
            {
                // Casts the inner value at the same ordinal to bool and negates it, so that inner
                // column must hold a non-null bool; with 5 inner columns it reads inner column 4.
                oValue = !(bool)this._reader.GetMappedValue(iOrdinal, iDataType);
            }
            else
            {
                num = !(iOrdinal == this.StartColumnIndex);
                if (!num)
                {
                    // The start column takes the inner reader's row timestamp rather than a column
                    // value.
                    oValue = this._reader.GetTimestamp();
                }
                else
                {
                    num = !(iOrdinal == this.EndColumnIndex);
                    if (!num)
                    {
                        // The end column is always null for rows from this reader.
                        oValue = null;
                    }
                    else
                    {
                        num = !(iOrdinal == this.OperationColumnIndex);
                        if (!num)
                        {
                            // Only reachable in transfer mode, where OperationColumnIndex is set;
                            // the value comes from the inner reader's GetOperation.
                            oValue = this._reader.GetOperation();
                        }
                        else
                        {
                            // Copied columns and the version slot read the inner value through
                            // _columnMap, using the outer type passed in.
                            object item = this._reader.GetMappedValue(_columnMap[iOrdinal], iDataType);
                            oValue = item ?? null;
                        }
                    }
                }
            }
            return oValue;
        }

        /// <summary>
        /// Counts the outer schema, so the result is 0 until GetColumns has built it.
        /// </summary>
        public int FieldCount()
        {
            int fc;
            bool num = _columns == null;
            if (!num)
            {
                fc = _columns.Length;
            }
            else
            {
                fc = 0;
            }
            return fc;
        }


        public int RowCount()
        {
            int num = _reader.RowCount();
            return num;
        }

        public void ApplyFilter
            (
             IVisitor2 iAction
            )
        {
            this._reader.ApplyFilter(iAction);
        }

        #endregion

    }
    /// <summary>
    /// Binlog state cached for one table key, filled once by GetBinlogInfo and shared by every
    /// caller until Invalidate removes it.
    /// </summary>
    internal class BinlogInfo
    {
        public string database;
        public string table;
        /// <summary>
        /// Current file and position from the master status; both stay null if that query returned
        /// no rows.
        /// </summary>
        public string binlogFile;
        public string binlogPosition;
        /// <summary>
        /// Parallel to binlogFilePositions: each row of "show binary logs" adds one entry to both
        /// lists at the same index.
        /// </summary>
        public ItemList<string> binlogFiles = new ItemList<string>();
        public ItemList<string> binlogFilePositions = new ItemList<string>();
    }
}
