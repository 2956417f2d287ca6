/*
 * Supplies the per-type defaults the descriptor base class asks for: display widths, default
 * precisions and default scales. It also creates the shared template instance. Its static
 * constructor builds one instance with null properties, so the base constructor creates the
 * templates and this instance becomes defaultDescriptor before any other MysqlDataTypeDescriptor
 * exists.
 */
namespace rxo220u
{
    internal class MysqlDataTypeDescriptor : BaseDataTypeDescriptor
    {
        /// <summary>
        /// The runtime runs this once, before the first instance is created or any static member of
        /// this class is used. The nested construction takes the base constructor's null-properties
        /// branch, and instances built later with properties read their templates from it.
        /// </summary>
        static MysqlDataTypeDescriptor()
        {
            BaseDataTypeDescriptor.defaultDescriptor = new MysqlDataTypeDescriptor(null);
        }
        public MysqlDataTypeDescriptor(tB properties) : base(properties)
        {
        }
        /// <summary>
        /// Numeric and boolean types get fixed widths. Date, time and datetime use datecolumnsize,
        /// timecolumnsize or datetimecolumnsize when set above -1, and otherwise 10, 16 and 33.
        /// Type 16 maps -1 to 2000 and caps keys; for example, a key of size 500 with
        /// maxKeyColumnSize 255 gives 255. All other types return columnSize unchanged.
        /// </summary>
        public override int GetDisplaySize(int dbType, int columnSize, bool isKey)
        {
            int result;
            switch (dbType)
            {
                case 2:
                    result = 4;
                    break;
                case 10:
                    result = 6;
                    break;
                case 11:
                    result = 11;
                    break;
                case 12:
                    result = 20;
                    break;
                case 15:
                    result = 13;
                    break;
                case 8:
                    result = 22;
                    break;
                case 7:
                    result = 30;
                    break;
                case 3:
                    result = 5;
                    break;
                case 5:
                    if (this.dateColumnSize > -1)
                    {
                        result = this.dateColumnSize;
                    }
                    else
                    {
                        result = 10;
                    }
                    break;
                case 17:
                    if (this.timeColumnSize > -1)
                    {
                        result = this.timeColumnSize;
                    }
                    else
                    {
                        result = 16;
                    }
                    break;
                case 6:
                    if (this.dateTimeColumnSize > -1)
                    {
                        result = this.dateTimeColumnSize;
                    }
                    else
                    {
                        result = 33;
                    }
                    break;
                case 16:
                    {
                        int size = columnSize;
                        if (size == -1)
                        {
                            size = 2000;
                        }
                        if (isKey && size > this.maxKeyColumnSize)
                        {
                            size = this.maxKeyColumnSize;
                        }
                        result = size;
                        break;
                    }
                default:
                    result = columnSize;
                    break;
            }
            return result;
        }
        /// <summary>
        /// Called from the base constructor, so only constants are used. Type 7's 28 equals the
        /// maxprecision fallback. Types 5, 6 and 17 carry no precision, and unlisted codes get 255.
        /// </summary>
        protected internal override int GetDefaultPrecision(int dbType)
        {
            int result;
            switch (dbType)
            {
                case 2:
                    result = 3;
                    break;
                case 10:
                    result = 5;
                    break;
                case 11:
                    result = 10;
                    break;
                case 12:
                    result = 19;
                    break;
                case 15:
                    result = 7;
                    break;
                case 8:
                    result = 15;
                    break;
                case 7:
                    result = 28;
                    break;
                case 3:
                    result = 1;
                    break;
                case 5:
                case 6:
                case 17:
                    result = 0;
                    break;
                case 16:
                    result = 2000;
                    break;
                default:
                    result = 255;
                    break;
            }
            return result;
        }
        /// <summary>
        /// Type 7 defaults to scale 6, and types 6 and 17 to 7. Every other code, including 15 and
        /// 8, gets 0.
        /// </summary>
        protected internal override int GetDefaultScale(int dbType)
        {
            int result;
            switch (dbType)
            {
                case 2:
                case 3:
                case 5:
                case 10:
                case 11:
                case 12:
                    result = 0;
                    break;
                case 7:
                    result = 6;
                    break;
                case 6:
                case 17:
                    result = 7;
                    break;
                default:
                    result = 0;
                    break;
            }
            return result;
        }
    }
}
