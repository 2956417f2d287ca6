using System;
using System.Collections.Generic;

namespace AccessDataProvider
{
    /// <summary>
    /// Cursor over the stored queries of a database, buffered in memory when constructed. Each
    /// buffered record holds view id, view name and query text, in the order of the static mColumns
    /// table.
    /// </summary>
    internal class DefinedViewsCursor : IRecordCursor2
    {
        private olv<olv<object>> hTempRecords;
        private ColumnInfo[] mColumnInfos;
        private int[] mSelectedColumnIndices;
        private int mCurrentRecordIndex = -1;

        private static ColumnInfo CreateColumn(int ordinal, string columnName, int columnType)
        {
            var ret_ = new ColumnInfo(ordinal, "EvdeFen", "Access", "mdbDefinedViews", columnName, columnType, 0, -1, 0, 0, true, true,
                false, true, true, false, false, "", "", (IList<string>) null);
            return ret_;
        }

        // <summary>
        // mdbDefinedViewsRecords constructor. 
        // </summary>
        public DefinedViewsCursor(IDataSet oDB, ResultList<string[]> oColumns_)
        {
            // Column selection must be resolved before KU runs, because KU builds the column infos
            // from mSelectedColumnIndices.
            mSelectedColumnIndices = GetIndexOfColumns(oColumns_);
            mColumnInfos = KU();

            loadRecords(oDB);
        }

        private int[] GetIndexOfColumns(ResultList<string[]> oColumns_)
        {
            var colIndices_ = new ResultList<int>();

            using (var columnEnumerator_ = oColumns_.p())
            {
                while (columnEnumerator_.MoveNext())
                {
                    var colData_ = columnEnumerator_.Current;
                    var alias_ = colData_[0];

                    // A "*" adds every column of mColumns in table order. It can be mixed with
                    // named columns, so the same index may be selected more than once.
                    if (alias_.Equals("*"))
                        for (var j = 0; j < mColumns.Length; j++)
                            colIndices_.Add(j);
                    else
                    {
                        var colIndex_ = Index(alias_);
                        // Index returns -1 when no name matches. An unknown column therefore fails
                        // here instead of at read time.
                        if (colIndex_ < 0 || colIndex_ >= mColumns.Length)
                            throw new Exception("Column '" + alias_ + "' not found in table 'mdbDefinedViews'");
                        colIndices_.Add(colIndex_);
                    }
                }
            }

            return colIndices_.q();
        }

        // <summary>
        // Gets index of a column name in mColumns. 
        // </summary>
        // <param name="oName"></param>
        // <returns></returns>
        private int Index(string oName)
        {
            var colIndex_ = 0;
            foreach (var colInfo_ in mColumns)
            {
                // Comparison goes through StringUtil.k, and the first matching column wins.
                if (StringUtil.k(oName, colInfo_.b()))
                    return colIndex_;
                colIndex_++;
            }

            return -1;
        }

        // 
        // Loads the defined views into temporary data hTempRecords. 
        // 
        private void loadRecords(IDataSet oDB)
        {
            hTempRecords = new olv<olv<object>>();

            var views_ = oDB.DXl();
            using (var viewEnumerator_ = views_.p())
            {
                while (viewEnumerator_.MoveNext())
                {
                    var view_ = viewEnumerator_.Current;
                    // Only views whose kind equals hyE.P and for which DfE() is false are kept.
                    // Every other view is skipped and never becomes a record.
                    if (!(view_.Dfw().Equals(hyE.P) && !view_.DfE()))
                        continue;

                    var tempRecord_ = new olv<object>();
                    // The order of these three values must match mColumns (Id, Name, Query),
                    // because BQ reads them back by the same index.
                    tempRecord_.Add(view_.DfZ()); // ViewID (UID) 
                    tempRecord_.Add(view_.DfU()); // ViewName 
                    tempRecord_.Add(view_.DCB()); // Query

                    hTempRecords.Add(tempRecord_);
                }
            }
        }

        // <summary>
        // Returns true if mCurrentRecordIndex is in the range of hTempRecords. 
        // </summary>
        // <returns></returns>
        private bool validCurrentRecord()
        {
            var ret_ = mCurrentRecordIndex >= 0 && mCurrentRecordIndex < hTempRecords.u();

            return ret_;
        }

        // <summary>
        // Point to the previous record in the record buffer (hTempRecords). 
        // </summary>
        // <returns></returns>
        public bool Kn()
        {
            // The position moves back only when it is not already before the first record. The
            // result is then recomputed by validCurrentRecord, so the expression's own value is
            // discarded.
            var ret_ = (mCurrentRecordIndex < 0) ? false : (--mCurrentRecordIndex != 0);

            ret_ = validCurrentRecord();

            return ret_;
        }

