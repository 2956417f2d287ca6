/*
 * Wraps a LogicalChangeReader and presents its rows with three extra marker columns: an active
 * flag, a start time and an end time. GetColumns builds and caches the extended column list. It
 * must run before GetValue, which indexes into that cache. Read advances the inner reader and
 * loads the current row's transaction info, and ReadValue maps the marker positions onto the inner
 * reader's values and commit time.
 */
namespace QueryEngine
{
    internal sealed class SyncMarkerReader : DbConnection2
    {
        private ExtendedDescriptor[] columns;
        private LogicalChangeReader reader;

        public SyncMarkerReader(LogicalChangeReader changeReader)
        {   

            this.reader = changeReader;
        }
        public bool HasNext()
        {
            bool result = this.reader.AtEnd();
            return result;
        }
        public bool Read()
        {
            bool result;
            // Transaction info is loaded only when the inner reader has advanced.
            bool flag = !(this.reader.Advance());
            if (!flag)
            {
                result = true;
                this.reader.ReadTransactionInfo();
            }
            else
            {
                result = false;
            }
            return result;
        }
        public bool IsNull(int index)
        {
            bool result = this.reader.IsColumnNullable(index);
            return result;
        }
        public void Close()
        {
            this.reader.Dispose();
        }
        /// <summary>
        /// Built once: the inner reader's columns are copied except the last, then three markers
        /// are placed at the highest copied ordinal plus one, two and three, in an array two slots
        /// longer than the source.
        /// </summary>
        public ColumnMetadata[] GetColumns()
        {
            bool flag = !(this.columns == null);
            ColumnMetadata[] source;
            ExtendedDescriptor[] descriptors;
            int maxOrdinal, index;
            ColumnMetadata[] result;
            if (!flag)
            {
                source = this.reader.GetColumns();
                descriptors = new ExtendedDescriptor[source.Length + 2];
                maxOrdinal = source[0].GetOrdinal();
                index = 0;
                while (index < source.Length - 1)
                {
                    descriptors[index] = new ExtendedDescriptor(source[index].GetOrdinal(), source[index].GetName(), source[index].GetQualifier(), source[index].GetSchemaName(), source[index].GetSchemaName(), source[index].GetDisplayName(), source[index].GetDisplayName(), source[index].GetPrecision(), source[index].GetScale(), source[index].GetMaxLength(), source[index].GetFieldSize(), source[index].GetStoreIndex(), false, false, false, true, false, false, false, source[index].GetStoreTypeName(), source[index].GetCollationName(), NameValueHelper.ToPairList(source[index]));
                    maxOrdinal = source[index].GetOrdinal() > maxOrdinal ? source[index].GetOrdinal() : maxOrdinal;
                    index++;
                }
                // For four source columns with ordinals 0–3, the loop copies 0–2 and maxOrdinal
                // ends at 2. The markers land at indexes 3, 4 and 5 of the six-slot array, so the
                // active marker takes the last source column's place.
                descriptors[maxOrdinal + 1] = new ExtendedDescriptor(maxOrdinal + 1, source[0].GetName(), source[0].GetQualifier(), source[0].GetSchemaName(), source[0].GetSchemaName(), "_cdatasync_active", "_cdatasync_active", 3, 0, 5, 0, 0, false, false, false, true, false, false, false, "", null, null);
                descriptors[maxOrdinal + 2] = new ExtendedDescriptor(maxOrdinal + 2, source[0].GetName(), source[0].GetQualifier(), source[0].GetSchemaName(), source[0].GetSchemaName(), "_cdatasync_start", "_cdatasync_start", 6, 0, 2, 0, 0, false, false, false, true, false, false, false, null, null, null);
                descriptors[maxOrdinal + 3] = new ExtendedDescriptor(maxOrdinal + 3, source[0].GetName(), source[0].GetQualifier(), source[0].GetSchemaName(), source[0].GetSchemaName(), "_cdatasync_end", "_cdatasync_end", 6, 0, 2, 0, 0, false, false, false, true, false, false, false, null, null, null);
                this.columns = descriptors;
            }

            result = this.columns;
            return result;
        }
        public object GetValue(int index)
        {
            // The descriptor's precision is passed as the type argument, so GetColumns must have
            // run first.
            object result = this.ReadValue(index, this.columns[index].GetPrecision());
            return result;
        }
        /// <summary>
        /// Positions count from the end of the cached array: third from last returns the negation
        /// of the inner value at that index, and second from last returns the commit time. Every
        /// other position, the last one included, comes straight from the inner reader.
        /// </summary>
        public object ReadValue(int index, int type)
        {
            object value, result;
            bool flag = !(index == this.columns.Length - 3);
            if (!flag)
            {
                result = !(bool)this.reader.ConvertValue(index, type);
            }
            else
            {
                flag = !(index == this.columns.Length - 2);
                if (!flag)
                {
                    result = this.reader.GetCommitTime();
                }
                else
                {
                    value = this.reader.ConvertValue(index, type);
                    result = value;
                }
            }
            return result;
        }
        /// <summary>
        /// Zero until GetColumns has built the column cache.
        /// </summary>
        public int GetFieldCount()
        {
            int result;
            bool flag = this.columns == null;
            if (!flag)
            {
                result = this.columns.Length;
            }
            else
            {
                result = 0;
            }
            return result;
        }
        public int GetRecordsAffected()
        {
            int result = this.reader.GetRowCount();
            return result;
        }
  
        /// <summary>
        /// Hands the sink to the inner reader through SetContext; unlike the parameterless Close,
        /// it does not dispose the inner reader.
        /// </summary>
        public void Close(IStateSink sink)
        {
            this.reader.SetContext(sink);
        }
    }
}
