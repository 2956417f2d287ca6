/*
 * Describes one buffer of a column layout as a pair of integers: a type code and a bit width. It
 * hands out shared preset instances, so TypeLayout reuses the same objects instead of building new
 * ones. FromBitWidth maps each accepted value width to its preset, and the other getters return
 * the fixed presets for validity, offsets, type ids and booleans.
 */
using System;

namespace BigQueryConnector
{
internal class BufferLayout
{
    private int type;
    private int bitWidth;
    /// <summary>
    /// Only 8, 16, 32, 64 and 128 are accepted. Any other width, such as 24, throws
    /// ArgumentException rather than building a new layout.
    /// </summary>
    public static BufferLayout FromBitWidth(int bits)
    {
        BufferLayout layout;
        int value = bits;
        switch (value)
        {
        case 8:
            layout = values8;
            break;
        case 16:
            layout = values16;
            break;
        case 32:
            layout = values32;
            break;
        case 64:
            layout = values64;
            break;
        case 128:
            layout = values128;
            break;
        default:
            throw new ArgumentException("only 8, 16, 32, 64, or 128 bits supported");
        }

        return layout;
    }

    public static BufferLayout GetTypeIdLayout()
    {
        return typeIdLayout;
    }

    public static BufferLayout GetOffsetLayout()
    {
        return offsetLayout;
    }

    public static BufferLayout GetValidityLayout()
    {
        return validityLayout;
    }

    public static BufferLayout GetBooleanLayout()
    {
        return booleanLayout;
    }

    public static BufferLayout GetLayout8()
    {
        return FromBitWidth(8);
    }

    public BufferLayout(int layoutType, int width)
    {
        type = layoutType;
        bitWidth = width;
    }
    /// <summary>
    /// These static initializers run before any static method of the class can run, so no getter
    /// returns null, and repeated calls return the same shared instance.
    /// </summary>
    private static BufferLayout validityLayout = new BufferLayout(3, 1);
    private static BufferLayout offsetLayout = new BufferLayout(2, 32);
    private static BufferLayout typeIdLayout = new BufferLayout(4, 32);
    private static BufferLayout booleanLayout = new BufferLayout(1, 1);
    private static BufferLayout values128 = new BufferLayout(1, 128);
    private static BufferLayout values64 = new BufferLayout(1, 64);
    private static BufferLayout values32 = new BufferLayout(1, 32);
    private static BufferLayout values16 = new BufferLayout(1, 16);
    private static BufferLayout values8 = new BufferLayout(1, 8);
}
}
