/*
 * Prepares a command's property set from its connection and converts raw field text into formatted
 * output. Hex.h drives setup: it takes the properties and connection from the command, lets Heq.Y
 * copy each non-empty connection setting under its property key, then ApplySystemInfo adds three
 * flags. Those flags are worked out once per connection tag and kept in the connection's gy()
 * store as a SystemInfoCache. The static helpers turn fixed-width date and time digits into
 * yyyy-MM-dd and hh:mm:ss, move trailing minus signs, filter identifiers and map two-letter
 * language codes to single characters. IO holds one field's description and lazily derives its
 * type name, length and scale from its type code.
 */
namespace rys220G {
    internal class Heq {
        /// <summary>
        /// Copies connection settings into properties in a fixed order. Each setting is written
        /// only when As.Uz returns false for it, so a blank setting writes nothing and leaves the
        /// properties as they were for that key.
        /// </summary>
        public static void Y(PuP properties, ve connection)
        {
            ll.e(properties, (ic)connection);
            // connectionid is written unconditionally, unlike every later key.
            properties.OO("connectionid", connection.nW("_userconnection"));
            string connectionType;
            bool isEmpty = As.Uz(connection.nW("Client"));
            if (!isEmpty)
            {
                properties.OO("Client", connection.nW("Client"));
            }
            isEmpty = As.Uz(connection.nW("user"));
            if (!isEmpty)
            {
                properties.OO("User", connection.nW("user"));
            }
            isEmpty = As.Uz(connection.nW("password"));
            if (!isEmpty)
            {
                properties.OO("Password", connection.nW("password"));
            }
            isEmpty = As.Uz(connection.nW("X509Certificate"));
            if (!isEmpty)
            {
                properties.OO("X509Certificate", connection.nW("X509Certificate"));
            }
            isEmpty = As.Uz(connection.nW("Host"));
            if (!isEmpty)
            {
                properties.OO("Host", connection.nW("Host"));
            }
            isEmpty = As.Uz(connection.nW("Destination"));
            if (!isEmpty)
            {
                properties.OO("Destination", connection.nW("Destination"));
            }
            isEmpty = As.Uz(connection.nW("GatewayHost"));
            if (!isEmpty)
            {
                properties.OO("GatewayHost", connection.nW("GatewayHost"));
            }
            isEmpty = As.Uz(connection.nW("GatewayService"));
            if (!isEmpty)
            {
                properties.OO("GatewayService", connection.nW("GatewayService"));
            }
            isEmpty = As.Uz(connection.nW("SystemNumber"));
            if (!isEmpty)
            {
                properties.OO("SystemNumber", connection.nW("SystemNumber"));
            }
            isEmpty = As.Uz(connection.nW("Group"));
            if (!isEmpty)
            {
                properties.OO("Group", connection.nW("Group"));
            }
            isEmpty = As.Uz(connection.nW("MessageServer"));
            if (!isEmpty)
            {
                properties.OO("MessageServer", connection.nW("MessageServer"));
            }
            isEmpty = As.Uz(connection.nW("MessageServerService"));
            if (!isEmpty)
            {
                properties.OO("MessageServerService", connection.nW("MessageServerService"));
            }
            // Several keys are renamed on the way: SystemID is written as SystemId, the Snc keys
            // as SNC-prefixed keys, and Charset as charset.
            isEmpty = As.Uz(connection.nW("SystemID"));
            if (!isEmpty)
            {
                properties.OO("SystemId", connection.nW("SystemID"));
            }
            isEmpty = As.Uz(connection.nW("SncMode"));
            if (!isEmpty)
            {
                properties.OO("SNCMode", connection.nW("SncMode"));
            }
            isEmpty = As.Uz(connection.nW("SncName"));
            if (!isEmpty)
            {
                properties.OO("SNCName", connection.nW("SncName"));
            }
            isEmpty = As.Uz(connection.nW("SncQop"));
            if (!isEmpty)
            {
                properties.OO("SNCQOP", connection.nW("SncQop"));
            }
            isEmpty = As.Uz(connection.nW("SncPartnerName"));
            if (!isEmpty)
            {
                properties.OO("SNCPartnerName", connection.nW("SncPartnerName"));
            }
            isEmpty = As.Uz(connection.nW("SncLibPath"));
            if (!isEmpty)
            {
                properties.OO("SNCLibPath", connection.nW("SncLibPath"));
            }
            // A Charset of "default" in any letter case counts as unset, so no charset key is
            // written for it.
            isEmpty = As.Uz(connection.nW("Charset")) || connection.nW("Charset").ToLower().Equals("default");
            if (!isEmpty)
            {
                properties.OO("charset", connection.nW("Charset"));
            }
            isEmpty = As.Uz(connection.nW("UseDelimiter"));
            if (!isEmpty)
            {
                properties.OO("UseDelimiter", connection.nW("UseDelimiter"));
            }
            // A ConnectionType set here can be replaced by the RFCUrl step below, which runs
            // later.
            isEmpty = As.Uz(connection.nW("ConnectionType"));
            if (!isEmpty)
            {
                connectionType = connection.nW("ConnectionType");
                properties.OO("ConnectionType", connectionType);
            }
            // EndianType is also skipped when As.UM matches it against AUTO.
            isEmpty = As.Uz(connection.nW("EndianType")) || As.UM("AUTO", connection.nW("EndianType"));
            if (!isEmpty)
            {
                properties.OO("EndianType", connection.nW("EndianType"));
            }
            // A non-empty RFCUrl forces ConnectionType to SOAP, overriding any value taken from
            // the connection; this only holds because this block runs after the ConnectionType
            // step.
            isEmpty = As.Uz(connection.nW("RFCUrl"));
            if (!isEmpty)
            {
                properties.OO("RFCUrl", connection.nW("RFCUrl"));
                properties.OO("ConnectionType", "SOAP");
            }
            isEmpty = As.Uz(connection.nW("Language"));
            if (!isEmpty)
            {
                properties.OO("Language", connection.nW("Language"));
            }
            isEmpty = As.Uz(connection.nW("UseUnicodeRFC"));
            if (!isEmpty)
            {
                properties.OO("UseUnicodeRFC", connection.nW("UseUnicodeRFC"));
            }
            isEmpty = As.Uz(connection.nW("LogSapData"));
            if (!isEmpty)
            {
                properties.OO("LogSapData", connection.nW("LogSapData"));
            }
        }
    }

