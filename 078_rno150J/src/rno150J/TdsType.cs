/*
 * Describes a TDS data type as a type id byte together with a length, collation, precision and
 * scale. Static prototypes hold one instance per type id. The factory methods clone a prototype
 * and then set length, precision, scale and collation for the requested size, which leaves the
 * shared prototypes unchanged. Clone copies the fields one by one, so a clone shares its Collation
 * object with its source.
 */
namespace rno150J {
    using System;

    internal class TdsType
    {
        public byte TypeId;
        public long Length;
        public Collation Collation;
        public short Precision;
        public short Scale;

        public TdsType()
        {
        }

        /// <summary>
        /// Only "sysname" is accepted, giving an NVarChar of 0x80 characters (Length 256) with the
        /// default collation. Any other name raises pWR code 20, and a null name throws
        /// NullReferenceException.
        /// </summary>
        public static TdsType FromName(string name)
        {
            if (!name.Equals("sysname"))
            {
                throw new pWR(20, pWK.E(name));
            }
            return NVarChar(0x80, DefaultCollation);
        }

        private TdsType(byte typeId, Collation collation)
        {
            this.TypeId = typeId;
            this.Length = 0L;
            this.Collation = collation;
            this.Precision = 0;
            this.Scale = 0;
        }

        private TdsType(byte typeId) : this(typeId, null)
        {
        }

        public static TdsType NVarChar(short length, Collation collation)
        {
            TdsType type = NVarCharType.Clone();
            // Length is in bytes, at two per character: length 4000 gives 8000. The multiplication
            // is done in int, so doubling a short cannot overflow.
            type.Length = length * 2;
            type.Collation = collation;
            type.Precision = 0;
            type.Scale = 0;
            return type;
        }

        public static TdsType NText(Collation collation)
        {
            TdsType type = NTextType.Clone();
            // NText gets a fixed length of 0x7ffffffe whatever collation is passed.
            type.Length = 0x7ffffffe;
            type.Collation = collation;
            type.Precision = 0;
            type.Scale = 0;
            return type;
        }

        public static TdsType Decimal(byte precision, byte scale)
        {
            TdsType type = DecimalNType.Clone();
            // Decimal gets a fixed length of 17 bytes for every precision and scale.
            type.Length = 0x11L;
            type.Precision = (short) precision;
            type.Scale = (short) scale;
            type.Collation = null;
            return type;
        }

        public static TdsType IntN(short length)
        {
            TdsType type = IntNType.Clone();
            type.Length = length;
            type.Precision = 0;
            type.Scale = 0;
            type.Collation = null;
            return type;
        }

        public static TdsType BitN(bool value)
        {
            TdsType type = BitNType.Clone();
            type.Length = value ? 0 : 1;
            type.Precision = 0;
            type.Scale = 0;
            type.Collation = null;
            return type;
        }

        public static TdsType DateTimeN(short length)
        {
            TdsType type = DateTimeNType.Clone();
            // Any length other than 4 gives 8, so DateTimeN(2) yields Length 8.
            if (length == 4)
            {
                type.Length = 4L;
            }
            else
            {
                type.Length = 8L;
            }
            type.Precision = 0;
            type.Scale = 0;
            type.Collation = null;
            return type;
        }

        public static TdsType FloatN(byte mantissaBits)
        {
            TdsType type = FloatNType.Clone();
            // Up to 24 mantissa bits gives a 4-byte type with precision 7, and more gives 8 bytes
            // with precision 15: FloatN(24) is 4 and 7, FloatN(38) is 8 and 15.
            type.Length = (mantissaBits <= 0x18) ? 4 : 8;
            type.Precision = (mantissaBits <= 0x18) ? ((short) 7) : ((short) 15);
            type.Scale = 0;
            type.Collation = null;
            return type;
        }

