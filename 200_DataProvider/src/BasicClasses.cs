/*
 * Defines providers that compute schema values from the fields of a ResultSet row, plus small
 * holder classes for tables, columns and parameters. Each provider overrides GetValue, which reads
 * named fields through ReaderDefaults.B, passes them to StringUtil.tk with -1, and picks a result
 * by data type code. Each also overrides GetColumn, which builds a descriptor once through
 * ReaderDefaults.A and caches it in a private field. The base class SchemaValueProvider implements
 * IResultFactory with null or false results, and no provider here overrides GetTable or
 * ShouldSkip. ColumnSet groups ColumnDefinition2 entries under a name, SchemaParameter ties a name
 * and alias to an optional IResultFactory, and OrdinalComparer orders ConnectionSettings5 by
 * GetId.
 */
using System;
using System.Collections.Generic;

namespace DataProvider
{
    // This is the base class for all conversion operations.
    // By default it supplies no value, no column and no table.
    internal abstract class SchemaValueProvider : IResultFactory
    {
        /// <summary>
        /// Protected, so only derived providers can create an instance.
        /// </summary>
        protected SchemaValueProvider()
        {
        }

        /// <summary>
        /// Gives null for every row; each provider below replaces it with a calculation over the
        /// row's fields.
        /// </summary>
        public virtual Object GetValue(EngineContextBase context, ResultSet row)
        {
            Object value = null;
            return value;
        }

        /// <summary>
        /// Each provider below overrides this with a cached descriptor, so this null is only seen
        /// from a provider that keeps the default.
        /// </summary>
        public virtual ColumnDescriptor2 GetColumn(EngineContextBase context)
        {
            ColumnDescriptor2 column = null;
            return column;
        }

        /// <summary>
        /// No provider in this file overrides this, so all of them report a null table.
        /// </summary>
        public virtual IDataNode GetTable(EngineContextBase context)
        {
            IDataNode table = null;
            return table;
        }

        /// <summary>
        /// Defaults to false, and no provider in this file overrides it.
        /// </summary>
        public virtual bool ShouldSkip()
        {
            bool skip = false;
            return skip;
        }
    }

    // Maps the numeric parameter direction to its name ("IN", "OUT", "INOUT", "RETURN").
    internal sealed class ParameterDirectionProvider : SchemaValueProvider
    {
        /// <summary>
        /// Cached descriptor, left null until the first GetColumn call.
        /// </summary>
        private ColumnDescriptor2 column;

        public override Object GetValue(EngineContextBase context, ResultSet row)
        {
            // The Direction field is read with code 16 and converted with -1 as the second
            // argument; the result selects a name in the switch below.
            int direction = StringUtil.tk((System.String)ReaderDefaults.B(row, "Direction", 16), -1);

            Object result;
            // Several codes share a name: 0 and 2 both give INOUT, and 3 and 4 both give OUT. For
            // example, code 4 yields OUT and code 5 yields RETURN.
            switch (direction)
            {
                case 0:
                    {
                        result = "INOUT";
                        break;
                    }
                case 1:
                    {
                        result = "IN";
                        break;
                    }
                case 2:
                    {
                        result = "INOUT";
                        break;
                    }
                case 3:
                    {
                        result = "OUT";
                        break;
                    }
                case 4:
                    {
                        result = "OUT";
                        break;
                    }
                case 5:
                    {
                        result = "RETURN";
                        break;
                    }
                // Any code outside 0 to 5, including -1, reports IN.
                default:
                    {
                        result = "IN";
                        break;
                    }
            }
            return result;
        }

        public override ColumnDescriptor2 GetColumn(EngineContextBase context)
        {
            // Built once on the first call; later calls return the same instance and do not use
            // their context argument.
            if (this.column == null)
            {
                // Code 16 is also used by TableTypeProvider and UnicodeFlagProvider, the other
                // providers that return strings.
                this.column = ReaderDefaults.A(context, 16);
            }
            return this.column;
        }
    }

    // Reports "TABLE" as "BASE TABLE" and passes other table types through.
    internal sealed class TableTypeProvider : SchemaValueProvider
    {
        private ColumnDescriptor2 column;

        public override Object GetValue(EngineContextBase context, ResultSet row)
        {
            string tableType = (System.String)ReaderDefaults.B(row, "TableType", 16);
            Object result;
            // The value is replaced only when StringUtil.tA matches it against TABLE; any other
            // value is returned as read.
            if (StringUtil.tA(tableType, "TABLE"))
            {
                result = "BASE TABLE";
            }
            else
            {
                result = tableType;
            }
            return result;
        }

