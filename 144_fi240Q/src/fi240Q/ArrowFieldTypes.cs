/*
 * Wraps a field descriptor heB in a type object chosen by the field's type byte. Each wrapper can
 * build an hsd type object and return an integer type code for a given metadata version.
 * ArrowFieldType.Create picks the subclass, and the base constructor caches the field's hAN table
 * in Table. Subclass getters read that table slot by slot and fall back to a fixed default when a
 * slot's offset comes back as zero. BuildType asks the subclass for its hsd through
 * CreateArrowType and then attaches the field's children. BufferLayout is separate: it hands out
 * shared pairs of a buffer kind and a bit width.
 */
namespace fi240Q {
    using System;

    /// <summary>
    /// Base for every field wrapper: it keeps the source field and its table, and each subclass
    /// supplies both the hsd object and the version-dependent code.
    /// </summary>
    internal abstract class ArrowFieldType {
        /// <summary>
        /// Null for wrappers built without a descriptor (DoubleFieldType, SingleFieldType and
        /// IntFieldType's private constructor); their CreateArrowType then passes null or builds
        /// from fixed values.
        /// </summary>
        protected internal heB Field;

        /// <summary>
        /// Source for the slot getters in the subclasses; it stays null when Field is null unless a
        /// subclass assigns it, as IntFieldType does.
        /// </summary>
        protected internal hAN Table;

        public abstract hsd CreateArrowType();

        /// <summary>
        /// Every override handles only the metadata versions it lists and throws tW for any other,
        /// so an unexpected version fails loudly instead of yielding a code.
        /// </summary>
        protected internal abstract int GetTypeCode(int metadataVersion);

        /// <summary>
        /// A null field is allowed here, and Table is then left unset; only subclasses that never
        /// read Table can use a null field.
        /// </summary>
        protected internal ArrowFieldType(heB field) {
            this.Field = field;
            if (field != null) {
                Table = this.Field.I();
            }
        }

        /// <summary>
        /// The subclass builds the hsd first. When Field is present and reports a child count above
        /// zero, the children at indexes 0 to count-1 are collected in order and passed to HE. For
        /// example, a count of 2 yields B(0) then B(1). With a null Field or a count of zero, HE is
        /// never called.
        /// </summary>
        protected internal hsd BuildType() {
            hsd type = this.CreateArrowType();
            if (this.Field != null) {
                int childCount = this.Field.Q();
                if (childCount > 0) {
                    OGI<heB> children = new OGI<heB>();
                    for (int i = 0; i < childCount; i++) {
                        children.Add(this.Field.B(i));
                    }
                    type.HE(children);
                }
            }
            return type;
        }

        /// <summary>
        /// Dispatches on the byte from field.C(), mapping each of the values 1 to 21 to one
        /// subclass. Any other value, including 0, throws NotImplementedException naming the byte.
        /// The field is dereferenced at once, so it must not be null. DateDayFieldType,
        /// DoubleFieldType and SingleFieldType are never produced here.
        /// </summary>
        public static ArrowFieldType Create(heB field) {
            byte typeId = field.C();
            switch (typeId) {
                case 1:
                    return new NullFieldType(field);
                case 2:
                    return new IntFieldType(field);
                case 3:
                    return new FloatingPointFieldType(field);
                case 4:
                    return new BinaryFieldType(field);
                case 5:
                    return new Utf8FieldType(field);
                case 6:
                    return new BoolFieldType(field);
                case 7:
                    return new DecimalFieldType(field);
                case 8:
                    return new DateFieldType(field);
                case 9:
                    return new TimeFieldType(field);
                case 10:
                    return new TimestampFieldType(field);
                case 11:
                    return new IntervalFieldType(field);
                case 12:
                    return new ListFieldType(field);
                case 13:
                    return new StructFieldType(field);
                case 14:
                    return new UnionFieldType(field);
                case 15:
                    return new FixedSizeBinaryFieldType(field);
                case 16:
                    return new FixedSizeListFieldType(field);
                case 17:
                    return new MapFieldType(field);
                case 18:
                    return new DurationFieldType(field);
                case 19:
                    return new LargeBinaryFieldType(field);
                case 20:
                    return new LargeUtf8FieldType(field);
                case 21:
                    return new LargeListFieldType(field);
                default:
                    throw new System.NotImplementedException("Unsupported ARROW TYPE: " + typeId);
            }
        }
    }

    internal class BinaryFieldType : ArrowFieldType {
        public BinaryFieldType(heB field) : base(field) {
        }

        public override hsd CreateArrowType() {
            return new hsY(this.Field);
        }

        /// <summary>
        /// The code grows with each version, for example version 3 gives 23. Version 0, or any
        /// version above 4, reaches the default and throws tW.
        /// </summary>
        protected internal override int GetTypeCode(int metadataVersion) {
            switch (metadataVersion) {
                case 1:
                    return 18;
                case 2:
                    return 22;
                case 3:
                    return 23;
                case 4:
                    return 25;
                default:
                    throw new tW("Arrow", "Unknown schema version: " + metadataVersion + ".");
            }
        }
    }

    internal class BoolFieldType : ArrowFieldType {
        public BoolFieldType(heB field) : base(field) {
        }

