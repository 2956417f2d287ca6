/*
 * Reads a union field's mode from its metadata table and builds the vector for that mode. It maps
 * schema versions 1 to 4 to a numeric type code, and only version 4 also depends on the mode.
 * TypeLayout reads UnionMode as well to decide the buffer list.
 */
using System;

namespace BigQueryConnector
{
internal class UnionType : ArrowTypeBase
{
    public UnionType(FieldEntry entry) : base(entry)
    {
    }

//------------------------------------------------------------------------
// 0 = Sparse
// 1 = Dense
//------------------------------------------------------------------------
    public short UnionMode()
    {
        int offset = table.ReadFieldOffset(4);
        // An offset of 0 gives mode 0 without reading the table.
        short mode = offset != 0 ? (short)LittleEndianReader.ReadInt16(table.data, offset + table.tableOffset) : (short)0;
        return mode;
    }


    #region implemented members of ArrowTypeBase

    public override ValueVector CreateArrowType()
    {
        short mode = UnionMode();
        ValueVector vector;
        // Modes other than 0 and 1 throw ArgumentException.
        bool notMatched = !(mode == 0);
        if (!notMatched)
        {
            vector = new DenseUnionVector(field);
        }
        else
        {
            notMatched = !(mode == 1);
            if (!notMatched)
            {
                vector = new UnionVector(field);
            }
            else
            {
                throw new ArgumentException("Illegal UNION mode: " + mode);
            }
        }
        return vector;
    }

    protected internal override int GetTypeCode(int version)
    {
        int code;
        int value = version;
        switch (value)
        {
        case 1:
            code = 25;
            break;
        case 2:
            code = 30;
            break;
        case 3:
            code = 32;
            break;
        case 4:
            // For example, mode 1 under version 4 returns 36, while mode 0 returns 35.
            code = UnionMode() == 0 ? 35 : 36;
            break;
        default:
            throw new BigQueryException("Arrow", "Unknown schema version: " + version + ".");
        }

        return code;
    }

    #endregion
}
}