        // <summary>
        // Point to the next record in the record buffer (hTempRecords). 
        // </summary>
        // <returns></returns>
        public bool Kv()
        {
            // The position stops at the record count, one past the last record, so repeated calls
            // cannot run it further out. With 3 records, calls return true, true, true, false.
            var ret_ = (mCurrentRecordIndex >= hTempRecords.u()) ? false : (++mCurrentRecordIndex != hTempRecords.u());

            ret_ = validCurrentRecord();

            return ret_;
        }

        // <summary>
        // Point to a specific record in the record buffer. 
        // </summary>
        // <param name="index"></param>
        // <returns></returns>
        public bool KH(int index)
        {
            // Only -1 (reset to before the first record) is acted on. Any other index leaves the
            // position unchanged and just reports whether the current record is valid.
            if (index == -1)
                mCurrentRecordIndex = -1;

            var ret_ = validCurrentRecord();

            return ret_;
        }

        // <summary>
        // Does nothing. 
        // </summary>
        public void KP()
        {
        }

        // <summary>
        // Gets column infos. 
        // </summary>
        // <returns></returns>
        public ColumnInfo[] KU()
        {
            // The column infos are built once and cached. Later calls return the same array.
            if (mColumnInfos != null)
                return mColumnInfos;

            var cInfos_ = new ColumnDefinition[mSelectedColumnIndices.Length];
            var cInfosIndex = 0;

            foreach (var colIndex_ in mSelectedColumnIndices)
            {
                var cDef_ = mColumns[colIndex_];
                var columnName_ = cDef_.b();
                var specType_ = cDef_.g();
                // The location template is looked up by source column index, so it matches the
                // column in any selection order.
                var locationTemplate_ = mLocationTemplates[colIndex_];

                cInfos_[cInfosIndex] = new ColumnDefinition(
                    cInfosIndex, // Ordinal 
                    "EvdeFen",
                    "Access",
                    "mdbDefinedViews", // Uid 
                    "mdbDefinedViews", // Table name 
                    columnName_, // Column name 
                    columnName_, // Column name 
                    specType_, // Column specification type 
                    0, // Value type 
                    -1, // Column maximum length 
                    -1, // Column precision 
                    0, // Column scale 
                    false,
                    false,
                    false,
                    false,
                    true,
                    false,
                    false,
                    locationTemplate_, // Location template 
                    null,
                    null);

                cInfosIndex++;
            }

            mColumnInfos = cInfos_;

            return mColumnInfos;
        }

        // <summary>
        // Gets value on a specified column index of current record. 
        // </summary>
        // <param name="index"></param>
        // <returns></returns>
        public object Ka(int index)
        {
            // An index outside the selection returns null here, while BQ returns false for the
            // same case.
            return (index < 0 || index >= mSelectedColumnIndices.Length) ? null : BQ(index, KU()[index].g());
        }

        public object BQ(int index, int specificationType)
        {
            // The boxed false is returned for both a missing current record and a bad index, so
            // callers cannot tell these apart from a stored value.
            if (!validCurrentRecord() || index < 0 || index >= mSelectedColumnIndices.Length)
                return false;

            var record_ = hTempRecords.b(mCurrentRecordIndex);
            // The output index is mapped to the buffered record's column through the selection.
            var ret_ = record_.b(mSelectedColumnIndices[index]);

            return ret_;
        }

        // <summary>
        // Gets number of columns in the current record. 
        // </summary>
        // <returns></returns>
        public int Kw()
        {
            var ret_ = mSelectedColumnIndices.Length;
            return ret_;
        }

        // <summary>
        // Gets number of records in the record buffer (hTempRecords). 
        // </summary>
        // <returns></returns>
        public int KE()
        {
            var ret_ = hTempRecords.u();
            return ret_;
        }

        public void Ky(IRowFilter2 oDataTypeProvider_)
        {
        }

        /// <summary>
        /// Static column table. Types 11 and 16 follow the numbering used by
        /// TableRowCursor.MapColumnType.
        /// </summary>
        private static ColumnInfo[] mColumns = new ColumnInfo[]
        {
            CreateColumn(0, "Id", 11), CreateColumn(1, "Name", 16), CreateColumn(2, "Query", 16)
        };

        private static string[] mLocationTemplates = new string[]
        {
            "Uid", "Name of query", "Query sentence"
        };
    }
}
