/*
 * Sets up SAP RFC connection state for a context and converts SAP field values into SQL-style
 * text. The i method stores the context, its property set and its connection, then copies the
 * connection settings into the properties through iSZ.k. LoadSystemInfo then works out
 * per-connection capability flags and number separators once and keeps them in the connection's
 * cache under HAS_UPDATE_SYS_INFO plus the connection key. It writes the flags back into the
 * properties on every call. Static helpers rewrite SAP dates, times, signs and digit strings, and
 * the nested eYD class derives a SQL type name and sizes from an SAP type code the first time they
 * are asked for.
 */
using System;
using System.Globalization;
using System.Data.Common;
using Provider.Common;

namespace rys250J
{
    internal class iSU
    {
        /// <summary>
        /// Cached system info for this connection. i fills it from the connection cache only while
        /// it is still null, after LoadSystemInfo has stored the entry under the same key.
        /// </summary>
        protected internal icP ebp;

        /// <summary>
        /// Must run before any instance method that reads ebm, R or S. The steps are ordered: R and
        /// connectionKey are set before LoadSystemInfo because it reads R directly and builds its
        /// cache key from connectionKey, and iSZ.k fills ebm before LoadSystemInfo hands ebm on to
        /// context.wS.
        /// </summary>
        public void i(iej context)
        {
            S = context;
            ebm = context.oB();
            R = (nm)context.Ro("connection");
            connectionKey = R.en();

            tQ.Vc(context.ot(), ebm, false);

            iSZ.k(ebm, R);

            A = R.tL("InitialValueMode");
            LoadSystemInfo(S, R, ebm);

            bool logSap = R.su(AS.s);
            if (!logSap)
                ebm.pu("logfile");

            // A separator read from the properties replaces the default underscore in ebn unless
            // tQ.nd flags it.
            string nameSeparator = ebm.pf("BAPINameSeparator");
            if (!tQ.nd(nameSeparator))
                ebn = nameSeparator;

            // ebo and ebp are built only while still null, so calling i again on the same instance
            // keeps the first type mapping and system info.
            if (ebo == null)
            {
                ebo = new ici();
                // The second argument to R.uD differs per flag: true for NUMC and false for RAW.
                // eYD.ResolveType later consults this mapping object for N and X columns.
                ebo.e(R.uD("MapNUMCToVarchar", true));
                ebo.V(R.uD("MapRAWToVarchar", false));
            }
            if (ebp == null)
            {
                // This is the same key LoadSystemInfo used; for example, connection key C1 gives
                // HAS_UPDATE_SYS_INFO_C1.
                string sCacheKey = ebj + "_" + connectionKey;
                ebp = (icP)R.ea().Cv(sCacheKey);
            }
        }