    /// <summary>
    /// Has only a private constructor and no members, so nothing outside the class can create an
    /// instance.
    /// </summary>
    internal class Hec {
        private Hec() {
        }
    }

    internal class Hex {
        /// <summary>
        /// dnm, dnn and dno hold the connection, properties and command captured by h; they stay
        /// null until h runs.
        /// </summary>
        protected internal ve dnm = null;
        protected internal PuP dnn = null;
        protected internal Pyl dno = null;
        /// <summary>
        /// Set by h from the connection and used to build the per-connection cache key, so it must
        /// be assigned before ApplySystemInfo runs.
        /// </summary>
        private string connectionTag = "";

        public void h(Pyl command)
        {
            dno = command;
            dnn = command.Qx();
            // The connection entry must be a ve, or the cast throws InvalidCastException; a null
            // entry fails at dnm.gC() on the next line.
            dnm = (ve)command.Rl("connection");
            connectionTag = dnm.gC();
            // Order matters: command.Qn() is applied first, then the connection settings, then the
            // cached flags, so reordering changes which writer runs last for a shared key.
            As.Ul(command.Qn(), dnn, false);
            Heq.Y(dnn, dnm);
            this.ApplySystemInfo(dno, dnm, dnn);
            // The logfile property is removed unless dnm.Fx(Tu.N) returns true.
            bool hasLogFile = dnm.Fx(Tu.N);
            bool keepLogFile = hasLogFile;
            if (!keepLogFile)
            {
                dnn.RR("logfile");
            }
        }