        public override hsd CreateArrowType() {
            return new hsQ(this.Field);
        }

        /// <summary>
        /// Versions 3 and 4 share the same code, so only versions 1 and 2 differ here.
        /// </summary>
        protected internal override int GetTypeCode(int metadataVersion) {
            switch (metadataVersion) {
                case 1:
                    return 16;
                case 2:
                    return 20;
                case 3:
                case 4:
                    return 21;
                default:
                    throw new tW("Arrow", "Unknown schema version: " + metadataVersion + ".");
            }
        }
    }

    internal class DateFieldType : ArrowFieldType {
        public DateFieldType(heB field) : base(field) {
        }

        /// <summary>
        /// Reads slot 4. A zero offset means the slot is absent and the unit defaults to 1, which
        /// sends an unset date down the millisecond path in GetTypeCode. The method is virtual so
        /// DateDayFieldType can pin the unit.
        /// </summary>
        public virtual short GetUnit() {
            int offset = Table.B(4);
            return offset != 0 ? (short)hAF.y(Table.X, offset + Table.C) : (short)1;
        }

        public override hsd CreateArrowType() {
            return new hsR(this.Field, this.GetUnit());
        }

        /// <summary>
        /// Unit 0 selects the day table and unit 1 the millisecond table; any other stored unit
        /// throws ArgumentException. Example: with the unit slot absent under version 3, the unit
        /// is 1 and the result is 7.
        /// </summary>
        protected internal override int GetTypeCode(int metadataVersion) {
            short unit = this.GetUnit();
            switch (unit) {
                case 0:
                    return this.GetDayTypeCode(metadataVersion);
                case 1:
                    return this.GetMillisecondTypeCode(metadataVersion);
                default:
                    throw new System.ArgumentException("Illegal date unit  " + unit);
            }
        }

        /// <summary>
        /// Day codes do not change across versions 1 to 4. The method is protected so
        /// DateDayFieldType can reuse it.
        /// </summary>
        protected internal int GetDayTypeCode(int metadataVersion) {
            switch (metadataVersion) {
                case 1:
                case 2:
                case 3:
                case 4:
                    return 6;
                default:
                    throw new tW("Arrow", "Unknown schema version: " + metadataVersion + ".");
            }
        }

        /// <summary>
        /// Version 1 returns the same value as the day table, so both units map to 6 there; from
        /// version 2 on, milliseconds move to 7.
        /// </summary>
        private int GetMillisecondTypeCode(int metadataVersion) {
            switch (metadataVersion) {
                case 1:
                    return 6;
                case 2:
                case 3:
                case 4:
                    return 7;
                default:
                    throw new tW("Arrow", "Unknown schema version: " + metadataVersion + ".");
            }
        }
    }

    /// <summary>
    /// A date wrapper whose unit is fixed at 0. It never reads Table, so it works with or without a
    /// field and always takes the day path.
    /// </summary>
    internal class DateDayFieldType : DateFieldType {
        public DateDayFieldType(heB field) : base(field) {
        }

        public override short GetUnit() {
            return 0;
        }

        /// <summary>
        /// Hands null instead of this.Field to hsR, so the created type carries no descriptor even
        /// if one was given.
        /// </summary>
        public override hsd CreateArrowType() {
            return new hsR(null, this.GetUnit());
        }

        protected internal override int GetTypeCode(int metadataVersion) {
            return this.GetDayTypeCode(metadataVersion);
        }
    }

    internal class DecimalFieldType : ArrowFieldType {
        /// <summary>
        /// Holds the result of field.I(), the same call the base uses for Table; the three getters
        /// below read from this copy.
        /// </summary>
        private hAN decimalTable;

        /// <summary>
        /// Calls field.I() without a null check, so this wrapper needs a real field.
        /// </summary>
        public DecimalFieldType(heB field) : base(field) {
            this.decimalTable = field.I();
        }

        /// <summary>
        /// Only when Field.B() returns 4 is the width read from slot 8, which itself falls back to
        /// 128. Any other value forces 128 whatever the table holds.
        /// </summary>
        public override hsd CreateArrowType() {
            if (this.Field.B() == 4) {
                return new hsU(this.Field, this.GetPrecision(), this.GetScale(), this.GetBitWidth());
            }
            return new hsU(this.Field, this.GetPrecision(), this.GetScale(), 128);
        }

        /// <summary>
        /// Decimal codes sit one above the binary codes in every version (19/18, 23/22, 24/23,
        /// 26/25).
        /// </summary>
        protected internal override int GetTypeCode(int metadataVersion) {
            switch (metadataVersion) {
                case 1:
                    return 19;
                case 2:
                    return 23;
                case 3:
                    return 24;
                case 4:
                    return 26;
                default:
                    throw new tW("Arrow", "Unknown schema version: " + metadataVersion + ".");
            }
        }

        /// <summary>
        /// Precision comes from slot 4 and is 0 when absent; the value is passed straight to hsU
        /// without a range check.
        /// </summary>
        public int GetPrecision() {
            int offset = this.decimalTable.B(4);
            return offset != 0 ? hAF.A(this.decimalTable.X, offset + this.decimalTable.C) : 0;
        }

