/*
 * Holds one command parameter: a DbType, a value coerced toward that type as it is built, and an
 * optional name. CacheAdapter.Execute reads all three back.
 */
using System;
using System.Data;

namespace DataProvider
{
    internal class QueryParameter
    {
        /// <summary>Constructor for no name value.</summary>
        /// <param name="b">The type of the data value.</param>
        /// <param name="d">The value to store.</param>
        public QueryParameter(DbType b, object d)
        {
            dbType = b;
            value = ConvertValue(b, d);
        }

        public QueryParameter(string b, DbType d, object e)
        {
            dbType = d;
            value = ConvertValue(d, e);
            name = b;
        }

        /// <summary>
        /// Due to default data existed in XML data model, which doesn't
        /// belong to the database model on the client side, resulting in
        /// invalid arguments type imported. This method makes the
        /// needed convertion.
        /// </summary>
        private object ConvertValue(DbType b, object d)
        {
            if (d == null)
            {
                return null;
            }

            try
            {
                switch (b)
                {
                    case DbType.UInt16:
                    case DbType.UInt32:

                        // UInt16 values are parsed to uint too, so "42" becomes 42u, not a ushort.
                        if (!(d is ushort || d is uint))
                        {
                            d = uint.Parse(d.ToString());
                        }

                        break;

                    case DbType.UInt64:

                        if (!(d is ulong))
                        {
                            d = ulong.Parse(d.ToString());
                        }

                        break;

                    case DbType.Boolean:

                        // Integers 0 and 1 stay as they are; other values go through bool.Parse
                        // and become 1 or 0, so "true" gives 1, while "1" fails parsing and stays
                        // a string.
                        if (d is int && ((int)d == 0 || (int)d == 1))
                        {
                            break;
                        }

                        if (!(d is bool))
                        {
                            d = bool.Parse(d.ToString()) ? 1 : 0;
                        }

                        break;

                    case DbType.Byte:
                    case DbType.Int16:
                    case DbType.Int32:
                    case DbType.SByte:

                        // Small integer types are kept; a bool becomes 1 or 0; anything else is
                        // parsed as int, so 5L becomes 5.
                        if (d is sbyte || d is byte || d is short || d is int)
                        {
                            break;
                        }

                        if (d is bool)
                        {
                            d = (bool)d ? 1 : 0;
                        }
                        else
                        {
                            d = int.Parse(d.ToString());
                        }

                        break;

                    case DbType.Int64:

                        if (!(d is long))
                        {
                            d = long.Parse(d.ToString());
                        }

                        break;

                    case DbType.Single:

                        if (!(d is float))
                        {
                            d = float.Parse(d.ToString());
                        }

                        break;

                    case DbType.Double:

                        if (!(d is double))
                        {
                            d = double.Parse(d.ToString());
                        }

                        break;

                    case DbType.Decimal:

                        if (!(d is Decimal))
                        {
                            d = Decimal.Parse(d.ToString());
                        }

                        break;

                    case DbType.DateTime:

                        if (!(d is DateTime))
                        {
                            // Strings are parsed with the current culture's date format.
                            d = DateTime.Parse(d.ToString());
                        }

                        break;

                    case DbType.Time:

                        if (!(d is TimeSpan))
                        {
                            d = TimeSpan.Parse(d.ToString());
                        }

                        break;
                }
            }
            catch (Exception a)
            {
            }

            return d;
        }

        /// <summary>Obtains the data type used for the data value.</summary>
        /// <returns>DbType instance.</returns>
        public DbType GetDbType()
        {
            return dbType;
        }

        /// <summary>
        /// Gets the data value of this data as an Object.
        /// </summary>
        /// <returns>This data value in the form of an Object.</returns>
        public object GetValue()
        {
            return value;
        }

        public string GetParameterName()
        {
            return name;
        }

        public void SetParameterName(string b)
        {
            name = b;
        }

        public Boolean HasParameterName()
        {
            // Null and empty names both count as unnamed, so Execute generates a positional name.
            return name != null && name.Length > 0;
        }

        private DbType dbType;
        private object value;
        private string name;
    }
}