        /// <summary>
        /// Reads value as yyyyMMdd digits at positions 0–4, 4–6 and 6–8 and returns them through a
        /// as yyyy-MM-dd, or null when a part is out of range. For example "20240315" gives
        /// "2024-03-15" and "00000000" gives null; int.Parse throws on non-digit text.
        /// </summary>
        public string p(string value, int precision, int scale)
        {
            int year = int.Parse(PbT.j(value, 0, 4));
            int month = int.Parse(PbT.j(value, 4, 6));
            int day = int.Parse(PbT.j(value, 6, 8));
            System.DateTime date;
            string result;
            // Day is only checked against 1–31, not against the month, so "20230231" passes here
            // and the DateTime constructor throws ArgumentOutOfRangeException.
            bool isInvalid = year <= 0 || month <= 0 || month >= 13 || day <= 0 || !(day < 32);
            if (!isInvalid)
            {
                date = new System.DateTime(year, month, day);
                value = a(date);
            }
            else {
                value = null;
            }
            result = value;
            return result;
        }

        /// <summary>
        /// Fills three boolean properties from a SystemInfoCache stored in connection.gy() under
        /// HAS_UPDATE_SYS_INFO_ followed by connectionTag. Only the first call for a tag builds the
        /// cache and adjusts the connection's number format; later calls reuse the stored flags and
        /// skip the format step.
        /// </summary>
        private void ApplySystemInfo(Pyl command, ve connection, PuP properties)
        {
            string cacheKey = SysInfoKeyPrefix + "_" + connectionTag;
            SystemInfoCache cache = (SystemInfoCache)connection.gy().dR(cacheKey);
            SystemInfoSettings settings;
            string readTableFunction, optionText;
            string[] options;
            int index;
            ug numberFormat;
            bool isSkipped = cache == null;
            if (isSkipped)
            {
                cache = new SystemInfoCache();
                settings = new SystemInfoSettings();
                // command.nP receives a HeH, the properties and the settings object, whose
                // defaults are SupportMandtFilter true, UseEtData4Return false and DecimalFormat
                // "default".
                command.nP(new HeH(), properties, (KT)settings);
                readTableFunction = connection.nW("ReadTableFunction");
                // Options are parsed only when ReadTableFunction matches RFC_READ_TABLE and the
                // settings ask for UseEtData4Return; otherwise UseEtData4Return and GetSorted both
                // stay false in the cache.
                isSkipped = As.UM(readTableFunction, "RFC_READ_TABLE") && settings.UseEtData4Return;
                if (isSkipped)
                {
                    optionText = connection.nW("RFCReadTableOptions");
                    // A missing options string defaults to USE_ET_DATA_4_RETURN alone, so in that
                    // case the flag is set.
                    isSkipped = optionText == null;
                    if (isSkipped)
                    {
                        optionText = "USE_ET_DATA_4_RETURN";
                    }
                    // Each comma-separated token is matched and unmatched tokens are ignored. For
                    // example "GET_SORTED" alone sets GetSorted but leaves UseEtData4Return false
                    // even though the settings asked for it, while
                    // "USE_ET_DATA_4_RETURN,GET_SORTED" sets both.
                    options = As.Pd(optionText, ",");
                    for (index = 0; index < options.Length; index++)
                    {
                        isSkipped = !As.UM(options[index], "USE_ET_DATA_4_RETURN");
                        if (!isSkipped)
                        {
                            cache.UseEtData4Return = true;
                        }
                        else {
                            isSkipped = !As.UM(options[index], "GET_SORTED");
                            if (!isSkipped)
                            {
                                cache.GetSorted = true;
                            }
                        }
                    }
                }
                // The mandt filter flag is copied straight from the settings.
                isSkipped = !settings.SupportMandtFilter;
                if (!isSkipped)
                {
                    cache.SupportMandtFilter = true;
                }
                else {
                    cache.SupportMandtFilter = false;
                }

                // DecimalFormat selects the characters passed to rO and rP on the connection's
                // number format: "" gives ',' and '.', "X" gives '.' and ',', and "Y" gives ','
                // and ' '. Null or any other text, including the default "default", leaves the
                // format unchanged.
                isSkipped = settings.DecimalFormat == null;
                if (!isSkipped)
                {
                    numberFormat = connection.Ev();
                    isSkipped = !As.UM("", settings.DecimalFormat);
                    if (!isSkipped)
                    {
                        numberFormat.rO(',');
                        numberFormat.rP('.');
                    }
                    else {
                        isSkipped = !As.UM("X", settings.DecimalFormat);
                        if (!isSkipped)
                        {
                            numberFormat.rO('.');
                            numberFormat.rP(',');
                        }
                        else {
                            isSkipped = !As.UM("Y", settings.DecimalFormat);
                            if (!isSkipped)
                            {
                                numberFormat.rO(',');
                                numberFormat.rP(' ');
                            }
                        }
                    }
                }

                // The cache is stored only after every step above succeeds, so an exception leaves
                // no entry and the next call rebuilds it.
                connection.gy().nP(cacheKey, cache);
            }

            // These three writes happen on every call, whether the cache was found or just built.
            properties.OO("USE_ET_DATA_4_RETURN", As.Uv(cache.UseEtData4Return));
            properties.OO("GET_SORTED", As.Uv(cache.GetSorted));
            properties.OO("SupportMANDTFilter", As.Uv(cache.SupportMandtFilter));
        }