        /// <summary>
        /// Scale comes from slot 6 and is 0 when absent.
        /// </summary>
        public int GetScale() {
            int offset = this.decimalTable.B(6);
            return offset != 0 ? hAF.A(this.decimalTable.X, offset + this.decimalTable.C) : 0;
        }

        /// <summary>
        /// Width comes from slot 8, and its default of 128 matches the fixed width used in
        /// CreateArrowType.
        /// </summary>
        public int GetBitWidth() {
            int offset = this.decimalTable.B(8);
            return offset != 0 ? hAF.A(this.decimalTable.X, offset + this.decimalTable.C) : 128;
        }
    }

    internal class FloatingPointFieldType : ArrowFieldType {
        /// <summary>
        /// Null when the wrapper was built without a field; the subclasses that do this override
        /// GetPrecision, so FloatTable is never read for them.
        /// </summary>
        protected internal hAN FloatTable;

        public FloatingPointFieldType(heB field) : base(field) {
            if (field != null) {
                this.FloatTable = field.I();
            }
        }

        public override hsd CreateArrowType() {
            return new hsW(this.Field, this.GetPrecision());
        }

        /// <summary>
        /// Precision 1 selects single codes and 2 selects double codes. Anything else, including
        /// the 0 returned when the slot is absent, throws ArgumentException. Example: precision 2
        /// under version 4 goes to GetDoubleTypeCode and returns 20.
        /// </summary>
        protected internal override int GetTypeCode(int metadataVersion) {
            switch (this.GetPrecision()) {
                case 1:
                    return this.GetSingleTypeCode(metadataVersion);
                case 2:
                    return this.GetDoubleTypeCode(metadataVersion);
                default:
                    throw new System.ArgumentException("Illegal floating point precision  " + this.GetPrecision());
            }
        }

        /// <summary>
        /// Reads slot 4 and defaults to 0 when absent; because 0 has no matching case, an unset
        /// precision fails in GetTypeCode. The method is virtual for the fixed-precision
        /// subclasses.
        /// </summary>
        public virtual short GetPrecision() {
            int offset = this.FloatTable.B(4);
            return offset != 0 ? (short)hAF.y(this.FloatTable.X, offset + this.FloatTable.C) : (short)0;
        }

        /// <summary>
        /// Protected so SingleFieldType can skip the precision switch; in each version the single
        /// code is one below the double code.
        /// </summary>
        protected internal int GetSingleTypeCode(int metadataVersion) {
            switch (metadataVersion) {
                case 1:
                    return 14;
                case 2:
                    return 18;
                case 3:
                case 4:
                    return 19;
                default:
                    throw new tW("Arrow", "Unknown schema version: " + metadataVersion + ".");
            }
        }

        /// <summary>
        /// Shared by DoubleFieldType, which calls it directly instead of going through
        /// GetPrecision.
        /// </summary>
        protected internal int GetDoubleTypeCode(int metadataVersion) {
            switch (metadataVersion) {
                case 1:
                    return 15;
                case 2:
                    return 19;
                case 3:
                case 4:
                    return 20;
                default:
                    throw new tW("Arrow", "Unknown schema version: " + metadataVersion + ".");
            }
        }
    }

    /// <summary>
    /// A double-precision wrapper with no descriptor: precision is fixed at 2, GetTypeCode goes
    /// straight to the double table, and hsW receives a null field.
    /// </summary>
    internal class DoubleFieldType : FloatingPointFieldType {
        public DoubleFieldType() : base(null) {
        }

        public override hsd CreateArrowType() {
            return new hsW(null, this.GetPrecision());
        }

        protected internal override int GetTypeCode(int metadataVersion) {
            return this.GetDoubleTypeCode(metadataVersion);
        }

        public override short GetPrecision() {
            return 2;
        }
    }

    internal class DurationFieldType : ArrowFieldType {
        public DurationFieldType(heB field) : base(field) {
        }

        public override hsd CreateArrowType() {
            return new hsN(this.Field);
        }

        /// <summary>
        /// Versions 1 and 2 throw an 'unsupported' tW, which differs from the unknown-version tW
        /// thrown for versions outside 1 to 4.
        /// </summary>
        protected internal override int GetTypeCode(int metadataVersion) {
            switch (metadataVersion) {
                case 1:
                case 2:
                    throw new tW("Arrow", "Unsupported type 'DURATION' for metadata version " + metadataVersion + ".");
                case 3:
                case 4:
                    return 17;
                default:
                    throw new tW("Arrow", "Unknown schema version: " + metadataVersion + ".");
            }
        }
    }

    internal class FixedSizeBinaryFieldType : ArrowFieldType {
        public FixedSizeBinaryFieldType(heB field) : base(field) {
        }

        /// <summary>
        /// Width comes from slot 4 and is 0 when the slot is absent.
        /// </summary>
        public int GetByteWidth() {
            int offset = this.Table.B(4);
            return offset != 0 ? hAF.A(this.Table.X, offset + this.Table.C) : 0;
        }

        public override hsd CreateArrowType() {
            return new hss(this.Field);
        }

