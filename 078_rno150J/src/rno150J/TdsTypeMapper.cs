/*
 * Chooses a TdsType for a data type name. For int, long, boolean, float, double and datetime,
 * nullable picks the variable-length N form and otherwise the fixed prototype. Names are compared
 * with string.Equals, so matching is case-sensitive. Any name that is not listed falls back to
 * NVarChar, with length treated as a byte count.
 */
namespace rno150J {
    using System;

    internal class TdsTypeMapper
    {
        public static TdsType FromDataType(string dataType, long tdsVersion, int length, byte precision, byte scale, bool nullable)
        {
            if (dataType.Equals("string"))
            {
                // Strings of up to 4000 characters become NVarChar of that many characters, and
                // longer ones become NText; both get a null collation.
                if (length <= 0xfa0)
                {
                    return TdsType.NVarChar((short) length, null);
                }
                return TdsType.NText(null);
            }
            if (dataType.Equals("int"))
            {
                if (nullable)
                {
                    return TdsType.IntN(4);
                }
                // The non-nullable branches return the shared prototype instances, not clones.
                return TdsType.Int;
            }
            if (dataType.Equals("long"))
            {
                if (nullable)
                {
                    return TdsType.IntN(8);
                }
                return TdsType.BigInt;
            }
            if (dataType.Equals("boolean"))
            {
                if (nullable)
                {
                    return TdsType.BitN(false);
                }
                return TdsType.Bit;
            }
            if (dataType.Equals("float"))
            {
                if (nullable)
                {
                    return TdsType.FloatN(0x18);
                }
                return TdsType.Real;
            }
            if (dataType.Equals("double"))
            {
                if (nullable)
                {
                    return TdsType.FloatN(0x26);
                }
                return TdsType.Float;
            }
            if (dataType.Equals("decimal"))
            {
                // Decimal uses precision and scale but ignores nullable and length.
                return TdsType.Decimal(precision, scale);
            }
            if (dataType.Equals("datetime"))
            {
                if (nullable)
                {
                    return TdsType.DateTimeN(8);
                }
                return TdsType.DateTime;
            }
            if (dataType.Equals("time"))
            {
                // Servers at or above TDS version pWi.cmm get TimeN with the requested scale;
                // older ones get an 8-byte DateTimeN instead.
                if (tdsVersion >= pWi.cmm)
                {
                    return TdsType.TimeN(scale);
                }
                return TdsType.DateTimeN(8);
            }
            // The length is halved into characters: length 100 gives NVarChar(50), whose Length is
            // back to 100 bytes.
            return TdsType.NVarChar((short) (length / 2), null);
        }
    }
}