        /// <summary>
        /// Builds an icP only on a cache miss for this connection key and then stores it, so later
        /// contexts on the same connection skip the wS call. Whether the entry was built or found
        /// in the cache, the five flags are written into props at the end.
        /// </summary>
        private void LoadSystemInfo(iej context, nm connection, iXU props)
        {
            string sCacheKey = ebj + "_" + connectionKey;
            icP info = (icP)connection.ea().Cv(sCacheKey);
            if (info == null)
            {
                info = new icP();
                iUQ support = new iUQ();
                // support is handed to wS and its fields are read only afterwards, so the flags
                // below reflect whatever state support holds once wS returns; an iUQ left
                // untouched keeps its defaults.
                context.wS(new iSV(), props, support);
                //读取表API的默认选项
                string DefaultOptions = connection.tL("RFCReadTableOptions");
                // A null option string falls back to USE_ET_DATA_4_RETURN alone, so n stays at
                // icP's default unless GET_SORTED is listed.
                if (DefaultOptions == null)
                    DefaultOptions = "USE_ET_DATA_4_RETURN";
                // Options are split on commas. For example, USE_ET_DATA_4_RETURN,GET_SORTED sets
                // both f and n from support, and entries matching neither name are ignored.
                string[] optionArray = tQ.bd(DefaultOptions, ",");
                for (int i = 0; i < optionArray.Length; i++)
                {
                    if (tQ.Eo(optionArray[i], "USE_ET_DATA_4_RETURN"))
                    {
                        info.f = support.A;
                    }
                    else if (tQ.Eo(optionArray[i], "GET_SORTED"))
                    {
                        info.n = support.d;
                    }
                }
                // These three flags are copied from support whatever the option list holds.
                info.D = support.B;
                info.u = support.k;
                info.w = support.d;
                SP settings = connection.EK();
                // A configured culture takes precedence: the separators come from its
                // NumberFormat, and the SAP decimal notation in support.S is not consulted.
                if (!tQ.nd(R.tL("culture")))
                {
                    NumberFormatInfo numberFormat = settings.A().NumberFormat;
                    info.C = numberFormat.NumberGroupSeparator;
                    info.I = numberFormat.NumberDecimalSeparator;
                }
                else if (support.S != null)
                {
                    // Only the three notation codes below change separators. Any other value, such
                    // as iUQ's default text, leaves info.C, info.I and the settings separators
                    // untouched.
                    if (tQ.Eo("", support.S)) //1,234.56
                    {
                        info.C = ",";
                        info.I = ".";
                        // Besides info, the connection settings receive the same group and decimal
                        // characters.
                        settings.eX(',');
                        settings.eK('.');
                    }
                    else if (tQ.Eo("X", support.S)) //1.234,56
                    {
                        info.C = ".";
                        info.I = ",";
                        settings.eX('.');
                        settings.eK(',');
                    }
                    else if (tQ.Eo("Y", support.S)) //1 234,56
                    {
                        info.C = " ";
                        info.I = ",";
                        settings.eX(' ');
                        settings.eK(',');
                    }
                }

                // The entry is stored only after all its fields are set, so a cache reader gets a
                // fully filled entry.
                connection.ea().wp(sCacheKey, info);
            }
            // Runs on cache hits too, so each context's properties receive the flags even when wS
            // was skipped.
            props.vB("USE_ET_DATA_4_RETURN", tQ.Hz(info.f));
            props.vB("GET_SORTED", tQ.Hz(info.n));
            props.vB("SupportMANDTFilter", tQ.Hz(info.D));
            props.vB("SupportOrderBy", tQ.Hz(info.u));
            props.vB("SUPPORT_GET_SORTED", tQ.Hz(info.w));
        }

        /// <summary>
        /// Linear search of the parallel arrays n and p, where the matching index in n selects the
        /// character in p; for example, DE at index 14 yields D. The comparison is case-sensitive,
        /// languageCode must be non-null, and unmatched codes return E.
        /// </summary>
        public static char U(string languageCode)
        {
            for (int i = 0; i < n.Length; i++)
            {
                if (languageCode.Equals(n[i]))
                {
                    return p[i];
                }
            }

            return 'E';
        }

        protected internal static riB[] k(iej context,
            string tableName)
        {
            riB[] result = LX.j(context, tableName);
            return result;
        }

        protected internal static Qdm c(iej context,
                string sTable)
        {
            Qdm result = LX.F(context, sTable);
            return result;
        }

        /// <summary>
        /// Tries other:internalname, then properties, then column.A(), moving on whenever tQ.nd is
        /// true for the current value. The last candidate is returned as is.
        /// </summary>
        public static string k(riB column)
        {
            string value = column.gE("other:internalname");
            if (tQ.nd(value))
                value = column.gE("properties");
            if (tQ.nd(value))
                value = column.A();
            return value;
        }

        /// <summary>
        /// Keeps only ASCII letters, digits and underscores and drops every other character,
        /// including non-ASCII letters; for example, MY-TAB 1 becomes MYTAB1. Null stays null, and
        /// a string with no kept characters becomes empty.
        /// </summary>
        public static string r(string text)
        {
            if (text == null) return null;

            char[] array = text.ToCharArray();
            string qi = "";
            for (int i = 0; i < array.Length; i++)
            {
                if (('A' <= array[i] && array[i] <= 'Z') ||
                        ('a' <= array[i] && array[i] <= 'z') ||
                        ('0' <= array[i] && array[i] <= '9') ||
                        array[i] == '_')
                {
                    qi = qi + array[i];
                }
            }
            return qi;
        }

        /// <summary>
        /// 检查全体为数字
        /// </summary>
        /// <param name="strNumber">strNumber</param>
        /// <returns>strNumber 全体为数字返回 true, 否则返回 false</returns>
        protected internal static bool X(string strNumber)
        {
            // Starts as false, so an input flagged by tQ.nd returns false instead of passing an
            // empty digit loop.
            bool bRet = false;
            if (!tQ.nd(strNumber))
            {
                bRet = true;
                for (int c = 0; c < strNumber.Length; c++)
                {
                    char cAtI = strNumber[c];
                    if (cAtI < '0' || cAtI > '9')
                    {
                        bRet = false;
                        break;
                    }
                }
            }
            return bRet;
        }

