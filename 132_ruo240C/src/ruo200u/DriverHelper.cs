/*
 * Holds driver-wide registration and the row readers that turn protocol results into typed values.
 * WWj's static constructor fills the capability table v and the name-to-type map T once, and S
 * stacks reader wrappers over a scan. WWt.T is the shared conversion step. WWg reads rows from a
 * single WFO layer, and WWQ reads from a WYF result that can hold several result sets followed by
 * trailing tokens; both hand each raw cell to T. WWp serves rows already held in memory and
 * converts them through MF instead. Every reader starts before the first row and moves forward
 * with wU.
 */
using System;
using System.Data;

namespace ruo200u
{
    #region Type: DriverHelper
    internal class WWj
    {
        /// <summary>
        /// Maps upper-case names to handler types. The static constructor adds three entries: two
        /// map to WEa and one maps to WXK.
        /// </summary>
        public static Fud<string, Type> T;

        /// <summary>
        /// Created empty by the static constructor; nothing shown adds to it.
        /// </summary>
        public static Fud<string, Type> Y;

        /// <summary>
        /// Capability table keyed by udK entries. It is filled once in the static constructor,
        /// before any static member of WWj can be read.
        /// </summary>
        public static uCz v;

        /// <summary>
        /// Identifiers are wrapped in a double quote on both sides; these two fields feed
        /// QuotePrefix and QuoteSuffix.
        /// </summary>
        private static string openQuote = "\"";

        private static string closeQuote = "\"";

        /// <summary>
        /// Builds a reader chain over scan from the inside out. dQ reads the scan, uFO and WYQ wrap
        /// it, dO adds a schema layer, and uWj is the outermost wrapper returned to the caller. The
        /// value of speedReader.S() is passed to both uFO and uWj, so both see a value from the
        /// same dQ.
        /// </summary>
        public static Rn S(iC scan, uCQ file)
        {
            var speedReader = new dQ((il)(object)scan);
            var formatter = new uFO(speedReader.S(), null);
            Rn reader = new WYQ(speedReader, (Rn)formatter);
            // R(2) is called only after WYQ has been built around the formatter, so the setting
            // applies to the instance that reader already holds.
            formatter.R(2);

            var schemaReader = new dO(speedReader, reader);
            var ts = new uWj(speedReader.S(), schemaReader);

            Rn lastReader = ts;

            return lastReader;
        }

        /// <summary>
        /// Runs once before the first access to any static member, so T, Y and v are never null
        /// when S or outside code reads them.
        /// </summary>
        static WWj()
        {
            T = new Fud<string, Type>();
            Y = new Fud<string, Type>();
            v = new uCz();

            v.M(udK.ProviderClass, typeof(WEK));
            v.M(udK.SupportsBatches, false);
            v.M(udK.SupportsParameters, true);
            v.M(udK.Category, "General");
            v.M(udK.SupportsJoins, true);
            v.M(udK.SupportsSubqueries, true);
            v.M(udK.SupportsProcedures, false);
            v.M(udK.SupportsAggregates, true);
            v.M(udK.SupportsUnion, true);
            v.M(udK.SupportsOrderBy, true);
            v.M(udK.QuotePrefix, openQuote);
            v.M(udK.QuoteSuffix, closeQuote);
            v.M(udK.SupportsGroupBy, true);
            v.M(udK.StringFunctions, "CONCAT,INSERT,LEFT,LTRIM,LENGTH,LOCATE,LCASE,REPEAT,REPLACE,RIGHT,RTRIM,SUBSTRING,UCASE,ASCII,CHAR,LOCATE_2,SOUNDEX,SPACE,BIT_LENGTH,CHAR_LENGTH,OCTET_LENGTH,POSITION");
            v.M(udK.NumericFunctions, "ABS,ACOS,ASIN,ATAN,ATAN2,CEILING,COS,COT,EXP,FLOOR,LOG,MOD,SIGN,SIN,SQRT,TAN,PI,RAND,DEGREES,LOG10,POWER,RADIANS,ROUND,TRUNCATE");
            v.M(udK.TimeDateFunctions, "NOW,CURDATE,DAYOFMONTH,DAYOFWEEK,DAYOFYEAR,MONTH,QUARTER,WEEK,YEAR,CURTIME,HOUR,MINUTE,SECOND,TIMESTAMPADD,TIMESTAMPDIFF,DAYNAME,MONTHNAME,CURRENT_DATE,CURRENT_TIME,CURRENT_TIMESTAMP,EXTRACT");
            v.M(udK.CatalogTerm, "database");
            v.M(udK.SupportsLike, true);
            v.M(udK.SupportsIn, true);
            v.M(udK.SupportsDistinct, true);
            v.M(udK.SupportsNativeQuery, true);
            uiv.M(new WRH());
            v.M(udK.SqlDialect, pX.r);
            // Insert, update and delete are off, as are batches and procedures, so the table
            // describes a source that accepts queries but no writes.
            v.M(udK.SupportsInsert, false);
            v.M(udK.SupportsUpdate, false);
            v.M(udK.SupportsDelete, false);
            // The three f digits give millisecond precision: 45 seconds and 120 milliseconds print
            // as 45.120 for ss.fff.
            v.M(udK.DateTimeFormat, "yyyy-MM-dd HH:mm:ss.fff");
            v.M(udK.KeyProperties, new[] { "Server", "Database" });
            v.M(udK.DefaultPattern, "*");
            v.M(udK.CaseInsensitive, true);

            // Keys are stored fully upper-case.
            T.c("MELMETRO.SQLADOOPS.SQLREFRESHOAUTHTOKEN", typeof(WEa));
            T.c("MELMETRO.SQLADOOPS.SQLGETOAUTHACCESSTOKEN", typeof(WEa));
            T.c("MELMETRO.SQLADOOPS.SQLGETOAUTHAUTHORIZATIONURL", typeof(WXK));
        }
    }
    #endregion