        /// <summary>
        /// Finds language in y with a case-sensitive match and returns the character at the same
        /// index of Q; an unknown code gives 'E'. A null language throws NullReferenceException at
        /// the first comparison.
        /// </summary>
        public static char U(string language)
        {
            for (int index = 0; index < y.Length; index++)
            {
                bool isOther = !language.Equals(y[index]);
                if (!isOther)
                {
                    return Q[index];
                }
            }

            return 'E';
        }

        /// <summary>
        /// Passes straight through to ll.w.
        /// </summary>
        protected internal static FTu[] I(Pyl command, string name)
        {
            FTu[] result = ll.w(command, name);
            return result;
        }

        protected internal static TN V(Pyl command, string name)
        {
            TN result = ll.M(command, name);
            return result;
        }

        /// <summary>
        /// Picks a column name by fallback: other:internalname, then properties, then column.L().
        /// It moves to the next choice whenever As.Uz returns true for the current one.
        /// </summary>
        public static string D(FTu column)
        {
            string name = column.cv("other:internalname");
            string result;
            bool hasName = !As.Uz(name);
            if (!hasName)
            {
                name = column.cv("properties");
            }

            hasName = !As.Uz(name);
            if (!hasName)
            {
                name = column.L();
            }

            result = name;
            return result;
        }

        /// <summary>
        /// Keeps only ASCII letters, digits and underscores and drops everything else, including
        /// non-ASCII letters; for example "MAT-NR 1" gives "MATNR1". null gives null, and an input
        /// with no kept characters gives an empty string.
        /// </summary>
        public static string T(string text)
        {
            char[] characters;
            string cleaned;
            string result;
            bool isPresent = !(text == null);
            if (!isPresent)
            {
                result = null;
            }
            else {
                characters = text.ToCharArray();
                cleaned = "";
                for (int index = 0; index < characters.Length; index++)
                {
                    bool isSkipped = (characters[index] < 'A' || characters[index] > 'Z') && (characters[index] < 'a' || characters[index] > 'z') && (characters[index] < '0' || characters[index] > '9') && !(characters[index] == '_');
                    if (!isSkipped)
                    {
                        cleaned = string.Concat((object)cleaned, (object)characters[index]);
                    }
                }

                result = cleaned;
            }

            return result;
        }

        /// <summary>
        /// Returns true only when As.Uz returns false and every character is an ASCII digit 0–9.
        /// "0042" gives true, while "-1", "4.2" and empty text give false, since signs and
        /// separators are not accepted.
        /// </summary>
        protected internal static bool I(string text)
        {
            bool allDigits = false;
            bool isEmpty = As.Uz(text);
            if (!isEmpty)
            {
                allDigits = true;
                for (int index = 0; index < text.Length; index++)
                {
                    char current = text[index];
                    bool isDigit = current >= '0' && !(current > '9');
                    if (!isDigit)
                    {
                        allDigits = false;
                        break;
                    }
                }
            }

            bool result = allDigits;
            return result;
        }

