/*
 * Turns a value's text into an encoded byte sequence by looking up a code entry for each
 * character. Entries come from text lines: a built-in table of 256 byte rows covers characters up
 * to U+00FF, and a resource read on demand covers U+0100 to U+FFFF. BuildTable turns each line
 * into an entry by using its first character to pick a CodeKind, whose Parse reads the
 * comma-separated hex fields. Encode emits each entry's primary bytes in order and gathers
 * secondary bytes, scalars, payloads and modes in side buffers. It then appends those buffers
 * after OpPrefix markers and closes with OpTerminator.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Resources;

namespace AccessDataProvider
{
    /// <summary>
    /// Holds the shared lookup tables in nested static classes; Default is the instance through
    /// which LookupEntry and Encode are reached.
    /// </summary>
    internal class CodeTable
    {
        internal CodeTable()
        {
        }

        /// <summary>
        /// Names the six line formats a table line can use. The constructor is private, so only
        /// types nested in CodeKind can derive from it, and each Parse override sends the split
        /// fields to one of the static Parse methods of the outer class.
        /// </summary>
        public abstract class CodeKind : IComparable<CodeKind>
        {
            /// <summary>
            /// Shared counter read by each instance's ordinal initializer; static initializers run
            /// in text order, so it is set before the kind fields further down are built.
            /// </summary>
            private static int nextOrdinal = 0;

            /// <summary>
            /// Taken from the counter as each instance is built, so the six kinds get ordinals 0 to
            /// 5 in the order of their static fields, from SingleKind to SurrogateKind.
            /// </summary>
            private int ordinal = nextOrdinal++;
            private readonly string name;

            /// <summary>
            /// The name is the one-character key that BuildTable matches against the first
            /// character of each table line.
            /// </summary>
            private CodeKind(string name)
            {
                this.name = name;
            }

            public string Name()
            {
                string result = this.name;
                return result;
            }

            /// <summary>
            /// Returns the set built in the static constructor from all six kinds; BuildTable walks
            /// it to map each name to its kind.
            /// </summary>
            public static ICollection<CodeKind> GetKinds()
            {
                ICollection<CodeKind> result = kinds;
                return result;
            }

            /// <summary>
            /// Orders kinds by declaration ordinal; for example IndexKind (1) against PairKind (3)
            /// gives -2.
            /// </summary>
            public int CompareTo(CodeKind other)
            {
                int result = ordinal - other.ordinal;
                return result;
            }

            /// <summary>
            /// Receives the comma-separated fields that follow the first character of a line and
            /// returns the entry they describe.
            /// </summary>
            public abstract CodeEntry Parse(string[] p0);

            internal static CodeKind SingleKind = new SingleKindRule("S");

            internal static CodeKind IndexKind = new IndexKindRule("I");

            internal static CodeKind UnitKind = new UnitKindRule("U");

            internal static CodeKind PairKind = new PairKindRule("P");

            internal static CodeKind MarkKind = new MarkKindRule("Z");

            internal static CodeKind SurrogateKind = new SurrogateKindRule("X");

            /// <summary>
            /// Assigned only in the static constructor, which runs after all six kind fields above
            /// have their values.
            /// </summary>
            private static KindSet<CodeKind> kinds;

            /// <summary>
            /// Lists the kinds in the same order as their ordinals, so every kind is present once
            /// the type is initialized.
            /// </summary>
            static CodeKind()
            {
                KindSet<CodeKind> set = new KindSet<CodeKind>();
                CodeKind[] all = new CodeKind[6];
                all[0] = SingleKind;
                all[1] = IndexKind;
                all[2] = UnitKind;
                all[3] = PairKind;
                all[4] = MarkKind;
                all[5] = SurrogateKind;
                kinds = set.b(all);
            }

            private sealed class SingleKindRule : CodeKind
            {
                public SingleKindRule(string name) : base(name)
                {
                }

                public override CodeEntry Parse(string[] parts)
                {
                    CodeEntry entry = ParseSingle(parts);
                    return entry;
                }
            }
            private sealed class IndexKindRule : CodeKind
            {
                public IndexKindRule(string name) : base(name)
                {
                }

                public override CodeEntry Parse(string[] parts)
                {
                    CodeEntry entry = ParseIndex(parts);
                    return entry;
                }
            }
            private sealed class UnitKindRule : CodeKind
            {
                public UnitKindRule(string name) : base(name)
                {
                }

                public override CodeEntry Parse(string[] parts)
                {
                    CodeEntry entry = ParseUnit(parts);
                    return entry;
                }
            }
            private sealed class PairKindRule : CodeKind
            {
                public PairKindRule(string name) : base(name)
                {
                }

                public override CodeEntry Parse(string[] parts)
                {
                    CodeEntry entry = ParsePair(parts);
                    return entry;
                }
            }
            private sealed class MarkKindRule : CodeKind
            {
                public MarkKindRule(string name) : base(name)
                {
                }

                public override CodeEntry Parse(string[] parts)
                {
                    CodeEntry entry = ParseMark(parts);
                    return entry;
                }
            }
            private sealed class SurrogateKindRule : CodeKind
            {
                public SurrogateKindRule(string name) : base(name)
                {
                }

                /// <summary>
                /// Ignores its fields and returns the shared NullEntry, which Encode passes over
                /// without writing anything.
                /// </summary>
                public override CodeEntry Parse(string[] parts)
                {
                    CodeEntry entry = NullEntry;
                    return entry;
                }
            }
        }

        /// <summary>
        /// One character's encoding parts. The defaults return null or 0, and Encode treats null or
        /// 0 as a missing part, so each subclass overrides only the parts it carries.
        /// </summary>
        public abstract class CodeEntry
        {
            public abstract CodeKind GetKind();

            public virtual byte[] GetPrimary()
            {
                byte[] result = null;
                return result;
            }

            public virtual byte[] GetSecondary()
            {
                byte[] result = null;
                return result;
            }

            public virtual byte[] GetPayload()
            {
                byte[] result = null;
                return result;
            }

            public virtual byte GetScalar()
            {
                byte result = 0;
                return result;
            }

            public virtual byte GetMode()
            {
                byte result = 0;
                return result;
            }
        }


        /// <summary>
        /// Built from a SingleKind line. It carries only primary bytes, and Encode stops after
        /// those for this kind.
        /// </summary>
        private sealed class RawCodeEntry : CodeEntry
        {
            private byte[] primary;

            public RawCodeEntry(byte[] primary)
            {
                this.primary = primary;
            }

            public override CodeKind GetKind()
            {
                CodeKind kind = CodeKind.SingleKind;
                return kind;
            }

            public override byte[] GetPrimary()
            {
                byte[] result = this.primary;
                return result;
            }
        }

        /// <summary>
        /// Built from an IndexKind line with two hex fields; it carries primary and secondary
        /// bytes.
        /// </summary>
        private sealed class PairCodeEntry : CodeEntry
        {
            private byte[] primary;
            private byte[] secondary;

            public PairCodeEntry(byte[] primary, byte[] secondary)
            {
                this.primary = primary;
                this.secondary = secondary;
            }

            public override CodeKind GetKind()
            {
                CodeKind kind = CodeKind.IndexKind;
                return kind;
            }

            public override byte[] GetPrimary()
            {
                byte[] result = this.primary;
                return result;
            }

            public override byte[] GetSecondary()
            {
                byte[] result = this.secondary;
                return result;
            }
        }

        /// <summary>
        /// Built from a UnitKind line. It has no primary bytes, so it does not advance Encode's
        /// position, and its bytes go into the payload buffer.
        /// </summary>
        private sealed class ControlCodeEntry : CodeEntry
        {
            private byte[] payload;

            public ControlCodeEntry(byte[] payload)
            {
                this.payload = payload;
            }

            public override CodeKind GetKind()
            {
                CodeKind kind = CodeKind.UnitKind;
                return kind;
            }

            public override byte[] GetPayload()
            {
                byte[] result = this.payload;
                return result;
            }
        }

        /// <summary>
        /// Built from a PairKind line holding exactly one byte. The byte is added onto earlier
        /// secondary data instead of opening a new slot.
        /// </summary>
        private sealed class ScalarCodeEntry : CodeEntry
        {
            private byte scalar;

            public ScalarCodeEntry(byte scalar)
            {
                this.scalar = scalar;
            }

            public override CodeKind GetKind()
            {
                CodeKind kind = CodeKind.PairKind;
                return kind;
            }

            public override byte GetScalar()
            {
                byte result = this.scalar;
                return result;
            }
        }

        /// <summary>
        /// Built from a MarkKind line. The secondary bytes may be null, and the mode is ModeOne or
        /// ModeTwo.
        /// </summary>
        private sealed class MarkedCodeEntry : CodeEntry
        {
            private byte[] primary;
            private byte[] secondary;
            private byte mode;

            public MarkedCodeEntry(byte[] primary, byte[] secondary, byte mode)
            {
                this.primary = primary;
                this.secondary = secondary;
                this.mode = mode;
            }

            public override CodeKind GetKind()
            {
                CodeKind kind = CodeKind.MarkKind;
                return kind;
            }

            public override byte[] GetPrimary()
            {
                byte[] result = this.primary;
                return result;
            }

            public override byte[] GetSecondary()
            {
                byte[] result = this.secondary;
                return result;
            }

            public override byte GetMode()
            {
                byte result = this.mode;
                return result;
            }
        }

        /// <summary>
        /// Backs NullEntry. Every part is null or 0, so a character mapped here adds nothing to the
        /// output and leaves the position unchanged.
        /// </summary>
        private sealed class EmptyCodeEntry : CodeEntry
        {
            public override CodeKind GetKind()
            {
                CodeKind kind = CodeKind.SurrogateKind;
                return kind;
            }
        }

        /// <summary>
        /// Placed by BuildTable on every code from U+D800 to U+DFFF. Encode asks each entry for
        /// primary bytes first, so any such character in the text makes Encode throw.
        /// </summary>
        private sealed class SurrogateCodeEntry : CodeEntry
        {
            public override CodeKind GetKind()
            {
                CodeKind kind = CodeKind.SurrogateKind;
                return kind;
            }

            public override byte[] GetPrimary()
            {
                throw new CodeException("Surrogate pair chars are not handled");
            }
        }

        private sealed class ByteTable
        {
            private static byte[][] codes;

            internal static CodeEntry[] Entries;

            static ByteTable()
            {
                // Each row holds the bytes of one table line for character codes 0 to 255, in the
                // same line format that LoadTable reads from the resource. There are no surrogate
                // codes in this range, so BuildTable takes one row per code in order.
                byte[][] table = new byte[256][];
                table[0] = new byte[] { 88 };
                table[1] = new byte[] { 85, 51 };
                table[2] = new byte[] { 85, 52 };
                table[3] = new byte[] { 85, 53 };
                table[4] = new byte[] { 85, 54 };
                table[5] = new byte[] { 85, 55 };
                table[6] = new byte[] { 85, 56 };
                table[7] = new byte[] { 85, 57 };
                table[8] = new byte[] { 85, 65 };
                table[9] = new byte[] { 83, 56, 48, 51 };
                table[10] = new byte[] { 83, 56, 48, 52 };
                table[11] = new byte[] { 83, 56, 48, 53 };
                table[12] = new byte[] { 83, 56, 48, 54 };
                table[13] = new byte[] { 83, 56, 48, 55 };
                table[14] = new byte[] { 85, 66 };
                table[15] = new byte[] { 85, 67 };
                table[16] = new byte[] { 85, 68 };
                table[17] = new byte[] { 85, 69 };
                table[18] = new byte[] { 85, 70 };
                table[19] = new byte[] { 85, 49, 48 };
                table[20] = new byte[] { 85, 49, 49 };
                table[21] = new byte[] { 85, 49, 50 };
                table[22] = new byte[] { 85, 49, 51 };
                table[23] = new byte[] { 85, 49, 52 };
                table[24] = new byte[] { 85, 49, 53 };
                table[25] = new byte[] { 85, 49, 54 };
                table[26] = new byte[] { 85, 49, 55 };
                table[27] = new byte[] { 85, 49, 56 };
                table[28] = new byte[] { 85, 49, 57 };
                table[29] = new byte[] { 85, 49, 65 };
                table[30] = new byte[] { 85, 49, 66 };
                table[31] = new byte[] { 85, 49, 67 };
                table[32] = new byte[] { 83, 55 };
                table[33] = new byte[] { 83, 57 };
                table[34] = new byte[] { 83, 65 };
                table[35] = new byte[] { 83, 67 };
                table[36] = new byte[] { 83, 69 };
                table[37] = new byte[] { 83, 49, 48 };
                table[38] = new byte[] { 83, 49, 50 };
                table[39] = new byte[] { 85, 56, 48 };
                table[40] = new byte[] { 83, 49, 52 };
                table[41] = new byte[] { 83, 49, 54 };
                table[42] = new byte[] { 83, 49, 56 };
                table[43] = new byte[] { 83, 50, 67 };
                table[44] = new byte[] { 83, 49, 65 };
                table[45] = new byte[] { 85, 56, 50 };
                table[46] = new byte[] { 83, 49, 67 };
                table[47] = new byte[] { 83, 49, 69 };
                table[48] = new byte[] { 83, 51, 54 };
                table[49] = new byte[] { 83, 51, 56 };
                table[50] = new byte[] { 83, 51, 65 };
                table[51] = new byte[] { 83, 51, 67 };
                table[52] = new byte[] { 83, 51, 69 };
                table[53] = new byte[] { 83, 52, 48 };
                table[54] = new byte[] { 83, 52, 50 };
                table[55] = new byte[] { 83, 52, 52 };
                table[56] = new byte[] { 83, 52, 54 };
                table[57] = new byte[] { 83, 52, 56 };
                table[58] = new byte[] { 83, 50, 48 };
                table[59] = new byte[] { 83, 50, 50 };
                table[60] = new byte[] { 83, 50, 69 };
                table[61] = new byte[] { 83, 51, 48 };
                table[62] = new byte[] { 83, 51, 50 };
                table[63] = new byte[] { 83, 50, 52 };
                table[64] = new byte[] { 83, 50, 54 };
                table[65] = new byte[] { 83, 52, 65 };
                table[66] = new byte[] { 83, 52, 67 };
                table[67] = new byte[] { 83, 52, 68 };
                table[68] = new byte[] { 83, 52, 70 };
                table[69] = new byte[] { 83, 53, 49 };
                table[70] = new byte[] { 83, 53, 51 };
                table[71] = new byte[] { 83, 53, 53 };
                table[72] = new byte[] { 83, 53, 55 };
                table[73] = new byte[] { 83, 53, 57 };
                table[74] = new byte[] { 83, 53, 66 };
                table[75] = new byte[] { 83, 53, 67 };
                table[76] = new byte[] { 83, 53, 69 };
                table[77] = new byte[] { 83, 54, 48 };
                table[78] = new byte[] { 83, 54, 50 };
                table[79] = new byte[] { 83, 54, 52 };
                table[80] = new byte[] { 83, 54, 54 };
                table[81] = new byte[] { 83, 54, 56 };
                table[82] = new byte[] { 83, 54, 57 };
                table[83] = new byte[] { 83, 54, 66 };
                table[84] = new byte[] { 83, 54, 68 };
                table[85] = new byte[] { 83, 54, 70 };
                table[86] = new byte[] { 83, 55, 49 };
                table[87] = new byte[] { 83, 55, 51 };
                table[88] = new byte[] { 83, 55, 53 };
                table[89] = new byte[] { 83, 55, 54 };
                table[90] = new byte[] { 83, 55, 56 };
                table[91] = new byte[] { 83, 50, 55 };
                table[92] = new byte[] { 83, 50, 57 };
                table[93] = new byte[] { 83, 50, 65 };
                table[94] = new byte[] { 83, 50, 66, 48, 50 };
                table[95] = new byte[] { 83, 50, 66, 48, 51 };
                table[96] = new byte[] { 83, 50, 66, 48, 55 };
                table[97] = new byte[] { 83, 52, 65 };
                table[98] = new byte[] { 83, 52, 67 };
                table[99] = new byte[] { 83, 52, 68 };
                table[100] = new byte[] { 83, 52, 70 };
                table[101] = new byte[] { 83, 53, 49 };
                table[102] = new byte[] { 83, 53, 51 };
                table[103] = new byte[] { 83, 53, 53 };
                table[104] = new byte[] { 83, 53, 55 };
                table[105] = new byte[] { 83, 53, 57 };
                table[106] = new byte[] { 83, 53, 66 };
                table[107] = new byte[] { 83, 53, 67 };
                table[108] = new byte[] { 83, 53, 69 };
                table[109] = new byte[] { 83, 54, 48 };
                table[110] = new byte[] { 83, 54, 50 };
                table[111] = new byte[] { 83, 54, 52 };
                table[112] = new byte[] { 83, 54, 54 };
                table[113] = new byte[] { 83, 54, 56 };
                table[114] = new byte[] { 83, 54, 57 };
                table[115] = new byte[] { 83, 54, 66 };
                table[116] = new byte[] { 83, 54, 68 };
                table[117] = new byte[] { 83, 54, 70 };
                table[118] = new byte[] { 83, 55, 49 };
                table[119] = new byte[] { 83, 55, 51 };
                table[120] = new byte[] { 83, 55, 53 };
                table[121] = new byte[] { 83, 55, 54 };
                table[122] = new byte[] { 83, 55, 56 };
                table[123] = new byte[] { 83, 50, 66, 48, 57 };
                table[124] = new byte[] { 83, 50, 66, 48, 66 };
                table[125] = new byte[] { 83, 50, 66, 48, 68 };
                table[126] = new byte[] { 83, 50, 66, 48, 70 };
                table[127] = new byte[] { 85, 49, 68 };
                table[128] = new byte[] { 85, 49, 69 };
                table[129] = new byte[] { 85, 49, 70 };
                table[130] = new byte[] { 85, 50, 48 };
                table[131] = new byte[] { 85, 50, 49 };
                table[132] = new byte[] { 85, 50, 50 };
                table[133] = new byte[] { 85, 50, 51 };
                table[134] = new byte[] { 85, 50, 52 };
                table[135] = new byte[] { 85, 50, 53 };
                table[136] = new byte[] { 85, 50, 54 };
                table[137] = new byte[] { 85, 50, 55 };
                table[138] = new byte[] { 85, 50, 56 };
                table[139] = new byte[] { 85, 50, 57 };
                table[140] = new byte[] { 85, 50, 65 };
                table[141] = new byte[] { 85, 50, 66 };
                table[142] = new byte[] { 85, 50, 67 };
                table[143] = new byte[] { 85, 50, 68 };
                table[144] = new byte[] { 85, 50, 69 };
                table[145] = new byte[] { 85, 50, 70 };
                table[146] = new byte[] { 85, 51, 48 };
                table[147] = new byte[] { 85, 51, 49 };
                table[148] = new byte[] { 85, 51, 50 };
                table[149] = new byte[] { 85, 51, 51 };
                table[150] = new byte[] { 85, 51, 52 };
                table[151] = new byte[] { 85, 51, 53 };
                table[152] = new byte[] { 85, 51, 54 };
                table[153] = new byte[] { 85, 51, 55 };
                table[154] = new byte[] { 85, 51, 56 };
                table[155] = new byte[] { 85, 51, 57 };
                table[156] = new byte[] { 85, 51, 65 };
                table[157] = new byte[] { 85, 51, 66 };
                table[158] = new byte[] { 85, 51, 67 };
                table[159] = new byte[] { 85, 51, 68 };
                table[160] = new byte[] { 83, 56, 48, 50 };
                table[161] = new byte[] { 83, 50, 66, 49, 48 };
                table[162] = new byte[] { 83, 51, 52, 65, 54 };
                table[163] = new byte[] { 83, 51, 52, 65, 55 };
                table[164] = new byte[] { 83, 51, 52, 65, 56 };
                table[165] = new byte[] { 83, 51, 52, 65, 57 };
                table[166] = new byte[] { 83, 50, 66, 49, 49 };
                table[167] = new byte[] { 83, 51, 52, 65, 65 };
                table[168] = new byte[] { 83, 50, 66, 49, 50 };
                table[169] = new byte[] { 83, 51, 52, 65, 66 };
                table[170] = new byte[] { 73, 52, 65, 44, 51 };
                table[171] = new byte[] { 83, 51, 51, 48, 53 };
                table[172] = new byte[] { 83, 51, 52, 65, 67 };
                table[173] = new byte[] { 85, 56, 51 };
                table[174] = new byte[] { 83, 51, 52, 65, 68 };
                table[175] = new byte[] { 83, 50, 66, 49, 51 };
                table[176] = new byte[] { 83, 51, 52, 65, 69 };
                table[177] = new byte[] { 83, 51, 51, 48, 52 };
                table[178] = new byte[] { 83, 51, 65 };
                table[179] = new byte[] { 83, 51, 67 };
                table[180] = new byte[] { 83, 50, 66, 49, 52 };
                table[181] = new byte[] { 83, 51, 52, 65, 70 };
                table[182] = new byte[] { 83, 51, 52, 66, 48 };
                table[183] = new byte[] { 83, 51, 52, 66, 49 };
                table[184] = new byte[] { 83, 50, 66, 49, 53 };
                table[185] = new byte[] { 83, 51, 56 };
                table[186] = new byte[] { 73, 54, 52, 44, 51 };
                table[187] = new byte[] { 83, 51, 51, 48, 55 };
                table[188] = new byte[] { 83, 51, 55, 49, 50 };
                table[189] = new byte[] { 83, 51, 55, 49, 54 };
                table[190] = new byte[] { 83, 51, 55, 49, 65 };
                table[191] = new byte[] { 83, 50, 66, 49, 54 };
                table[192] = new byte[] { 73, 52, 65, 44, 70 };
                table[193] = new byte[] { 73, 52, 65, 44, 69 };
                table[194] = new byte[] { 73, 52, 65, 44, 49, 50 };
                table[195] = new byte[] { 73, 52, 65, 44, 49, 57 };
                table[196] = new byte[] { 73, 52, 65, 44, 49, 51 };
                table[197] = new byte[] { 73, 52, 65, 44, 49, 65 };
                table[198] = new byte[] { 83, 52, 65, 53, 49 };
                table[199] = new byte[] { 73, 52, 68, 44, 49, 67 };
                table[200] = new byte[] { 73, 53, 49, 44, 70 };
                table[201] = new byte[] { 73, 53, 49, 44, 69 };
                table[202] = new byte[] { 73, 53, 49, 44, 49, 50 };
                table[203] = new byte[] { 73, 53, 49, 44, 49, 51 };
                table[204] = new byte[] { 73, 53, 57, 44, 70 };
                table[205] = new byte[] { 73, 53, 57, 44, 69 };
                table[206] = new byte[] { 73, 53, 57, 44, 49, 50 };
                table[207] = new byte[] { 73, 53, 57, 44, 49, 51 };
                table[208] = new byte[] { 73, 52, 70, 44, 54, 56 };
                table[209] = new byte[] { 73, 54, 50, 44, 49, 57 };
                table[210] = new byte[] { 73, 54, 52, 44, 70 };
                table[211] = new byte[] { 73, 54, 52, 44, 69 };
                table[212] = new byte[] { 73, 54, 52, 44, 49, 50 };
                table[213] = new byte[] { 73, 54, 52, 44, 49, 57 };
                table[214] = new byte[] { 73, 54, 52, 44, 49, 51 };
                table[215] = new byte[] { 83, 51, 51, 48, 57 };
                table[216] = new byte[] { 73, 54, 52, 44, 50, 49 };
                table[217] = new byte[] { 73, 54, 70, 44, 70 };
                table[218] = new byte[] { 73, 54, 70, 44, 69 };
                table[219] = new byte[] { 73, 54, 70, 44, 49, 50 };
                table[220] = new byte[] { 73, 54, 70, 44, 49, 51 };
                table[221] = new byte[] { 73, 55, 54, 44, 69 };
                table[222] = new byte[] { 83, 54, 68, 53, 55 };
                table[223] = new byte[] { 83, 54, 66, 54, 66 };
                table[224] = new byte[] { 73, 52, 65, 44, 70 };
                table[225] = new byte[] { 73, 52, 65, 44, 69 };
                table[226] = new byte[] { 73, 52, 65, 44, 49, 50 };
                table[227] = new byte[] { 73, 52, 65, 44, 49, 57 };
                table[228] = new byte[] { 73, 52, 65, 44, 49, 51 };
                table[229] = new byte[] { 73, 52, 65, 44, 49, 65 };
                table[230] = new byte[] { 83, 52, 65, 53, 49 };
                table[231] = new byte[] { 73, 52, 68, 44, 49, 67 };
                table[232] = new byte[] { 73, 53, 49, 44, 70 };
                table[233] = new byte[] { 73, 53, 49, 44, 69 };
                table[234] = new byte[] { 73, 53, 49, 44, 49, 50 };
                table[235] = new byte[] { 73, 53, 49, 44, 49, 51 };
                table[236] = new byte[] { 73, 53, 57, 44, 70 };
                table[237] = new byte[] { 73, 53, 57, 44, 69 };
                table[238] = new byte[] { 73, 53, 57, 44, 49, 50 };
                table[239] = new byte[] { 73, 53, 57, 44, 49, 51 };
                table[240] = new byte[] { 73, 52, 70, 44, 54, 56 };
                table[241] = new byte[] { 73, 54, 50, 44, 49, 57 };
                table[242] = new byte[] { 73, 54, 52, 44, 70 };
                table[243] = new byte[] { 73, 54, 52, 44, 69 };
                table[244] = new byte[] { 73, 54, 52, 44, 49, 50 };
                table[245] = new byte[] { 73, 54, 52, 44, 49, 57 };
                table[246] = new byte[] { 73, 54, 52, 44, 49, 51 };
                table[247] = new byte[] { 83, 51, 51, 48, 65 };
                table[248] = new byte[] { 73, 54, 52, 44, 50, 49 };
                table[249] = new byte[] { 73, 54, 70, 44, 70 };
                table[250] = new byte[] { 73, 54, 70, 44, 69 };
                table[251] = new byte[] { 73, 54, 70, 44, 49, 50 };
                table[252] = new byte[] { 73, 54, 70, 44, 49, 51 };
                table[253] = new byte[] { 73, 55, 54, 44, 69 };
                table[254] = new byte[] { 83, 54, 68, 53, 55 };
                table[255] = new byte[] { 73, 55, 54, 44, 49, 51 };

                codes = table;
                // The range 0 to 255 gives 256 entries, which matches the row count, so row i
                // becomes the entry for character i.
                Entries = BuildTable(codes, '\0', '\u00FF');
            }
        }

        private sealed class DefaultTable
        {
            /// <summary>
            /// Covers codes 0x100 to 0xFFFF, which is 65280 entries. The 2048 surrogate codes use
            /// no line, so a complete resource supplies 63232 lines.
            /// </summary>
            internal static CodeEntry[] Table = LoadTable(CodesResource, '\u0100', '\uFFFF');
        }

        /// <summary>
        /// Side buffer for secondary data in Encode. It keeps a logical count of character
        /// positions alongside whatever the base writer holds.
        /// </summary>
        private sealed class CodeBuffer : PageIO.BitWriter
        {
            /// <summary>
            /// The number of primary positions covered so far: each gap fill adds the gap width and
            /// each secondary byte array adds 1. A scalar update does not change it.
            /// </summary>
            private int written;
            /// <summary>
            /// Set to 1 only when a scalar has to start an empty buffer; AppendPayload subtracts it
            /// when it works out an offset.
            /// </summary>
            private int padding;

            public CodeBuffer(int capacity) : base(capacity)
            {
            }

            public int Written()
            {
                int result = this.written;
                return result;
            }

            public void Advance(int count)
            {
                this.written += count;
            }

            public int Padding()
            {
                int result = this.padding;
                return result;
            }

            public void SetPadding(int value)
            {
                this.padding = value;
            }
        }

        /// <summary>
        /// Encode cuts any longer text to its first 255 characters before the lookup.
        /// </summary>
        internal static readonly int MaxLength = 255;

        /// <summary>
        /// Emitted once after the primary bytes, twice before the mode and payload sections, and
        /// once more just before the payload bytes.
        /// </summary>
        internal static readonly byte OpPrefix = 1;

        /// <summary>
        /// Closes every encoded value. Compact also receives it as the first argument for the
        /// secondary buffer.
        /// </summary>
        internal static readonly byte OpTerminator = 0;

        /// <summary>
        /// HeaderBase, HeaderShift and HeaderFlag together make the two-byte payload header: (7 + 4
        /// * offset) with bit 0x8000 set.
        /// </summary>
        internal static readonly int HeaderBase = 7;

        internal static readonly int HeaderShift = 4;

        internal static readonly int HeaderFlag = 32768;

        /// <summary>
        /// Written after the two header bytes and before each payload's own bytes.
        /// </summary>
        internal static readonly byte HeaderTag = 6;

        /// <summary>
        /// Passed to buffer.R to fill secondary gaps, and to Compact as the second argument for the
        /// secondary buffer.
        /// </summary>
        internal static readonly byte TailBits = 2;

        /// <summary>
        /// Starting value of each packed mode byte in WriteModes; the three 2-bit slots are OR-ed
        /// into it.
        /// </summary>
        internal static readonly byte GroupSeed = 128;

        /// <summary>
        /// ParseMark stores ModeOne when the third field is exactly "1" and ModeTwo for any other
        /// text.
        /// </summary>
        internal static readonly byte ModeOne = 2;

        internal static readonly byte ModeTwo = 3;

        /// <summary>
        /// Written after the mode section every time WriteModes runs, even when no mode group is
        /// written.
        /// </summary>
        internal static readonly byte[] TailMarker = new byte[5]
        {
            255, 2, 128, 255, 128
        };

        /// <summary>
        /// Separates the mode section from the payload section, and is written only when both are
        /// present.
        /// </summary>
        internal static readonly byte EscapeByte = 255;

        /// <summary>
        /// The key of the entry read inside the embedded resource file that LoadTable finds.
        /// </summary>
        private static string CodesResource = "codesLeg.ansi";

        /// <summary>
        /// A single shared instance; since it has no data, characters mapped to it can be compared
        /// by reference.
        /// </summary>
        internal static CodeEntry NullEntry = new EmptyCodeEntry();

        internal static CodeEntry SurrogateEntry = new SurrogateCodeEntry();

        /// <summary>
        /// Shared table instance; it has no state of its own, so every caller uses the same static
        /// tables.
        /// </summary>
        internal static CodeTable Default = new CodeTable();

        /// <summary>
        /// Sends codes up to U+00FF to the built-in table and higher codes to the resource table,
        /// shifted so that U+0100 lands at index 0. Being virtual, it lets a derived table return
        /// other entries for Encode.
        /// </summary>
        protected virtual CodeEntry LookupEntry(char c)
        {
            CodeEntry entry;
            if (c <= '\u00FF')
            {
                entry = ByteTable.Entries[c];
            }
            else
            {
                // For example, U+0141 gives 321 - 256 = 65. A surrogate code gives the
                // SurrogateEntry stored at its index.
                int index = ToCode(c) - ToCode('\u0100');
                entry = DefaultTable.Table[index];
            }
            return entry;
        }

        /// <summary>
        /// Splits raw resource bytes into lines without decoding them. The first three bytes are
        /// dropped, CR and LF both end a line, and empty lines are not emitted, so a CRLF pair or a
        /// blank line yields no extra row.
        /// </summary>
        private static byte[][] SplitLines(byte[] data)
        {
            List<byte[]> lines = new List<byte[]>();
            List<byte> current = new List<byte>();
            // Counts down the first three bytes of the data, which are excluded from every line.
            int skip = 3;
            foreach (byte value in data)
            {
                if (skip-- > 0)
                {
                    continue;
                }
                bool lineBreak = (value == 10 || value == 13);
                if (lineBreak)
                {
                    // A break ends the current line only when it has content. Bytes after the last
                    // CR or LF are never added, so the final line counts only if a line break
                    // follows it.
                    if (current.Count > 0)
                    {
                        lines.Add(current.ToArray());
                        current.Clear();
                    }
                }
                else
                {
                    current.Add(value);
                }
            }
            byte[][] result = lines.ToArray();
            return result;
        }

        /// <summary>
        /// Finds the first manifest resource whose name starts with "IndexResources.resources",
        /// ignoring case. It reads the raw bytes stored under resourceKey, splits them into lines
        /// and builds entries for codes first to last.
        /// </summary>
        internal static CodeEntry[] LoadTable(string resourceKey, char first, char last)
        {
            try
            {
                string resourceName = null;
                string[] names = Assembly.GetExecutingAssembly().GetManifestResourceNames();
                int i = 0;
                while (i < names.Length)
                {
                    string name = names[i];
                    if (name.StartsWith("IndexResources.resources", StringComparison.InvariantCultureIgnoreCase))
                    {
                        resourceName = name;
                        break;
                    }
                    i++;
                }
                // With no matching resource, a plain Exception is thrown before any stream is
                // opened.
                if (resourceName == null)
                {
                    throw new Exception("Resource data are absent");
                }
                Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceName);
                try
                {
                    using (ResourceReader resourceReader = new ResourceReader(stream))
                    {
                        string resourceType;
                        byte[] resourceData;
                        // GetResourceData returns the entry's stored type name and its raw bytes;
                        // only the bytes are used here.
                        resourceReader.GetResourceData(resourceKey, out resourceType, out resourceData);
                        byte[][] lines = SplitLines(resourceData);
                        return BuildTable(lines, first, last);
                    }
                }
                finally
                {
                    if (stream != null)
                    {
                        stream.Dispose();
                    }
                }
            }
            catch (IOException ex)
            {
                // Only an IOException is wrapped with the key in its message; other exceptions
                // pass up unchanged.
                throw new Exception("Failed loading index codes file " + resourceKey, ex);
            }
        }

        /// <summary>
        /// Builds one entry per code from first to last, taking lines in order and skipping
        /// surrogate codes, which take no line. Any exception stops the fill, and the slots after
        /// that point stay null.
        /// </summary>
        internal static CodeEntry[] BuildTable(byte[][] lines, char first, char last)
        {
            // For 0 to 255 this gives 256; for 0x100 to 0xFFFF it gives 65280.
            int count = ToCode(last) - ToCode(first) + 1;
            CodeEntry[] entries = new CodeEntry[count];
            // Maps each kind's one-character name to the kind, so ParseEntry can pick a parser
            // from a line's first character.
            CodeMap<string, CodeKind> kindsByName = new CodeMap<string, CodeKind>();
            foreach (CodeKind kind in CodeKind.GetKinds())
            {
                kindsByName.T(kind.Name(), kind);
            }
            int start = ToCode(first);
            int end = ToCode(last);
            // Line cursor kept apart from code, because surrogate codes advance code but not the
            // line.
            int line = 0;
            try
            {
                int code = start;
                while (code <= end)
                {
                    char c = (char)code;
                    CodeEntry entry;
                    // Surrogate codes never read a line, so the lines line up with the
                    // non-surrogate codes in order.
                    if (char.IsHighSurrogate(c) || char.IsLowSurrogate(c))
                    {
                        entry = SurrogateEntry;
                    }
                    else
                    {
                        byte[] bytes = lines[line++];
                        // Each byte becomes the char with the same numeric value, so byte 0x41
                        // becomes 'A' and bytes above 0x7F map to U+0080 through U+00FF.
                        string text = "";
                        int i = 0;
                        while (i < bytes.Length)
                        {
                            byte value = bytes[i];
                            text += ((char)value).ToString();
                            i++;
                        }
                        entry = ParseEntry(kindsByName, text);
                    }
                    // Indexed from the start of the range, so the entry for code first lands in
                    // slot 0.
                    entries[code - start] = entry;
                    code++;
                }
            }
            catch (Exception)
            {
                // an incomplete table keeps the entries read so far
            }

            return entries;
        }

        /// <summary>
        /// Reads the first character as the kind name and splits the rest on commas. For example, a
        /// rest of "0A,1B" gives the fields "0A" and "1B", which the chosen kind then checks for
        /// count.
        /// </summary>
        private static CodeEntry ParseEntry(CodeMap<string, CodeKind> kindsByName, string text)
        {
            string kindName = text.Substring(0, 1);
            // A one-character line gives an empty rest. Splitting it yields a single empty field,
            // which kinds that require hex then reject.
            string rest = (text.Length > 1) ? text.Substring(1) : "";
            CodeKind kind = kindsByName.N(kindName);
            char[] separators = new char[1]
            {
                ','
            };
            CodeEntry entry = kind.Parse(rest.Split(separators));
            return entry;
        }

        /// <summary>
        /// Requires exactly one field, which must hold at least one hex digit.
        /// </summary>
        private static CodeEntry ParseSingle(string[] parts)
        {
            if (parts.Length != 1)
            {
                throw new CodeException("Unexpected code strings " + ArrayUtil.T(parts));
            }

            byte[] primary = ParseHex(parts[0], true);
            CodeEntry entry = new RawCodeEntry(primary);
            return entry;
        }

        /// <summary>
        /// Requires two non-empty hex fields: the first holds the primary bytes and the second the
        /// secondary bytes.
        /// </summary>
        private static CodeEntry ParseIndex(string[] parts)
        {
            if (parts.Length != 2)
            {
                throw new CodeException("Unexpected code strings " + ArrayUtil.T(parts));
            }

            byte[] primary = ParseHex(parts[0], true);
            byte[] secondary = ParseHex(parts[1], true);
            CodeEntry entry = new PairCodeEntry(primary, secondary);
            return entry;
        }

        /// <summary>
        /// Requires one non-empty hex field, which becomes the payload.
        /// </summary>
        private static CodeEntry ParseUnit(string[] parts)
        {
            if (parts.Length != 1)
            {
                throw new CodeException("Unexpected code strings " + ArrayUtil.T(parts));
            }

            byte[] payload = ParseHex(parts[0], true);
            CodeEntry entry = new ControlCodeEntry(payload);
            return entry;
        }

        /// <summary>
        /// Requires one field that decodes to exactly one byte; for example "7" is padded to "07"
        /// and passes, while "0102" is rejected.
        /// </summary>
        private static CodeEntry ParsePair(string[] parts)
        {
            if (parts.Length != 1)
            {
                throw new CodeException("Unexpected code strings " + ArrayUtil.T(parts));
            }

            byte[] bytes = ParseHex(parts[0], true);
            if (bytes.Length != 1)
            {
                throw new CodeException("Unexpected code strings " + ArrayUtil.T(parts));
            }

            CodeEntry entry = new ScalarCodeEntry(bytes[0]);
            return entry;
        }

        /// <summary>
        /// Requires three fields. The first must hold hex, the second may be empty, and the third
        /// sets the mode.
        /// </summary>
        private static CodeEntry ParseMark(string[] parts)
        {
            if (parts.Length != 3)
            {
                throw new CodeException("Unexpected code strings " + ArrayUtil.T(parts));
            }

            byte mode = "1".Equals(parts[2]) ? ModeOne : ModeTwo;
            byte[] primary = ParseHex(parts[0], true);
            // Passing false lets an empty second field turn into null, so Encode writes no
            // secondary bytes for this entry.
            byte[] secondary = ParseHex(parts[1], false);
            CodeEntry entry = new MarkedCodeEntry(primary, secondary, mode);
            return entry;
        }

        /// <summary>
        /// Reads pairs of hex digits into bytes. An empty string throws when required and gives
        /// null otherwise.
        /// </summary>
        private static byte[] ParseHex(string hex, bool required)
        {
            byte[] bytes;
            if (0 == hex.Length)
            {
                if (required)
                {
                    throw new CodeException("empty code bytes");
                }
                bytes = null;
            }
            else
            {
                // An odd digit count gets a leading zero, so "ABC" becomes "0ABC" and reads as
                // {0x0A, 0xBC}.
                if (hex.Length % 2 != 0)
                {
                    hex = "0" + hex;
                }
                bytes = new byte[hex.Length / 2];
                int i = 0;
                while (i < bytes.Length)
                {
                    int startIndex = i * 2;
                    // A non-hex pair makes int.Parse throw a FormatException, which BuildTable's
                    // catch also absorbs.
                    bytes[i] = (byte)int.Parse(hex.Substring(startIndex, 2), NumberStyles.AllowHexSpecifier);
                    i++;
                }
            }

            return bytes;
        }

        internal static int ToCode(char c)
        {
            int code = c & '\uffff';
            return code;
        }

        /// <summary>
        /// Emits each character's primary bytes in text order, then the gathered secondary, mode
        /// and payload sections behind OpPrefix markers, and finally OpTerminator. When ascending
        /// is false, it writes an extra terminator and passes the span written since start to
        /// Accessor.h.
        /// </summary>
        internal void Encode(object value, PageIO.BitWriter output, bool ascending)
        {
            string text = Column.Vl(value).ToString();
            // Truncation works in UTF-16 chars, so a text cut at 255 can end with half of a
            // surrogate pair.
            if (text.Length > MaxLength)
            {
                text = text.Substring(0, MaxLength);
            }
            // Recorded before anything is written for this value; it marks where the span handed
            // to Accessor.h begins.
            int start = output.I();
            CodeBuffer secondary = null;
            PageIO.BitWriter payloads = null;
            PageIO.BitWriter modes = null;
            // Counts only entries that had primary bytes. For example, if the middle character of
            // three maps to NullEntry, the outer two get positions 0 and 1.
            int position = 0;
            int index = 0;
            while (index < text.Length)
            {
                char c = text[index];
                CodeEntry entry = this.LookupEntry(c);
                // The position before this entry's own primary bytes; the secondary and payload
                // helpers use it to place their data against the primary sequence.
                int entryPosition = position;
                byte[] bytes = entry.GetPrimary();
                if (bytes != null)
                {
                    output.vr(bytes);
                    position++;
                }
                // SingleKind entries carry nothing besides primary bytes, so the side buffers are
                // skipped for them.
                if (entry.GetKind() != CodeKind.SingleKind)
                {
                    bytes = entry.GetSecondary();
                    byte scalar = entry.GetScalar();
                    // A secondary byte array or a non-zero scalar is enough to need the buffer. A
                    // scalar of 0 is treated as having no scalar.
                    if (bytes != null || scalar > 0)
                    {
                        if (secondary == null)
                        {
                            // Created only when first needed, so hasSecondary can test for null;
                            // its capacity is the truncated text length.
                            secondary = new CodeBuffer(text.Length);
                        }
                        AppendSecondary(entryPosition, bytes, scalar, secondary);
                    }
                    bytes = entry.GetPayload();
                    if (bytes != null)
                    {
                        if (payloads == null)
                        {
                            payloads = new PageIO.BitWriter();
                        }
                        // The secondary buffer may still be null here. In that case AppendPayload
                        // uses the raw position as the offset.
                        AppendPayload(entryPosition, bytes, payloads, secondary);
                    }
                    // Modes are kept in text order, one value per marked entry; WriteModes packs
                    // them three to a byte.
                    byte mode = entry.GetMode();
                    if (mode > 0)
                    {
                        if (modes == null)
                        {
                            modes = new PageIO.BitWriter();
                        }
                        modes.vr((int)mode);
                    }
                }
                index++;
            }
            // Always written, so even a text with no side data has one OpPrefix before its
            // terminators.
            output.vr((int)OpPrefix);
            // The result is checked after Compact has worked on the buffer, so a buffer that ends
            // up with a zero count counts as having no secondary section.
            bool hasSecondary = Compact(secondary, OpTerminator, TailBits);
            bool hasPayloads = payloads != null;
            bool hasModes = modes != null;
            if (hasSecondary || hasPayloads || hasModes)
            {
                if (hasSecondary)
                {
                    secondary.W(output);
                }
                // Both the mode and payload sections start with two OpPrefix bytes; secondary data
                // alone does not add them.
                if (hasModes || hasPayloads)
                {
                    output.vr((int)OpPrefix);
                    output.vr((int)OpPrefix);
                    if (hasModes)
                    {
                        WriteModes(modes, output);
                        if (hasPayloads)
                        {
                            // The escape is written only when a payload section follows the modes.
                            output.vr((int)EscapeByte);
                        }
                    }
                    if (hasPayloads)
                    {
                        output.vr((int)OpPrefix);
                        payloads.W(output);
                    }
                }
            }
            // For the descending case, a terminator is added first and then the whole span from
            // start, terminator included, goes to Accessor.h. After that, one more terminator is
            // written.
            if (!ascending)
            {
                output.vr((int)OpTerminator);
                Accessor.h(output.L(), start, output.I() - start);
            }
            output.vr((int)OpTerminator);
        }

        /// <summary>
        /// Places one entry's secondary data against its primary position. It first fills any
        /// positions skipped since the last call, then either appends the bytes as one position or
        /// adds the scalar onto the last buffered byte.
        /// </summary>
        private static void AppendSecondary(int position, byte[] bytes, byte scalar, CodeBuffer buffer)
        {
            int written = buffer.Written();
            // Positions that had primary bytes but no secondary data are filled by buffer.R with
            // TailBits. For example, written 1 and position 4 give a gap of 3.
            if (written < position)
            {
                int gap = position - written;
                buffer.R(gap, TailBits);
                buffer.Advance(gap);
            }
            if (bytes != null)
            {
                buffer.vr(bytes);
                // The whole byte array counts as a single position, however many bytes it holds.
                buffer.Advance(1);
            }
            else
            {
                // A scalar does not take a new position. It changes the byte at index buffer.I() -
                // 1, read through g and stored back through V.
                int last = buffer.I() - 1;
                if (last >= 0)
                {
                    byte value = buffer.g(last);
                    // Byte addition wraps in an unchecked context; for example, 0xF0 plus 0x20
                    // stores 0x10.
                    value += scalar;
                    buffer.V(last, value);
                }
                else
                {
                    // With nothing to add onto, the scalar itself is stored, and padding is set so
                    // that payload offsets can make up for this extra byte.
                    buffer.vr((int)scalar);
                    buffer.SetPadding(1);
                }
            }
        }

        /// <summary>
        /// Returns false for a null writer. Otherwise it calls k with the two bytes and then
        /// reports whether I() on the writer is above zero.
        /// </summary>
        private static bool Compact(PageIO.BitWriter writer, byte first, byte second)
        {
            bool result;
            if (writer == null)
            {
                result = false;
            }
            else
            {
                writer.k(first, second);
                result = (writer.I() > 0);
            }
            return result;
        }

        /// <summary>
        /// Writes a payload as a two-byte header that encodes its offset, then HeaderTag, then the
        /// payload bytes. The offset is the primary position, adjusted by the secondary buffer when
        /// one exists.
        /// </summary>
        private static void AppendPayload(int position, byte[] bytes, PageIO.BitWriter output, CodeBuffer secondary)
        {
            int offset = position;
            if (secondary != null)
            {
                // Starts from secondary.I(), adds the positions not yet covered by written, and
                // subtracts any padding. For example, I() of 5, position 6, written 4 and padding
                // 0 give 7.
                offset = secondary.I() + (position - secondary.Written()) - secondary.Padding();
            }
            // Multiplication and addition bind tighter than |, so an offset of 3 gives (7 + 12) |
            // 0x8000 = 0x8013.
            int header = HeaderBase + HeaderShift * offset | HeaderFlag;
            // Shift binds tighter than &, so the high byte is (header >> 8) & 0xFF; for 0x8013 it
            // is 0x80, followed by the low byte 0x13.
            output.vr(header >> 8 & 255);
            output.vr(header & 255);
            output.vr((int)HeaderTag);
            output.vr(bytes);
        }

        /// <summary>
        /// Packs mode values three to a byte as 2-bit slots under the 0x80 seed, writes any partial
        /// last group, and always follows with TailMarker.
        /// </summary>
        private static void WriteModes(PageIO.BitWriter modes, PageIO.BitWriter output)
        {
            // Its return value is not used; the count check below reads modes.I() again after the
            // call.
            Compact(modes, ModeTwo, ModeTwo);
            if (modes.I() > 0)
            {
                byte group = GroupSeed;
                int count = 0;
                int i = 0;
                while (i < modes.I())
                {
                    byte mode = modes.g(i);
                    // Shift binds lower than multiplication, so the first, second and third modes
                    // move left by 4, 2 and 0. For example, modes 2, 3, 2 give 0x80 | 0x20 | 0x0C
                    // | 0x02 = 0xAE.
                    mode = (byte)(mode << (2 - count) * 2);
                    group |= mode;
                    count++;
                    // Every full group of three is written and the seed is restored for the next
                    // group.
                    if (count == 3)
                    {
                        output.vr((int)group);
                        group = GroupSeed;
                        count = 0;
                    }
                    i++;
                }
                // A partial group keeps zero bits in its unused low slots; for example, a single
                // mode 3 gives 0xB0.
                if (count > 0)
                {
                    output.vr((int)group);
                }
            }
            output.vr(TailMarker);
        }
    }
}