        /// <summary>
        /// SAP Field converter from ep ('0000000000.500-') to string (e.g. '-0000000000.500')
        /// </summary>
        /// <param name="value">value</param>
        /// <returns>value: SAP's internal knowledge</returns>
        public static string h(string value)
        {
            if (!tQ.nd(value))
            {
                if (value[0] == '*') //Priority:when value value is '*'
                {
                    value = "";
                }
                else if (value[value.Length - 1] == '-')
                {
                    //Remove the '-' so as not to bring the '-'.
                    value = iVm.e(value, 0, value.Length - 1);
                    // The trailing minus moves to the front after trimming; for example, ' 12.50-'
                    // gives '-12.50'.
                    value = "-" + value.Trim();
                }
            }
            return value;
        }

        /// <summary>
        /// Rebuilds a numeric string with separators. Characters are scanned from the right and
        /// only digits are kept, so signs and existing points drop out. dec follows the
        /// fraction_digits-th digit, and group follows every further third digit unless that digit
        /// is the last character scanned. For 123456 with 2 fraction digits, ',' and '.', buf
        /// receives 6 5 . 4 3 2 , 1 in that right-to-left order before buf.s() is applied. Zero
        /// fraction digits keeps only the digits, and a negative count returns s unchanged.
        /// </summary>
        public static string T(string s, int fraction_digits, string group, string dec)
        {
            iVA buf = new iVA();
            string result;
            if (fraction_digits > 0)
            {
                int l = s.Length;
                int digits = 1;
                for (int i = 0; i < l; i++)
                {
                    char ch = s[l - i - 1];
                    if (char.IsDigit(ch))
                    {
                        buf.pI(ch);
                        if (digits == fraction_digits)
                        {
                            buf.pI(dec);
                        }
                        else if (digits > fraction_digits && (digits - fraction_digits) % 3 == 0 && i < l - 1)
                        {
                            buf.pI(group);
                        }
                        digits++;
                    }
                }
                result = buf.s().ToString();
            }
            else if (fraction_digits == 0)
            {
                foreach (char ch in s.ToCharArray())
                {
                    if (char.IsDigit(ch))
                    {
                        buf.pI(ch);
                    }
                }
                result = buf.ToString();
            }
            else
            {
                result = s;
            }
            return result;
        }

        /// <summary>
        /// SAP Date format (DATS) YYYYMMDD to SQL-Format
        /// </summary>
        /// <param name="value">value</param>
        /// <returns>value: SQL-Format</returns>
        public String k(String value, int columnSize, int decimalDigits)
        {
            if (tQ.Eo(value, "00000000"))
                return "0001-01-01";

            // Year, month and day come from the character ranges 0–4, 4–6 and 6–8. int.Parse
            // throws on non-digit text, while a year, month or day outside the checked ranges
            // returns null instead of a date.
            int iy = int.Parse(iVm.e(value, 0, 4));
            int im = int.Parse(iVm.e(value, 4, 6));
            int id = int.Parse(iVm.e(value, 6, 8));
            if (iy > 0 && im > 0 && im < 13 && id > 0 && id < 32)
            {
                System.DateTime gr = new DateTime(iy, im, id);
                value = O(gr);
            }
            else
            {
                value = null;
            }

            return value;
        }

        /// <summary>
        /// SAP Time Format (TIMS) HHMMSS to SQL-Format
        /// </summary>
        /// <param name="value">value</param>
        /// <returns>value: SQL-Format</returns>
        public static string T(string value)
        {
            // Hour, minute and second are parsed from the ranges 0–2, 2–4 and 4–6; for example,
            // 235959 becomes 23:59:59 through V, while 246000 yields null. Non-digit text makes
            // int.Parse throw.
            int hour = int.Parse(iVm.e(value, 0, 2));
            int min = int.Parse(iVm.e(value, 2, 4));
            int sec = int.Parse(iVm.e(value, 4, 6));
            if (hour >= 0 && hour <= 23 && min >= 0 &&
                min < 60 && sec >= 0 && sec < 60)
            {
                value = V(hour, min, sec);
            }
            else
            {
                value = null;
            }

            return value;
        }