        public override ColumnDescriptor2 GetColumn(EngineContextBase context)
        {
            if (column == null)
            {
                column = ReaderDefaults.A(context, 16);
            }
            return column;
        }
    }

    //
    //   Integer conversion that gives datatype precision
    //
    internal sealed class NumericPrecisionProvider : SchemaValueProvider
    {
        private ColumnDescriptor2 column;

        public override Object GetValue(EngineContextBase context, ResultSet row)
        {
            // Both fields are converted with -1 as the second argument, and the check below
            // rejects -1 or less.
            int precision = StringUtil.tk((System.String)ReaderDefaults.B(row, "NumericPrecision", 16), -1);
            int dataType = StringUtil.tk((System.String)ReaderDefaults.B(row, "DataType", 16), -1);

            Object result = null;
            // Precision is reported only if it is above -1 and the type code is one of 7, 8, 10,
            // 11, 12, 14, 15 or 21. For example, precision 10 with type 11 gives a boxed 10, while
            // the same precision with type 5 gives null.
            if (precision > -1)
            {
                switch (dataType)
                {
                    case 7:
                    case 8:
                    case 10:
                    case 11:
                    case 12:
                    case 14:
                    case 15:
                    case 21:
                        {
                            result = precision;
                            break;
                        }
                }
            }
            return result;
        }

        public override ColumnDescriptor2 GetColumn(EngineContextBase context)
        {
            if (this.column == null)
            {
                // Code 11 is used by every provider in this file that returns integers.
                this.column = ReaderDefaults.A(context, 11);
            }
            return this.column;
        }
    }

    /// <summary>
    /// Scale provider that supplies a default when the row's scale is -1 or lower, for type codes
    /// 5, 6 and 17 only.
    /// </summary>
    internal sealed class NumericScaleDefaultProvider : SchemaValueProvider
    {
        private ColumnDescriptor2 column;

        public override Object GetValue(EngineContextBase context, ResultSet row)
        {
            int scale = StringUtil.tk((System.String)ReaderDefaults.B(row, "NumericScale", 16), -1);
            int dataType = StringUtil.tk((System.String)ReaderDefaults.B(row, "DataType", 16), -1);

            Object result;
            // Codes 5 and 6 default a missing scale to 6, and code 17 defaults it to 0. For
            // example, type 5 with scale -1 gives 6, and type 5 with scale 3 gives 3. Every other
            // code gives null whatever the scale.
            switch (dataType)
            {
                case 5:
                case 6:
                    {
                        result = scale <= -1 ? 6 : scale;
                        break;
                    }
                case 17:
                    {
                        result = scale <= -1 ? 0 : scale;
                        break;
                    }
                default:
                    {
                        result = null;
                        break;
                    }
            }
            return result;
        }

        public override ColumnDescriptor2 GetColumn(EngineContextBase context)
        {
            if (column == null)
            {
                column = ReaderDefaults.A(context, 11);
            }
            return column;
        }
    }

    //
    //   Integer conversion that gives datatype scale
    //
    internal sealed class NumericScaleProvider : SchemaValueProvider
    {
        private ColumnDescriptor2 column;

        public override Object GetValue(EngineContextBase context, ResultSet row)
        {
            int scale = StringUtil.tk((System.String)ReaderDefaults.B(row, "NumericScale", 16), -1);
            int dataType = StringUtil.tk((System.String)ReaderDefaults.B(row, "DataType", 16), -1);

            Object result = null;
            // Scale 0 passes this check, so type 14 with scale 0 returns 0, while scale -1 returns
            // null for every type.
            if (scale > -1)
            {
                // These are the same type codes as in the precision providers; any other code
                // leaves the result null.
                switch (dataType)
                {
                    case 7:
                    case 8:
                    case 10:
                    case 11:
                    case 12:
                    case 14:
                    case 15:
                    case 21:
                        {
                            result = scale;
                            break;
                        }
                }
            }
            return result;
        }

        public override ColumnDescriptor2 GetColumn(EngineContextBase context)
        {
            if (this.column == null)
            {
                this.column = ReaderDefaults.A(context, 11);
            }
            return this.column;
        }
    }