        /// <summary>
        /// Only versions 3 and 4 produce a code; earlier versions are rejected as unsupported.
        /// </summary>
        protected internal override int GetTypeCode(int metadataVersion) {
            switch (metadataVersion) {
                case 1:
                case 2:
                    throw new tW("Arrow", "Unsupported type 'FIXEDSIZEBINARY' for metadata version " + metadataVersion + ".");
                case 3:
                    return 25;
                case 4:
                    return 27;
                default:
                    throw new tW("Arrow", "Unknown schema version: " + metadataVersion + ".");
            }
        }
    }

    internal class FixedSizeListFieldType : ArrowFieldType {
        public FixedSizeListFieldType(heB field) : base(field) {
        }

        /// <summary>
        /// Size comes from slot 4 and is 0 when absent.
        /// </summary>
        public int GetListSize() {
            int offset = this.Table.B(4);
            return offset != 0 ? hAF.A(this.Table.X, offset + this.Table.C) : 0;
        }

        public override hsd CreateArrowType() {
            return new hNK(this.Field);
        }

        /// <summary>
        /// Version 1 is rejected as unsupported; versions 2 to 4 each get their own code.
        /// </summary>
        protected internal override int GetTypeCode(int metadataVersion) {
            switch (metadataVersion) {
                case 1:
                    throw new tW("Arrow", "Unsupported type 'FIXEDSIZELIST' for metadata version " + metadataVersion + ".");
                case 2:
                    return 29;
                case 3:
                    return 31;
                case 4:
                    return 34;
                default:
                    throw new tW("Arrow", "Unknown schema version: " + metadataVersion + ".");
            }
        }
    }

    /// <summary>
    /// A single-precision wrapper with no descriptor: precision is fixed at 1 and hsW receives a
    /// null field.
    /// </summary>
    internal class SingleFieldType : FloatingPointFieldType {
        public SingleFieldType() : base(null) {
        }

        public override hsd CreateArrowType() {
            return new hsW(null, this.GetPrecision());
        }

        protected internal override int GetTypeCode(int metadataVersion) {
            return this.GetSingleTypeCode(metadataVersion);
        }

        public override short GetPrecision() {
            return 1;
        }
    }

    /// <summary>
    /// Has two sources for width and signedness. Instances from Create use preset values; instances
    /// from the field constructor or FromTable read slots from Table.
    /// </summary>
    internal class IntFieldType : ArrowFieldType {
        /// <summary>
        /// True only for instances from Create(bool, int); when set, both getters ignore Table
        /// entirely.
        /// </summary>
        private bool isPreset;

        private int presetBitWidth;

        private bool presetSigned;

        /// <summary>
        /// Reassigns Table from field.I() after the base constructor; there is no null guard, so
        /// the field must be non-null.
        /// </summary>
        public IntFieldType(heB field) : base(field) {
            this.Table = field.I();
        }

        /// <summary>
        /// Leaves Field and Table null. Only Create and FromTable use this constructor, and each
        /// fills in one data source afterwards.
        /// </summary>
        private IntFieldType() : base(null) {
        }

        /// <summary>
        /// Nothing checks bitWidth here. An unsupported width is only rejected later, by
        /// GetTypeCode with ArgumentException; CreateArrowType passes it through unchanged.
        /// </summary>
        public static IntFieldType Create(bool signed, int bitWidth) {
            IntFieldType type = new IntFieldType();
            type.isPreset = true;
            type.presetSigned = signed;
            type.presetBitWidth = bitWidth;
            return type;
        }

        /// <summary>
        /// Builds a table-backed instance with no Field, so CreateArrowType hands a null field to
        /// hsV or hsP.
        /// </summary>
        public static IntFieldType FromTable(hAN table) {
            IntFieldType type = new IntFieldType();
            type.Table = table;
            return type;
        }

        public override hsd CreateArrowType() {
            if (this.IsSigned()) {
                return new hsV(this.Field, this.GetBitWidth());
            }
            return new hsP(this.Field, this.GetBitWidth());
        }

        /// <summary>
        /// The bit width picks the table, and signedness picks the code within it. A width of 0
        /// (slot absent) or any value other than 8, 16, 32 or 64 throws ArgumentException. Example:
        /// unsigned 32 under version 3 gives 28, while signed 32 gives 4 in every listed version.
        /// </summary>
        protected internal override int GetTypeCode(int metadataVersion) {
            int bitWidth = this.GetBitWidth();
            bool signed = this.IsSigned();
            switch (bitWidth) {
                case 8:
                    return this.GetInt8TypeCode(metadataVersion, signed);
                case 16:
                    return this.GetInt16TypeCode(metadataVersion, signed);
                case 32:
                    return this.GetInt32TypeCode(metadataVersion, signed);
                case 64:
                    return this.GetInt64TypeCode(metadataVersion, signed);
                default:
                    throw new System.ArgumentException("Unsupported INT bit width: " + bitWidth);
            }
        }

        /// <summary>
        /// Width comes from slot 4 and defaults to 0 when absent, so an unset width fails in
        /// GetTypeCode.
        /// </summary>
        public int GetBitWidth() {
            if (this.isPreset) {
                return this.presetBitWidth;
            }
            int offset = this.Table.B(4);
            return offset != 0 ? hAF.A(this.Table.X, offset + this.Table.C) : 0;
        }