        /// <summary>
        /// A value starting with '*' becomes "". A trailing minus moves to the front, so "12.5-"
        /// gives "-12.5". Spaces are removed.
        /// </summary>
        public static string G(string value)
        {
            string result;
            bool isEmpty = As.Uz(value);
            if (!isEmpty)
            {
                // The '*' test comes first, so "*5-" becomes "" rather than having its minus
                // moved. Text for which As.Uz returns true is returned as given.
                isEmpty = !(value[0] == '*');
                if (!isEmpty)
                {
                    value = "";
                }
                else {
                    // Spaces are stripped only on this trailing-minus branch: "1 234" is returned
                    // unchanged, while "1 234-" becomes "1234-", then "1234", then "-1234".
                    isEmpty = !(value[value.Length - 1] == '-');
                    if (!isEmpty)
                    {
                        value = value.Replace(" ", "");
                        value = PbT.j(value, 0, value.Length - 1);
                        value = "-" + value;
                    }
                }
            }

            result = value;
            return result;
        }

        /// <summary>
        /// Writes year, month and day into a fixed 10-character buffer with zero padding, so 5
        /// March 2024 gives "2024-03-05". DateTime years run from 1 to 9999, so four digits always
        /// suffice.
        /// </summary>
        public string a(System.DateTime date)
        {
            char[] buffer = new char[10];
            WriteFourDigits(buffer, 0, date.Year);
            buffer[4] = '-';
            WriteTwoDigits(buffer, 5, date.Month);
            buffer[7] = '-';
            WriteTwoDigits(buffer, 8, date.Day);
            string result = new string(buffer);
            return result;
        }

        /// <summary>
        /// Reads value as HHmmss digits at positions 0–2, 2–4 and 4–6. "093005" gives "09:30:05",
        /// and "235960" gives null because second 60 is out of range; int.Parse throws on non-digit
        /// text.
        /// </summary>
        public static string S(string value)
        {
            int hour = int.Parse(PbT.j(value, 0, 2));
            int minute = int.Parse(PbT.j(value, 2, 4));
            int second = int.Parse(PbT.j(value, 4, 6));
            string result;
            bool isInvalid = hour < 0 || hour > 23 || minute < 0 || minute >= 60 || second < 0 || !(second < 60);
            if (!isInvalid)
            {
                value = C(hour, minute, second);
            }
            else {
                value = null;
            }

            result = value;
            return result;
        }

        /// <summary>
        /// Builds hh:mm:ss with two digits per part. Each part must be 0–99 for the digits to be
        /// correct, which S ensures through its range check.
        /// </summary>
        public static string C(int hour, int minute, int second)
        {
            char[] buffer = new char[8];
            WriteTwoDigits(buffer, 0, hour);
            buffer[2] = ':';
            WriteTwoDigits(buffer, 3, minute);
            buffer[5] = ':';
            WriteTwoDigits(buffer, 6, second);
            string result = new string(buffer);
            return result;
        }

        private static void WriteTwoDigits(char[] buffer, int offset, int value)
        {
            buffer[offset] = DigitChar(value / 10);
            buffer[offset + 1] = DigitChar(value % 10);
        }

        /// <summary>
        /// Takes each decimal place by division; for 2024 the digits are 2024/1000=2,
        /// 2024/100%10=0, 2024/10%10=2 and 2024%10=4.
        /// </summary>
        private static void WriteFourDigits(char[] buffer, int offset, int value)
        {
            buffer[offset] = DigitChar(value / 1000);
            buffer[offset + 1] = DigitChar(value / 100 % 10);
            buffer[offset + 2] = DigitChar(value / 10 % 10);
            buffer[offset + 3] = DigitChar(value % 10);
        }

        /// <summary>
        /// 48 is the character code of '0', so digits 0–9 map to '0'–'9'; larger values yield other
        /// characters.
        /// </summary>
        private static char DigitChar(int digit)
        {
            char result = (char)(digit + 48);
            return result;
        }

