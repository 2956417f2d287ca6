/*
 * The public parameter type of the provider. Its properties forward to the ParameterBase
 * accessors, and its constructors set defaults and an optional explicit type before any value is
 * applied. A type given in a constructor is marked explicit, so SetParameterValue keeps it rather
 * than inferring one. Clone produces a new parameter carrying the same settings.
 */
using System;
using System.Data;
using System.Data.Common;
using ExcelCore.Internal;

namespace System.Data.CData.Excel
{
    public class ExcelParameter : ParameterBase, ICloneable
    {
        public override DbType DbType
        {
            get
            {
                DbType result = GetDbType();
                return result;
            }
            set
            {
                SetDbType(value);
            }
        }

        public override ParameterDirection Direction
        {
            get
            {
                ParameterDirection result = GetDirection();
                return result;
            }
            set
            {
                SetDirection(value);
            }
        }

        public override bool IsNullable
        {
            get
            {
                bool result = GetNullable();
                return result;
            }
            set
            {
                SetNullable(value);
            }
        }

        public override string ParameterName
        {
            get
            {
                string result = GetParameterName();
                return result;
            }
            set
            {
                SetParameterName(value);
            }
        }

        public override int Size
        {
            get
            {
                int result = GetSize();
                return result;
            }
            set
            {
                SetSize(value);
            }
        }

        public override string SourceColumn
        {
            get
            {
                string result = GetSourceColumn();
                return result;
            }
            set
            {
                SetSourceColumn(value);
            }
        }

        public override bool SourceColumnNullMapping
        {
            get
            {
                bool result = GetSourceColumnNullMapping();
                return result;
            }
            set
            {
                SetSourceColumnNullMapping(value);
            }
        }

        public override DataRowVersion SourceVersion
        {
            get
            {
                DataRowVersion result = GetSourceVersion();
                return result;
            }
            set
            {
                SetSourceVersion(value);
            }
        }

        /// <summary>
        /// Setting Value runs SetParameterValue, so the stored object can differ from the one
        /// assigned; a byte array, for example, comes back as a StreamValue.
        /// </summary>
        public override object Value
        {
            get
            {
                object result = GetValue();
                return result;
            }
            set
            {
                SetParameterValue(value);
            }
        }

        public ExcelParameter()
            : this((string)null)
        {
        }

        /// <summary>
        /// Fixes the type, so a later Value assignment will not replace it.
        /// </summary>
        public ExcelParameter(string name, DbType dbType)
            : this(name)
        {
            this.dbType = dbType;
            dbTypeExplicit = true;
        }

        public ExcelParameter(string name, object value)
            : this(name)
        {
            SetParameterValue(value);
        }

        /// <summary>
        /// The int is boxed and goes through type inference like any other value.
        /// </summary>
        public ExcelParameter(string name, int value)
            : this(name)
        {
            SetParameterValue(value);
        }

        /// <summary>
        /// The type is set and marked explicit before the value is applied. With DbType.Binary a
        /// byte array is therefore still wrapped, while a string stays a string.
        /// </summary>
        public ExcelParameter(string name, object value, DbType dbType)
            : this(name)
        {
            this.dbType = dbType;
            dbTypeExplicit = true;
            SetParameterValue(value);
        }

        public ExcelParameter(string name, DbType dbType, int size)
            : this(name)
        {
            this.dbType = dbType;
            dbTypeExplicit = true;
            this.size = size;
        }

        public ExcelParameter(string name, DbType dbType, int size, string sourceColumn)
            : this(name)
        {
            this.dbType = dbType;
            dbTypeExplicit = true;
            this.size = size;
            this.sourceColumn = sourceColumn;
        }

        public ExcelParameter(string name, DbType dbType, string sourceColumn)
            : this(name)
        {
            this.dbType = dbType;
            dbTypeExplicit = true;
            this.sourceColumn = sourceColumn;
        }

        /// <summary>
        /// Shared defaults for every constructor: input direction, current row version, nullable,
        /// type Object not marked explicit, and size -1 so that Size is read from the value.
        /// </summary>
        private ExcelParameter(string name)
        {
            parameterName = name;
            currentValue = null;
            sourceColumn = null;
            nullable = true;
            sourceVersion = DataRowVersion.Current;
            direction = ParameterDirection.Input;
            dbType = DbType.Object;
            dbTypeExplicit = false;
            size = -1;
        }

        /// <summary>
        /// Throws ArgumentNullException for null or empty names; otherwise returns true only for
        /// names starting with '@'.
        /// </summary>
        public static bool IsParam(string name)
        {
            bool result = ParameterBase.IsAtPrefixed(name);
            return result;
        }

        /// <summary>
        /// Copies the settings field by field. The value object is shared by reference between the
        /// original and the clone, so a wrapped stream is the same instance in both.
        /// </summary>
        public virtual ExcelParameter Clone()
        {
            ExcelParameter excelParameter = new ExcelParameter(parameterName);
            excelParameter.currentValue = currentValue;
            excelParameter.sourceColumn = sourceColumn;
            excelParameter.nullable = nullable;
            excelParameter.sourceVersion = sourceVersion;
            excelParameter.direction = direction;
            excelParameter.dbType = dbType;
            excelParameter.dbTypeExplicit = dbTypeExplicit;
            excelParameter.size = size;
            ExcelParameter result = excelParameter;
            return result;
        }

        object ICloneable.Clone()
        {
            object result = Clone();
            return result;
        }
    }
}