    #region Type: bL
    /// <summary>
    /// Base for the readers. T converts a raw cell value into the type code a caller asks for,
    /// using the ugQ built from the reader's MF.
    /// </summary>
    internal abstract class WWt 
    {
        private ugQ converter;
        protected WWt(ugQ mf)
        {
            this.converter = mf;
        }

        /// <summary>
        /// Converts value from column col to type code getType, and null always passes through
        /// unchanged. For column codes 6, 5 and 17, a request for the column's own code returns the
        /// raw value. Any other request first wraps the value in ES, marked with vs(0), vs(1) or
        /// vs(2), and then converts it. Example: a code 6 column read with getType 3 becomes an ES
        /// with vs(0), which then goes through converter.wy(value, false).
        /// </summary>
        protected object T(object value, uCt col, int getType)
        {
            if (value is null)
            {
                return value;
            }
            if (6 == col.M())
            {
                if (6 == getType)
                {
                    return value;
                }
                // The cast needs a DateTime for code 6 and 5 columns and a TimeSpan for code 17;
                // any other runtime type throws InvalidCastException.
                var stamp = new ES((DateTime)value);
                stamp.vs(0);
                value = stamp;
            }
            else if (5 == col.M())
            {
                if (5 == getType)
                {
                    return value;
                }
                var stamp = new ES((DateTime)value);
                stamp.vs(1);
                value = stamp;
            }
            else if (17 == col.M())
            {
                if (17 == getType)
                {
                    return value;
                }
                // Here ES is built from the TimeSpan's tick count rather than from a DateTime.
                var stamp = new ES(((TimeSpan)value).Ticks);
                stamp.vs(2);
                value = stamp;
            }

            object result;
            // This can be true only for columns outside 6, 5 and 17, because those branches
            // already returned when the codes match.
            if (getType == col.M())
            {
                result = value;
            }
            else
            {
                // Each listed code has its own converter method, called with a zero or false
                // default as second argument. Every other code goes to hy together with col.D().
                switch (getType)
                {
                    case 3:
                        result = this.converter.wy(value, false);
                        break;
                    case 2:
                        result = this.converter.wP(value, 0);
                        break;
                    case 10:
                        result = this.converter.wk(value, 0);
                        break;
                    case 11:
                        result = this.converter.ws(value, 0);
                        break;
                    case 12:
                        result = this.converter.wU(value, 0L);
                        break;
                    case 15:
                        result = this.converter.wn(value, 0f);
                        break;
                    case 8:
                        result = this.converter.wA(value, 0.0);
                        break;
                    case 7:
                        result = this.converter.wB(value, ZeroDecimal);
                        break;
                    default:
                        result = this.converter.hy(value, getType, col.D(), null);
                        break;
                }
            }
            return result;
        }