    //
    //   Integer conversion that gives datatype precision
    //
    internal sealed class NumericPrecisionAltProvider : SchemaValueProvider
    {
        private ColumnDescriptor2 column;

        /// <summary>
        /// Uses the same rule as NumericPrecisionProvider: a value above -1 is returned for codes
        /// 7, 8, 10, 11, 12, 14, 15 and 21, and null otherwise.
        /// </summary>
        public override Object GetValue(EngineContextBase context, ResultSet row)
        {
            int precision = StringUtil.tk((System.String)ReaderDefaults.B(row, "NumericPrecision", 16), -1);
            int dataType = StringUtil.tk((System.String)ReaderDefaults.B(row, "DataType", 16), -1);

            Object result = null;
            if (precision > -1)
            {
                switch (dataType)
                {
                    case 7:
                    case 8:
                    case 10:
                    case 11:
                    case 12:
                    case 14:
                    case 15:
                    case 21:
                        {
                            result = precision;
                            break;
                        }
                }
            }
            return result;
        }

        public override ColumnDescriptor2 GetColumn(EngineContextBase context)
        {
            if (column == null)
            {
                column = ReaderDefaults.A(context, 11);
            }
            return column;
        }
    }

    /// <summary>
    /// Applies the same defaults as NumericScaleDefaultProvider: 6 for codes 5 and 6, 0 for code
    /// 17, and null for other codes.
    /// </summary>
    internal sealed class NumericScaleAltProvider : SchemaValueProvider
    {
        private ColumnDescriptor2 column;

        public override Object GetValue(EngineContextBase context, ResultSet row)
        {
            int scale = StringUtil.tk((System.String)ReaderDefaults.B(row, "NumericScale", 16), -1);
            int dataType = StringUtil.tk((System.String)ReaderDefaults.B(row, "DataType", 16), -1);

            Object result;
            // A scale of 0 or more passes through unchanged, so type 17 with scale 2 gives 2.
            switch (dataType)
            {
                case 5:
                case 6:
                    {
                        result = scale <= -1 ? 6 : scale;
                        break;
                    }
                case 17:
                    {
                        result = scale <= -1 ? 0 : scale;
                        break;
                    }
                default:
                    {
                        result = null;
                        break;
                    }
            }

            return result;
        }

        public override ColumnDescriptor2 GetColumn(EngineContextBase context)
        {
            if (column == null)
            {
                column = ReaderDefaults.A(context, 11);
            }
            return column;
        }
    }

    //
    //   Integer conversion that gives datatype scale
    //
    internal sealed class NumericScaleFilterProvider : SchemaValueProvider
    {
        private ColumnDescriptor2 column;

        /// <summary>
        /// Uses the same rule as NumericScaleProvider: a scale above -1 is returned only for codes
        /// 7, 8, 10, 11, 12, 14, 15 and 21.
        /// </summary>
        public override Object GetValue(EngineContextBase context, ResultSet row)
        {
            int scale = StringUtil.tk((System.String)ReaderDefaults.B(row, "NumericScale", 16), -1);
            int dataType = StringUtil.tk((System.String)ReaderDefaults.B(row, "DataType", 16), -1);

            Object result = null;
            if (scale > -1)
            {
                switch (dataType)
                {
                    case 7:
                    case 8:
                    case 10:
                    case 11:
                    case 12:
                    case 14:
                    case 15:
                    case 21:
                        {
                            result = scale;
                            break;
                        }
                }
            }
            return result;
        }

        public override ColumnDescriptor2 GetColumn(EngineContextBase context)
        {
            if (column == null)
            {
                column = ReaderDefaults.A(context, 11);
            }
            return column;
        }
    }

    // Gives the character length for character data types.
    internal sealed class CharacterLengthProvider : SchemaValueProvider
    {
        private ColumnDescriptor2 column;

        public override Object GetValue(EngineContextBase context, ResultSet row)
        {
            int length = StringUtil.tk((System.String)ReaderDefaults.B(row, "Length", 16), -1);
            int dataType = StringUtil.tk((System.String)ReaderDefaults.B(row, "DataType", 16), -1);

            Object result;
            // Only codes 1 and 16 report a length. Unlike the numeric providers, there is no -1
            // check, so whatever StringUtil.tk returns, -1 included, is reported.
            switch (dataType)
            {
                case 1:
                case 16:
                    {
                        result = length;
                        break;
                    }
                default:
                    {
                        result = null;
                        break;
                    }
            }

            return result;
        }