        /// <summary>
        /// Q and y are parallel arrays of 41 entries each. U relies on each entry in y sharing its
        /// index with its result in Q, so an insertion in one must be matched in the other; both
        /// arrays are public and writable.
        /// </summary>
        public static char[] Q = new char[]{'a', 'A', 'W', 'c', '1', 'M', '6', 'C', 'K', 'N', 'E', '9', 'U', 'F', 'D', 'G', 'B', 'H', 'b', 'i', 'I', 'J', '3', 'Y', 'X', '7', 'O', 'L', 'P', 'Z', '4', 'R', '0', 'd', 'Q', '5', 'S', 'V', '2', 'T', '8'};
        public static string[] y = new string[]{"AF", "AR", "BG", "CA", "ZH", "ZF", "HR", "CS", "DA", "NL", "EN", "ET", "FI", "FR", "DE", "EL", "HE", "HU", "IS", "ID", "IT", "JA", "KO", "LV", "LT", "MS", "NO", "PL", "PT", "Z1", "RO", "RU", "SR", "SH", "SK", "SL", "ES", "SV", "TH", "TR", "UK"};
        /// <summary>
        /// Joined with connectionTag as prefix_tag to form the cache key, giving one cache entry
        /// per tag in a connection's gy() store.
        /// </summary>
        private static string SysInfoKeyPrefix = "HAS_UPDATE_SYS_INFO";

        /// <summary>
        /// Describes one field; T and r derive dnq, H and n from the type code V, the decimals text
        /// t and p on first use.
        /// </summary>
        public sealed class IO {
            public string w, E, y, K, C, V, p, A, t;
            public int M, dnp, n;
            public bool k;
            public int H;
            public string dnq = "";
            public IO() {
            }

            /// <summary>
            /// Copies every field except dnp and k into target. dnq is copied too, so the target
            /// receives an already resolved type and will not recompute it from its own V.
            /// </summary>
            public void o(IO target)
            {
                target.w = w;
                target.E = E;
                target.y = this.y;
                target.K = this.K;
                target.C = C;
                target.V = V;
                target.p = p;
                target.A = this.A;
                target.t = t;
                target.M = M;
                target.n = n;
                target.dnq = dnq;
                target.H = this.H;
            }

            /// <summary>
            /// dnq starts empty and doubles as the resolved marker, so ResolveType runs only while
            /// it is empty. A V that matches no branch leaves it empty, so every later call
            /// resolves again and T returns an empty string.
            /// </summary>
            public string T()
            {
                string result;
                bool isResolved = !"".Equals(dnq);
                if (!isResolved)
                {
                    ResolveType();
                }

                result = dnq;
                return result;
            }

            /// <summary>
            /// Returns H after the same lazy resolution as T, so calling either one first leaves
            /// the same state.
            /// </summary>
            public int r()
            {
                int result;
                bool isResolved = !"".Equals(dnq);
                if (!isResolved)
                {
                    ResolveType();
                }

                result = this.H;
                return result;
            }

