/*
 * Reads a time field's unit and bit width from its metadata table. These values build the
 * TimeVector for the column, and TypeLayout also uses BitWidth to size the data buffer.
 * GetTypeCode picks a numeric type code by sending the unit to one helper per unit. Each helper
 * maps versions 1 to 4 to a code or throws BigQueryException.
 */
using System;

namespace BigQueryConnector
{
internal class TimeType : ArrowTypeBase
{
    public TimeType(FieldEntry entry) : base(entry)
    {
    }


    #region implemented members of ArrowTypeBase

    public override ValueVector CreateArrowType()
    {
        ValueVector vector = new TimeVector(field, TimeUnit(), BitWidth());
        return vector;
    }

    protected internal override int GetTypeCode(int version)
    {
        int code;
        // Units outside 0 to 3 throw ArgumentException before the version is looked at. For
        // example, unit 2 with version 3 goes to GetMicrosecondsCode and returns 10.
        switch (TimeUnit())
        {
        case 0:
            code = GetSecondsCode(version);
            break;
        case 1:
            code = GetMillisecondsCode(version);
            break;
        case 2:
            code = GetMicrosecondsCode(version);
            break;
        case 3:
            code = GetNanosecondsCode(version);
            break;
        default:
            throw new ArgumentException("unknown TIME unit: " + TimeUnit());
        }

        return code;
    }

    #endregion

//------------------------------------------------------------------------
// unit 0=s, 1=ms, 2=us, 3=ns
//------------------------------------------------------------------------
    public short TimeUnit()
    {
        // When ReadFieldOffset(4) returns 0, nothing is read and the default unit 1 is returned.
        // Otherwise a 16-bit value is read at that offset plus table.tableOffset.
        int offset = table.ReadFieldOffset(4);
        short unit = offset != 0 ? (short)LittleEndianReader.ReadInt16(table.data, offset + table.tableOffset) : (short)1;
        return unit;
    }

//------------------------------------------------------------------------
// bit width - one of 32 64 128
//------------------------------------------------------------------------
    public int BitWidth()
    {
        // Follows the same pattern as TimeUnit: an offset of 0 gives the default 32, and otherwise
        // an Int32 is read at the offset plus tableOffset.
        int offset = table.ReadFieldOffset(6);
        int width = offset != 0 ? LittleEndianReader.ReadInt32(table.data, offset + table.tableOffset) : 32;
        return width;
    }

    private int GetNanosecondsCode(int version)
    {
        int code;
        int value = version;
        switch (value)
        {
        // Version 1 throws for this unit, and versions 2 to 4 all give 11.
        case 1:
            throw new BigQueryException("Arrow", "Unsupported type 'NANOSECONDS' for metadata version " + version + ".");
        case 2:
            code = 11;
            break;
        case 3:
            code = 11;
            break;
        case 4:
            code = 11;
            break;
        default:
            throw new BigQueryException("Arrow", "Unknown schema version: " + version + ".");
        }

        return code;
    }

    private int GetMicrosecondsCode(int version)
    {
        int code;
        int value = version;
        switch (value)
        {
        // Version 1 is rejected here too, and versions 2 to 4 all give 10.
        case 1:
            throw new BigQueryException("Arrow", "Unsupported type 'NANOSECONDS' for metadata version " + version + ".");
        case 2:
            code = 10;
            break;
        case 3:
            code = 10;
            break;
        case 4:
            code = 10;
            break;
        default:
            throw new BigQueryException("Arrow", "Unknown schema version: " + version + ".");
        }

        return code;
    }

    private int GetMillisecondsCode(int version)
    {
        int code;
        int value = version;
        switch (value)
        {
        // Versions 2 to 4 give 9, and version 1 throws.
        case 1:
            throw new BigQueryException("Arrow", "Unsupported type 'NANOSECONDS' for metadata version " + version + ".");
        case 2:
            code = 9;
            break;
        case 3:
            code = 9;
            break;
        case 4:
            code = 9;
            break;
        default:
            throw new BigQueryException("Arrow", "Unknown schema version: " + version + ".");
        }

        return code;
    }

    private int GetSecondsCode(int version)
    {
        int code;
        int value = version;
        switch (value)
        {
        // Unit 0 is the only unit that version 1 accepts, giving 7; versions 2 to 4 give 8.
        case 1:
            code = 7;
            break;
        case 2:
            code = 8;
            break;
        case 3:
            code = 8;
            break;
        case 4:
            code = 8;
            break;
        default:
            throw new BigQueryException("Arrow", "Unknown schema version: " + version + ".");
        }

        return code;
    }
}
}