        public static TdsType TimeN(byte scale)
        {
            TdsType type = TimeNType.Clone();
            // Scale 0 to 2 gives 3 bytes, scale 3 to 4 gives 4, and scale 5 or more gives 5; the
            // scale itself is kept as given.
            if (scale <= 2)
            {
                type.Length = 3L;
            }
            else if (scale <= 4)
            {
                type.Length = 4L;
            }
            else
            {
                type.Length = 5L;
            }
            type.Precision = 0;
            type.Scale = scale;
            type.Collation = null;
            return type;
        }

        public TdsType Clone()
        {
            // The Collation reference is copied, not duplicated.
            return new TdsType { TypeId = this.TypeId, Length = this.Length, Collation = this.Collation, Precision = this.Precision, Scale = this.Scale };
        }

        /// <summary>
        /// This field must stay above the prototypes that use it. Static initializers run in
        /// textual order, so declaring it later would give Char, VarChar and the other text
        /// prototypes a null collation.
        /// </summary>
        private static Collation DefaultCollation = new Collation("SQL_Latin1_General_CP1_CI_AS", 38735446068L);
        /// <summary>
        /// The prototypes are built with the private constructors. Those without a collation
        /// argument get null, and all of them start with length, precision and scale 0. They are
        /// public and mutable, so code that returns one directly hands out the shared instance.
        /// </summary>
        public static TdsType Null = new TdsType(0x1f);
        public static TdsType TinyInt = new TdsType(0x30);
        public static TdsType Bit = new TdsType(50);
        public static TdsType SmallInt = new TdsType(0x34);
        public static TdsType Int = new TdsType(0x38);
        public static TdsType SmallDateTime = new TdsType(0x3a);
        public static TdsType Real = new TdsType(0x3b);
        public static TdsType Money = new TdsType(60);
        public static TdsType DateTime = new TdsType(0x3d);
        public static TdsType Float = new TdsType(0x3e);
        public static TdsType SmallMoney = new TdsType(0x7a);
        public static TdsType BigInt = new TdsType(0x7f);
        public static TdsType Guid = new TdsType(0x24);
        public static TdsType IntNType = new TdsType(0x26);
        public static TdsType LegacyDecimal = new TdsType(0x37);
        public static TdsType LegacyNumeric = new TdsType(0x3f);
        public static TdsType BitNType = new TdsType(0x68);
        public static TdsType DecimalNType = new TdsType(0x6a);
        public static TdsType NumericNType = new TdsType(0x6c);
        public static TdsType FloatNType = new TdsType(0x6d);
        public static TdsType MoneyNType = new TdsType(110);
        public static TdsType DateTimeNType = new TdsType(0x6f);
        public static TdsType DateNType = new TdsType(40);
        public static TdsType TimeNType = new TdsType(0x29);
        public static TdsType DateTime2NType = new TdsType(0x2a);
        public static TdsType DateTimeOffsetNType = new TdsType(0x2b);
        public static TdsType Char = new TdsType(0x2f, DefaultCollation);
        public static TdsType VarChar = new TdsType(0x27, DefaultCollation);
        public static TdsType Binary = new TdsType(0x2d);
        public static TdsType VarBinary = new TdsType(0x25);
        public static TdsType BigVarBinary = new TdsType(0xa5);
        public static TdsType BigVarChar = new TdsType(0xa7, DefaultCollation);
        public static TdsType BigBinary = new TdsType(0xad);
        public static TdsType BigChar = new TdsType(0xaf, DefaultCollation);
        public static TdsType NVarCharType = new TdsType(0xe7, DefaultCollation);
        public static TdsType NCharType = new TdsType(0xef, DefaultCollation);
        public static TdsType Xml = new TdsType(0xf1);
        public static TdsType Udt = new TdsType(240);
        public static TdsType Text = new TdsType(0x23, DefaultCollation);
        public static TdsType Image = new TdsType(0x22);
        public static TdsType NTextType = new TdsType(0x63, DefaultCollation);
        public static TdsType Variant = new TdsType(0x62);
    }
}