        /// <summary>
        /// Default passed to wB for code 7.
        /// </summary>
        private static readonly decimal ZeroDecimal = new decimal(0);
    }
    #endregion

    #region Type: ProviderReader
    /// <summary>
    /// Forward-only reader over one WFO layer. Rows advance through the layer, and each cell is
    /// read from it and run through WWt.T.
    /// </summary>
    internal sealed class WWg : WWt, iQ, QR
    {

        #region Constructor Instantiations/Implementations.
        protected internal WWg(WFO tls, MF mf, vE record)
            : base(new ugQ(mf))
        {
            this.layer = tls;
            // Columns are derived once from record and the layer's K(), and never change for this
            // reader.
            this.columns = WYX.S(record, this.layer.K());
        }
        #endregion
        #region IDataReader Implementation (Basic Methods).

        public bool ww()
        {
            bool v = false;
            return v;
        }

        /// <summary>
        /// Moves to the next row by asking the layer. With a WFz layer, XJ reads tokens until it
        /// finds a row token or reaches the end of the stream.
        /// </summary>
        public bool wU()
        {
            bool v = this.layer.XJ();
            return v;
        }

        public bool Cd(int ordinal)
        {
            bool v = false;
            return v;
        }

        public void ws()
        {
            this.layer.p();
        }

        public uCt[] wk()
        {
            uCt[] v = this.columns;
            return v;
        }

        /// <summary>
        /// Reads cell i as its own column type, so T always hands back the raw value.
        /// </summary>
        public object CX(int i)
        {
            int getType = this.columns[i].M();
            var v = Vw(i, getType);

            return v;
        }

        /// <summary>
        /// i indexes both columns and the layer; an i outside columns throws
        /// IndexOutOfRangeException before the layer is read.
        /// </summary>
        public object Vw(int i, int getType)
        {
            uCt col = this.columns[i];
            var raw = this.layer.S(i);
            var v = T(raw, col, getType);

            return v;
        }

        public int wP()
        {
            int v = this.columns.Length;
            return v;
        }

        /// <summary>
        /// Always -1; this reader reports no affected-row count.
        /// </summary>
        public int wy()
        {
            int v = -1;
            return v;
        }

        public void Co(ME mrec)
        {
        }
        #endregion
        #region ByteArray Interface for Streaming
        /// <summary>
        /// Exposes a text cell as a slice of the layer's raw bytes instead of a converted string:
        /// column.I marks the start and column.M the end. A null cell returns true with length -1,
        /// and the listed text codes return true with a slice. Every other code returns false with
        /// empty outputs, so the caller must read that value through CX or Vw instead.
        /// </summary>
        public bool B(int ordinal, out byte[] buffer, out int offset, out int length, out System.Text.Encoding encoding)
        {
            // The second argument true is passed only here; CX and Vw read through S(i) without
            // it.
            object raw = this.layer.S(ordinal, true);
            if (raw is null)
            {
                //Handle NULL Values.
                buffer = null;
                offset = 0;
                length = -1;
                encoding = null;
                return true;
            }
            WXg column = this.layer.K()[ordinal];
            if (column.R.dnm == 175 || column.R.dnm == 167 || column.R.dnm == 35 /*char/varchar/text type*/)
            {
                // Example: I = 10 and M = 25 give offset 10 and length 15. A negative length
                // leaves buffer null, while offset and encoding are still set.
                length = (column.M - column.I);
                buffer = (length >= 0) ? (byte[])raw : null;
                offset = column.I;
                encoding = column.R.dno.G();
                return true;
            }
            // Same as the branch above, but with the fixed encoding WRX.l instead of the column's
            // own. Code 241 is included here but not in WWQ.B.
            if (column.R.dnm == 239 || column.R.dnm == 231 || column.R.dnm == 99 || column.R.dnm == 241 /*nchar/nvarchar/ntext/xml type*/)
            {
                length = (column.M - column.I);
                buffer = (length >= 0) ? (byte[])raw : null;
                offset = column.I;
                encoding = WRX.l;
                return true;
            }

            length = -1;
            buffer = null;
            offset = 0;
            encoding = null;
            return false;

        }
        #endregion

