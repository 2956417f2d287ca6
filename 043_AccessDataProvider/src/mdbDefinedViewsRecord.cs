/*
 * Supplies row cursors and numeric value wrappers for an Access data provider. TableRowCursor
 * resolves the requested column list against a table specification and walks its rows by saving
 * and restoring an offset between reads. It builds column metadata on first request and converts
 * each cell to the requested type code, handing values it cannot return directly to a
 * ConnectionOptions instance. DistinctRowCursor wraps another IRecordCursor2 and forwards most
 * calls to it; when built to avoid duplicates, it skips rows whose column values match a row
 * already returned. NumericValueBase and its two abstract subclasses derive every numeric
 * conversion, hash and equality from one integer value.
 */
using System;
using System.Collections.Generic;

namespace AccessDataProvider
{
    /// <summary>
    /// Cursor over the rows of one table specification. setColumnSpecs must run before KU, Ka or
    /// BQ, since they read mColumnNames.
    /// </summary>
    internal sealed class TableRowCursor : IRecordCursor2
    {
        /// <summary>
        /// Set by the constructor and cleared by KP; while it is null, Kv returns false, Ka returns
        /// null, and Kw and KE return zero.
        /// </summary>
        private IResultRow mQuerySpec;
        private IRowCollection mRowsLoaded;
        private ColumnDefinition[] mColumnInfos;
        private IDataRecord mCurrentRow;
        private string[] mColumnNames;
        /// <summary>
        /// Position returned by the row collection after the last read; Kv hands it back before
        /// reading, so consecutive calls move forward one row each.
        /// </summary>
        private IIndexSet mOffset;
        /// <summary>
        /// Converts cell values that BQ cannot return as they are into text, and then into the
        /// requested type code.
        /// </summary>
        private ConnectionOptions mDataTypeProvider;

        // 
        // Here we pass the table and column names. 
        // 
        public TableRowCursor(IResultRow querySpec_, ResultList<string[]> columnsNeeded_, ConnectionOptions provider_)
        {
            mDataTypeProvider = provider_;

            // Column selection runs before the row collection is fetched, so an unknown column
            // name throws before any rows are read.
            setColumnSpecs(querySpec_, columnsNeeded_);

            // The row collection is fetched once here; Kv and KH move through it rather than
            // querying again.
            mRowsLoaded = querySpec_.CreateRowEnumerator().S();
        }

        /// <summary>
        /// Expands the caller's column list into concrete names kept in mColumnNames, using the
        /// first element of each entry as the alias. "*" adds every column of the specification in
        /// its own order, "_!row!_" passes through as a pseudo-column, and any other alias must be
        /// found by FindColumn or an exception names it and the table.
        /// </summary>
        private void setColumnSpecs(IResultRow querySpec_, ResultList<string[]> columnsNeeded_)
        {
            var columnNames_ = new ResultList<string>();

            using (var neededEnumerator_ = columnsNeeded_.p())
            {
                while (neededEnumerator_.MoveNext())
                {
                    var columnNeeded_ = neededEnumerator_.Current;
                    var alias_ = columnNeeded_[0];
                    if (alias_.Equals("*"))
                    {
                        using (var specEnumerator_ = querySpec_.GetColumnList().p())
                        {
                            while (specEnumerator_.MoveNext())
                            {
                                var columnSpec_ = specEnumerator_.Current;
                                // Columns whose type is JetDataType.fgf are left out of "*"
                                // expansions; MapColumnType maps that type to 13, so this
                                // condition matches exactly those columns.
                                if (MapColumnType(columnSpec_.Ew()) == 13 &&
                                    columnSpec_.Ew().Equals(JetDataType.fgf))
                                    continue;

                                columnNames_.Add(columnSpec_.En());
                            }
                        }
                    }
                    else if (StringUtil.k(alias_, "_!row!_"))
                        columnNames_.Add(alias_);
                    else
                    {
                        var searchOptions_ = false;
                        var columnSpec_ = querySpec_.FindColumn(alias_, searchOptions_);
                        if (columnSpec_ == null)
                            throw new Exception("Column '" + alias_ + "' does not exist in the table '" + querySpec_.Name() + "'");
                        // An explicitly named fgf column is skipped without an error, the same as
                        // in the "*" expansion.
                        if (MapColumnType(columnSpec_.Ew()) == 13 &&
                            columnSpec_.Ew().Equals(JetDataType.fgf))
                            continue;
                        columnNames_.Add(columnSpec_.En());
                    }
                }
            }

            // The specification is stored only after every name has resolved, so a throw above
            // leaves mQuerySpec unset.
            mQuerySpec = querySpec_;
            mColumnNames = columnNames_.q();
        }