        public override ColumnDescriptor2 GetColumn(EngineContextBase context)
        {
            if (this.column == null)
            {
                this.column = ReaderDefaults.A(context, 11);
            }
            return this.column;
        }
    }

    // Reports "UNICODE" for Unicode character data types.
    internal sealed class UnicodeFlagProvider : SchemaValueProvider
    {
        private ColumnDescriptor2 column;

        public override Object GetValue(EngineContextBase context, ResultSet row)
        {
            int dataType = StringUtil.tk((System.String)ReaderDefaults.B(row, "DataType", 16), -1);

            Object result = null;
            // Only code 16 yields UNICODE; code 1, which CharacterLengthProvider also treats as a
            // length-bearing type, gives null here.
            if (dataType == 16)
            {
                result = "UNICODE";
            }
            return result;
        }

        public override ColumnDescriptor2 GetColumn(EngineContextBase context)
        {
            if (column == null)
            {
                column = ReaderDefaults.A(context, 16);
            }
            return column;
        }
    }

    // Orders connection settings by their id.
    internal sealed class OrdinalComparer : IComparer<ConnectionSettings5>
    {
        public int Compare(ConnectionSettings5 x, ConnectionSettings5 y)
        {
            // Negative when x has the smaller id and zero for equal ids, so a sort puts lower ids
            // first. For example, ids 3 and 7 give -4.
            int difference = x.GetId() - y.GetId();
            return difference;
        }
    }

    // This class holds the conversion info for a table.
    internal sealed class ColumnSet
    {
        // Table name
        public string Name;

        /// <summary>
        /// Number of entries to use; it equals Columns.Length with the two-argument constructor but
        /// is taken as given with the three-argument one.
        /// </summary>
        public int Count;

        /// <summary>
        /// Column definitions in order; the array is stored as passed, not copied by these
        /// constructors.
        /// </summary>
        public ColumnDefinition2[] Columns;

        public ColumnSet(string name, ColumnDefinition2[] columns)
        {

            Name = name;
            Columns = columns;
            // Length is read directly, so a null columns array throws NullReferenceException here.
            Count = Columns.Length;
        }

        /// <summary>
        /// Lets the caller set a Count apart from the array length; the two are not checked against
        /// each other.
        /// </summary>
        public ColumnSet(string name, ColumnDefinition2[] columns, int count)

        {
            Name = name;
            Columns = columns;
            Count = count;
        }
    }

    // For each column
    internal sealed class ColumnDefinition2
    {
        // Name of the field in the columns (like TABLE_NAME)
        public string Name;

        /// <summary>
        /// Size as passed in; no range is checked here.
        /// </summary>
        public int Size;

        public string Qualifier;

        /// <summary>
        /// Delegates with an empty qualifier, so Qualifier is never null when this constructor is
        /// used.
        /// </summary>
        public ColumnDefinition2(string name, int size)
        : this(name, "", size)
        {
        }

        public ColumnDefinition2(string name, string qualifier, int size)
        {
            Name = name;
            Size = size;
            this.Qualifier = qualifier;
        }
    }

    //
    //  For each column that has conversion info
    //
    internal sealed class SchemaParameter
    {
        // column name
        public string Name;

        /// <summary>
        /// Width and Scale are stored as given; the shorter constructors pass them through
        /// unchanged.
        /// </summary>
        public int Width;

        public int Scale;

        // Remote name
        public string Alias;

        // Conversion object
        public IResultFactory Owner = null;

        public string Description;

        /// <summary>
        /// Uses the column name as the alias, so Alias equals Name.
        /// </summary>
        public SchemaParameter(string name, int width, int scale)
        : this(name, name, width, scale)
        {
        }

        /// <summary>
        /// Leaves Owner and Description null by passing null for both.
        /// </summary>
        public SchemaParameter(string name, string alias, int width, int scale)

        : this(name, alias, width, scale, null, null)
        {
        }

        /// <summary>
        /// Every other constructor ends here, so this one sets every field, and the null
        /// initializer on Owner is always overwritten with the owner argument.
        /// </summary>
        public SchemaParameter(string name, string alias, int width, int scale, IResultFactory owner, string description)
        {
            Name = name;
            this.Scale = scale;
            Width = width;
            Alias = alias;
            Owner = owner;
            Description = description;
        }
    }
}