        #region Instance Variables.
        private readonly WFO layer;
        private readonly udi[] columns;
        #endregion
    }
    #endregion

    #region Type: ProviderWrapperBuffer
    /// <summary>
    /// Reader over rows already held in memory as object arrays; values are converted through MF
    /// rather than ugQ.
    /// </summary>
    internal sealed class WWp : iQ
    {

        #region Constructors/Initializers.
        /// <summary>
        /// position starts at -1 so that the first wU call moves to row 0.
        /// </summary>
        public WWp(udi[] cols, uYH<object[]> data, int reflectRows, MF mf)
        {
            this.columns = cols;
            this.rows = data;
            this.reflectRows = reflectRows;
            this.format = mf;
            this.position = -1;
        }

        /// <summary>
        /// No columns and no rows: the first wU returns false, and only reflectRows is reported.
        /// </summary>
        public WWp(int reflectRows)
            : this(new udi[0], new uYH<object[]>(), reflectRows, MF.bdo)
        {
        }
        #endregion

        #region IDataReader Implementation.
        public bool ww()
        {
            bool v = false;
            return v;
        }

        public bool wU()
        {
            // Pre-increment: with 3 rows, calls return true at positions 0, 1 and 2 and false at
            // 3. position keeps growing on each further call.
            bool v = (++this.position) < this.rows.yf();
            return v;
        }

        public bool Cd(int ordinal)
        {
            bool v = false;
            return v;
        }

        public void ws()
        {
        }

        public uCt[] wk()
        {
            uCt[] v = this.columns;
            return v;
        }

        public object CX(int i)
        {
            int getType = this.columns[i].M();
            object v = this.Vw(i, getType);
            return v;
        }

        /// <summary>
        /// A request for a different type goes through text: uu turns the value into a string, and
        /// T parses that string into getType using col.D().
        /// </summary>
        public object Vw(int i, int getType)
        {
            object value = this.rows.kz(this.position)[i];
            uCt col = this.columns[i];
            if (getType == col.M())
            {
                var v1 = value;
                return v1;
            }
            var text = this.format.uu(value);
            var v = this.format.T(text, getType, col.D());

            return v;
        }

        public int wP()
        {
            int v = this.columns.Length;
            return v;
        }

        /// <summary>
        /// Returns the count given to the constructor, not the number of buffered rows.
        /// </summary>
        public int wy()
        {
            int v = this.reflectRows;
            return v;
        }

        public void Co(ME mrec)
        {
        }
        #endregion

        #region Instance Variable.
        private readonly udi[] columns;
        private readonly int reflectRows;
        private readonly MF format;
        private readonly uYH<object[]> rows;
        private int position;
        #endregion
    }
    #endregion

    #region Type: WProviderWReader
    /// <summary>
    /// Reader over a WYF result that can hold several result sets. Columns are rebuilt whenever wA
    /// moves to the next set, and VU and Ct read values from tokens only after all sets are
    /// consumed.
    /// </summary>
    internal sealed class WWQ : WWt, iQ, iz, HW, QR
    {
        #region Constructor Instantiations/Implementations.
        protected internal WWQ(WYF res, MF mf, udg[] schema, vE record)
            : base(new ugQ(mf))
        {
            this.result = res;
            this.schemaColumns = schema;
            this.record = record;
            // A result with no columns yields an empty array, so wP is 0 and wy reports a count
            // instead of -1.
            if (res.K().Length > 0)
            {
                this.columns = WYX.S(record, res.K());
            }
            else
            {
                this.columns = new udi[0];
            }
        }
        #endregion

        #region IDataReader Implementation (Basic Methods).
        /// <summary>
        /// Moves to the next result set. Columns are rebuilt only when a next set exists; otherwise
        /// the old columns stay.
        /// </summary>
        public bool wA()
        {
            bool done = this.result.S();
            bool v;
            if (done)
            {
                this.columns = WYX.S(this.record, this.result.K());
            }
            v = done;

            return v;
        }