        // 
        // Point to previous row in the queried records. 
        // 
        public bool Kn()
        {
            // Both branches give false, so stepping backwards is not available on this cursor.
            bool ret_;
            if (mQuerySpec == null)
                ret_ = false;
            else
                ret_ = false;

            return ret_;
        }

        // <summary>
        // Point to next row in the queried records. 
        // </summary>
        public bool Kv()
        {
            bool ret_;
            if (mQuerySpec == null)
                ret_ = false;
            else
            {
                // Restores the saved position, reads the next row, then saves the new position.
                // The offset must be read after ZZ so the next call continues past this row. A
                // null row signals the end of the data.
                mRowsLoaded.UZ(mOffset);
                mCurrentRow = mRowsLoaded.ZZ();
                mOffset = mRowsLoaded.ZM();
                ret_ = mCurrentRow != null;
            }

            return ret_;
        }

        public bool KH(int index)
        {
            bool ret_;
            // Only -1 is acted on: ZJ resets the collection and the offset is recaptured, so the
            // next Kv starts again from that point. Every index, including -1, returns false, so
            // the result does not report success.
            if (index == -1)
            {
                mRowsLoaded.ZJ();
                mOffset = mRowsLoaded.ZM();
            }

            ret_ = false;

            return ret_;
        }

        public void KP()
        {
            // After this call the cursor reports no rows or columns, though KU still returns
            // column infos that were already built.
            mQuerySpec = null;
        }

        /// <summary>
        /// Maps a JetDataType to the numeric type code used across the column infos, for example d
        /// gives 10 and both E and R give 16. Any type not listed gives -99, which BQ returns
        /// unconverted.
        /// </summary>
        internal static int MapColumnType(JetDataType columnType)
        {
            int ret_;
            if (columnType.Equals(JetDataType.X))
                ret_ = 1;
            else if (columnType.Equals(JetDataType.s))
                ret_ = 2;
            else if (columnType.Equals(JetDataType.Q))
                ret_ = 3;
            else if (columnType.Equals(JetDataType.l))
                ret_ = 6;
            else if (columnType.Equals(JetDataType.O))
                ret_ = 8;
            else if (columnType.Equals(JetDataType.n))
                ret_ = 15;
            else if (columnType.Equals(JetDataType.d))
                ret_ = 10;
            else if (columnType.Equals(JetDataType.fgc))
                ret_ = 11;
            else if (columnType.Equals(JetDataType.fge))
                ret_ = 7;
            else if (columnType.Equals(JetDataType.U))
                ret_ = 7;
            else if (columnType.Equals(JetDataType.E) || columnType.Equals(JetDataType.R))
                ret_ = 16;
            else if (columnType.Equals(JetDataType.fgd) || columnType.Equals(JetDataType.fgf))
                ret_ = 13;
            else
                ret_ = -99;

            return ret_;
        }