        /// <summary>
        /// Reads one byte at slot 6; any nonzero byte means signed, and an absent slot means
        /// unsigned.
        /// </summary>
        public bool IsSigned() {
            if (this.isPreset) {
                return this.presetSigned;
            }
            int offset = this.Table.B(6);
            return offset != 0 && this.Table.X[offset + this.Table.C] != 0;
        }

        /// <summary>
        /// Signed codes stay fixed across versions, while unsigned codes shift by version (20, 24,
        /// 26, 28 for 8 bits). The three other width helpers follow the same pattern.
        /// </summary>
        private int GetInt8TypeCode(int metadataVersion, bool signed) {
            switch (metadataVersion) {
                case 1:
                    return signed ? 2 : 20;
                case 2:
                    return signed ? 2 : 24;
                case 3:
                    return signed ? 2 : 26;
                case 4:
                    return signed ? 2 : 28;
                default:
                    throw new tW("Arrow", "Unknown schema version: " + metadataVersion + ".");
            }
        }

        private int GetInt16TypeCode(int metadataVersion, bool signed) {
            switch (metadataVersion) {
                case 1:
                    return signed ? 3 : 21;
                case 2:
                    return signed ? 3 : 25;
                case 3:
                    return signed ? 3 : 27;
                case 4:
                    return signed ? 3 : 29;
                default:
                    throw new tW("Arrow", "Unknown schema version: " + metadataVersion + ".");
            }
        }

        private int GetInt32TypeCode(int metadataVersion, bool signed) {
            switch (metadataVersion) {
                case 1:
                    return signed ? 4 : 22;
                case 2:
                    return signed ? 4 : 26;
                case 3:
                    return signed ? 4 : 28;
                case 4:
                    return signed ? 4 : 30;
                default:
                    throw new tW("Arrow", "Unknown schema version: " + metadataVersion + ".");
            }
        }

        private int GetInt64TypeCode(int metadataVersion, bool signed) {
            switch (metadataVersion) {
                case 1:
                    return signed ? 5 : 23;
                case 2:
                    return signed ? 5 : 27;
                case 3:
                    return signed ? 5 : 29;
                case 4:
                    return signed ? 5 : 31;
                default:
                    throw new tW("Arrow", "Unknown schema version: " + metadataVersion + ".");
            }
        }
    }

    internal class IntervalFieldType : ArrowFieldType {
        public IntervalFieldType(heB field) : base(field) {
        }

        public override hsd CreateArrowType() {
            return new hse(this.Field, this.GetUnit());
        }

        /// <summary>
        /// Unit 0 goes to the year-month table, 1 to day-time and 2 to month-day-nano. Any other
        /// unit throws ArgumentException.
        /// </summary>
        protected internal override int GetTypeCode(int metadataVersion) {
            switch (this.GetUnit()) {
                case 0:
                    return this.GetYearMonthTypeCode(metadataVersion);
                case 1:
                    return this.GetDayTimeTypeCode(metadataVersion);
                case 2:
                    return this.GetMonthDayNanoTypeCode(metadataVersion);
                default:
                    throw new System.ArgumentException("Unsupported INTERVAL UNIT: " + this.GetUnit());
            }
        }

        /// <summary>
        /// Reads slot 4 and defaults to 0, so an absent unit takes the year-month path.
        /// </summary>
        public short GetUnit() {
            int offset = this.Table.B(4);
            return offset != 0 ? (short)hAF.y(this.Table.X, offset + this.Table.C) : (short)0;
        }

        private int GetYearMonthTypeCode(int metadataVersion) {
            switch (metadataVersion) {
                case 1:
                    return 13;
                case 2:
                    return 17;
                case 3:
                case 4:
                    return 18;
                default:
                    throw new tW("Arrow", "Unknown schema version: " + metadataVersion + ".");
            }
        }

        /// <summary>
        /// Version 1 differs; versions 2 to 4 share one code.
        /// </summary>
        private int GetDayTimeTypeCode(int metadataVersion) {
            switch (metadataVersion) {
                case 1:
                    return 12;
                case 2:
                case 3:
                case 4:
                    return 16;
                default:
                    throw new tW("Arrow", "Unknown schema version: " + metadataVersion + ".");
            }
        }

        /// <summary>
        /// Accepts only version 4. Versions 1 to 3 get the unknown-version tW rather than an
        /// 'unsupported' message.
        /// </summary>
        private int GetMonthDayNanoTypeCode(int metadataVersion) {
            if (metadataVersion == 4) {
                return 42;
            }
            throw new tW("Arrow", "Unknown schema version: " + metadataVersion + ".");
        }
    }

    internal class LargeBinaryFieldType : ArrowFieldType {
        public LargeBinaryFieldType(heB field) : base(field) {
        }

        public override hsd CreateArrowType() {
            return new hNB(this.Field);
        }

        /// <summary>
        /// Only version 4 yields a code; every other version, even one outside 1 to 4, gets the
        /// 'unsupported' tW.
        /// </summary>
        protected internal override int GetTypeCode(int metadataVersion) {
            if (metadataVersion == 4) {
                return 24;
            }
            throw new tW("Arrow", "Unsupported type 'LARGEBINARY' for metadata version " + metadataVersion + ".");
        }
    }

    internal class LargeListFieldType : ArrowFieldType {
        public LargeListFieldType(heB field) : base(field) {
        }

        public override hsd CreateArrowType() {
            return new hNh(this.Field);
        }