        /// <summary>
        /// Convert Date to SQL-Format
        /// </summary>
        /// <param name="value">value</param>
        /// <returns>value: SQL-Format</returns>
        public String O(DateTime value)
        {
            // The fixed-width result is built digit by digit, so years below 1000 keep their
            // leading zeros: year 1 is written as 0001.
            char[] buf = new char[10];
            WriteFourDigits(buf, 0, value.Year);
            buf[4] = '-';
            WriteTwoDigits(buf, 5, value.Month);
            buf[7] = '-';
            WriteTwoDigits(buf, 8, value.Day);

            String ipE = new String(buf);
            return ipE;
        }

        /// <summary>
        /// Convert to SQL Time Format HH:MM:SS
        /// </summary>
        /// <param name="h">h</param>
        /// <param name="m">m</param>
        /// <param name="sec">sec</param>
        /// <returns>value: SQL-Format</returns>
        public static string V(int h, int m, int sec)
        {
            // Each part is written as exactly two digits, so inputs must be 0–99; 7, 5, 3 gives
            // 07:05:03.
            char[] buf = new char[8];
            WriteTwoDigits(buf, 0, h);
            buf[2] = ':';
            WriteTwoDigits(buf, 3, m);
            buf[5] = ':';
            WriteTwoDigits(buf, 6, sec);

            String ipE = new String(buf);
            return ipE;
        }

        /// <summary>
        /// 获取语言类型
        /// </summary>
        /// <returns>返回语言类型</returns>
        protected internal String Sv()
        {
            // Falls back to E when tQ.nd or the EN comparison rules the property out. Otherwise
            // the upper-cased value is looked up in LanguageMap, which yields string codes rather
            // than the character codes of U.
            String Language = ebm.pf("Language");
            string retLang = "E";
            if (!tQ.nd(Language) && !tQ.Eo("EN", Language))
            {
                rkB<String, String> map = LanguageMap();
                retLang = map.l(Language.ToUpper());
            }
            return retLang;
        }

        protected internal string O(string data, int type)
        {
            string dateTime;
            // Empty input returns an empty string. Only types 6, 5 and 17 go through FormatValue;
            // any other type returns data as received.
            if (tQ.nd(data))
            {
                return "";
            }
            else
            {
                dateTime = data;
                if (type == 6)
                {
                    dateTime = this.FormatValue(data, "yyyy-MM-dd HH:mm:ss.fffffff");
                }
                else if (type == 5)
                {
                    dateTime = this.FormatValue(data, "yyyyMMdd");
                }
                else if (type == 17)
                {
                    dateTime = this.FormatValue(data, "HHmmss");
                }
                return dateTime;
            }
        }

        protected internal bool P(String tableName)
        {
            // True only for the TRANSP and CLUSTER table classes read from the table info; any
            // other class gives false.
            rek tableInfo = LX.DB(R, tableName, true);
            string tableClass = tableInfo.gE("other:tableClass");
            bool isTransparent = tQ.Eo(tableClass, "TRANSP") || tQ.Eo(tableClass, "CLUSTER");
            return isTransparent;
        }

        private string FormatValue(String data, string pattern)
        {
            // Any exception from the pattern-based dX.r call is swallowed, which leaves formatter
            // null so that dX.q(data) is tried instead. The same pattern is then passed to xw for
            // the output.
            dX formatter = null;
            try
            {
                formatter = dX.r(data, pattern);
            }
            catch (Exception)
            {
            }
            if (formatter == null)
                formatter = dX.q(data);
            return formatter.xw(pattern);
        }

