/*
 * Builds two static lookup tables when the type initializes, one keyed by MoK codes and one by Mon
 * codes, and offers switch-based conversions between numeric type codes, byte lengths, widths and
 * type names. The static constructor fills q with 13 CLR-type-to-code pairs, then runs K() and
 * F(). K() fills f through the three-argument K overload. F() fills l through t, for entries
 * carrying a Moy description, and through o, for bare code/subcode entries. J and R read those
 * dictionaries and return null on a miss, while n, u, s, V, K(Mon) and a compute their results
 * from the code alone; x chains V and R.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
namespace ue200O
{
    /// <summary>
    /// Describes one type entry that F stores in Moz's Mon table through t; F creates each one with
    /// new Moy() and assigns only the fields that differ from the constructor's starting values.
    /// </summary>
    internal sealed class Moy
    {
        /// <summary>
        /// Name that x copies out as the type name; F sets words such as "varchar" or "long
        /// varbinary" here, and the constructor starts it as an empty string rather than null.
        /// </summary>
        public string X;
        /// <summary>
        /// F sets this to the same number as the Mon key the entry is stored under, e.g. 12 for the
        /// varchar entry and 9 for the second date entry.
        /// </summary>
        public short q;
        /// <summary>
        /// Per-entry limit as F sets it: 2000 for char, varchar and the binary pair, 4000 for nchar
        /// and nvarchar, int.MaxValue for text and long varbinary, 10 for int, 19 for bigint, 38
        /// for decimal and numeric.
        /// </summary>
        public int l;
        /// <summary>
        /// F sets j and A together to a single quote for character, uniqueidentifier and date/time
        /// entries; the three binary entries set only j, to "0x", leaving A null.
        /// </summary>
        public string j;
        public string A;
        /// <summary>
        /// "length" for sized string and binary entries, "precision,scale" for decimal and numeric;
        /// text, ntext, long varbinary, uniqueidentifier and all numeric and date/time entries
        /// leave it null.
        /// </summary>
        public string t;
        public short e;
        public short k;
        /// <summary>
        /// Starts at 2; F sets 3 for the sized character and date/time entries, 1 for text and
        /// ntext, 0 for the binary entries, and leaves the rest at 2.
        /// </summary>
        public short p;
        /// <summary>
        /// F sets 0 for smallint, int, bigint, real, float, decimal, double and numeric and 1 for
        /// tinyint; every other entry keeps null.
        /// </summary>
        public short? b;
        public short d;
        /// <summary>
        /// Starts as a present 0, not null, so an entry F never touches here, such as real, date or
        /// the datetime entry under 11, keeps 0, while the datetime entry under 93 is reset to
        /// null.
        /// </summary>
        public short? D;
        /// <summary>
        /// Second name; equal to X in every entry except long varbinary, where X is "long
        /// varbinary" and M is "varbinary".
        /// </summary>
        public string M;
        /// <summary>
        /// T and gfx are both 0 for smallint, tinyint, int, bigint and bit and both 3 for the two
        /// datetime entries; decimal and numeric pair T 0 with gfx 38.
        /// </summary>
        public short? T;
        public short? gfx;
        /// <summary>
        /// Equal to q in every entry except the six date/time ones (91, 92, 93, 9, 10, 11), which
        /// all use 9 and tell themselves apart through v.
        /// </summary>
        public short H;
        /// <summary>
        /// 1 for the date entries, 2 for the time entries, 3 for the datetime entries, null for
        /// every other type.
        /// </summary>
        public short? v;
        /// <summary>
        /// F sets 10 for real, float, decimal, double and numeric and leaves it null elsewhere.
        /// </summary>
        public int? gfy;
        /// <summary>
        /// F sets 12 only for the two datetime entries.
        /// </summary>
        public short? n;
        /// <summary>
        /// Assigns every field, including those C# would already zero or null; the only starting
        /// values that differ from the language defaults are e = 1, p = 2 and D = 0 as a present
        /// value.
        /// </summary>
        public Moy()
        {
            this.X = string.Empty;
            q = 0;
            l = 0;
            j = null;
            this.A = null;
            this.t = null;
            this.e = 1;
            k = 0;
            p = 2;
            this.b = default(short?);
            d = 0;
            D = new short?((short)0);
            M = null;
            T = default(short?);
            gfx = default(short?);
            H = 0;
            this.v = default(short?);
            gfy = default(int?);
            n = default(short?);
        }
    }
    /// <summary>
    /// The static constructor runs once before any member is first used, so J and R always find f
    /// and l already created and filled.
    /// </summary>
    internal static class Moz
    {
        /// <summary>
        /// Keyed by MoK code; written only by the three-argument K, which K() calls 39 times.
        /// </summary>
        private static Dictionary<MoK, MoR<MoK>> f;
        /// <summary>
        /// Keyed by Mon code; t adds 26 entries that carry a Moy and o adds 13 bare entries, 39 in
        /// total with no key repeated.
        /// </summary>
        private static Dictionary<Mon, MoR<Mon>> l;
        /// <summary>
        /// Column 0 holds a CLR Type and column 1 an int code; string and Type share 12, DateTime
        /// gets 93 and TimeSpan 92, the same numbers F stores the varchar, datetime and time
        /// entries under.
        /// </summary>
        private static object[,] q;
        /// <summary>
        /// K() and F() write separate dictionaries, so their order is free; a repeated key in
        /// either would make Dictionary.Add throw here, and an exception from a static constructor
        /// turns every later use of Moz into a TypeInitializationException.
        /// </summary>
        static Moz()
        {
            object[,] mappings = new object[13, 2];
            mappings[0, 0] = typeof(string);
            mappings[0, 1] = (int)12;
            mappings[1, 0] = typeof(byte[]);
            mappings[1, 1] = (int)- 3;
            mappings[2, 0] = typeof(byte);
            mappings[2, 1] = (int)- 6;
            mappings[3, 0] = typeof(short);
            mappings[3, 1] = (int)5;
            mappings[4, 0] = typeof(int);
            mappings[4, 1] = (int)4;
            mappings[5, 0] = typeof(long);
            mappings[5, 1] = (int)- 5;
            mappings[6, 0] = typeof(float);
            mappings[6, 1] = (int)7;
            mappings[7, 0] = typeof(double);
            mappings[7, 1] = (int)8;
            mappings[8, 0] = typeof(decimal);
            mappings[8, 1] = (int)3;
            mappings[9, 0] = typeof(bool);
            mappings[9, 1] = (int)- 7;
            mappings[10, 0] = typeof(System.DateTime);
            mappings[10, 1] = (int)93;
            mappings[11, 0] = typeof(System.TimeSpan);
            mappings[11, 1] = (int)92;
            mappings[12, 0] = typeof(System.Type);
            mappings[12, 1] = (int)12;
            q = mappings;
            K();
            F();
        }
        /// <summary>
        /// Most codes map to themselves with subcode 0; 91–93 map to concise code 9 with subcodes
        /// 1–3 and 101–113 to concise code 10 with subcodes 1–13, e.g. code 92 becomes (9, 2).
        /// </summary>
        private static void K()
        {
            K((MoK)((int)99), (short)99, (short)0);
            K((MoK)((int)1), (short)1, (short)0);
            K((MoK)((int)- 8), (short)- 8, (short)0);
            K((MoK)((int)- 15), (short)- 15, (short)0);
            K((MoK)((int)- 17), (short)- 17, (short)0);
            K((MoK)((int)- 16), (short)- 16, (short)0);
            K((MoK)((int)- 18), (short)- 18, (short)0);
            K((MoK)((int)7), (short)7, (short)0);
            K((MoK)((int)8), (short)8, (short)0);
            K((MoK)((int)- 7), (short)- 7, (short)0);
            K((MoK)((int)- 26), (short)- 26, (short)0);
            K((MoK)((int)- 28), (short)- 28, (short)0);
            K((MoK)((int)- 25), (short)- 25, (short)0);
            K((MoK)((int)- 27), (short)- 27, (short)0);
            K((MoK)((int)- 2), (short)- 2, (short)0);
            K((MoK)((int)2), (short)2, (short)0);
            K((MoK)((int)- 11), (short)- 11, (short)0);
            K((MoK)((int)91), (short)9, (short)1);
            K((MoK)((int)92), (short)9, (short)2);
            K((MoK)((int)93), (short)9, (short)3);
            K((MoK)((int)101), (short)10, (short)1);
            K((MoK)((int)102), (short)10, (short)2);
            K((MoK)((int)103), (short)10, (short)3);
            K((MoK)((int)104), (short)10, (short)4);
            K((MoK)((int)105), (short)10, (short)5);
            K((MoK)((int)106), (short)10, (short)6);
            K((MoK)((int)107), (short)10, (short)7);
            K((MoK)((int)108), (short)10, (short)8);
            K((MoK)((int)109), (short)10, (short)9);
            K((MoK)((int)110), (short)10, (short)10);
            K((MoK)((int)111), (short)10, (short)11);
            K((MoK)((int)112), (short)10, (short)12);
            K((MoK)((int)113), (short)10, (short)13);
            K((MoK)((int)5), (short)5, (short)0);
            K((MoK)((int)4), (short)4, (short)0);
            K((MoK)((int)- 6), (short)- 6, (short)0);
            // 9, 10 and 11 take the same (9, 1), (9, 2) and (9, 3) pairs as 91, 92 and 93, so both
            // numberings give equal concise code and subcode.
            K((MoK)((int)9), (short)9, (short)1);
            K((MoK)((int)10), (short)9, (short)2);
            K((MoK)((int)11), (short)9, (short)3);
        }
        /// <summary>
        /// Each block builds a Moy, changes only the fields that differ from the constructor, and
        /// registers it under the Mon code held in its local int; the closing o calls add 101–113
        /// without any Moy.
        /// </summary>
        private static void F()
        {
            int charType = 1;
            Moy charInfo = new Moy();
            charInfo.X = "char";
            charInfo.q = 1;
            charInfo.l = 2000;
            charInfo.p = 3;
            charInfo.j = "'";
            charInfo.A = "'";
            charInfo.t = "length";
            charInfo.D = default(short?);
            charInfo.H = 1;
            charInfo.M = "char";
            t((Mon)charType, charInfo);
            int varcharType = 12;
            Moy varcharInfo = new Moy();
            varcharInfo.X = "varchar";
            varcharInfo.q = 12;
            varcharInfo.l = 2000;
            varcharInfo.p = 3;
            varcharInfo.j = "'";
            varcharInfo.A = "'";
            varcharInfo.t = "length";
            varcharInfo.D = default(short?);
            varcharInfo.H = 12;
            varcharInfo.M = "varchar";
            t((Mon)varcharType, varcharInfo);
            // text and ntext set no t, so their parameter text stays null; l is int.MaxValue for
            // text but 1073741823 for ntext.
            int textType = - 1;
            Moy textInfo = new Moy();
            textInfo.X = "text";
            textInfo.q = - 1;
            textInfo.p = 1;
            textInfo.j = "'";
            textInfo.A = "'";
            textInfo.l = int.MaxValue;
            textInfo.D = default(short?);
            textInfo.H = - 1;
            textInfo.M = "text";
            t((Mon)textType, textInfo);
            int ncharType = - 8;
            Moy ncharInfo = new Moy();
            ncharInfo.X = "nchar";
            ncharInfo.q = - 8;
            ncharInfo.l = 4000;
            ncharInfo.p = 3;
            ncharInfo.j = "'";
            ncharInfo.A = "'";
            ncharInfo.t = "length";
            ncharInfo.D = default(short?);
            ncharInfo.H = - 8;
            ncharInfo.M = "nchar";
            t((Mon)ncharType, ncharInfo);
            int nvarcharType = - 9;
            Moy nvarcharInfo = new Moy();
            nvarcharInfo.X = "nvarchar";
            nvarcharInfo.q = - 9;
            nvarcharInfo.l = 4000;
            nvarcharInfo.p = 3;
            nvarcharInfo.j = "'";
            nvarcharInfo.A = "'";
            nvarcharInfo.t = "length";
            nvarcharInfo.D = default(short?);
            nvarcharInfo.H = - 9;
            nvarcharInfo.M = "nvarchar";
            t((Mon)nvarcharType, nvarcharInfo);
            int ntextType = - 10;
            Moy ntextInfo = new Moy();
            ntextInfo.X = "ntext";
            ntextInfo.q = - 10;
            ntextInfo.p = 1;
            ntextInfo.j = "'";
            ntextInfo.A = "'";
            ntextInfo.l = 1073741823;
            ntextInfo.D = default(short?);
            ntextInfo.H = - 10;
            ntextInfo.M = "ntext";
            t((Mon)ntextType, ntextInfo);
            int smallintType = 5;
            Moy smallintInfo = new Moy();
            smallintInfo.X = "smallint";
            smallintInfo.q = 5;
            smallintInfo.l = 5;
            smallintInfo.b = new short?((short)0);
            smallintInfo.D = new short?((short)0);
            smallintInfo.H = 5;
            smallintInfo.M = "smallint";
            smallintInfo.gfx = new short?((short)0);
            smallintInfo.T = new short?((short)0);
            t((Mon)smallintType, smallintInfo);
            int tinyintType = - 6;
            Moy tinyintInfo = new Moy();
            tinyintInfo.X = "tinyint";
            tinyintInfo.q = - 6;
            tinyintInfo.l = 3;
            tinyintInfo.b = new short?((short)1);
            tinyintInfo.D = new short?((short)0);
            tinyintInfo.H = - 6;
            tinyintInfo.M = "tinyint";
            tinyintInfo.gfx = new short?((short)0);
            tinyintInfo.T = new short?((short)0);
            t((Mon)tinyintType, tinyintInfo);
            int intType = 4;
            Moy intInfo = new Moy();
            intInfo.X = "int";
            intInfo.q = 4;
            intInfo.l = 10;
            intInfo.b = new short?((short)0);
            intInfo.D = new short?((short)0);
            intInfo.H = 4;
            intInfo.M = "int";
            intInfo.gfx = new short?((short)0);
            intInfo.T = new short?((short)0);
            t((Mon)intType, intInfo);
            int bigintType = - 5;
            Moy bigintInfo = new Moy();
            bigintInfo.X = "bigint";
            bigintInfo.q = - 5;
            bigintInfo.l = 19;
            bigintInfo.b = new short?((short)0);
            bigintInfo.D = new short?((short)0);
            bigintInfo.H = - 5;
            bigintInfo.M = "bigint";
            bigintInfo.gfx = new short?((short)0);
            bigintInfo.T = new short?((short)0);
            t((Mon)bigintType, bigintInfo);
            // real, float and double never assign D, so they keep the constructor's 0, unlike the
            // character entries that reset it to null.
            int realType = 7;
            Moy realInfo = new Moy();
            realInfo.X = "real";
            realInfo.q = 7;
            realInfo.l = 24;
            realInfo.b = new short?((short)0);
            realInfo.gfy = new int?(10);
            realInfo.H = 7;
            realInfo.M = "real";
            t((Mon)realType, realInfo);
            int floatType = 6;
            Moy floatInfo = new Moy();
            floatInfo.X = "float";
            floatInfo.q = 6;
            floatInfo.l = 53;
            floatInfo.b = new short?((short)0);
            floatInfo.gfy = new int?(10);
            floatInfo.H = 6;
            floatInfo.M = "float";
            t((Mon)floatType, floatInfo);
            // decimal and numeric receive identical values apart from their names and codes (3 and
            // 2).
            int decimalType = 3;
            Moy decimalInfo = new Moy();
            decimalInfo.X = "decimal";
            decimalInfo.q = 3;
            decimalInfo.p = 2;
            decimalInfo.t = "precision,scale";
            decimalInfo.l = 38;
            decimalInfo.b = new short?((short)0);
            decimalInfo.T = new short?((short)0);
            decimalInfo.gfx = new short?((short)38);
            decimalInfo.gfy = new int?(10);
            decimalInfo.H = 3;
            decimalInfo.M = "decimal";
            t((Mon)decimalType, decimalInfo);
            int doubleType = 8;
            Moy doubleInfo = new Moy();
            doubleInfo.X = "double";
            doubleInfo.q = 8;
            doubleInfo.l = 53;
            doubleInfo.b = new short?((short)0);
            doubleInfo.gfy = new int?(10);
            doubleInfo.H = 8;
            doubleInfo.M = "double";
            t((Mon)doubleType, doubleInfo);
            int bitType = - 7;
            Moy bitInfo = new Moy();
            bitInfo.X = "bit";
            bitInfo.q = - 7;
            bitInfo.l = 1;
            bitInfo.D = default(short?);
            bitInfo.H = - 7;
            bitInfo.M = "bit";
            bitInfo.gfx = new short?((short)0);
            bitInfo.T = new short?((short)0);
            t((Mon)bitType, bitInfo);
            int binaryType = - 2;
            Moy binaryInfo = new Moy();
            binaryInfo.X = "binary";
            binaryInfo.q = - 2;
            binaryInfo.l = 2000;
            binaryInfo.p = 0;
            binaryInfo.j = "0x";
            binaryInfo.t = "length";
            binaryInfo.D = default(short?);
            binaryInfo.H = - 2;
            binaryInfo.M = "binary";
            t((Mon)binaryType, binaryInfo);
            int varbinaryType = - 3;
            Moy varbinaryInfo = new Moy();
            varbinaryInfo.X = "varbinary";
            varbinaryInfo.q = - 3;
            varbinaryInfo.l = 2000;
            varbinaryInfo.p = 0;
            varbinaryInfo.j = "0x";
            varbinaryInfo.t = "length";
            varbinaryInfo.D = default(short?);
            varbinaryInfo.H = - 3;
            varbinaryInfo.M = "varbinary";
            t((Mon)varbinaryType, varbinaryInfo);
            // Sets no t, and its M differs from X, so a lookup by X finds "long varbinary" while M
            // reads "varbinary".
            int longVarbinaryType = - 4;
            Moy longVarbinaryInfo = new Moy();
            longVarbinaryInfo.X = "long varbinary";
            longVarbinaryInfo.q = - 4;
            longVarbinaryInfo.l = int.MaxValue;
            longVarbinaryInfo.p = 0;
            longVarbinaryInfo.j = "0x";
            longVarbinaryInfo.D = default(short?);
            longVarbinaryInfo.H = - 4;
            longVarbinaryInfo.M = "varbinary";
            t((Mon)longVarbinaryType, longVarbinaryInfo);
            int numericType = 2;
            Moy numericInfo = new Moy();
            numericInfo.X = "numeric";
            numericInfo.q = 2;
            numericInfo.p = 2;
            numericInfo.t = "precision,scale";
            numericInfo.l = 38;
            numericInfo.b = new short?((short)0);
            numericInfo.T = new short?((short)0);
            numericInfo.gfx = new short?((short)38);
            numericInfo.gfy = new int?(10);
            numericInfo.H = 2;
            numericInfo.M = "numeric";
            t((Mon)numericType, numericInfo);
            int guidType = - 11;
            Moy guidInfo = new Moy();
            guidInfo.X = "uniqueidentifier";
            guidInfo.q = - 11;
            guidInfo.p = 2;
            guidInfo.j = "'";
            guidInfo.A = "'";
            guidInfo.l = 36;
            guidInfo.H = - 11;
            guidInfo.D = default(short?);
            guidInfo.M = "uniqueidentifier";
            t((Mon)guidType, guidInfo);
            // The date/time entries come as two sets, 91–93 and 9–11, with matching names; they
            // differ in that time's l is 16 under 92 and 8 under 10, and only the 93 entry resets
            // D to null.
            int dateType = 91;
            Moy dateInfo = new Moy();
            dateInfo.X = "date";
            dateInfo.q = 91;
            dateInfo.p = 3;
            dateInfo.l = 10;
            dateInfo.j = "'";
            dateInfo.A = "'";
            dateInfo.H = 9;
            dateInfo.v = new short?((short)1);
            dateInfo.M = "date";
            t((Mon)dateType, dateInfo);
            int timeType = 92;
            Moy timeInfo = new Moy();
            timeInfo.X = "time";
            timeInfo.q = 92;
            timeInfo.p = 3;
            timeInfo.l = 16;
            timeInfo.j = "'";
            timeInfo.A = "'";
            timeInfo.H = 9;
            timeInfo.v = new short?((short)2);
            timeInfo.M = "time";
            t((Mon)timeType, timeInfo);
            int timestampType = 93;
            Moy timestampInfo = new Moy();
            timestampInfo.X = "datetime";
            timestampInfo.q = 93;
            timestampInfo.p = 3;
            timestampInfo.l = 23;
            timestampInfo.j = "'";
            timestampInfo.A = "'";
            timestampInfo.T = new short?((short)3);
            timestampInfo.gfx = new short?((short)3);
            timestampInfo.n = new short?((short)12);
            timestampInfo.H = 9;
            timestampInfo.v = new short?((short)3);
            timestampInfo.D = default(short?);
            timestampInfo.M = "datetime";
            t((Mon)timestampType, timestampInfo);
            int legacyDateType = 9;
            Moy legacyDateInfo = new Moy();
            legacyDateInfo.X = "date";
            legacyDateInfo.q = 9;
            legacyDateInfo.p = 3;
            legacyDateInfo.l = 10;
            legacyDateInfo.j = "'";
            legacyDateInfo.A = "'";
            legacyDateInfo.H = 9;
            legacyDateInfo.v = new short?((short)1);
            legacyDateInfo.M = "date";
            t((Mon)legacyDateType, legacyDateInfo);
            int legacyTimeType = 10;
            Moy legacyTimeInfo = new Moy();
            legacyTimeInfo.X = "time";
            legacyTimeInfo.q = 10;
            legacyTimeInfo.p = 3;
            legacyTimeInfo.l = 8;
            legacyTimeInfo.j = "'";
            legacyTimeInfo.A = "'";
            legacyTimeInfo.H = 9;
            legacyTimeInfo.v = new short?((short)2);
            legacyTimeInfo.M = "time";
            t((Mon)legacyTimeType, legacyTimeInfo);
            int legacyTimestampType = 11;
            Moy legacyTimestampInfo = new Moy();
            legacyTimestampInfo.X = "datetime";
            legacyTimestampInfo.q = 11;
            legacyTimestampInfo.p = 3;
            legacyTimestampInfo.l = 23;
            legacyTimestampInfo.j = "'";
            legacyTimestampInfo.A = "'";
            legacyTimestampInfo.T = new short?((short)3);
            legacyTimestampInfo.gfx = new short?((short)3);
            legacyTimestampInfo.n = new short?((short)12);
            legacyTimestampInfo.H = 9;
            legacyTimestampInfo.v = new short?((short)3);
            legacyTimestampInfo.M = "datetime";
            t((Mon)legacyTimestampType, legacyTimestampInfo);
            // Dictionary lookups do not depend on insertion order, so adding 102 before 101 here
            // has no effect on R.
            o((Mon)102, 10, 2);
            o((Mon)101, 10, 1);
            o((Mon)107, 10, 7);
            o((Mon)103, 10, 3);
            o((Mon)104, 10, 4);
            o((Mon)105, 10, 5);
            o((Mon)106, 10, 6);
            o((Mon)108, 10, 8);
            o((Mon)109, 10, 9);
            o((Mon)110, 10, 10);
            o((Mon)111, 10, 11);
            o((Mon)112, 10, 12);
            o((Mon)113, 10, 13);
        }
        /// <summary>
        /// Creates f on the first call; Dictionary.Add throws ArgumentException if a MoK code is
        /// registered twice.
        /// </summary>
        private static void K(MoK dataType, short conciseType, short subcode)
        {
            if (f == null)
            {
                f = new Dictionary<MoK, MoR<MoK>>();
            }
            f.Add(dataType, new MoR<MoK>(dataType, conciseType, subcode));
        }
        /// <summary>
        /// Shares l with t, and whichever runs first creates it, so a Mon code added through both o
        /// and t would throw on the second Add.
        /// </summary>
        private static void o(Mon dataType, short conciseType, short subcode)
        {
            if (l == null)
            {
                l = new Dictionary<Mon, MoR<Mon>>();
            }
            l.Add(dataType, new MoR<Mon>(dataType, conciseType, subcode));
        }
        /// <summary>
        /// Stores the whole Moy in the entry through the MoR constructor that takes a description
        /// instead of a concise code and subcode.
        /// </summary>
        private static void t(Mon dataType, Moy typeInfo)
        {
            if (l == null)
            {
                l = new Dictionary<Mon, MoR<Mon>>();
            }
            l.Add(dataType, new MoR<Mon>(dataType, typeInfo));
        }
        /// <summary>
        /// Returns null instead of throwing for a code K() did not register; J((MoK)3) gives null
        /// because 3 is not among the 39 keys.
        /// </summary>
        public static MoR<MoK> J(MoK dataType)
        {
            MoR<MoK> mapping;
            if (f.TryGetValue(dataType, out mapping))
            {
                return mapping;
            }
            else
            {
                return null;
            }
        }
        /// <summary>
        /// Same miss rule for l: R((Mon)100) returns null because the registered keys jump from 93
        /// to 101.
        /// </summary>
        public static MoR<Mon> R(Mon dataType)
        {
            MoR<Mon> mapping;
            if (l.TryGetValue(dataType, out mapping))
            {
                return mapping;
            }
            else
            {
                return null;
            }
        }
        /// <summary>
        /// Returns the column size unchanged for the six character codes (1, 12, -1, -8, -9, -10)
        /// and a fixed byte count for 5, 4, -5, 7, 8, -7, 93 and 92; every other code, including 2,
        /// 6, 91 and the binary codes, gives 0.
        /// </summary>
        public static uint n(int sqlType, uint columnSize)
        {
            bool isCharacter;
            switch (sqlType)
            {
                case (int)1:
                {
                    isCharacter = true;
                    break;
                }
                case (int)12:
                {
                    isCharacter = true;
                    break;
                }
                default:
                {
                    // Reached for every code other than 1 and 12; only -1, -8, -9 and -10 count as
                    // character here.
                    if (sqlType is - 1 || sqlType is - 8 || sqlType is - 9)
                    {
                        isCharacter = true;
                    }
                    else
                    {
                        isCharacter = sqlType is - 10;
                    }
                    break;
                }
            }

            if (isCharacter)
            {
                return columnSize;
            }
            else
            {
                if (sqlType is 5)
                {
                    return 2;
                }
                else
                {
                    if (sqlType is 4)
                    {
                        return 4;
                    }
                    else
                    {
                        if (sqlType is - 5)
                        {
                            return 8;
                        }
                        else
                        {
                            if (sqlType is 7)
                            {
                                return 4;
                            }
                            else
                            {
                                if (sqlType is 8)
                                {
                                    return 8;
                                }
                                else
                                {
                                    if (sqlType is 3)
                                    {
                                        // uint addition, so n(3, 18) gives 20; unless built with
                                        // checked arithmetic, a columnSize of uint.MaxValue - 1
                                        // would wrap the result to 0.
                                        return columnSize + 2;
                                    }
                                    else
                                    {
                                        if (sqlType is - 7)
                                        {
                                            return 1;
                                        }
                                        else
                                        {
                                            if (sqlType is 93)
                                            {
                                                return 16;
                                            }
                                            else
                                            {
                                                if (sqlType is 92)
                                                {
                                                    return 6;
                                                }
                                                else
                                                {
                                                    return 0;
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
        /// <summary>
        /// Folds a Mon code into a MoK code by families: -1, 1, 2, 3 and 12 give 1, the codes -10,
        /// -9 and -8 give -8, the binary codes give -2, 6 and 8 give 8, and the date/time codes
        /// 9–11, 91–93 and 101–113 pass through unchanged.
        /// </summary>
        public static int u(int sqlType, int odbcVersion)
        {
            switch (sqlType)
            {
                case - 1:
                case 1:
                case 2:
                case 3:
                case 12:
                {
                    return 1;
                }

                case - 10:
                case - 9:
                case - 8:
                {
                    return - 8;
                }

                case - 7:
                {
                    return - 7;
                }

                case - 6:
                {
                    return - 6;
                }

                case 5:
                {
                    return 5;
                }

                case 4:
                {
                    return 4;
                }

                // The only case that reads odbcVersion: 3 or higher gives -25, lower gives 4, so
                // u(-5, 2) returns 4 and u(-5, 3) returns -25.
                case - 5:
                {
                    if (odbcVersion >= 3)
                    {
                        return - 25;
                    }
                    else
                    {
                        return 4;
                    }
                }

                case 7:
                {
                    return 7;
                }

                case 6:
                case 8:
                {
                    return 8;
                }

                case - 4:
                case - 3:
                case - 2:
                {
                    return - 2;
                }

                case 91:
                {
                    return 91;
                }

                case 92:
                {
                    return 92;
                }

                case 93:
                {
                    return 93;
                }

                case 101:
                {
                    return 101;
                }

                case 102:
                {
                    return 102;
                }

                case 103:
                {
                    return 103;
                }

                case 104:
                {
                    return 104;
                }

                case 105:
                {
                    return 105;
                }

                case 106:
                {
                    return 106;
                }

                case 107:
                {
                    return 107;
                }

                case 108:
                {
                    return 108;
                }

                case 109:
                {
                    return 109;
                }

                case 110:
                {
                    return 110;
                }

                case 111:
                {
                    return 111;
                }

                case 112:
                {
                    return 112;
                }

                case 113:
                {
                    return 113;
                }

                case 9:
                {
                    return 9;
                }

                case 10:
                {
                    return 10;
                }

                case 11:
                {
                    return 11;
                }

                default:
                {
                    // -30000 is not a key of f, so passing this result to J yields null.
                    return - 30000;
                }
            }
        }
        /// <summary>
        /// Groups Mon codes into small result values: 16 for character, binary, 2 and 3; 3 for -7
        /// and -6; 11 for 4 and 5; 12 for -5; 8 for 6, 7 and 8; unlisted codes also give 16.
        /// </summary>
        public static int s(int sqlType, int size, int dateKind)
        {
            switch (sqlType)
            {
                case - 10:
                case - 9:
                case - 8:
                case - 4:
                case - 3:
                case - 2:
                case - 1:
                case 1:
                case 2:
                case 3:
                case 12:
                {
                    return 16;
                }

                case - 7:
                case - 6:
                {
                    return 3;
                }

                case 4:
                case 5:
                {
                    return 11;
                }

                case - 5:
                {
                    return 12;
                }

                case 6:
                case 7:
                case 8:
                {
                    return 8;
                }

                case 9:
                case 91:
                case 101:
                case 102:
                case 103:
                case 104:
                case 105:
                case 106:
                case 107:
                case 108:
                case 109:
                case 110:
                case 111:
                case 112:
                case 113:
                {
                    // For the date codes dateKind 3 gives 6 and 2 gives 17, the same values the
                    // datetime and time codes return below; any other dateKind, e.g. 1, gives 5.
                    switch (dateKind)
                    {
                        case 3:
                        {
                            return 6;
                        }

                        case 2:
                        {
                            return 17;
                        }

                        default:
                        {
                            return 5;
                        }
                    }
                }

                // Time and datetime codes ignore dateKind and always give 17 and 6.
                case 10:
                case 92:
                {
                    return 17;
                }

                case 11:
                case 93:
                {
                    return 6;
                }

                default:
                {
                    return 16;
                }
            }
        }
        /// <summary>
        /// Replaces dataType in place with V's result before the lookup, so R sees the Mon code,
        /// not the caller's code; if V throws, neither ref changes. Example: dataType 16 with
        /// isUnicode true becomes -9, whose l entry was built from the nvarchar Moy.
        /// </summary>
        public static void x(ref int dataType, ref string typeName, int dateMode, bool isUnicode, bool int64AsInt)
        {
            dataType = V(dataType, dateMode, isUnicode, int64AsInt);
            MoR<Mon> mapping = R((Mon)dataType);
            // A miss in l or a null h() leaves typeName exactly as the caller passed it.
            if (mapping != null && mapping.h() != null)
            {
                typeName = mapping.h().X;
            }
        }
        /// <summary>
        /// dateMode 2 moves the date/time results to 9–11 and sends 12 and 9 to string codes;
        /// isUnicode turns the varchar result 12 into -9 where the case checks it; int64AsInt
        /// affects only code 12.
        /// </summary>
        public static int V(int dbType, int dateMode, bool isUnicode, bool int64AsInt)
        {
            int sqlType = 0;
            switch (dbType)
            {
                // -99 and 13 both give varchar's 12 and ignore dateMode and isUnicode.
                case - 99:
                case 13:
                {
                    sqlType = 12;
                    break;
                }

                case 17:
                {
                    sqlType = 92;
                    if (dateMode == 2)
                    {
                        sqlType = 10;
                    }
                    break;
                }

                case 3:
                {
                    sqlType = - 7;
                    break;
                }

                case 2:
                {
                    sqlType = - 6;
                    break;
                }

                case 10:
                {
                    sqlType = 5;
                    break;
                }

                case 11:
                {
                    sqlType = 4;
                    break;
                }

                // int64AsInt is tested before dateMode, so V(12, 2, true, true) returns 4, V(12,
                // 2, true, false) returns -9 and V(12, 0, false, false) returns -5.
                case 12:
                {
                    sqlType = - 5;
                    if (int64AsInt)
                    {
                        sqlType = 4;
                    }
                    else if (dateMode == 2)
                    {
                        sqlType = 12;
                        if (isUnicode)
                        {
                            sqlType = - 9;
                        }
                    }
                    break;
                }

                case 15:
                {
                    sqlType = 7;
                    break;
                }

                case 8:
                {
                    sqlType = 8;
                    break;
                }

                case 7:
                {
                    sqlType = 3;
                    break;
                }

                case 6:
                {
                    sqlType = 93;
                    if (dateMode == 2)
                    {
                        sqlType = 11;
                    }
                    break;
                }

                // Gives 12 or, with isUnicode, -9 regardless of dateMode; V(16, 0, true, false)
                // returns -9.
                case 16:
                {
                    sqlType = 12;
                    if (isUnicode)
                    {
                        sqlType = - 9;
                    }
                    break;
                }

                case 1:
                {
                    sqlType = - 3;
                    break;
                }

                case 5:
                {
                    sqlType = 91;
                    if (dateMode == 2)
                    {
                        sqlType = 9;
                    }
                    break;
                }

                // Gives -11 unless dateMode is 2, in which case it follows the same 12/-9 rule as
                // code 16.
                case 9:
                {
                    sqlType = - 11;
                    if (dateMode == 2)
                    {
                        sqlType = 12;
                        if (isUnicode)
                        {
                            sqlType = - 9;
                        }
                    }
                    break;
                }

                // Any unlisted code, e.g. 0, 4 or 14, throws a SystemException whose message comes
                // from Pf.a with that text and an empty argument array, so no value is returned.
                default:
                {
                    throw new System.SystemException(Pf.a("Invalid data type", new object[0]));
                }
            }

            int result = sqlType;
            return result;
        }
        /// <summary>
        /// Returns a fixed width per Mon code, e.g. 20 for -5, 23 for the datetime codes 11 and 93,
        /// 36 for -11; the character and binary codes are not listed and give -1. These values are
        /// separate from Moy.l: time gives 12 here while its Moy entries use 16 and 8.
        /// </summary>
        public static int K(Mon dataType)
        {
            switch (dataType)
            {
                case (Mon)2:
                case (Mon)3:
                {
                    return 10;
                }

                case (Mon)(- 7):
                {
                    return 1;
                }

                case (Mon)(- 6):
                {
                    return 3;
                }

                case (Mon)5:
                {
                    return 5;
                }

                case (Mon)4:
                {
                    return 10;
                }

                case (Mon)(- 5):
                {
                    return 20;
                }

                case (Mon)7:
                {
                    return 7;
                }

                case (Mon)6:
                {
                    return 15;
                }

                case (Mon)8:
                {
                    return 15;
                }

                case (Mon)9:
                case (Mon)91:
                {
                    return 10;
                }

                case (Mon)10:
                case (Mon)92:
                {
                    return 12;
                }

                case (Mon)11:
                case (Mon)93:
                {
                    return 23;
                }

                case (Mon)(- 11):
                {
                    return 36;
                }

                default:
                {
                    return - 1;
                }
            }
        }
        /// <summary>
        /// Returns a byte count per MoK code: fixed 1, 2, 4 or 8 for the scalar codes, 0 for -8,
        /// -2, 1 and 99, and -1 for 0, 101–113 and any unlisted code.
        /// </summary>
        public static int a(MoK dataType)
        {
            switch (dataType)
            {
                case (MoK)(- 8):
                case (MoK)(- 2):
                case (MoK)1:
                case (MoK)99:
                {
                    return 0;
                }

                case (MoK)(- 15):
                case (MoK)5:
                {
                    return 2;
                }

                case (MoK)(- 17):
                {
                    return 2;
                }

                case (MoK)(- 16):
                case (MoK)4:
                {
                    return 4;
                }

                case (MoK)(- 18):
                {
                    return 4;
                }

                case (MoK)7:
                {
                    return 4;
                }

                case (MoK)8:
                {
                    return 8;
                }

                case (MoK)(- 26):
                case (MoK)(- 6):
                {
                    return 1;
                }

                case (MoK)(- 7):
                {
                    return 1;
                }

                case (MoK)(- 28):
                {
                    return 1;
                }

                case (MoK)(- 25):
                {
                    return 8;
                }

                case (MoK)(- 27):
                {
                    return 8;
                }

                case (MoK)2:
                {
                    // Marshal.SizeOf measures the unmanaged layout of the struct, which can differ
                    // from its managed size, and is recomputed on each call.
                    return System.Runtime.InteropServices.Marshal.SizeOf(typeof(Moe));
                }

                case (MoK)9:
                case (MoK)91:
                {
                    return System.Runtime.InteropServices.Marshal.SizeOf(typeof(Moo));
                }

                case (MoK)10:
                case (MoK)92:
                {
                    return System.Runtime.InteropServices.Marshal.SizeOf(typeof(Mof));
                }

                case (MoK)11:
                case (MoK)93:
                {
                    return System.Runtime.InteropServices.Marshal.SizeOf(typeof(MoQ));
                }

                case (MoK)(- 11):
                {
                    return System.Runtime.InteropServices.Marshal.SizeOf(typeof(Moi));
                }

                // Returns the same -1 as default, so a caller cannot tell these codes from unknown
                // ones by the result alone.
                case (MoK)0:
                case (MoK)101:
                case (MoK)102:
                case (MoK)103:
                case (MoK)104:
                case (MoK)105:
                case (MoK)106:
                case (MoK)107:
                case (MoK)108:
                case (MoK)109:
                case (MoK)110:
                case (MoK)111:
                case (MoK)112:
                case (MoK)113:
                {
                    return - 1;
                }

                default:
                {
                    return - 1;
                }
            }
        }
    }
    /// <summary>
    /// Declares two Xw overloads told apart by parameter type, bool or jMy&lt;Ajv&gt;; vH returns
    /// an AAP whose vI yields jMy&lt;Ajv&gt;, the same type vf returns, and NZ takes another AAD.
    /// </summary>
    interface AAD
    {
        void mX(int p0, int p1, int p2, int p3);
        AAP vH();
        int vU();
        void OT(Ajy p0, int p1, jeh[] p2);
        void NT(bool p0);
        void NZ(AAD p0);
        bool Xw(bool p0);
        jMy<Ajv> Xw(jMy<Ajv> p0);
        jMy<Ajv> vf();
        int vc();
        jeh[] vg();
        bool Xm(bool p0);
        bool vT();
        bool vZ();
        void XO(PP p0);
        Ajv Xp(Ajv p0);
        bool XB(jMy<jgz> p0);
        string lw();
    }
    interface AAP
    {
        jMy<Ajv> vI();
    }
    /// <summary>
    /// Ajg already extends AjM, Ajt and AjX, so the extra bases add no members; an implementer
    /// supplies Ajg's members plus vj and vD.
    /// </summary>
    interface AAX : Ajg, AjM, Ajt, AjX
    {
        jlg vj();
        jst vD();
    }
    interface AKK
    {
        void pg(byte[] p0, int p1, int p2);
        byte[] jI();
        long jH();
    }
    /// <summary>
    /// vB returns another AMD, so calls can be chained on the result.
    /// </summary>
    interface AMD : AjX
    {
        AMD vB(int p0);
        int rA();
        bool rS();
    }
    interface AMP
    {
        int re();
        void vO(int p0);
        void vp(Atn p0);
        jMy<Atn> rY();
    }
    /// <summary>
    /// QI takes an Atu closed over the second type parameter plus a value of that type and returns
    /// a value of the first type parameter.
    /// </summary>
    interface BrareTec<AMK, AMn>
    {
        AMK QI(Atu<AMn> p0, AMn p1);
    }
    interface AMe
    {
        PX lT();
        jit lZ();
        int rw();
        AwP rm();
        jiA vw(string p0);
        jvu rO();
        AMy rp();
        Atc rB();
        HashSet<jvu> rQ();
        void vm(HashSet<jvu> p0);
    }
    /// <summary>
    /// Redeclares GetHashCode, which any class satisfies through object's public GetHashCode unless
    /// it implements the member explicitly; as an Ajv it also carries every IList&lt;AjX&gt;
    /// member.
    /// </summary>
    interface AMf : Ajv
    {
        void lc();
        Ajv lg();
        void XZ(Ajv p0);
        int GetHashCode();
        int Sr();
    }
    interface AMi : Ajv
    {
        int G(AMi p0);
        AMi S();
        void k(AMi p0);
    }
    /// <summary>
    /// Closes AMt with Ajn as its first type argument and AMu as its second, so lD yields Ajn items
    /// and lj yields AMu items; QD and Xg take the same types as QS and Ng.
    /// </summary>
    interface AMs : AMt<Ajn, AMu>
    {
        void QD(Ajn p0, AMu p1);
        AMu Xg(Ajn p0);
        bool lI();
        void XT(jMy<Ajn> p0);
    }
    interface AMt<AMM, AMw>
    {
        void QS(AMM p0, AMw p1);
        AMw Ng(AMM p0);
        ICollection<AMw> lj();
        ICollection<AMM> lD();
        void Clear();
    }
    /// <summary>
    /// lf returns an Ajn, the first type argument AMs passes to AMt, linking each AMu to an Ajn.
    /// </summary>
    interface AMu : Ajv
    {
        bool lH();
        void lU();
        Ajn lf();
    }
    /// <summary>
    /// The only public declaration in the namespace; the other interfaces and both classes are
    /// internal, so only AQR is visible outside the assembly.
    /// </summary>
    public interface AQR
    {
        object jm();
        bool jO();
    }
    interface Afh
    {
        void pH(string p0, string p1, string p2);
        Afo YU(string p0, int p1);
    }
    interface Afl
    {
        Afl rZ(string p0);
        Afo Yf(string p0, int p1);
    }
    interface Afs : Afl
    {
        Avi jw();
    }
    interface Agh
    {
        void vS(Ajv p0);
        void vN(Ajv p0);
        Ajv rX();
        int rl();
        void rv();
    }
    /// <summary>
    /// As an ICryptoTransform it also requires TransformBlock, TransformFinalBlock, the block size
    /// and reuse properties and Dispose, besides je and kQ.
    /// </summary>
    interface Aiw : ICryptoTransform
    {
        byte[] je();
        void kQ(byte[] p0);
    }
    /// <summary>
    /// Extends Ajt but not AjX; several members take or return the related Ajg, AjX and AMs types,
    /// and XD returns an array of AjM.
    /// </summary>
    interface AjM : Ajt
    {
        string XO();
        AjM Xp();
        void BU(Ajg p0, Ajg p1);
        jMy<Ajg> XB();
        bool XQ();
        bool Xe();
        bool XY();
        bool XA();
        bool XS();
        bool XN();
        bool XX();
        bool Xv();
        void SI(AMs p0);
        string Xl();
        string Xr();
        int Xk();
        void SH(int p0);
        int Xj();
        void SU(int p0);
        jeh Bf(int p0, int p1);
        void Sf(Ajy p0);
        AjX Sc(Ajv p0);
        AjX Sg(Ajv p0);
        AjM[] XD();
        bool ST(AjM p0);
        void SZ(AjX p0);
        AjX XI();
    }
    /// <summary>
    /// An AjP is both a list of AjX items and an AjX item itself, so lists of this kind can nest;
    /// XZ, AQ and Ne repeat the signatures Ajv declares.
    /// </summary>
    interface AjP : IList<AjX>, AjX
    {
        int XZ();
        AjX AQ(int p0);
        void Ne(AjX p0);
        int NN(AjP p0);
    }
    /// <summary>
    /// Base of AMD, AjP, Ajg, Ajh and AAX; Sk takes another AjX and returns an int.
    /// </summary>
    interface AjX
    {
        object NT();
        void Sl(object p0);
        void Sr(object p0);
        bool NZ();
        int Sk(AjX p0);
        int Xw();
        int Xm();
    }
    /// <summary>
    /// AjM does not extend AjX, so listing AjX here is what makes every Ajg also an AjX.
    /// </summary>
    interface Ajg : AjM, Ajt, AjX
    {
        bool XH();
        bool XU();
    }
    interface Ajh : Ajg, AjM, Ajt, AjX
    {
        void OU(Ajv p0, int p1, bool p2);
        bool Xf();
        bool Xc();
        Ajv Xg();
    }
    /// <summary>
    /// Through AjP an Ajn is also an IList&lt;AjX&gt; and an AjX; Nl takes a bool and returns
    /// another Ajn.
    /// </summary>
    interface Ajn : AjP, IList<AjX>, AjX
    {
        bool Xv();
        Ajn Nl(bool p0);
    }
    interface Ajt
    {
        void Sj(object p0);
        bool SD(object p0);
        bool SD(jMy<object> p0);
    }
    /// <summary>
    /// Like AjP it is an IList&lt;AjX&gt; with XZ, AQ and Ne, but it does not extend AjX, so an Ajv
    /// cannot be added as an item to another Ajv.
    /// </summary>
    interface Ajv : IList<AjX>
    {
        int XZ();
        int vw();
        int vm();
        AjX AQ(int p0);
        void Ne(AjX p0);
        void NY(AjX p0);
        Ajv vO();
        int vp();
        void NA(Ajv p0);
        int vB();
        void NS(int p0);
    }
    /// <summary>
    /// Qp takes an AMe with an AAg, the types vv and vk return; S takes six arguments, including a
    /// jMy&lt;jvu&gt;, an AAt&lt;string, jMy&lt;jeh&gt;&gt; and a jeh[].
    /// </summary>
    interface Ajy
    {
        bool vY();
        jMy<jvu> Nr(int p0);
        jMy<AjM> vA();
        jMy<AjM> vS();
        jMy<AjM> vN();
        int vX();
        AMe vv();
        jMy<Atn> Nk(string p0);
        void Qw(int p0, int p1);
        Awt Qm(jvu p0, int p1);
        jsz[] Oc(bool p0, jvu p1, se p2);
        jit Nj(jvu p0);
        void QO(int p0, jMy<jvu> p1);
        void ND(bool p0);
        void Qp(AMe p0, AAg p1);
        void QB(AAu<string, AMP> p0, bool p1);
        void S(bool p0, bool p1, jMy<jvu> p2, AAt<string, jMy<jeh>> p3, jeh[] p4, int p5);
        void NI(int p0);
        int vl();
        void NH(int p0);
        int vr();
        bool NU(jvu p0);
        AAg vk();
        void QQ(jvu p0, string p1);
        bool Nf(jvu p0);
        void Nc(jhR<jlj> p0);
    }
    /// <summary>
    /// Extends Ali; most members take two or three strings, and pe returns an Alv array.
    /// </summary>
    interface AlP : Ali
    {
        void pQ(string p0, string p1, string p2);
        void eQ(string p0, string p1);
        void ee(string p0, string p1);
        Alv[] pe(string p0, string p1, string p2);
        bool eY(string p0, string p1);
        string eA(string p0, string p1);
        string lm(string p0);
        void pY(string p0, string p1, string p2);
    }
    interface AlR
    {
        string eS(AoP p0, string[] p1);
        string lO(AoP p0);
        string rH();
        string rU();
    }
    interface Alf
    {
        bool ep(AQP p0, string p1);
    }
}
