/*
 * Rewrites the wrapped result set's column descriptors from per-column info and column maps, then
 * widens the size of columns of certain type codes according to the query options. GetColumns does
 * all of this once and caches it; along the way it registers converters for columns whose map
 * changes their type. GetValue and GetValueAt consult those converters, so values are converted
 * only after GetColumns has run. Output ordinals equal wrapped ordinals, since every wrapped
 * column yields exactly one descriptor.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Text;
using System.Linq;

namespace DataProvider
{
    internal class MetadataColumnAdapter : ResultSet
    {
        /// <summary>
        /// Optional per-column info, looked up by the column's GetPassword name; may be null.
        /// </summary>
        private ColumnInfoCollection columnInfo;
        /// <summary>
        /// Optional column maps matched by Label; may be null.
        /// </summary>
        private ItemList2<ColumnSpec3> columnMaps;
        /// <summary>
        /// Cached output descriptors; Reset does not clear this, so the layout is fixed after the
        /// first GetColumns.
        /// </summary>
        private ConnectionSettings5[] columns;
        private ResultSet inner;
        /// <summary>
        /// Created only when some map changes a column's type; while null, every value read goes
        /// straight to the wrapped set.
        /// </summary>
        private ConverterTable converters;
        /// <summary>
        /// When set, every column is rebuilt with its AllowBatch flag cleared.
        /// </summary>
        private bool clearAllowBatch;
        private QueryOptions options;

        public MetadataColumnAdapter(ResultSet inner, ColumnInfoCollection columnInfo, ItemList2<ColumnSpec3> columnMaps, QueryOptions options, bool clearAllowBatch)
        {
            this.inner = inner;
            this.columnInfo = columnInfo;
            this.columnMaps = columnMaps;
            columns = null;
            this.options = options;
            this.clearAllowBatch = clearAllowBatch;
        }

        public bool IsClosed()
        {
            bool result = inner.IsClosed();
            return result;
        }

        public bool Read()
        {
            bool result = inner.Read();
            return result;
        }

        public bool IsNullAt(int ordinal)
        {
            bool result = inner.IsNullAt(ordinal);
            return result;
        }

        public void Reset()
        {
            inner.Reset();
        }

        public ConnectionSettings5[] GetColumns()
        {
            bool flag = columns != null;
            if (!flag)
            {
                // Without info or maps the wrapped descriptors are used as they are, though the
                // width rules below still apply.
                if (columnInfo != null || columnMaps != null)
                {
                    RecordList2<ConnectionSettings5> mapped = new RecordList2<ConnectionSettings5>();
                    ConnectionSettings5[] source = inner.GetColumns();
                    for (int index = 0; index < source.Length; index++)
                    {
                        ConnectionSettings5 column = source[index];

                        ColumnSpec3 map = this.FindColumnMap(column.GetPassword());
                        ConnectionSettings5 info = null;
                        if (columnInfo != null)
                        {
                            info = (columnInfo.q(column.GetPassword())) ? columnInfo.m(column.GetPassword()) : null;
                        }

                        // A column is rebuilt if a map names it, if its info disagrees on
                        // AllowBatch, or if clearAllowBatch is set; otherwise the original
                        // descriptor is kept.
                        flag = map != null || (info != null && column.AllowBatch() != info.AllowBatch());
                        flag = flag || this.clearAllowBatch;
                        if (flag)
                        {
                            // AllowBatch comes from the map's Unsigned value first, then from the
                            // info, then from the column itself, and clearAllowBatch overrides all
                            // three with false.
                            bool allowBatch = column.AllowBatch();
                            if (map != null)
                            {
                                allowBatch = map.Unsigned;
                            }
                            else if (info != null)
                            {
                                allowBatch = info.AllowBatch();
                            }

                            if (this.clearAllowBatch) { allowBatch = false; }

                            System.Collections.Generic.IList<string> optionList = OptionListHelpers.Flatten(column);

                            int dataType = column.GetPort();
                            // The type changes only when a map is present, StringUtil.vO does not
                            // hold for its SqlType, and DataTypeNames.K maps that SqlType to a
                            // code different from the column's own.
                            flag = map == null || StringUtil.vO(map.SqlType);
                            if (!flag)
                            {
                                flag = dataType == DataTypeNames.K(map.SqlType);
                                if (!flag)
                                {
                                    dataType = DataTypeNames.K(map.SqlType);
                                    // The table is sized by the wrapped column count and created
                                    // once, so later columns add to it rather than replace it.
                                    if (converters == null)
                                    {
                                        converters = new ConverterTable(source.Length);
                                    }

                                    // The converter is keyed by the new type, so a read with the
                                    // new type finds it; for example a column of type 1 remapped
                                    // to 16 gets a HexStringConverter at that ordinal.
                                    converters.Set(index, dataType, ColumnConverters.GetConverter(column.GetPort(), dataType));

                                    // The marker option is added as two consecutive entries on the
                                    // copied option list.
                                    optionList.Add("IsSpecifiedColumnDataType");
                                    optionList.Add("true");
                                }
                            }

                            // Size, precision and scale start from the column's GetRetryCount,
                            // GetRetryDelay and GetPoolSize values and go back into the same slots
                            // of the new descriptor.
                            int size = column.GetRetryCount();
                            int precision = column.GetRetryDelay();
                            int scale = column.GetPoolSize();

                            // For types where DataAccessBase.qU holds, size and precision are
                            // fixed at 255 and the map's Alias supplies the scale; for other types
                            // Alias supplies size and precision, default 255, and DefaultValue
                            // supplies the scale, default 0.
                            if (DataAccessBase.qU(dataType))
                            {
                                size = 255; precision = 255;
                                flag = map == null || StringUtil.vO(map.Alias);
                                if (!flag)
                                {
                                    scale = StringUtil.tk(map.Alias, 0);
                                }
                            }
                            else
                            {
                                flag = map == null || StringUtil.vO(map.Alias);
                                if (!flag)
                                {
                                    size = StringUtil.tk(map.Alias, 255);
                                    precision = StringUtil.tk(map.Alias, 255);
                                }

                                flag = map == null || StringUtil.vO(map.DefaultValue);
                                if (!flag)
                                {
                                    scale = StringUtil.tk(map.DefaultValue, 0);
                                }
                            }

                            mapped.Add(new ExtendedSettings(column.GetId(), column.GetHost(), column.GetDatabase(), column.GetUsername(), column.GetDisplayName(), column.GetPassword(), column.GetUnitName(), dataType, column.GetTimeout(), size, precision, scale, column.AllowNulls(), column.IsPooled(), column.UseCache(), column.TrackChanges(), column.ForceEncryption(), allowBatch, column.LogQueries(), column.GetCharset(), column.GetCollation(), optionList));
                        }
                        else
                        {
                            mapped.Add(column);
                        }
                    }

                    columns = mapped.ToArray();
                }
                else
                {
                    columns = inner.GetColumns();
                }

                // With a positive Offset, columns of type 16 or 23 that are not AllowBatch and
                // whose size exceeds Offset get size Int32.MaxValue; for example Offset 4000
                // widens a size of 8000 but keeps one of exactly 4000.
                flag = options.Offset <= 0;
                if (!flag)
                {
                    RecordList2<ConnectionSettings5> widened = new RecordList2<ConnectionSettings5>();
                    ConnectionSettings5[] current = columns;
                    for (int index = 0; index < current.Length; index++)
                    {
                        ConnectionSettings5 column = current[index];
                        flag = column.GetPort() != 16 && column.GetPort() != 23 && column.GetPort() != 16 || column.AllowBatch() || !(column.GetRetryCount() > options.Offset);
                        if (!flag)
                        {
                            widened.Add(new ExtendedSettings(column.GetId(), column.GetHost(), column.GetDatabase(), column.GetUsername(), column.GetDisplayName(), column.GetPassword(), column.GetUnitName(), column.GetPort(), column.GetTimeout(), System.Int32.MaxValue, column.GetRetryDelay(), column.GetPoolSize(), column.AllowNulls(), column.IsPooled(), column.UseCache(), column.TrackChanges(), column.ForceEncryption(), column.AllowBatch(), column.LogQueries(), column.GetCharset(), column.GetCollation(), OptionListHelpers.Flatten(column)));
                        }
                        else
                        {
                            widened.Add(column);
                        }
                    }

                    columns = widened.ToArray();
                }

                // Rank applies the same widening to type 1 columns, comparing their size against
                // Rank instead.
                flag = options.Rank <= 0;
                if (!flag)
                {
                    RecordList2<ConnectionSettings5> widened = new RecordList2<ConnectionSettings5>();
                    ConnectionSettings5[] current = columns;
                    for (int index = 0; index < current.Length; index++)
                    {
                        ConnectionSettings5 column = current[index];
                        flag = column.GetPort() != 1 && column.GetPort() != 1 || column.AllowBatch() || !(column.GetRetryCount() > options.Rank);
                        if (!flag)
                        {
                            widened.Add(new ExtendedSettings(column.GetId(), column.GetHost(), column.GetDatabase(), column.GetUsername(), column.GetDisplayName(), column.GetPassword(), column.GetUnitName(), column.GetPort(), column.GetTimeout(), System.Int32.MaxValue, column.GetRetryDelay(), column.GetPoolSize(), column.AllowNulls(), column.IsPooled(), column.UseCache(), column.TrackChanges(), column.ForceEncryption(), column.AllowBatch(), column.LogQueries(), column.GetCharset(), column.GetCollation(), OptionListHelpers.Flatten(column)));
                        }
                        else
                        {
                            widened.Add(column);
                        }
                    }

                    columns = widened.ToArray();
                }
            }

            ConnectionSettings5[] result = columns;
            return result;
        }

        /// <summary>
        /// A stored pass-through converter means the type changed without a dedicated conversion,
        /// so the wrapped set is asked for the value in the new type; any other converter converts
        /// the plain GetValue result.
        /// </summary>
        public object GetValue(int ordinal)
        {
            if (converters != null)
            {
                ConnectionSettings5[] current = GetColumns();
                ValueConverter converter = converters.Get(ordinal, current[ordinal].GetPort());
                if (converter != null)
                {
                    if (ColumnConverters.DefaultConverter.Equals(converter))
                    {
                        return inner.GetValueAt(ordinal, current[ordinal].GetPort());
                    }

                    return converter.Convert(inner.GetValue(ordinal), options);
                }
            }

            object value = inner.GetValue(ordinal);
            return value;
        }

        /// <summary>
        /// The converter is looked up by the type the caller asks for, so a read with a type whose
        /// slot holds no converter goes to the wrapped set directly.
        /// </summary>
        public object GetValueAt(int ordinal, int dataType)
        {
            if (converters != null)
            {
                ValueConverter converter = converters.Get(ordinal, dataType);
                if (converter != null && !ColumnConverters.DefaultConverter.Equals(converter))
                {
                    return converter.Convert(inner.GetValue(ordinal), options);
                }
            }

            object value = inner.GetValueAt(ordinal, dataType);
            return value;
        }

        public int GetFieldCount()
        {
            int result = inner.GetFieldCount();
            return result;
        }

        public int GetRecordCount()
        {
            int result = inner.GetRecordCount();
            return result;
        }

        public void SetCallback(IConnectionHandler handler)
        {
            inner.SetCallback(handler);
        }

        /// <summary>
        /// Returns the first map whose Label matches name through StringUtil.tA, or null when there
        /// are no maps or no match; the enumerator is disposed even on the early return.
        /// </summary>
        private ColumnSpec3 FindColumnMap(string name)
        {
            if (columnMaps != null)
            {
                ItemListEnumerator<ColumnSpec3> enumerator = columnMaps.GetEnumerator();
                try
                {

                    for (; enumerator.MoveNext();)
                    {
                        ColumnSpec3 map = enumerator.Current;
                        if (StringUtil.tA(name, map.Label))
                        {
                            return map;
                        }
                    }
                }
                finally
                {
                    if (enumerator != null)
                    {
                        enumerator.Dispose();
                    }
                }
            }

            return null;
        }
    }
}