            /// <summary>
            /// Each branch sets dnq and, for numeric codes, may overwrite H and n. Because n is
            /// rescaled from its own current value, running this twice on one object would change n
            /// again; the empty-dnq guard in T and r prevents that.
            /// </summary>
            private void ResolveType()
            {
                // As.UM with one argument turns t into the decimals count used by the P, a and e
                // branches.
                int decimals = As.UM(t);
                bool isOther = !"C".Equals(V);
                if (!isOther)
                {
                    dnq = "string";
                }
                else {
                    isOther = !"N".Equals(V);
                    if (!isOther)
                    {
                        dnq = "string";
                    }
                    else {
                        isOther = !"D".Equals(V);
                        if (!isOther)
                        {
                            dnq = "date";
                        }
                        else {
                            isOther = !"T".Equals(V);
                            if (!isOther)
                            {
                                dnq = "time";
                            }
                            else {
                                isOther = !"X".Equals(V);
                                if (!isOther)
                                {
                                    dnq = "binary";
                                }
                                else {
                                    isOther = !"I".Equals(V);
                                    if (!isOther)
                                    {
                                        dnq = "int";
                                        this.H = 0;
                                        n = 10;
                                    }
                                    else {
                                        isOther = !"P".Equals(V);
                                        if (!isOther)
                                        {
                                            // For P, n becomes 2n-1 (n=7 gives 13) and H takes the
                                            // decimals. The type is decimal instead of double when
                                            // p is QUAN, DEC or CURR; p.Equals is called on p, so
                                            // p must not be null here.
                                            dnq = "double";
                                            this.H = decimals;
                                            n = n * 2 - 1;
                                            isOther = !p.Equals("QUAN") && !p.Equals("DEC") && !p.Equals("CURR");
                                            if (!isOther)
                                            {
                                                dnq = "decimal";
                                            }

                                            // n is replaced by dnp only when n <= H and dnp > H;
                                            // for example a rescaled n=3 with H=5 and dnp=8 gives
                                            // n=8.
                                            isOther = n > this.H || !(dnp > this.H);
                                            if (!isOther)
                                            {
                                                n = dnp;
                                            }
                                        }
                                        else {
                                            isOther = !"a".Equals(V) && !"e".Equals(V);
                                            if (!isOther)
                                            {
                                                this.H = decimals;
                                                n = n * 2 - 1;
                                                dnq = "decimal";
                                                // Here n becomes dnp when dnp > n, or when n <= H
                                                // and dnp > H. For example, with H=2, n=8 rescales
                                                // to 15; dnp=34 then gives n=34, while dnp=10 keeps
                                                // 15.
                                                isOther = (n > this.H || dnp <= this.H) && !(dnp > n);
                                                if (!isOther)
                                                {
                                                    n = dnp;
                                                }
                                            }
                                            else {
                                                isOther = !"F".Equals(V);
                                                if (!isOther)
                                                {
                                                    // F uses a fixed H=16 and n=32 regardless of t,
                                                    // while b and s below set only n and keep the
                                                    // current H.
                                                    dnq = "double";
                                                    this.H = 16;
                                                    n = 32;
                                                }
                                                else {
                                                    isOther = !"b".Equals(V);
                                                    if (!isOther)
                                                    {
                                                        dnq = "int";
                                                        n = 3;
                                                    }
                                                    else {
                                                        isOther = !"s".Equals(V);
                                                        if (!isOther)
                                                        {
                                                            dnq = "int";
                                                            n = 6;
                                                        }
                                                        else {
                                                            isOther = !"g".Equals(V) && !"y".Equals(V) && !"u".Equals(V) && !"v".Equals(V) && !"h".Equals(V) && !"l".Equals(V);
                                                            if (!isOther)
                                                            {
                                                                dnq = "string";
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
                }
            }
        }

        /// <summary>
        /// Settings object handed to command.nP. When xi runs, it keeps each default wherever As.Uz
        /// returns true for the property's text.
        /// </summary>
        internal sealed class SystemInfoSettings : KT {
            public bool SupportMandtFilter = true, UseEtData4Return = false;
            public string DecimalFormat = "default";
            public void xi(PuP properties)
            {
                // As.UB parses the text with a fallback value; the fallbacks true and false match
                // the field defaults.
                string mandtFilter = properties.RA("SUPPORT_MANDT_FILTER");
                bool isEmpty = As.Uz(mandtFilter);
                if (!isEmpty)
                {
                    SupportMandtFilter = As.UB(mandtFilter, true);
                }

                string etData = properties.RA("USE_ET_DATA_4_RETURN");
                isEmpty = As.Uz(etData);
                if (!isEmpty)
                {
                    this.UseEtData4Return = As.UB(etData, false);
                }

                string decimalFormat = properties.RA("SapDecimalFormat");
                // Only null is skipped here, not empty text, so an empty SapDecimalFormat reaches
                // ApplySystemInfo and selects the "" branch there.
                isEmpty = decimalFormat == null;
                if (!isEmpty)
                {
                    DecimalFormat = decimalFormat;
                }
            }
        }

        /// <summary>
        /// Holds the per-connection flags that ApplySystemInfo builds once and stores in
        /// connection.gy(). ApplySystemInfo always sets SupportMandtFilter explicitly; the other
        /// two stay false unless an option token sets them.
        /// </summary>
        internal sealed class SystemInfoCache : lJ {
            public bool UseEtData4Return = false, GetSorted = false, SupportMandtFilter = true;
            /// <summary>
            /// xd has an empty body, so calling it changes none of the flags.
            /// </summary>
            public void xd()
            {
            }
        }
    }
}
