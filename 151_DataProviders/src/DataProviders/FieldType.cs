/*
 * Turns a schema field into a typed array builder. CreateType reads the field's type code and
 * picks the matching subclass. That subclass's CreateBuilder makes the builder, and its
 * ResolveVersionSlot maps a metadata version to a number. BuildArray wraps CreateBuilder and
 * attaches the field's child schema tables. The constructor caches the field's type table so that
 * subclasses such as DateType can read type parameters from it.
 */
using System;

namespace DataProviders
{
    /// <summary>
    /// Base class for ArrowType interfaces.
    /// FieldType corresponds to Arrow Java's org.apache.arrow.vector.types.Types.ArrowTypeID enum.
    /// https://github.com/apache/arrow/blob/master/format/Schema.fbs
    /// 
    /// Shared code for ArrowTypes goes in ArrowType, such as children and field management.
    /// Code only used by a specific ArrowType (like ArrowTypeDateDay) go in those interfaces.
    /// Potentially shared TypeIDs with different specifications go in these interfaces too.
    /// Having received a valid ArrowType from the static method, the receiver can than cast
    /// the value into the appropriate type.
    /// </summary>
    internal abstract class FieldType
    {
        /// <summary>
        /// May be null. The constructor then leaves typeTable unset and BuildArray skips children.
        /// </summary>
        protected internal FieldTable dataTable;

        /// <summary>
        /// Type-specific parameters taken from the field's slot 10. This is null when the field is
        /// null or has no type table.
        /// </summary>
        protected internal FlatTable typeTable;

        public abstract ArrayBuilder CreateBuilder();

        /// <summary>
        /// BinaryType, BoolType and DateType return a fixed number for each version from 1 to 4 and
        /// throw for any other version.
        /// </summary>
        protected internal abstract int ResolveVersionSlot(int p0);

        /// <summary>
        /// Creates a new Type with an underlying Schema Table.
        /// </summary>
        /// <param name="a"></param>
        protected internal FieldType(FieldTable a)
        {
            // dataTable is assigned before the null check, so subclasses always see the argument
            // exactly as it was given.
            dataTable = a;
            bool b = a == null;
            if (!b)
            {
                typeTable = dataTable.GetTypeTable();
            }
        }

        /// <summary>
        /// Instantiates a new ValueVector.
        /// </summary>
        /// <returns></returns>
        protected internal ArrayBuilder BuildArray()
        {
            ArrayBuilder a = this.CreateBuilder();
            // Children are read only when a field table exists. A field with no children vector
            // reports a count of 0, and its builder then receives no list.
            if (dataTable != null)
            {
                int b = dataTable.GetChildCount();
                if (b > 0)
                {
                    ItemList<FieldTable> c = new ItemList<FieldTable>();
                    for (int i = 0; i < b; i++)
                    {
                        // Children are collected in vector order from index 0, which is the same
                        // order in which RecordBatchBuilder.BindArray later walks them.
                        c.Add(this.dataTable.GetChildField(i));
                    }
                    // The list is passed to the builder's fa only when at least one child exists.
                    a.fa(c);
                }
            }
            ArrayBuilder d = a;
            return d;
        }

        /// <summary>
        /// Maps a Field's typeID and underlying Schema's typeTable to the corresponding ArrowType Table.
        /// This is based off of Schema's Field union's get(ArrowType) method.
        /// </summary>
        /// <param name="a"></param>
        /// <returns></returns>
        public static FieldType CreateType(FieldTable a)
        {
            // Example: code 8 yields a DateType, which then reads its own unit. A field with no
            // type code reads as 0 and throws NotImplementedException, just like any code above
            // 21.
            byte b = a.GetTypeCode();
            FieldType c;
            byte i = b;
            switch (i)
            {
                case 1:
                    c = new NullType(a);
                    break;
                case 2:
                    c = new IntType(a);
                    break;
                case 3:
                    c = new FloatType(a);
                    break;
                case 4:
                    c = new BinaryType(a);
                    break;
                case 5:
                    c = new Utf8Type(a);
                    break;
                case 6:
                    c = new BoolType(a);
                    break;
                case 7:
                    c = new DecimalType(a);
                    break;
                case 8:
                    c = new DateType(a);
                    break;
                case 9:
                    c = new TimeType(a);
                    break;
                case 10:
                    c = new TimestampType(a);
                    break;
                case 11:
                    c = new IntervalType(a);
                    break;
                case 12:
                    c = new ListType(a);
                    break;
                case 13:
                    c = new StructType(a);
                    break;
                case 14:
                    c = new UnionType(a);
                    break;
                case 15:
                    c = new FixedSizeBinaryType(a);
                    break;
                case 16:
                    c = new FixedSizeListType(a);
                    break;
                case 17:
                    c = new MapType(a);
                    break;
                case 18:
                    c = new DurationType(a);
                    break;
                case 19:
                    c = new LargeBinaryType(a);
                    break;
                case 20:
                    c = new LargeUtf8Type(a);
                    break;
                case 21:
                    c = new LargeListType(a);
                    break;
                default:
                    throw new NotImplementedException("Unsupported ARROW TYPE: " + b);
            }
            return c;
        }
    }
}