        /// <summary>
        /// 映射到语言到SapRfc标注的类型
        /// </summary>
        /// <returns>语言代码映射</returns>
        private rkB<String, String> LanguageMap()
        {
            // The static table is filled on first use, while language.P() is 0, and is shared by
            // every instance afterwards. Its keys are upper-case codes of the kind Sv produces.
            if (language.P() == 0)
            {
                language.e("SR", "0");
                language.e("ZH", "1");
                language.e("TH", "2");
                language.e("KO", "3");
                language.e("RO", "4");
                language.e("SL", "5");
                language.e("HR", "6");
                language.e("MS", "7");
                language.e("UK", "8");
                language.e("ET", "9");
                language.e("AR", "A");
                language.e("HE", "B");
                language.e("CS", "C");
                language.e("DE", "D");
                language.e("EN", "E");
                language.e("FR", "F");
                language.e("EL", "G");
                language.e("HU", "H");
                language.e("IT", "I");
                language.e("JA", "J");
                language.e("DA", "K");
                language.e("PL", "L");
                language.e("ZF", "M");
                language.e("NL", "N");
                language.e("NO", "O");
                language.e("PT", "P");
                language.e("SK", "Q");
                language.e("RU", "R");
                language.e("ES", "S");
                language.e("TR", "T");
                language.e("FI", "U");
                language.e("SV", "V");
                language.e("BG", "W");
                language.e("LT", "X");
                language.e("LV", "Y");
                language.e("Z1", "Z");
                language.e("AF", "a");
                language.e("IS", "b");
                language.e("CA", "c");
                language.e("SH", "d");
                language.e("ID", "i");
                language.e("HI", "묩");
                language.e("KK", "뱋");
                language.e("VI", "쁩");
            }
            return language;
        }

        private static void WriteTwoDigits(char[] buf, int offset, int v)
        {
            buf[offset] = ToDigit(v / 10);
            buf[offset + 1] = ToDigit(v % 10);
        }

        private static void WriteFourDigits(char[] buf, int offset, int v)
        {
            // The thousands digit uses v / 1000 without a modulus, so v must be below 10000 to
            // give a single digit.
            buf[offset] = ToDigit(v / 1000);
            buf[offset + 1] = ToDigit((v / 100) % 10);
            buf[offset + 2] = ToDigit((v / 10) % 10);
            buf[offset + 3] = ToDigit(v % 10);
        }

        private static char ToDigit(int v)
        {
            // Adds 48, the code of '0', so only 0–9 produce digit characters.
            char digit = (char)(v + 48);
            return digit;
        }

        protected internal nm R = null;
        protected internal iXU ebm = null;
        protected internal iej S = null;
        /// <summary>
        /// Default BAPI name separator, replaced in i when BAPINameSeparator is configured.
        /// </summary>
        protected internal string ebn = "_";
        protected internal ici ebo = null;
        protected internal string A = "";
        private string connectionKey = "";
        /// <summary>
        /// Parallel to n: both hold 41 entries, and U returns p[i] for the code n[i], so the two
        /// arrays must stay in the same order.
        /// </summary>
        public static char[] p = { 'a', 'A', 'W', 'c', '1', 'M', '6', 'C', 'K', 'N', 'E', '9', 'U', 'F',
            'D', 'G', 'B', 'H', 'b', 'i', 'I', 'J', '3', 'Y', 'X', '7', 'O', 'L', 'P', 'Z', '4', 'R', '0', 'd',
            'Q', '5', 'S', 'V', '2', 'T', '8'};
        public static string[] n = { "AF", "AR", "BG", "CA", "ZH", "ZF", "HR", "CS", "DA", "NL", "EN", "ET",
            "FI", "FR", "DE", "EL", "HE", "HU", "IS", "ID", "IT", "JA", "KO", "LV", "LT", "MS", "NO", "PL", "PT",
            "Z1", "RO", "RU", "SR", "SH", "SK", "SL", "ES", "SV", "TH", "TR", "UK"};
        /// <summary>
        /// Cache-key prefix, joined to the connection key with an underscore in both i and
        /// LoadSystemInfo.
        /// </summary>
        public static string ebj = "HAS_UPDATE_SYS_INFO";
        public static string q = "Default";
        public static string Y = "Key";
        public static string o = "MaxRows";
        public static string ebk = "ChangeDataCapture";
        /// <summary>
        /// Filled lazily by LanguageMap; because it is static, one table serves all instances.
        /// </summary>
        private static rkB<String, String> language = new rkB<String, String>();

        /// <summary>
        /// Column descriptor whose SQL type name ebs and fraction value f are derived lazily from
        /// the SAP type code P, the length v and the size fields e and ebq. The type-mapping object
        /// ebr decides whether N and X codes become string.
        /// </summary>
        public sealed class eYD : Object
        {
            public string J;
            public string K;
            public string b;
            public string P;
            public string i;
            public string d;
            public string x;
            public int v;
            public int ebq;
            public int e;
            public bool N;
            public ici ebr;
            public int f;
            /// <summary>
            /// 列是否必须指定的标志
            /// </summary>
            public bool F = true;
            /// <summary>
            /// Empty means unresolved. k and c call ResolveType while ebs stays empty, so a code
            /// that ResolveType does not recognise is retried on every call, and k returns empty.
            /// </summary>
            public string ebs = "";