        public ColumnInfo[] KU()
        {
            if (mColumnInfos != null)
                return mColumnInfos;

            // Once KP has cleared the specification, column infos are available only if they were
            // cached earlier.
            if (mQuerySpec == null)
                return null;

            var indexes_ = mQuerySpec.GetIndexes();
            Index primaryIndex_ = null;
            Index uniqueIndex_ = null;
            // The first index with DDy() set wins and stops the scan. Until then, each index with
            // DDs() set replaces uniqueIndex_, so the last such index seen is the fallback when no
            // DDy() index comes first.
            using (var indexEnumerator_ = indexes_.p())
            {
                while (indexEnumerator_.MoveNext())
                {
                    var index_ = indexEnumerator_.Current;
                    if (index_.DDy())
                    {
                        primaryIndex_ = index_;
                        break;
                    }

                    if (index_.DDs())
                        uniqueIndex_ = index_;
                }
            }

            if (primaryIndex_ == null)
                primaryIndex_ = uniqueIndex_;

            // Field names are stored lower-cased so the later ContainsKey check on the lower-cased
            // column name matches regardless of case.
            var keyFields_ = new CodeMap<string, IFieldInfo>();
            if (primaryIndex_ != null)
            {
                using (var fieldEnumerator_ = primaryIndex_.DDK().p())
                {
                    while (fieldEnumerator_.MoveNext())
                    {
                        var field_ = fieldEnumerator_.Current;
                        keyFields_.T(field_.DDJ().ToLower(), field_);
                    }
                }
            }

            var columnInfos_ = new ColumnDefinition[mColumnNames.Length];
            var ordinal_ = 0;
            foreach (var columnName_ in mColumnNames)
            {
                // The "_!row!_" pseudo-column has no specification and takes the else branch
                // below.
                var columnSpec_ = StringUtil.k(columnName_, "_!row!_") ? null : mQuerySpec.GetColumn(columnName_);
                var tableName_ = mQuerySpec.Name();
                var isKey_ = false;
                int columnType_;
                var length_ = 0;
                int precision_;
                int scale_;
                bool autoNumber_;
                bool columnFlag_;
                bool autoIncrement_;

                if (columnSpec_ != null)
                {
                    columnType_ = MapColumnType(columnSpec_.Ew());
                    // For type 16 and 13 columns the length comes from ZB() when Ev() is set and
                    // ZB() is nonzero. Otherwise it is o() divided by pi(), with a pi() of 0
                    // treated as 1; for example, o() of 510 and pi() of 2 give 255.
                    if (columnType_ == 16 || columnType_ == 13)
                    {
                        if (columnSpec_.Ev())
                            length_ = columnSpec_.ZB();
                        if (length_ == 0)
                            length_ = columnSpec_.Ew().o() / (columnSpec_.Ew().pi() == 0 ? 1 : columnSpec_.Ew().pi());
                    }
                    else if (columnType_ == 1)
                        length_ = columnSpec_.ZB();
                    else
                        length_ = rBJ.o(columnType_);

                    // Type 13 is reported as 1 after its length is worked out, so precision, scale
                    // and the auto-number test below see type 1.
                    if (columnType_ == 13)
                        columnType_ = 1;

                    // Precision and scale come from the column only when its JetDataType m() is
                    // true; otherwise rBJ supplies defaults from the type code and length.
                    precision_ = columnSpec_.Ew().m() ? columnSpec_.ZX() : rBJ.h(columnType_, length_);
                    scale_ = columnSpec_.Ew().m() ? columnSpec_.ZD() : rBJ.W(columnType_);
                    // A type 1 column is never reported as auto-numbered even when EP() is set;
                    // within this branch, autoNumber_ and autoIncrement_ carry the same value.
                    var isAutoNumber_ = columnSpec_.EP() && columnType_ != 1;
                    autoNumber_ = isAutoNumber_;
                    columnFlag_ = columnSpec_.Za();
                    autoIncrement_ = isAutoNumber_;
                    isKey_ = keyFields_.ContainsKey(columnName_.ToLower());
                }
                else
                {
                    // The pseudo-column gets type -99 and zero sizes; BQ returns the current row
                    // for it before looking at any type.
                    columnType_ = -99;
                    length_ = 0;
                    precision_ = 0;
                    scale_ = 0;
                    autoNumber_ = true;
                    columnFlag_ = true;
                    autoIncrement_ = false;
                }

                // The ordinal is the position in mColumnNames, so Ka's index lines up with the
                // selected columns, not with the table's own order.
                columnInfos_[ordinal_] = new ColumnDefinition(ordinal_, "EvdeFen", "Access", tableName_, tableName_, columnName_,
                    columnName_, columnType_, 0, length_, precision_, scale_, autoNumber_, true, false, true, columnFlag_,
                    isKey_, autoIncrement_, null, null, null);
                ordinal_++;
            }

            mColumnInfos = columnInfos_;

            return mColumnInfos;
        }

