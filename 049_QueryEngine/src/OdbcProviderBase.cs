/*
 * Supplies a fixed type table for a provider named odbc, along with default per-column hooks.
 * SetContext and GetContext keep one AdapterOptions, and SetName stores the provider name that
 * GetEntries checks. GetEntries returns null unless StringUtil.Qn holds for "odbc" and that stored
 * name, so SetName has to be called first; until then the name is null. GetName, HasEntry and
 * Process return null, false and null here and are virtual so subclasses can replace them.
 */
using System;
using System.Data.SqlTypes;
using System.IO.Compression;

namespace QueryEngine
{
    internal abstract class OdbcProviderBase : IEntryHandler, IContextHolder
    {
        /// <summary>
        /// Options handed in by SetContext; nothing here reads them except GetContext.
        /// </summary>
        private AdapterOptions context;
        /// <summary>
        /// Set only by SetName and null until then.
        /// </summary>
        private string providerName;

        /// <summary>
        /// Stores the options as given; a later call replaces them.
        /// </summary>
        public void SetContext(AdapterOptions options)
        {
            this.context = options;
        }

        public AdapterOptions GetContext()
        {
            AdapterOptions result = this.context;
            return result;
        }

        /// <summary>
        /// Virtual, so a subclass can change how the name is kept.
        /// </summary>
        public virtual void SetName(string name)
        {
            providerName = name;
        }