            /// <summary>
            /// 构造函数用的
            /// </summary>
            /// <param name="typeMapping">typeMapping</param>
            public eYD(ici typeMapping)
            {
                ebr = typeMapping;
            }

            /// <summary>
            /// 属性值为temstrType
            /// </summary>
            /// <returns>属性值为temstrType</returns>
            public String k()
            {
                if ("".Equals(ebs))
                {
                    ResolveType();
                }
                return ebs;
            }

            /// <summary>
            /// Returns f after resolving. Branches that do not set f leave it at its earlier value,
            /// which is 0 unless it was assigned.
            /// </summary>
            public int c()
            {
                if ("".Equals(ebs))
                {
                    ResolveType();
                }
                return f;
            }

            //Dependency class decision
            private void ResolveType()
            {
                // tem comes from tQ.Hg(x) and is used only in the P branch, where it becomes f.
                int tem = tQ.Hg(x);
                if ("C".Equals(P))
                {
                    ebs = "string";
                }
                else if ("N".Equals(P))
                {
                    if (ebr.e())
                    {
                        ebs = "string";
                    }
                    else
                    {
                        // Without string mapping, NUMC picks a type by length v: above 18 gives
                        // decimal, 10 to 18 gives bigint and below 10 gives int; for example, v 12
                        // gives bigint.
                        ebs = v > 18 ? "decimal" : (v >= 10 ? "bigint" : "int");
                    }
                }
                else if ("D".Equals(P))
                {
                    ebs = "date";
                }
                else if ("T".Equals(P))
                {
                    ebs = "time";
                }
                else if ("X".Equals(P))
                {
                    if (ebr.V())
                    {
                        ebs = "string";
                    }
                    else
                    {
                        ebs = "binary";
                    }
                }
                else if ("I".Equals(P))
                {
                    ebs = "int";
                    f = 0;
                    this.e = 10;
                }
                else if ("P".Equals(P))
                {
                    ebs = "double";
                    f = tem;
                    // Size e is doubled minus one, so 8 becomes 15, and i must be non-null for the
                    // checks below. QUAN, DEC and CURR switch the name to decimal. If the result
                    // does not exceed f but ebq does, ebq replaces it: e 2 becomes 3, and with f 3
                    // and ebq 5 it becomes 5.
                    this.e = this.e * 2 - 1;
                    if (this.i.Equals("QUAN") || this.i.Equals("DEC") || this.i.Equals("CURR"))
                    {
                        ebs = "decimal";
                    }
                    if (this.e <= f && ebq > f)
                    {
                        this.e = ebq;
                    }
                }
                else if ("a".Equals(P))
                { //SAP floating point (old)
                    f = -369;
                    // Same doubling as the P branch, after which ebq replaces e when it is larger.
                    this.e = this.e * 2 - 1;
                    ebs = "decimal";
                    if (ebq > this.e)
                    {
                        this.e = ebq;
                    }
                }
                else if ("e".Equals(P))
                { //SAP floating point
                    f = -6111;
                    this.e = this.e * 2 - 1;
                    ebs = "decimal";
                    if (ebq > this.e)
                    {
                        this.e = ebq;
                    }
                }
                else if ("F".Equals(P))
                { //IEEE 754 binary floating point
                    ebs = "double";
                    f = 16;
                    this.e = 32;
                }
                else if ("b".Equals(P))
                {  // 1-byte integer      int1
                    ebs = "int";
                    this.e = 3;
                }
                else if ("s".Equals(P))
                {  // 2-byte integer      int2
                    ebs = "int";
                    this.e = 6;
                }
                else if ("8".Equals(P))
                {  // 8-byte integer      int8
                    ebs = "bigint";
                    this.e = 8;
                }
                else if ("p".Equals(P))
                {
                    ebs = "timestamp";
                }
                else if ("g".Equals(P) || "y".Equals(P) || "u".Equals(P)
                        || "v".Equals(P) || "h".Equals(P) || "l".Equals(P))
                {
                    // These codes all map to string; any code not listed leaves ebs empty.
                    ebs = "string";
                }
            }
        }
    }
}