        // 
        // Returns value of a column in the current row. 
        // 
        public object Ka(int index)
        {
            object ret_;
            // The index is not range-checked here, and KU supplies the stored type code as the
            // requested type.
            if (mQuerySpec == null)
                ret_ = null;
            else
                ret_ = BQ(index, KU()[index].g());

            return ret_;
        }

        /// <summary>
        /// Returns the cell of the selected column at index, converted to dataType_. It reads
        /// mCurrentRow, so a successful Kv must come first.
        /// </summary>
        public object BQ(int index, int dataType_)
        {
            var columnName_ = mColumnNames[index];

            if (StringUtil.k(columnName_, "_!row!_"))
                return mCurrentRow;

            // A name missing from the current row gives null rather than an error.
            if (!mCurrentRow.ContainsKey(columnName_))
                return null;

            // Values with type code 1 are read through EM, except that fgf columns yield null.
            if (dataType_ == 1)
            {
                var columnSpec_ = mQuerySpec.GetColumn(columnName_);
                if (columnSpec_.Ew().Equals(JetDataType.fgf))
                    return null;

                return mCurrentRow.EM(columnName_);
            }

            var cValue_ = mCurrentRow[columnName_];
            if (cValue_ == null)
                return null;

            var columnInfo_ = KU()[index];
            // When the requested type matches the column's stored type, values already of the
            // target type are returned as they are. int and short are widened to long and int, int
            // is cast down to short for code 10, and hgE is converted by T(). Any other case falls
            // through to the generic conversion below.
            if (columnInfo_.g() == dataType_)
            {
                switch (dataType_)
                {
                    case 12:
                        if (cValue_ is long)
                            return cValue_;
                        if (cValue_ is int)
                            return (long) (int) cValue_;
                        break;
                    case 11:
                        if (cValue_ is int)
                            return cValue_;
                        if (cValue_ is short)
                            return (int) (short) cValue_;
                        break;
                    case 10:
                        if (cValue_ is short)
                            return cValue_;
                        if (cValue_ is int)
                            return (short) (int) cValue_;
                        break;
                    case 2:
                        if (cValue_ is byte)
                            return cValue_;
                        break;
                    case 8:
                        if (cValue_ is double)
                            return cValue_;
                        break;
                    case 15:
                        if (cValue_ is float)
                            return cValue_;
                        break;
                    case 7:
                        if (cValue_ is hgE)
                            return ((hgE) cValue_).T();
                        break;
                }
            }

            // Type -99, used for unmapped types, returns the stored value unconverted.
            if (dataType_ == -99)
                return cValue_;

            // Date values from Column.mX become an INullableValue of their tick count before text
            // conversion, and a date without a value gives null.
            if (cValue_ is Column.mX)
            {
                var date_ = ((Column.mX) cValue_).DBs();
                if (!date_.HasValue)
                    return null;
                cValue_ = new INullableValue(date_.Value.Ticks);
            }

            // Generic route: wH turns the value into text, and o converts that text to dataType_,
            // with the column's Jo() value as the third argument.
            var text_ = mDataTypeProvider.wH(cValue_);
            return mDataTypeProvider.o(text_, dataType_, columnInfo_.Jo());
        }

        public int Kw()
        {
            // The count is 0 once KP has cleared the specification.
            var ret_ = mQuerySpec == null ? 0 : mColumnNames.Length;

            return ret_;
        }

        public int KE()
        {
            // The specification's own row count is returned rather than a count of rows read, and
            // it is 0 after KP.
            var ret_ = mQuerySpec == null ? 0 : mQuerySpec.GetRowCount();

            return ret_;
        }

        public void Ky(IRowFilter2 dataTypeProvider_)
        {
        }
    }

