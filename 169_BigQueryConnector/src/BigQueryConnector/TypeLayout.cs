/*
 * Works out the ordered list of buffer layouts that a column's data is stored in, based on its
 * type object; LayoutCount reports how many buffers that is. FromType checks the type against a
 * fixed sequence of type tests, and the first match wins. Fixed-width types get validity followed
 * by one value buffer sized from their metadata. Variable-width types get validity, offsets and
 * 8-bit data. Nested types get validity and sometimes offsets, and unions depend on their mode and
 * version. A type that matches nothing throws NotImplementedException.
 */
using System;

namespace BigQueryConnector
{
internal class TypeLayout
{
    /// <summary>
    /// Entries stay in buffer order, which matters: FixedWidthLayout puts validity first and the
    /// value buffer second.
    /// </summary>
    private ItemList<BufferLayout> layouts;
    public static TypeLayout FromType(ArrowTypeBase type)
    {
        IntTypeBase intType;
        FloatingPointTypeBase floatType;
        int bits, precision;
        DateTypeBase dateType;
        int dateUnit;
        TimeType timeType;
        IntervalTypeBase intervalType;
        ItemList<BufferLayout> list;
        UnionType unionType;
        int version;
        FixedSizeBinaryTypeBase binaryType;
        TypeLayout layout;
        // A null type gets an empty list, so LayoutCount is 0.
        bool skip = !(type is NullTypeBase);
        if (!skip)
        {
            layout = new TypeLayout(new ItemList<BufferLayout>());
        }
        else
        {
            skip = !(type is IntTypeBase);
            if (!skip)
            {
                intType = (IntTypeBase)type;
                // The integer's own bit width chooses the value buffer. A width that FromBitWidth
                // does not accept, such as 24, throws ArgumentException from there.
                layout = FixedWidthLayout(BufferLayout.FromBitWidth(intType.ReadBitWidth()));
            }
            else
            {
                skip = !(type is FloatingPointTypeBase);
                int value;
                if (!skip)
                {
                    floatType = (FloatingPointTypeBase)type;
                    bits = 0;
                    precision = floatType.ReadPrecisionCode();
                    value = precision;
                    // Precision codes 0, 1 and 2 map to 16, 32 and 64 bits; for example, code 2
                    // gives a validity buffer plus a 64-bit value buffer. Any other code throws
                    // NotImplementedException.
                    switch (value)
                    {
                    case 0:
                        bits = 16;
                        break;
                    case 1:
                        bits = 32;
                        break;
                    case 2:
                        bits = 64;
                        break;
                    default:
                        throw new NotImplementedException("Unsupported Precision: " + precision);
                    }
                    layout = FixedWidthLayout(BufferLayout.FromBitWidth(bits));
                }
                else
                {
                    // Binary columns get validity, offsets and 8-bit data buffers.
                    skip = !(type is BinaryTypeBase);
                    if (!skip)
                    {
                        layout = VariableWidthLayout();
                    }
                    else
                    {
                        skip = !(type is BoolTypeBase);
                        if (!skip)
                        {
                            // Booleans use the 1-bit booleanLayout preset for their values, so
                            // both buffers in the result are 1 bit wide.
                            layout = FixedWidthLayout(BufferLayout.GetBooleanLayout());
                        }
                        else
                        {
                            skip = !(type is DecimalTypeBase);
                            if (!skip)
                            {
                                // Decimal value buffers are fixed at 128 bits, and nothing is read
                                // from the type for this.
                                layout = FixedWidthLayout(BufferLayout.FromBitWidth(128));
                            }
                            else
                            {
                                skip = !(type is DateTypeBase);
                                if (!skip)
                                {
                                    dateType = (DateTypeBase)type;
                                    dateUnit = dateType.ReadDateUnit();
                                    value = dateUnit;
                                    // Date unit 0 gives a 32-bit buffer and unit 1 a 64-bit one,
                                    // matching what DateVector reads. Every case here either
                                    // returns or throws, so the tests below this block run only
                                    // for non-date types, even though they sit outside the else.
                                    switch (value)
                                    {
                                    case 0:
                                        layout = FixedWidthLayout(BufferLayout.FromBitWidth(32));
                                        return layout;
                                    case 1:
                                        layout = FixedWidthLayout(BufferLayout.FromBitWidth(64));
                                        return layout;
                                    default:
                                        throw new NotImplementedException("Unknown date unit " + dateUnit);
                                    }
                                }
                                skip = !(type is TimeType);
                                if (!skip)
                                {
                                    timeType = (TimeType)type;
                                    // TimeType's BitWidth, which defaults to 32, sizes the value
                                    // buffer, so a time field that declares 64 bits gets a 64-bit
                                    // buffer.
                                    layout = FixedWidthLayout(BufferLayout.FromBitWidth(timeType.BitWidth()));
                                }
                                else
                                {
                                    // TimestampType and DurationTypeBase share a 64-bit value
                                    // buffer. The separate TimestampTypeBase class is matched
                                    // further down and gets validity and offset buffers instead.
                                    skip = !(type is TimestampType) && !(type is DurationTypeBase);
                                    if (!skip)
                                    {
                                        layout = FixedWidthLayout(BufferLayout.FromBitWidth(64));
                                    }
                                    else
                                    {
                                        skip = !(type is IntervalTypeBase);
                                        if (!skip)
                                        {
                                            intervalType = (IntervalTypeBase)type;
                                            // Interval units 0, 1 and 2 give 32, 64 and 128-bit
                                            // buffers; the 128 bits cover the two Int32 parts and
                                            // one Int64 part that IntervalVector reads for unit 2.
                                            // As with dates, each case returns, so the tests that
                                            // follow only see non-interval types.
                                            switch (intervalType.ReadIntervalUnit())
                                            {
                                            case 0:
                                                layout = FixedWidthLayout(BufferLayout.FromBitWidth(32));
                                                return layout;
                                            case 1:
                                                layout = FixedWidthLayout(BufferLayout.FromBitWidth(64));
                                                return layout;
                                            case 2:
                                                layout = FixedWidthLayout(BufferLayout.FromBitWidth(128));
                                                return layout;
                                            default:
                                                throw new NotImplementedException("Unknown interval unit " + intervalType.ReadIntervalUnit());
                                            }
                                        }
                                        // Map, TimestampTypeBase, LargeListTypeBase and ListType
                                        // get validity followed by 32-bit offsets, with no data
                                        // buffer in their own layout.
                                        skip = !(type is MapTypeBase) && !(type is TimestampTypeBase) && !(type is LargeListTypeBase) && !(type is ListType);
                                        if (!skip)
                                        {
                                            list = new ItemList<BufferLayout>();
                                            list.Add(BufferLayout.GetValidityLayout());
                                            list.Add(BufferLayout.GetOffsetLayout());
                                            layout = new TypeLayout(list);
                                        }
                                        else
                                        {
                                            skip = !(type is StructTypeBase) && !(type is FixedSizeListTypeBase);
                                            if (!skip)
                                            {
                                                // Struct and fixed-size list types get only a
                                                // validity buffer.
                                                list = new ItemList<BufferLayout>();
                                                list.Add(BufferLayout.GetValidityLayout());
                                                layout = new TypeLayout(list);
                                            }
                                            else
                                            {
                                                skip = !(type is UnionType);
                                                if (!skip)
                                                {
                                                    unionType = (UnionType)type;
                                                    list = new ItemList<BufferLayout>();
                                                    // Mode 0 gets only the 32-bit type-id buffer. For
                                                    // mode 1 the result depends on the value from
                                                    // field.GetFieldOffset(). A value of 4 gives type
                                                    // ids then offsets, and 3 puts validity in front for
                                                    // three buffers. A value of 2 gives type ids only,
                                                    // and any other value leaves the list empty.
                                                    switch (unionType.UnionMode())
                                                    {
                                                    case 0:
                                                        list.Add(BufferLayout.GetTypeIdLayout());
                                                        break;
                                                    case 1:
                                                        version = type.field.GetFieldOffset();
                                                        skip = !(version == 4);
                                                        if (!skip)
                                                        {
                                                            list.Add(BufferLayout.GetTypeIdLayout());
                                                            list.Add(BufferLayout.GetOffsetLayout());
                                                        }
                                                        else
                                                        {
                                                            skip = !(version == 3);
                                                            if (!skip)
                                                            {
                                                                list.Add(BufferLayout.GetValidityLayout());
                                                                list.Add(BufferLayout.GetTypeIdLayout());
                                                                list.Add(BufferLayout.GetOffsetLayout());
                                                            }
                                                            else
                                                            {
                                                                skip = !(version == 2);
                                                                if (!skip)
                                                                {
                                                                    list.Add(BufferLayout.GetTypeIdLayout());
                                                                }
                                                            }
                                                        }
                                                        break;
                                                    default:
                                                        throw new NotImplementedException("Unsupported Union Mode: " + unionType.UnionMode());
                                                    }
                                                    layout = new TypeLayout(list);
                                                }
                                                else
                                                {
                                                    skip = !(type is FixedSizeBinaryTypeBase);
                                                    if (!skip)
                                                    {
                                                        binaryType = (FixedSizeBinaryTypeBase)type;
                                                        // Fixed-size binary widths are given in bytes, so
                                                        // they are multiplied by 8. For example, 16 bytes
                                                        // gives a 128-bit buffer. This layout is built
                                                        // directly instead of through FromBitWidth, so any
                                                        // byte width is accepted.
                                                        layout = FixedWidthLayout(new BufferLayout(1, binaryType.ReadByteWidth() * 8));
                                                    }
                                                    else
                                                    {
                                                        // Large UTF-8 and large binary types reuse the same
                                                        // three-buffer variable-width layout as
                                                        // BinaryTypeBase.
                                                        skip = !(type is LargeUtf8TypeBase) && !(type is LargeBinaryTypeBase);
                                                        if (!skip)
                                                        {
                                                            layout = VariableWidthLayout();
                                                        }
                                                        else
                                                        {
                                                            // The message names the runtime class of the
                                                            // unmatched type.
                                                            throw new NotImplementedException("Unsupported type: " + type.GetType().Name);
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        return layout;
    }

    /// <summary>
    /// Private, so instances come only from FromType and its helpers. The list passed in is kept as
    /// is, not copied.
    /// </summary>
    private TypeLayout(ItemList<BufferLayout> list)
    {
        layouts = list;
    }

    /// <summary>
    /// The count of buffers: 2 for an int, 3 for a binary type and 0 for the null type. These match
    /// the buffer counts that FixedWidthVector and VariableBinaryVector check in LoadFieldBuffers.
    /// </summary>
    public int LayoutCount()
    {
        int count;
        count = layouts.Size();

        return count;
    }

    /// <summary>
    /// The order is validity, then 32-bit offsets, then an 8-bit data buffer, for three entries in
    /// all.
    /// </summary>
    private static TypeLayout VariableWidthLayout()
    {
        ItemList<BufferLayout> list = new ItemList<BufferLayout>();
        list.Add(BufferLayout.GetValidityLayout());
        list.Add(BufferLayout.GetOffsetLayout());
        list.Add(BufferLayout.GetLayout8());
        TypeLayout layout = new TypeLayout(list);
        return layout;
    }

    /// <summary>
    /// Always two entries, validity first and the given value layout second, the same order in
    /// which FixedWidthVector.LoadFieldBuffers assigns its two buffers.
    /// </summary>
    private static TypeLayout FixedWidthLayout(BufferLayout values)
    {
        ItemList<BufferLayout> list = new ItemList<BufferLayout>();
        list.Add(BufferLayout.GetValidityLayout());
        list.Add(values);
        TypeLayout layout = new TypeLayout(list);
        return layout;
    }
}
}