        public bool wn()
        {
            bool v = true;
            return v;
        }

        public udg[] wB()
        {
            udg[] v = this.schemaColumns;
            return v;
        }

        /// <summary>
        /// First drains every remaining result set, so no earlier rows can be read afterwards. It
        /// then collects the tokens with code 0xAC from result.F() and returns a from the first WiF
        /// whose f matches name under Xz.vf, or null when none matches.
        /// </summary>
        public object VU(string name, int getType)
        {
            while (this.result.S())
            {
            }
            var val = new uYH<WXp>();
            WEj.j<WXp>(0xAC, this.result.F(), val);
            using (var tokens = val.L())
            {
                while (tokens.MoveNext())
                {
                    // The cast assumes every collected token is a WiF; any other WXp type throws
                    // InvalidCastException.
                    WiF parameter = (WiF)tokens.Current;
                    if (Xz.vf(parameter.f, name))
                    {
                        var v = parameter.a;
                        return v;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Performs the same drain, then collects the tokens with code 0x79 and returns c from the
        /// first one, or null when there are none.
        /// </summary>
        public object Ct(int i)
        {
            while (this.result.S())
            {
            }
            var val = new uYH<WXp>();
            WEj.j<WXp>(0x79, this.result.F(), val);
            if (val.yf() <= 0)
            {
                return null;
            }
            Wiu status = (Wiu)val.kz(0);
            var v1 = status.c;
            return v1;
        }

        public bool ww()
        {
            bool v = false;
            return v;
        }

        public bool wU()
        {
            bool v = this.result.XJ();
            return v;
        }

        public bool Cd(int ordinal)
        {
            bool v = false;
            return v;
        }

        public void ws()
        {
            this.result.p();
        }

        public uCt[] wk()
        {
            uCt[] v = this.columns;
            return v;
        }

        public object CX(int i)
        {
            int getType = this.columns[i].M();
            var v = Vw(i, getType);

            return v;
        }

        public object Vw(int i, int getType)
        {
            uCt col = this.columns[i];
            var raw = this.result.S(i);
            var v = T(raw, col, getType);

            return v;
        }

        public int wP()
        {
            int v = this.columns.Length;
            return v;
        }

        public int wy()
        {
            // When the current set has columns the result is -1. Otherwise result is cast to WFO
            // and its S() value is narrowed to int, which drops the high bits of any value above
            // int.MaxValue.
            int v = this.columns.Length > 0 ? -1 : (int) ((WFO) this.result).S();

            return v;
        }

        public void Co(ME mrec)
        {
        }
        #endregion

        #region ByteArray Interface for Streaming
        /// <summary>
        /// Same slicing as WWg.B, but read from result instead of a layer; here code 241 falls
        /// through to the false return.
        /// </summary>
        public bool B(int ordinal, out byte[] buffer, out int offset, out int length, out System.Text.Encoding encoding)
        {
            object raw = this.result.S(ordinal, true);
            if (raw is null)
            {
                //Handle NULL Values.
                buffer = null;
                offset = 0;
                length = -1;
                encoding = null;
                return true;
            }
            WXg column = this.result.K()[ordinal];
            if (column.R.dnm == 175 || column.R.dnm == 167 || column.R.dnm == 35 /*char/varchar/text type*/)
            {
                length = (column.M - column.I);
                buffer = (length >= 0) ? (byte[])raw : null;
                offset = column.I;
                encoding = column.R.dno.G();
                return true;
            }
            if (column.R.dnm == 239 || column.R.dnm == 231 || column.R.dnm == 99 /*nchar/nvarchar/ntext type*/)
            {
                length = (column.M - column.I);
                buffer = (length >= 0) ? (byte[])raw : null;
                offset = column.I;
                encoding = WRX.l;
                return true;
            }

            length = -1;
            buffer = null;
            offset = 0;
            encoding = null;
            return false;

        }
        #endregion

        #region Instance Variables and Properties.
        private readonly WYF result;
        private readonly udg[] schemaColumns;
        /// <summary>
        /// Kept so that wA can rebuild columns for each new result set.
        /// </summary>
        private vE record;
        private udi[] columns;
        #endregion

    }
    #endregion
}