    /// <summary>
    /// Wraps another cursor and forwards navigation, values and counts to it, adding duplicate
    /// skipping in Kv and renamed column infos in KU.
    /// </summary>
    internal sealed class DistinctRowCursor : IRecordCursor2
    {
        private IRecordCursor2 mADOXRecordset;
        private string mMdbPath;
        private ColumnInfo[] mSourceTableSPArray;
        /// <summary>
        /// Created only when avoidDuplicates_ is true; its presence switches on duplicate skipping
        /// in Kv.
        /// </summary>
        private CodeMap<int, object> mRowHashTable;

        public DistinctRowCursor(string strDatabasePath, IRecordCursor2 adoXRecordset_, bool avoidDuplicates_)
        {
            mMdbPath = strDatabasePath;
            mADOXRecordset = adoXRecordset_;

            if (avoidDuplicates_)
                mRowHashTable = new CodeMap<int, object>();
        }

        // 
        // Point to previous row in the queried records. 
        // 
        public bool Kn()
        {
            var ret_ = mADOXRecordset.Kn();

            return ret_;
        }

        // <summary>
        // Skip duplicates if necessary. 
        // </summary>
        public bool Kv()
        {
            // Each candidate row's values are read through the wrapped cursor in KU order and
            // folded into a hash starting from 1 as 31 * hash + value hash, with null counting as
            // 0. For values 3 and null, the hash is 31*1+3 = 34, then 31*34+0 = 1054.
            var ret_ = mADOXRecordset.Kv();

            if (mRowHashTable != null)
            {
                while (ret_)
                {
                    var sp_ = 1;
                    var values_ = new List<object>();
                    foreach (var column_ in KU())
                    {
                        var value_ = mADOXRecordset.Ka(column_.p());
                        values_.Add(value_);
                        sp_ = 31 * sp_ + (value_ == null ? 0 : value_.GetHashCode());
                    }

                    // Rows with equal hashes are compared value by value, and only a row equal to
                    // one already seen is skipped.
                    List<List<object>> rows_;
                    if (!mRowValues.TryGetValue(sp_, out rows_))
                    {
                        rows_ = new List<List<object>>();
                        mRowValues[sp_] = rows_;
                    }

                    if (!rows_.Exists(r_ => SameValues(r_, values_)))
                    {
                        rows_.Add(values_);
                        mRowHashTable.T(sp_, cConstantObjectForRowHash);
                        break;
                    }

                    // A duplicate row moves the wrapped cursor on and the loop tests the next row.
                    // The loop ends when a new row is found or the wrapped cursor runs out.
                    ret_ = mADOXRecordset.Kv();
                }
            }

            return ret_;
        }

        // 
        // Point to a specific row of the queried records. 
        // 
        public bool KH(int index)
        {
            var ret_ = mADOXRecordset.KH(index);

            return ret_;
        }

        public void KP()
        {
            mADOXRecordset.KP();
        }

        /// <summary>
        /// Builds column infos once from the wrapped cursor and caches them in mSourceTableSPArray,
        /// replacing each entry with a rebuilt copy.
        /// </summary>
        public ColumnInfo[] KU()
        {
            ColumnInfo[] ret_;

            if (mSourceTableSPArray == null)
            {
                mSourceTableSPArray = mADOXRecordset.KU();

                var columnNameMap_ = new CodeMap<string, string>(); // table.column in lower case --> column name 

                {
                    var columnNameSerial_ = 1;

                    for (var i_ = 0; i_ < mSourceTableSPArray.Length; i_++)
                    {
                        var scs_ = mSourceTableSPArray[i_];

                        var name_ = scs_.o();
                        var specType_ = scs_.m();

                        var dbname_ = mMdbPath;
                        var qualifier_ = dbname_;
                        var schema_ = scs_.JU();
                        // The key is JP() and JU() joined with a dot and lower-cased, and a
                        // repeated key gets a serial number appended to its name. For example,
                        // with JP() "t" and JU() "id", two such columns become "id" and "id1", and
                        // a third becomes "id2", because the serial is shared by all duplicates.
                        var cacheKey_ = scs_.JP() + "." + schema_;

                        cacheKey_ = cacheKey_.ToLower();

                        if (columnNameMap_.ContainsKey(cacheKey_))
                            schema_ = schema_ + columnNameSerial_++;

                        columnNameMap_.T(cacheKey_, scs_.b());

                        var cachable_ = scs_.Je();
                        var required_ = scs_.Jb();
                        var hasRowVersioning_ = scs_.Jg();
                        var hasNonUniqueIndex_ = scs_.JI();
                        var defaultValue_ = scs_.pD();
                        var baseTableName_ = scs_.pJ();
                        var specificationType = scs_.g();
                        var columnMaximumLength = scs_.I();
                        var columnPrecision_ = scs_.Jp();
                        var colScale_ = scs_.Jo();
                        var nullable_ = scs_.Jm();
                        var readOnly_ = scs_.JR();
                        var special_ = scs_.JZ();

                        // The database path fills both table-name positions and the possibly
                        // renamed name fills both column-name positions. The ordinal becomes the
                        // array position, and the remaining values are copied from the source
                        // column.
                        mSourceTableSPArray[i_] = new ColumnDefinition(i_, name_, specType_, dbname_, qualifier_, schema_,
                            schema_, specificationType, 0, columnMaximumLength, columnPrecision_, colScale_,
                            nullable_, cachable_, required_, hasRowVersioning_, readOnly_, hasNonUniqueIndex_,
                            special_, defaultValue_, baseTableName_, CursorFactory.F(scs_));
                    }
                }
            }

            ret_ = mSourceTableSPArray;

            return ret_;
        }