        /// <summary>
        /// Same single-version rule as LargeBinaryFieldType, with a different code.
        /// </summary>
        protected internal override int GetTypeCode(int metadataVersion) {
            if (metadataVersion == 4) {
                return 33;
            }
            throw new tW("Arrow", "Unsupported type 'LARGELIST' for metadata version " + metadataVersion + ".");
        }
    }

    internal class LargeUtf8FieldType : ArrowFieldType {
        public LargeUtf8FieldType(heB field) : base(field) {
        }

        public override hsd CreateArrowType() {
            return new hsZ(this.Field);
        }

        /// <summary>
        /// Same single-version rule again; this code equals the one DecimalFieldType returns under
        /// version 2 and BinaryFieldType under version 3.
        /// </summary>
        protected internal override int GetTypeCode(int metadataVersion) {
            if (metadataVersion == 4) {
                return 23;
            }
            throw new tW("Arrow", "Unsupported type 'LARGEUTF8' for metadata version " + metadataVersion + ".");
        }
    }

    internal class ListFieldType : ArrowFieldType {
        public ListFieldType(heB field) : base(field) {
        }

        public override hsd CreateArrowType() {
            return new hNO(this.Field);
        }

        /// <summary>
        /// List codes move with each version: 24, 28, 30 and 32.
        /// </summary>
        protected internal override int GetTypeCode(int metadataVersion) {
            switch (metadataVersion) {
                case 1:
                    return 24;
                case 2:
                    return 28;
                case 3:
                    return 30;
                case 4:
                    return 32;
                default:
                    throw new tW("Arrow", "Unknown schema version: " + metadataVersion + ".");
            }
        }
    }

    internal class MapFieldType : ArrowFieldType {
        public MapFieldType(heB field) : base(field) {
        }

        public override hsd CreateArrowType() {
            return new hNF(this.Field);
        }

        /// <summary>
        /// Versions 1 and 2 both return 1, which is the value StructFieldType returns under
        /// versions 3 and 4.
        /// </summary>
        protected internal override int GetTypeCode(int metadataVersion) {
            switch (metadataVersion) {
                case 1:
                case 2:
                    return 1;
                case 3:
                    return 33;
                case 4:
                    return 37;
                default:
                    throw new tW("Arrow", "Unknown schema version: " + metadataVersion + ".");
            }
        }
    }

    internal class NullFieldType : ArrowFieldType {
        public NullFieldType(heB field) : base(field) {
        }

        public override hsd CreateArrowType() {
            return new hsG(this.Field);
        }

        /// <summary>
        /// This is the only override that also accepts version 0; it returns 0 for every version
        /// from 0 to 4.
        /// </summary>
        protected internal override int GetTypeCode(int metadataVersion) {
            switch (metadataVersion) {
                case 0:
                case 1:
                case 2:
                case 3:
                case 4:
                    return 0;
                default:
                    throw new tW("Arrow", "Unknown schema version: " + metadataVersion + ".");
            }
        }
    }

    internal class StructFieldType : ArrowFieldType {
        public StructFieldType(heB field) : base(field) {
        }

        public override hsd CreateArrowType() {
            return new hNt(this.Field);
        }

        /// <summary>
        /// Versions 1 and 2 are rejected as unsupported, and versions 3 and 4 share one code.
        /// </summary>
        protected internal override int GetTypeCode(int metadataVersion) {
            switch (metadataVersion) {
                case 1:
                case 2:
                    throw new tW("Arrow", "Unsupported type 'STRUCT' for metadata version " + metadataVersion + ".");
                case 3:
                case 4:
                    return 1;
                default:
                    throw new tW("Arrow", "Unknown schema version: " + metadataVersion + ".");
            }
        }
    }

    internal class TimeFieldType : ArrowFieldType {
        public TimeFieldType(heB field) : base(field) {
        }

        public override hsd CreateArrowType() {
            return new hsM(this.Field, this.GetUnit(), this.GetBitWidth());
        }

        /// <summary>
        /// Units 0 to 3 each select a table; any other unit throws ArgumentException. Under version
        /// 1, only unit 0 yields a code (7). Example: with the unit slot absent under version 2,
        /// the unit is 1 and the result is 9.
        /// </summary>
        protected internal override int GetTypeCode(int metadataVersion) {
            switch (this.GetUnit()) {
                case 0:
                    return this.GetSecondTypeCode(metadataVersion);
                case 1:
                    return this.GetMillisecondTypeCode(metadataVersion);
                case 2:
                    return this.GetMicrosecondTypeCode(metadataVersion);
                case 3:
                    return this.GetNanosecondTypeCode(metadataVersion);
                default:
                    throw new System.ArgumentException("unknown TIME unit: " + this.GetUnit());
            }
        }

        /// <summary>
        /// Reads slot 4 and defaults to 1 when absent, the same default DateFieldType uses.
        /// </summary>
        public short GetUnit() {
            int offset = this.Table.B(4);
            return offset != 0 ? (short)hAF.y(this.Table.X, offset + this.Table.C) : (short)1;
        }

        /// <summary>
        /// Reads slot 6 and defaults to 32. The value goes to hsM but plays no part in GetTypeCode.
        /// </summary>
        public int GetBitWidth() {
            int offset = this.Table.B(6);
            return offset != 0 ? hAF.A(this.Table.X, offset + this.Table.C) : 32;
        }

