/*
 * Reads a timestamp field's unit and optional time zone from its metadata table and creates a
 * LongVector for its values. GetTypeCode reads the zone once, then sends the unit to one helper
 * per unit. Each helper returns a single code for version 1; for versions 2 to 4 it returns one of
 * two codes depending on whether a zone is present. TypeLayout gives this type a 64-bit value
 * buffer.
 */
using System;

namespace BigQueryConnector
{
internal class TimestampType : ArrowTypeBase
{
    public TimestampType(FieldEntry entry) : base(entry)
    {
    }


    #region implemented members of ArrowTypeBase

    public override ValueVector CreateArrowType()
    {
        ValueVector vector = new LongVector(field);
        return vector;
    }

    protected internal override int GetTypeCode(int version)
    {
        string zone = TimeZone();
        int code;
        // The zone is read before dispatch even though only versions 2 to 4 use it. Units outside
        // 0 to 3 throw ArgumentException.
        switch (TimeUnit())
        {
        case 0:
            code = GetSecondsCode(version, zone);
            break;
        case 1:
            code = GetMillisecondsCode(version, zone);
            break;
        case 2:
            code = GetMicrosecondsCode(version, zone);
            break;
        case 3:
            code = GetNanosecondsCode(version, zone);
            break;
        default:
            throw new ArgumentException("unknown unit: " + table);
        }

        return code;
    }

    #endregion

//------------------------------------------------------------------------
// unit 0=s, 1=ms, 2=us, 3=ns
//------------------------------------------------------------------------
    public short TimeUnit()
    {
        int offset = table.ReadFieldOffset(4);
        // Unlike TimeType, an offset of 0 gives the default unit 0 here.
        short unit = offset != 0 ? (short)LittleEndianReader.ReadInt16(table.data, offset + table.tableOffset) : (short)0;
        return unit;
    }

    public string TimeZone()
    {
        int offset = table.ReadFieldOffset(6);
        // An offset of 0 yields null, which the code helpers treat as no zone.
        string zone = offset != 0 ? table.ReadString(offset + table.tableOffset) : null;
        return zone;
    }

    /// <summary>
    /// Version 1 returns one code whatever the zone. Later versions choose between a no-zone code
    /// and a zone code.
    /// </summary>
    private int GetNanosecondsCode(int version, string zone)
    {
        int code;
        int value = version;
        switch (value)
        {
        case 1:
            code = 11;
            break;
        case 2:
            // For example, version 2 gives 15 without a zone and 34 with one.
            code = zone == null ? 15 : 34;
            break;
        case 3:
            code = zone == null ? 15 : 37;
            break;
        case 4:
            code = zone == null ? 15 : 41;
            break;
        default:
            throw new BigQueryException("Arrow", "Unknown schema version: " + version + ".");
        }

        return code;
    }

    private int GetMicrosecondsCode(int version, string zone)
    {
        int code;
        int value = version;
        switch (value)
        {
        case 1:
            code = 10;
            break;
        case 2:
            // The no-zone code stays 14 across versions 2 to 4; only the zone code changes, to 33,
            // 36 or 40.
            code = zone == null ? 14 : 33;
            break;
        case 3:
            code = zone == null ? 14 : 36;
            break;
        case 4:
            code = zone == null ? 14 : 40;
            break;
        default:
            throw new BigQueryException("Arrow", "Unknown schema version: " + version + ".");
        }

        return code;
    }

    private int GetMillisecondsCode(int version, string zone)
    {
        int code;
        int value = version;
        switch (value)
        {
        case 1:
            code = 9;
            break;
        case 2:
            // Same pattern: 13 without a zone for versions 2 to 4, and 32, 35 or 39 with one.
            code = zone == null ? 13 : 32;
            break;
        case 3:
            code = zone == null ? 13 : 35;
            break;
        case 4:
            code = zone == null ? 13 : 39;
            break;
        default:
            throw new BigQueryException("Arrow", "Unknown schema version: " + version + ".");
        }

        return code;
    }

    private int GetSecondsCode(int version, string zone)
    {
        int code;
        int value = version;
        switch (value)
        {
        case 1:
            code = 8;
            break;
        case 2:
            // For example, unit 0 with version 4 returns 38 when a zone is present and 12 when it
            // is not.
            code = zone == null ? 12 : 31;
            break;
        case 3:
            code = zone == null ? 12 : 34;
            break;
        case 4:
            code = zone == null ? 12 : 38;
            break;
        default:
            throw new BigQueryException("Arrow", "Unknown schema version: " + version + ".");
        }

        return code;
    }
}
}