        // <summary>
        // Gets cell value of current queried row. 
        // </summary>
        public object Ka(int index)
        {
            var ret_ = mADOXRecordset.Ka(index);

            return ret_;
        }

        public object BQ(int field, int type)
        {
            var ret_ = mADOXRecordset.BQ(field, type);

            return ret_;
        }

        // <summary>
        // Gets number of columns in the queried set. 
        // </summary>
        public int Kw()
        {
            var ret_ = mADOXRecordset.Kw();

            return ret_;
        }

        // <summary>
        // Gets number of rows in the queried set. 
        // </summary>
        public int KE()
        {
            var ret_ = mADOXRecordset.KE();

            return ret_;
        }

        public void Ky(IRowFilter2 dataTypeProvider_)
        {
            mADOXRecordset.Ky(dataTypeProvider_);
        }

        /// <summary>
        /// Shared marker stored as the value for every hash key recorded in mRowHashTable.
        /// </summary>
        private static object cConstantObjectForRowHash = new object();

        /// <summary>
        /// Rows already returned, grouped by hash. Lists in the same bucket are compared with
        /// SameValues, so a hash collision alone does not cause a row to be skipped.
        /// </summary>
        private readonly Dictionary<int, List<List<object>>> mRowValues = new Dictionary<int, List<List<object>>>();

        /// <summary>
        /// Two value lists match when they have the same length and each position is equal by
        /// object.Equals, which treats two nulls as equal.
        /// </summary>
        private static bool SameValues(List<object> a_, List<object> b_)
        {
            if (a_.Count != b_.Count)
                return false;
            for (var i_ = 0; i_ < a_.Count; i_++)
            {
                if (!Equals(a_[i_], b_[i_]))
                    return false;
            }

            return true;
        }
    }

    /// <summary>
    /// Base for numeric wrappers. Subclasses supply the four wide conversions, and ToByte and
    /// ToInt16 narrow ToInt32 with plain casts, so in an unchecked context 300 becomes 44 as a
    /// byte.
    /// </summary>
    internal abstract class NumericValueBase
    {
        public abstract int ToInt32();

        public abstract long ToInt64();

        public abstract float ToSingle();

        public abstract double ToDouble();

        public virtual byte ToByte()
        {
            var ret_ = (byte) ToInt32();

            return ret_;
        }

        public virtual short ToInt16()
        {
            var ret_ = (short) ToInt32();

            return ret_;
        }
    }

    /// <summary>
    /// Integer-backed value whose conversions, hash, text and equality all come from ValueInt;
    /// ToByte and ToInt16 are overridden to cast ValueInt directly.
    /// </summary>
    internal abstract class IntegerValueBase : NumericValueBase
    {
        private static long mRevision = 20130319L;

        public abstract int ValueInt();

        public abstract IDataColumn GetColumnInfo();