        private int GetNanosecondTypeCode(int metadataVersion) {
            switch (metadataVersion) {
                case 1:
                    throw new tW("Arrow", "Unsupported type 'NANOSECONDS' for metadata version " + metadataVersion + ".");
                case 2:
                case 3:
                case 4:
                    return 11;
                default:
                    throw new tW("Arrow", "Unknown schema version: " + metadataVersion + ".");
            }
        }

        private int GetMicrosecondTypeCode(int metadataVersion) {
            switch (metadataVersion) {
                case 1:
                    throw new tW("Arrow", "Unsupported type 'NANOSECONDS' for metadata version " + metadataVersion + ".");
                case 2:
                case 3:
                case 4:
                    return 10;
                default:
                    throw new tW("Arrow", "Unknown schema version: " + metadataVersion + ".");
            }
        }

        private int GetMillisecondTypeCode(int metadataVersion) {
            switch (metadataVersion) {
                case 1:
                    throw new tW("Arrow", "Unsupported type 'NANOSECONDS' for metadata version " + metadataVersion + ".");
                case 2:
                case 3:
                case 4:
                    return 9;
                default:
                    throw new tW("Arrow", "Unknown schema version: " + metadataVersion + ".");
            }
        }

        /// <summary>
        /// Seconds is the only time unit with a code under version 1; the other three unit helpers
        /// throw there.
        /// </summary>
        private int GetSecondTypeCode(int metadataVersion) {
            switch (metadataVersion) {
                case 1:
                    return 7;
                case 2:
                case 3:
                case 4:
                    return 8;
                default:
                    throw new tW("Arrow", "Unknown schema version: " + metadataVersion + ".");
            }
        }
    }

    internal class TimestampFieldType : ArrowFieldType {
        public TimestampFieldType(heB field) : base(field) {
        }

        public override hsd CreateArrowType() {
            return new hsA(this.Field);
        }

        /// <summary>
        /// The timezone is read once before the unit switch and passed to whichever table is
        /// chosen. An unknown unit throws ArgumentException, and the message includes Table's
        /// string form.
        /// </summary>
        protected internal override int GetTypeCode(int metadataVersion) {
            string timezone = this.GetTimezone();
            switch (this.GetUnit()) {
                case 0:
                    return this.GetSecondTypeCode(metadataVersion, timezone);
                case 1:
                    return this.GetMillisecondTypeCode(metadataVersion, timezone);
                case 2:
                    return this.GetMicrosecondTypeCode(metadataVersion, timezone);
                case 3:
                    return this.GetNanosecondTypeCode(metadataVersion, timezone);
                default:
                    throw new System.ArgumentException("unknown unit: " + this.Table);
            }
        }

        /// <summary>
        /// Reads slot 4 and defaults to 0, so an absent unit takes the seconds path.
        /// </summary>
        public short GetUnit() {
            int offset = this.Table.B(4);
            return offset != 0 ? (short)hAF.y(this.Table.X, offset + this.Table.C) : (short)0;
        }

        /// <summary>
        /// Returns null when slot 6 is absent. Any non-null result counts as having a timezone when
        /// the code is chosen.
        /// </summary>
        public string GetTimezone() {
            int offset = this.Table.B(6);
            return offset != 0 ? this.Table.n(offset + this.Table.C) : null;
        }

        /// <summary>
        /// Version 1 ignores the timezone. From version 2 on, a null timezone gives a code that
        /// stays the same across versions, while a timezone gives a code that grows with the
        /// version. Example: milliseconds with a timezone under version 4 give 39, and without one
        /// give 13.
        /// </summary>
        private int GetNanosecondTypeCode(int metadataVersion, string timezone) {
            switch (metadataVersion) {
                case 1:
                    return 11;
                case 2:
                    return timezone == null ? 15 : 34;
                case 3:
                    return timezone == null ? 15 : 37;
                case 4:
                    return timezone == null ? 15 : 41;
                default:
                    throw new tW("Arrow", "Unknown schema version: " + metadataVersion + ".");
            }
        }

        private int GetMicrosecondTypeCode(int metadataVersion, string timezone) {
            switch (metadataVersion) {
                case 1:
                    return 10;
                case 2:
                    return timezone == null ? 14 : 33;
                case 3:
                    return timezone == null ? 14 : 36;
                case 4:
                    return timezone == null ? 14 : 40;
                default:
                    throw new tW("Arrow", "Unknown schema version: " + metadataVersion + ".");
            }
        }

        private int GetMillisecondTypeCode(int metadataVersion, string timezone) {
            switch (metadataVersion) {
                case 1:
                    return 9;
                case 2:
                    return timezone == null ? 13 : 32;
                case 3:
                    return timezone == null ? 13 : 35;
                case 4:
                    return timezone == null ? 13 : 39;
                default:
                    throw new tW("Arrow", "Unknown schema version: " + metadataVersion + ".");
            }
        }

