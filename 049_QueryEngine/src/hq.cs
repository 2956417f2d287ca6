/*
 * Provides type-ranking tables for when two operand type codes meet, and a concrete evaluation
 * context. TypePrecedence ranks codes by their position in one array, and TypeCoercionTable reads
 * a common code from a ten-by-ten matrix indexed through GetTypeIndex. EvaluationContext2 builds
 * its two converters and a ComparisonEvaluator once in its constructor and returns the same
 * instances on every call.
 */
namespace QueryEngine {
internal sealed class TypePrecedence
{
    /// <summary>
    /// Scans the order from the front: it returns false if type appears first, true if nextType
    /// appears first, and false if neither appears. Equal codes give false. For example,
    /// IsIncompatible(11, 8) is true because 8 sits before 11.
    /// </summary>
    public static bool IsIncompatible(int type, int nextType)
    {
        foreach (int valueType in PrecedenceOrder)
        {
            if (valueType == type)
            {
                return false;
            }
            if (valueType == nextType)
            {
                return true;
            }
        }
        return false;
    }

    private static readonly int[] PrecedenceOrder = new int[] {
        5,
        17,
        8,
        15,
        7,
        21,
        12,
        11,
        10,
        2,
        3,
        16,
        6,
        1,
        1,
        1,
        1,
        9,
    };
}

internal sealed class TypeCoercionTable
{
    /// <summary>
    /// Any code not listed maps to row or column 9. For example, GetCommonType(16, 11) reads row 0,
    /// column 3 and gives 11, and GetCommonType(99, 16) gives 8.
    /// </summary>
    public static int GetCommonType(int type, int nextType)
    {
        return CommonTypes[GetTypeIndex(type)][GetTypeIndex(nextType)];
    }

    private static int GetTypeIndex(int type)
    {
        switch (type)
        {
        case 16: // TYPE_STRING
            return 0;
        case 2: // TYPE_BYTE
            return 1;
        case 10: // TYPE_SHORT
            return 2;
        case 11: // TYPE_INT
            return 3;
        case 12: // TYPE_LONG
            return 4;
        case 21:
            return 5;
        case 7: // TYPE_DECIMAL
            return 6;
        case 15: // TYPE_FLOAT
            return 7;
        case 8: // TYPE_DOUBLE
            return 8;
        }
        return 9;
    }

    private static readonly int[][] CommonTypes = new int[][]
    {
        new int[] { // TYPE_STRING
            16, 2, 10, 11, 12, 21, 7, 15, 8, 8
        },
        new int[] { // TYPE_BYTE
            2, 2, 10, 11, 12, 21, 7, 15, 8, 8
        },
        new int[] { // TYPE_SHORT
            10, 10, 10, 11, 12, 21, 7, 15, 8, 8
        },
        new int[] { // TYPE_INT
            11, 11, 11, 11, 12, 21, 7, 15, 8, 8
        },
        new int[] { // TYPE_LONG
            12, 12, 12, 12, 12, 21, 7, 15, 8, 8
        },
        new int[] {
            21, 21, 21, 21, 21, 21, 7, 15, 8, 8
        },
        new int[] { // TYPE_DECIMAL
            7, 7, 7, 7, 7, 7, 7, 15, 8, 8
        },
        new int[] { // TYPE_FLOAT
            15, 15, 15, 15, 15, 15, 15, 15, 8, 8
        },
        new int[] { // TYPE_DOUBLE
            8, 8, 8, 8, 8, 8, 8, 8, 8, 8
        },
        new int[] { // other types
            8, 8, 8, 8, 8, 8, 8, 8, 8, 8
        },
    };
}

internal abstract class EvaluationContextBase
{
    public abstract AdapterOptions GetProvider();
    public abstract IValueComparer GetComparer();
    public abstract ValueConverterBase GetValueConverter();
    public abstract ValueConverterBase GetRowConverter();
}

internal sealed class EvaluationContext2 : EvaluationContextBase
{
    private IConnectionSettings settings;
    private TypedList<Expression2> arguments;
    private IValueComparer comparer;
    private ValueConverter3 rowConverter;
    private ValueConverter3 valueConverter;

    /// <summary>
    /// The value converter and the comparer are both built from settings.Ky(), and the row
    /// converter from settings.KT().
    /// </summary>
    public EvaluationContext2(IConnectionSettings settings, TypedList<Expression2> arg)
    {
        this.settings = settings;
        arguments = arg;
        rowConverter = new ValueConverter3(settings.KT());
        valueConverter = new ValueConverter3(settings.Ky());
        comparer = new ComparisonEvaluator(settings.Ky());
    }

    public override AdapterOptions GetProvider()
    {
        return settings;
    }

    public override IValueComparer GetComparer()
    {
        return comparer;
    }

    public override ValueConverterBase GetValueConverter()
    {
        return valueConverter;
    }

    public override ValueConverterBase GetRowConverter()
    {
        return rowConverter;
    }
}

} // namespace QueryEngine