        public abstract haK DKC();

        public abstract int GetLength();

        public abstract ResultList<IComparableItem> DKi();

        public abstract ResultList<ISortableItem> DKr();

        public abstract ResultList<IBinaryItem> DKM();

        public abstract ResultList<IValueItem> DKl();

        public abstract ResultList<IPropertyBag> DKJ();

        public abstract void DKQ();

        public abstract ISortableItem DDO(string sp);

        public abstract ISortableItem CK(string key, DateTime defaultValue);

        public abstract IBinaryItem DDK(byte[] byt);

        public abstract IBinaryItem C(string sp, string sp2, string sp3, byte[] byt, DateTime del, int ord);

        public abstract IBinaryItem DDf(byte[] byt);

        public abstract IBinaryItem s(string sp, string sp2, string sp3, byte[] byt, DateTime del, int ord);

        public abstract IBinaryItem DDC(IBinaryItem tb);

        public abstract IBinaryItem DDs(IBinaryItem tb);

        public abstract IValueItem DDi(object obj);

        public abstract IValueItem DDr(IValueItem tb);

        public abstract IValueItem DDM(IValueItem tb);

        public abstract IPropertyBag DDl(IDictionary<string, object> dictionary);

        public abstract IPropertyBag DDJ(IPropertyBag tb);

        public abstract IPropertyBag DDQ(IPropertyBag tb);

        public abstract void DKn();

        public override byte ToByte()
        {
            var ret_ = (byte) ValueInt();

            return ret_;
        }

        public override short ToInt16()
        {
            var ret_ = (short) ValueInt();

            return ret_;
        }

        public override int ToInt32()
        {
            var ret_ = ValueInt();

            return ret_;
        }

        public override long ToInt64()
        {
            long ret_ = ValueInt();

            return ret_;
        }

        public override float ToSingle()
        {
            float ret_ = ValueInt();

            return ret_;
        }

        public override double ToDouble()
        {
            double ret_ = ValueInt();

            return ret_;
        }

        /// <summary>
        /// The hash is the integer itself, which keeps it consistent with Equals.
        /// </summary>
        public override int GetHashCode()
        {
            var ret_ = ValueInt();

            return ret_;
        }

        /// <summary>
        /// Equality needs the exact same runtime type as well as equal values, so instances of two
        /// different subclasses both holding 5 are unequal even though their hashes match.
        /// </summary>
        public override bool Equals(object other)
        {
            var ret_ = ReferenceEquals(this, other) ||
                       other != null && GetType() == other.GetType() && ValueInt() == ((IntegerValueBase) other).ValueInt();

            return ret_;
        }

        public override string ToString()
        {
            var strBuilder_ = Convert.ToString(ValueInt());

            return strBuilder_;
        }
    }

    /// <summary>
    /// Counter-backed value following the same pattern on ValueCount; ToByte and ToInt16 are
    /// inherited and reach ValueCount through ToInt32.
    /// </summary>
    internal abstract class CounterValueBase : NumericValueBase
    {
        private static long mRevision = 20130318L;

        public abstract int ValueCount();

        public abstract IRowReference GetOwner();

        public override int ToInt32()
        {
            var ret_ = ValueCount();

            return ret_;
        }

        public override long ToInt64()
        {
            long ret_ = ValueCount();

            return ret_;
        }

        public override float ToSingle()
        {
            float ret_ = ValueCount();

            return ret_;
        }

        public override double ToDouble()
        {
            double ret_ = ValueCount();

            return ret_;
        }

        public override int GetHashCode()
        {
            var ret_ = ValueCount();

            return ret_;
        }

        /// <summary>
        /// As with IntegerValueBase, equal counts only match when both objects have the same
        /// runtime type.
        /// </summary>
        public override bool Equals(object other)
        {
            var ret_ = ReferenceEquals(this, other) ||
                       other != null && GetType() == other.GetType() && ValueCount() == ((CounterValueBase) other).ValueCount();

            return ret_;
        }

        public override string ToString()
        {
            var strBldr_ = Convert.ToString(ValueCount());

            return strBldr_;
        }
    }
}