        /// <summary>
        /// Second codes follow the same split: 12 without a timezone in versions 2 to 4, and 31, 34
        /// or 38 with one.
        /// </summary>
        private int GetSecondTypeCode(int metadataVersion, string timezone) {
            switch (metadataVersion) {
                case 1:
                    return 8;
                case 2:
                    return timezone == null ? 12 : 31;
                case 3:
                    return timezone == null ? 12 : 34;
                case 4:
                    return timezone == null ? 12 : 38;
                default:
                    throw new tW("Arrow", "Unknown schema version: " + metadataVersion + ".");
            }
        }
    }

    internal class UnionFieldType : ArrowFieldType {
        public UnionFieldType(heB field) : base(field) {
        }

        /// <summary>
        /// Reads slot 4 and defaults to 0 when the mode is absent.
        /// </summary>
        public short GetMode() {
            int offset = this.Table.B(4);
            return offset != 0 ? (short)hAF.y(this.Table.X, offset + this.Table.C) : (short)0;
        }

        /// <summary>
        /// Mode 0 builds hNI and mode 1 builds hNC. Any other mode throws ArgumentException, so an
        /// invalid mode fails here even though GetTypeCode may still return a code for it.
        /// </summary>
        public override hsd CreateArrowType() {
            short mode = this.GetMode();
            if (mode == 0) {
                return new hNI(this.Field);
            }
            if (mode == 1) {
                return new hNC(this.Field);
            }
            throw new System.ArgumentException("Illegal UNION mode: " + mode);
        }

        /// <summary>
        /// Only version 4 looks at the mode: 0 gives 35 and any other value gives 36. Versions 1 to
        /// 3 return one code whatever the mode.
        /// </summary>
        protected internal override int GetTypeCode(int metadataVersion) {
            switch (metadataVersion) {
                case 1:
                    return 25;
                case 2:
                    return 30;
                case 3:
                    return 32;
                case 4:
                    return this.GetMode() == 0 ? 35 : 36;
                default:
                    throw new tW("Arrow", "Unknown schema version: " + metadataVersion + ".");
            }
        }
    }

    internal class Utf8FieldType : ArrowFieldType {
        public Utf8FieldType(heB field) : base(field) {
        }

        public override hsd CreateArrowType() {
            return new hsx(this.Field);
        }

        /// <summary>
        /// Utf8 codes sit one below the bool codes in each version (17/16 are the exception, 21/20
        /// and 22/21 follow it).
        /// </summary>
        protected internal override int GetTypeCode(int metadataVersion) {
            switch (metadataVersion) {
                case 1:
                    return 17;
                case 2:
                    return 21;
                case 3:
                case 4:
                    return 22;
                default:
                    throw new tW("Arrow", "Unknown schema version: " + metadataVersion + ".");
            }
        }
    }

    /// <summary>
    /// Pairs a buffer kind number with a bit width. The static factories return shared instances
    /// instead of new ones, so equal layouts from them are the same object. Both fields are private
    /// and are only set in the constructor.
    /// </summary>
    internal class BufferLayout {
        private int bufferType;

        private int bitWidth;

        /// <summary>
        /// Accepts only 8, 16, 32, 64 or 128. Any other width, such as 1 or 24, throws
        /// ArgumentException; a one-bit layout comes from BitBuffer or ValidityBuffer instead.
        /// </summary>
        public static BufferLayout Data(int bits) {
            switch (bits) {
                case 8:
                    return Data8;
                case 16:
                    return Data16;
                case 32:
                    return Data32;
                case 64:
                    return Data64;
                case 128:
                    return Data128;
                default:
                    throw new System.ArgumentException("only 8, 16, 32, 64, or 128 bits supported");
            }
        }

        public static BufferLayout TypeBuffer() {
            return TypeIds;
        }

        public static BufferLayout OffsetBuffer() {
            return Offsets;
        }

        public static BufferLayout ValidityBuffer() {
            return Validity;
        }

        public static BufferLayout BitBuffer() {
            return Bits;
        }

        /// <summary>
        /// Returns the same shared instance as Data(8).
        /// </summary>
        public static BufferLayout ByteBuffer() {
            return BufferLayout.Data(8);
        }

        /// <summary>
        /// Public, so callers can also build layouts outside the shared set; those are separate
        /// objects even when their values match a shared one.
        /// </summary>
        public BufferLayout(int bufferType, int bitWidth) {
            this.bufferType = bufferType;
            this.bitWidth = bitWidth;
        }

        /// <summary>
        /// Static initializers run before any static member is first used, so the factories above
        /// never see these fields as null, even though they are declared after the methods.
        /// </summary>
        private static BufferLayout Validity = new BufferLayout(3, 1);

        private static BufferLayout Offsets = new BufferLayout(2, 32);

        private static BufferLayout TypeIds = new BufferLayout(4, 32);

        /// <summary>
        /// Shares kind 1 with the Data layouts and differs from them only by its width of 1, while
        /// Validity uses kind 3 with the same width.
        /// </summary>
        private static BufferLayout Bits = new BufferLayout(1, 1);

        private static BufferLayout Data128 = new BufferLayout(1, 128);

        private static BufferLayout Data64 = new BufferLayout(1, 64);

        private static BufferLayout Data32 = new BufferLayout(1, 32);

        private static BufferLayout Data16 = new BufferLayout(1, 16);

        private static BufferLayout Data8 = new BufferLayout(1, 8);
    }
}