        /// <summary>
        /// Builds the table on every call, so each caller gets a new array it may change without
        /// affecting later calls. Entry order is fixed: the integer types first, then the floating
        /// and exact numeric types, bit, the date and time types, varchar, binary and uuid.
        /// </summary>
        public virtual DataTypeInfo[] GetEntries()
        {
            if (!StringUtil.Qn("odbc", providerName))
            {
                return null;
            }

            // Fifteen slots, one per type name from tinyint through uuid; the size has to grow if
            // an entry is added.
            DataTypeInfo[] d = new DataTypeInfo[15];
            d[0] = new DataTypeInfo(
                "tinyint", 2, 3, (string)null, (string)null, (string)null, 1, new System.Nullable<bool>(false), 2, 
                new System.Nullable<bool>(false), new System.Nullable<bool>(false), 
                new System.Nullable<bool>(false), "tinyint", 
                new System.Nullable<int>(0), new System.Nullable<int>(0), default(System.Nullable<int>), new System.Nullable<int>(10));
            d[1] = new DataTypeInfo(
                "smallint", 10, 5, (string)null, (string)null, (string)null, 1, new System.Nullable<bool>(false), 2, 
                new System.Nullable<bool>(false), new System.Nullable<bool>(false), 
                new System.Nullable<bool>(false), "smallint", 
                new System.Nullable<int>(0), new System.Nullable<int>(0), default(System.Nullable<int>), new System.Nullable<int>(10));
            d[2] = new DataTypeInfo(
                "int", 11, 10, (string)null, (string)null, (string)null, 1, new System.Nullable<bool>(false), 2, 
                new System.Nullable<bool>(false), new System.Nullable<bool>(false), 
                new System.Nullable<bool>(false), "int", 
                new System.Nullable<int>(0), new System.Nullable<int>(0), default(System.Nullable<int>), new System.Nullable<int>(10));
            d[3] = new DataTypeInfo(
                "bigint", 12, 19, (string)null, (string)null, (string)null, 1, new System.Nullable<bool>(false), 2, 
                new System.Nullable<bool>(false), new System.Nullable<bool>(false), 
                new System.Nullable<bool>(false), "bigint", 
                new System.Nullable<int>(0), new System.Nullable<int>(0), default(System.Nullable<int>), new System.Nullable<int>(10));
            d[4] = new DataTypeInfo(
                "float", 15, 7, (string)null, (string)null, (string)null, 1, new System.Nullable<bool>(false), 2, 
                new System.Nullable<bool>(false), new System.Nullable<bool>(false), 
                new System.Nullable<bool>(false), "float", 
                default(System.Nullable<int>), default(System.Nullable<int>), default(System.Nullable<int>), new System.Nullable<int>(2));
            d[5] = new DataTypeInfo(
                "double", 8, 15, (string)null, (string)null, (string)null, 1, new System.Nullable<bool>(false), 2, 
                new System.Nullable<bool>(false), new System.Nullable<bool>(false), 
                new System.Nullable<bool>(false), "double", 
                default(System.Nullable<int>), default(System.Nullable<int>), default(System.Nullable<int>), new System.Nullable<int>(10));
            d[6] = new DataTypeInfo(
                "numeric", 21, 38, (string)null, (string)null, (string)null, 1, new System.Nullable<bool>(false), 2, 
                new System.Nullable<bool>(false), new System.Nullable<bool>(false), 
                new System.Nullable<bool>(false), "numeric", 
                new System.Nullable<int>(0), new System.Nullable<int>(38), default(System.Nullable<int>), new System.Nullable<int>(10));
            d[7] = new DataTypeInfo(
                "decimal", 7, 38, (string)null, (string)null, (string)null, 1, new System.Nullable<bool>(false), 2, 
                new System.Nullable<bool>(false), new System.Nullable<bool>(false), 
                new System.Nullable<bool>(false), "decimal", 
                new System.Nullable<int>(0), new System.Nullable<int>(38), default(System.Nullable<int>), new System.Nullable<int>(10));
            // The bit entry, like the date, time, varchar, binary and uuid entries, leaves two of
            // its nullable flags unset where the numeric entries pass false.
            d[8] = new DataTypeInfo(
                "bit", 3, 1, (string)null, (string)null, (string)null, 1, new System.Nullable<bool>(false), 2, 
                default(System.Nullable<bool>), new System.Nullable<bool>(false), 
                default(System.Nullable<bool>), "bit", 
                new System.Nullable<int>(0), new System.Nullable<int>(0), default(System.Nullable<int>), default(System.Nullable<int>));
            // The date, datetime, time and varchar entries pass a single-quote string in the
            // fourth and fifth arguments where the other entries pass null, and pass 3 rather than
            // 2 in the ninth argument.
            d[9] = new DataTypeInfo(
                "date", 5, 10, "'", "'", (string)null, 1, new System.Nullable<bool>(false), 3, default(System.Nullable<bool>), 
                new System.Nullable<bool>(false), default(System.Nullable<bool>), 
                "date", default(System.Nullable<int>), new System.Nullable<int>(0), new System.Nullable<int>(1), default(System.Nullable<int>));
            d[10] = new DataTypeInfo(
                "datetime", 6, 27, "'", "'", (string)null, 1, new System.Nullable<bool>(false), 3, default(System.Nullable<bool>), 
                new System.Nullable<bool>(false), default(System.Nullable<bool>), 
                "datetime", new System.Nullable<int>(0), new System.Nullable<int>(7), new System.Nullable<int>(3), default(System.Nullable<int>));
            d[11] = new DataTypeInfo(
                "time", 17, 16, "'", "'", (string)null, 1, new System.Nullable<bool>(false), 3, default(System.Nullable<bool>), 
                new System.Nullable<bool>(false), default(System.Nullable<bool>), 
                "time", new System.Nullable<int>(0), new System.Nullable<int>(7), new System.Nullable<int>(0), default(System.Nullable<int>));
            d[12] = new DataTypeInfo(
                "varchar", 16, 2000, "'", "'", (string)null, 1, new System.Nullable<bool>(false), 3, default(System.Nullable<bool>), 
                new System.Nullable<bool>(false), default(System.Nullable<bool>), 
                "varchar", default(System.Nullable<int>), default(System.Nullable<int>), default(System.Nullable<int>), default(System.Nullable<int>));
            d[13] = new DataTypeInfo(
                "binary", 1, 2000, (string)null, (string)null, (string)null, 1, new System.Nullable<bool>(false), 2, 
                default(System.Nullable<bool>), new System.Nullable<bool>(false), 
                default(System.Nullable<bool>), "binary", default(System.Nullable<int>), 
                default(System.Nullable<int>), default(System.Nullable<int>), default(System.Nullable<int>));
            d[14] = new DataTypeInfo(
                "uuid", 9, 2000, (string)null, (string)null, (string)null, 1, new System.Nullable<bool>(false), 2, 
                default(System.Nullable<bool>), new System.Nullable<bool>(false), 
                default(System.Nullable<bool>), "binary", default(System.Nullable<int>), default(System.Nullable<int>), default(System.Nullable<int>), 
                default(System.Nullable<int>));
            // The array is returned as built and is not cached on the instance.
            return d;
        }

        /// <summary>
        /// Default: no name for any column.
        /// </summary>
        public virtual string GetName(ColumnMetadata column)
        {
            return null;
        }

        /// <summary>
        /// Default: false for every column and index.
        /// </summary>
        public virtual bool HasEntry(ColumnMetadata column, int index)
        {
            return false;
        }

        /// <summary>
        /// Default: ignores the value and returns null.
        /// </summary>
        public virtual object Process(object value, ColumnMetadata column, int index)
        {
            return null;
        }
    }
}
