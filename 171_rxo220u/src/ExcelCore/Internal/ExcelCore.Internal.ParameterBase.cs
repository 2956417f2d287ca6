/*
 * Holds the state behind a DbParameter and the rules that turn an assigned value into a stored
 * value, type and size. SetParameterValue is the central step. It trims byte arrays to a fixed
 * size, infers DbType from the value unless a type was set explicitly, and wraps binary data in a
 * StreamValue. GetSize then reports one of three things: a length remembered from that step, the
 * fixed size, or a length read from the current value. Subclasses expose these internal getters
 * and setters as the public properties.
 */
using System;
using System.Data;
using System.Data.Common;
using System.IO;

#nullable disable
namespace ExcelCore.Internal
{
    public abstract class ParameterBase : DbParameter
    {
        internal DbType dbType;

        internal ParameterDirection direction;

        internal bool nullable;

        internal string parameterName;

        internal int size;

        /// <summary>
        /// Length of the last byte array wrapped as binary, where -1 means none. Every
        /// SetParameterValue resets it before deciding.
        /// </summary>
        internal int valueLength = -1;

        internal string sourceColumn;

        internal bool sourceColumnNullMapping;

        internal DataRowVersion sourceVersion;

        internal object currentValue;

        /// <summary>
        /// When true, SetParameterValue keeps dbType and does not infer it from the value.
        /// </summary>
        internal bool dbTypeExplicit = false;

        public ParameterBase()
        {
        }

        internal DbType GetDbType()
        {
            DbType result = dbType;
            return result;
        }

        internal void SetDbType(DbType dbType)
        {
            SetDbTypeInternal(dbType, true);
        }

        /// <summary>
        /// SetDbType always passes true; passing false lets a later value assignment replace the
        /// type again.
        /// </summary>
        internal void SetDbTypeInternal(DbType dbType, bool isExplicit)
        {
            this.dbType = dbType;
            dbTypeExplicit = isExplicit;
        }

        internal ParameterDirection GetDirection()
        {
            return direction;
        }

        internal void SetDirection(ParameterDirection direction)
        {
            this.direction = direction;
        }

        internal bool GetNullable()
        {
            bool result = nullable;
            return result;
        }

        internal void SetNullable(bool nullable)
        {
            this.nullable = nullable;
        }

        internal string GetParameterName()
        {
            string text = parameterName;
            return text;
        }

        internal void SetParameterName(string name)
        {
            parameterName = name;
        }

        /// <summary>
        /// Precedence runs in this order: a remembered byte length comes first. Next, when size is
        /// -1, a length is taken from the current value: string characters, array bytes, stream
        /// length, or else 0. Otherwise the fixed size is used. For example, size -1 with value
        /// "abc" gives 3, and size 10 gives 10 whatever the value.
        /// </summary>
        internal int GetSize()
        {
            int result;
            if (valueLength > -1)
            {
                result = valueLength;
            }
            else if (size == -1)
            {
                if (currentValue is string)
                {
                    result = ((string)currentValue).Length;
                }
                else if (currentValue is byte[])
                {
                    result = ((byte[])currentValue).Length;
                }
                else if (currentValue is Stream)
                {
                    // A stream longer than int.MaxValue reports 0 rather than overflowing the
                    // cast.
                    result = ((((Stream)currentValue).Length > int.MaxValue) ? 0 : ((int)((Stream)currentValue).Length));
                }
                else
                {
                    result = 0;
                }
            }
            else
            {
                result = size;
            }
            return result;
        }

        internal void SetSize(int size)
        {
            this.size = size;
        }

        internal string GetSourceColumn()
        {
            string text = sourceColumn;
            return text;
        }

        internal void SetSourceColumn(string sourceColumn)
        {
            this.sourceColumn = sourceColumn;
        }

        internal bool GetSourceColumnNullMapping()
        {
            bool result = sourceColumnNullMapping;
            return result;
        }

        internal void SetSourceColumnNullMapping(bool sourceColumnNullMapping)
        {
            this.sourceColumnNullMapping = sourceColumnNullMapping;
        }

        internal DataRowVersion GetSourceVersion()
        {
            DataRowVersion result = sourceVersion;
            return result;
        }

        internal void SetSourceVersion(DataRowVersion sourceVersion)
        {
            this.sourceVersion = sourceVersion;
        }

        internal object GetValue()
        {
            object result = currentValue;
            return result;
        }

        /// <summary>
        /// Resets only the type and the explicit-type flag. Size keeps its value.
        /// </summary>
        public override void ResetDbType()
        {
            dbType = DbType.Object;
            dbTypeExplicit = false;
        }

        /// <summary>
        /// Null or empty input throws ArgumentNullException with the name "name"; otherwise the
        /// result is true only for names starting with '@'.
        /// </summary>
        internal static bool IsAtPrefixed(string p)
        {
            if (string.IsNullOrEmpty(p))
            {
                throw new ArgumentNullException("name");
            }
            return p.StartsWith("@");
        }

        internal string GetNameWithoutPrefix()
        {
            // Strips a single leading '@', so "@id" gives "id" and "@@id" gives "@id". Null or
            // empty names are returned as they are. Reads the virtual ParameterName, so a subclass
            // override applies.
            string text = (string.IsNullOrEmpty(ParameterName) ? ParameterName : ((ParameterName[0] != '@') ? ParameterName : ParameterName.Substring(1)));
            return text;
        }

        internal void SetParameterValue(object value)
        {
            // A fixed size other than -1 truncates a longer byte array to that size, so size 4
            // with 6 bytes keeps the first 4; a shorter array keeps its length.
            valueLength = -1;
            if (size != -1 && value != null && value is byte[])
            {
                byte[] bytes = (byte[])value;
                if (bytes.Length != size)
                {
                    int num = ((size < bytes.Length) ? size : bytes.Length);
                    Array.Resize(ref bytes, num);
                    value = bytes;
                }
            }
            currentValue = value;
            // Inference: null becomes Object, streams and byte arrays become Binary wrapped in a
            // StreamValue, and any other value's runtime type goes through TypeMapper.E.
            if (!dbTypeExplicit)
            {
                if (value == null)
                {
                    dbType = DbType.Object;
                }
                else if (value is Stream)
                {
                    dbType = DbType.Binary;
                    currentValue = new StreamValue((Stream)value);
                }
                else if (value is byte[])
                {
                    dbType = DbType.Binary;
                    currentValue = new StreamValue(new MemoryStream((byte[])value));
                    // Remembers the byte length before wrapping, so GetSize reports it instead of
                    // inspecting the StreamValue.
                    valueLength = ((byte[])value).Length;
                }
                else
                {
                    dbType = TypeMapper.E(value.GetType());
                }
            }
            else if (dbType == DbType.Binary)
            {
                if (value is byte[])
                {
                    currentValue = new StreamValue(new MemoryStream((byte[])value));
                    valueLength = ((byte[])value).Length;
                }
                else if (value is Stream)
                {
                    currentValue = new StreamValue((Stream)value);
                }
            }
        }
    }
}
