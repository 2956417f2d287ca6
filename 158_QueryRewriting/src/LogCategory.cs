/*
 * Defines log categories as static instances, each built from a component code and an optional
 * sub-component code. Each static category adds its full name to a shared list when built, and
 * GetRegisteredNames reads that list. The With* methods set per-line fields (index, source, thread
 * id, message, extra) on a fresh copy when called on a static category, or in place when called on
 * a copy. Format and AppendTo then render these fields as the bracketed prefix of a log line. A
 * random two-character session tag, chosen when the type is initialized, is appended to numeric
 * sources.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
using System.Linq;
using System.Data.Common;

namespace QueryRewriting {
    internal class LogCategory : ErrorCategory {
        /// <summary>
        /// Must stay declared above the category fields. Static initializers run in textual order
        /// and each category constructor adds to this list, which would still be null if it were
        /// declared later.
        /// </summary>
        private static ValueList<string> registeredNames = new ValueList<string>();

        //
        // Main categories
        //
        public static LogCategory Info = new LogCategory("INFO");
        /// <summary>
        /// Most codes are padded with spaces, to four characters for a component and six for a
        /// sub-component, but entries such as Info, TO_SERVER and "SMTP " differ. The text is used
        /// as written, both in the full name and in AppendTo.
        /// </summary>
        public static LogCategory InfoConnect = new LogCategory("INFO", "Connec");
        public static LogCategory InfoMessage = new LogCategory("INFO", "Messag");
        public static LogCategory Exec = new LogCategory("EXEC");
        public static LogCategory ExecMessage = new LogCategory("EXEC", "Messag");
        public static LogCategory ExecNormalize = new LogCategory("EXEC", "Normlz");
        public static LogCategory ExecOrigin = new LogCategory("EXEC", "Origin");
        public static LogCategory ExecPage = new LogCategory("EXEC", "Page  ");
        public static LogCategory ExecParsed = new LogCategory("EXEC", "Parsed");
        public static LogCategory Http = new LogCategory("HTTP");
        public static LogCategory HttpKerberos = new LogCategory("HTTP", "KERB  ");
        public static LogCategory HttpMessage = new LogCategory("HTTP", "Messag");
        public static LogCategory HttpUnpack = new LogCategory("HTTP", "Unpack");
        public static LogCategory HttpResponse = new LogCategory("HTTP", "Res   ");
        public static LogCategory HttpRequest = new LogCategory("HTTP", "Req   ");
        public static LogCategory Wsdl = new LogCategory("WSDL");
        public static LogCategory Ssl = new LogCategory("SSL ");
        public static LogCategory SslCertificate = new LogCategory("SSL ", "Certif");
        public static LogCategory Auth = new LogCategory("AUTH");
        public static LogCategory AuthMessage = new LogCategory("AUTH", "Messag");
        public static LogCategory AuthOAuth = new LogCategory("AUTH", "OAUTH ");
        public static LogCategory AuthKerberos = new LogCategory("AUTH", "KRBROS");
        public static LogCategory Sql = new LogCategory("SQL ");
        public static LogCategory SqlBulk = new LogCategory("SQL ", "Bulk  ");
        public static LogCategory SqlCache = new LogCategory("SQL ", "Cache ");
        public static LogCategory SqlMessage = new LogCategory("SQL ", "Messag");
        public static LogCategory SqlResultSet = new LogCategory("SQL ", "ResSet");
        public static LogCategory SqlTransaction = new LogCategory("SQL ", "Transc");
        public static LogCategory Meta = new LogCategory("META");
        public static LogCategory MetaCache = new LogCategory("META", "Cache ");
        public static LogCategory MetaSchema = new LogCategory("META", "Schema");
        public static LogCategory MetaMemoryStorage = new LogCategory("META", "MemSto");
        public static LogCategory MetaStorage = new LogCategory("META", "Storag");
        public static LogCategory Func = new LogCategory("FUNC");
        public static LogCategory FuncErrorMessage = new LogCategory("FUNC", "Errmsg");
        public static LogCategory Tcp = new LogCategory("TCP ");
        public static LogCategory TcpSend = new LogCategory("TCP ", "Send  ");
        public static LogCategory TcpReceive = new LogCategory("TCP ", "Receiv");
        public static LogCategory Ftp = new LogCategory("FTP ");
        public static LogCategory FtpInfo = new LogCategory("FTP ", "Info");
        public static LogCategory FtpClient = new LogCategory("FTP ", "Client");
        public static LogCategory FtpServer = new LogCategory("FTP ", "Server");
        public static LogCategory Sftp = new LogCategory("SFTP");
        public static LogCategory SftpInfo = new LogCategory("SFTP", "INFO");
        public static LogCategory SftpToServer = new LogCategory("SFTP", "TO_SERVER");
        public static LogCategory SftpFromServer = new LogCategory("SFTP", "FROM_SERVER");
        public static LogCategory Pop = new LogCategory("POP ");
        public static LogCategory PopClient = new LogCategory("POP ", "Client");
        public static LogCategory PopServer = new LogCategory("POP ", "Server");
        public static LogCategory PopStatus = new LogCategory("POP ", "Status");
        public static LogCategory Smtp = new LogCategory("SMTP ");
        public static LogCategory SmtpClient = new LogCategory("SMTP ", "Client");
        public static LogCategory SmtpServer = new LogCategory("SMTP ", "Server");
        public static LogCategory SmtpStatus = new LogCategory("SMTP ", "Status");
        public static LogCategory Odbc = new LogCategory("ODBC");
        public static LogCategory OdbcDebug = new LogCategory("ODBC", "DEBUG");
        public static LogCategory Core = new LogCategory("CORE");
        public static LogCategory CoreTlClient = new LogCategory("CORE", "TLCLNT");
        public static LogCategory Daemon = new LogCategory("DEMN");
        public static LogCategory Storage = new LogCategory("STRG");
        public static LogCategory ClusterJob = new LogCategory("CLJB");
        public static LogCategory ClusterJobCommit = new LogCategory("CLJB", "COMMIT");
        public static LogCategory Source = new LogCategory("SRCE");
        public static LogCategory Kafka = new LogCategory("KFKA");
        public static LogCategory TrafficFlow = new LogCategory("TRFT");
        public static LogCategory Drda = new LogCategory("DRDA");
        public static LogCategory Mongo = new LogCategory("MNGO");
        public static LogCategory Cbas = new LogCategory("CBAS");
        public static LogCategory Imap = new LogCategory("IMAP");
        public static LogCategory Hive = new LogCategory("HIVE");
        public static LogCategory Real = new LogCategory("REAL");
        public static LogCategory Zokp = new LogCategory("ZOKP");
        public static LogCategory Ssis = new LogCategory("SSIS");
        public static LogCategory SsisLookup = new LogCategory("SSIS", "LOOKUP");
        public static LogCategory SsisSource = new LogCategory("SSIS", "SOURCE");
        public static LogCategory SsisDestination = new LogCategory("SSIS", "DESTNA");
        public static LogCategory SsisExecute = new LogCategory("SSIS", "EXECUT");
        public static LogCategory Tpje = new LogCategory("TPJE");
        public static LogCategory TpjeTrace = new LogCategory("TPJE", "TRACE ");

        /// <summary>
        /// component and subComponent are fixed at construction. The other fields are set by the
        /// With* methods, and AppendTo also rewrites index, source and threadId.
        /// </summary>
        protected internal readonly String component;
        protected internal readonly String subComponent;
        protected internal String index;
        protected internal String source;
        protected internal String threadId;
        protected internal String message;
        protected internal String extra;

        private readonly bool requiresClone;
        private readonly String fullName;

        /// <summary>
        /// Next(36 * 26) yields 0 to 935, which keeps ms / 36 in BuildSessionTag within the 26
        /// letters. The generator is seeded from a new Guid's hash code.
        /// </summary>
        private static string sessionTag = BuildSessionTag(new Random((Guid.NewGuid().GetHashCode())).Next(36 * 26));

        private LogCategory(String catCode)
            : this(catCode, null) {
        }

        private LogCategory(String catCode, String specCode)
            : this(catCode, specCode, true) {
        }

        /// <summary>
        /// Every static category comes through here with isSample true, so each one registers its
        /// full name. The full name joins the StringUtil.Gf(StringUtil.hA(...)) forms of both codes
        /// with a '.', or uses the component's form alone when specCode is null.
        /// </summary>
        private LogCategory(String catCode, String specCode, bool isSample)
            : this(catCode,
                   specCode,
                   true,
                   StringUtil.Gf(StringUtil.hA(catCode)) + (specCode == null ? "" : "." + StringUtil.Gf(StringUtil.hA(specCode))),
                   isSample) {
        }

        /// <summary>
        /// cloneRequired is true for the static categories, so their With* methods return a new
        /// copy. Copies are made with false, change in place and are not registered.
        /// </summary>
        private LogCategory(String catCode, String specCode, bool cloneRequired, String fullCatCode, bool recordFullCode) {
            component = catCode;
            subComponent = specCode;
            requiresClone = cloneRequired;
            fullName = fullCatCode;
            if (recordFullCode)
                registeredNames.Add(fullName);
        }

        public string GetFullName() {
            return fullName;
        }

        public static string[] GetRegisteredNames() {
            return StringUtil.hv(registeredNames);
        }

        public static string GetSessionTag() {
            return sessionTag;
        }

        /// <summary>
        /// Returns this instance or a copy according to requiresClone. For the static categories it
        /// is a new copy.
        /// </summary>
        public ErrorCategory WithIndex(String sessCounter) {
            LogCategory newLogSession = CopyIfRequired();
            newLogSession.index = (sessCounter);
            return newLogSession;
        }

        public ErrorCategory WithSource(String sessName) {
            LogCategory newLogSession = CopyIfRequired();
            // The source text goes through EncodeSource, so names made only of digits are
            // re-encoded and tagged.
            newLogSession.source = EncodeSource(sessName);
            return newLogSession;
        }

        /// <summary>
        /// ms / 36 picks a position in the 26 letters and ms % 36 a position in the 36-character
        /// string of digits and letters. For example, ms 100 gives positions 2 and 28.
        /// </summary>
        private static String BuildSessionTag(int ms) {
            return StringSlice.s("abcdefghijklmnopqrstuvwxyz", ms / 36, ms / 36 + 1)
                + StringSlice.s("0123456789abcdefghijklmnopqrstuvwxyz", ms % 36, ms % 36 + 1);
        }

        private static String EncodeSource(String sessName) {
            // Names for which StringUtil.uu holds, and any name containing a non-digit character,
            // come back unchanged.
            if (StringUtil.uu(sessName))
                return sessName;
            int cs = 0;
            for (int i=0; i<sessName.Length; i++) {
                char c = sessName[i];
                if (c < '0' || c > '9') 
                    return sessName;
                // The value is reduced modulo 36^3, which is 46656, at each step. This keeps cs
                // within int range for long digit strings and gives the same result as reducing
                // the whole number, so at most three base-36 digits follow.
                cs = (cs * 10 + c - '0') % (36 * 36 * 36);
            }
            String me = "";
            // Writes cs in base 36 with the most significant digit first, and the do-while emits
            // one digit for 0. Example: "1000" gives cs 1000 and remainders 28, then 27, so
            // positions 27 and 28 of the digit string followed by the session tag.
            do {
                int digit = cs % 36;
                me = StringSlice.s("0123456789abcdefghijklmnopqrstuvwxyz", digit, digit + 1) + me;
                cs /= 36;
            } while (cs > 0);
            return me + sessionTag;
        }

        public ErrorCategory WithThreadId(long id) {
            LogCategory category = CopyIfRequired();
            category.threadId = StringUtil.GZ(id);
            return category;
        }

        public ErrorCategory WithMessage(String text) {
            LogCategory category = CopyIfRequired();
            category.message = text;
            return category;
        }

        public ErrorCategory WithExtra(String value) {
            LogCategory category = CopyIfRequired();
            category.extra = value;
            return category;
        }

        public string GetIndex() {
            return index;
        }

        public string GetSource() {
            return source;
        }

        public string GetThreadId() {
            return threadId;
        }

        public string GetSubComponent() {
            return subComponent;
        }

        public string GetComponent() {
            return component;
        }

        public string GetExtra() {
            return extra;
        }

        public string Format() {
            StringBuilder sb = new StringBuilder();
            AppendTo(sb);
            return sb.ToString();
        }

        /// <summary>
        /// Empty index, source and threadId get the defaults "0", " " and "T-Id", and the
        /// StringUtil.VX results are written back into those fields. So this method changes the
        /// instance it runs on, including a static category when one is used directly.
        /// </summary>
        public void AppendTo(StringBuilder sb) {
            if (sb != null) {
                if (index == null || index.Length == 0) {
                    index = ("0");
                }
                if (source == null || source.Length == 0) {
                    source = (" ");
                }
                if (threadId == null || threadId.Length == 0) {
                    threadId = ("T-Id");
                }
                source = StringUtil.VX(source, 5, true);
                index = StringUtil.VX(index, 5, true);
                threadId = StringUtil.VX(threadId, 5, true);

                // The output starts with [source|index|threadId] and a tab.
                sb.Append("[").Append(source).Append("|").Append(index).Append("|").Append(threadId).Append("]\t");

                // With both codes and a message, the sub-component is trimmed: component "SQL ",
                // sub-component "Bulk  " and message done add "[SQL |Bulk: done] ". Without a
                // message the sub-component is written untrimmed. With no sub-component the form
                // is "[component: message] ".
                if (component != null && subComponent != null) {
                    sb.Append("[").Append(component).Append("|");
                    if (message != null) {
                        sb.Append(subComponent.Trim()).Append(": ").Append(message);
                    } else {
                        sb.Append(subComponent);
                    }
                    sb.Append("] ");
                } else if (component != null) {
                    sb.Append("[").Append(component);
                    if (message != null) {
                        sb.Append(": ").Append(message);
                    }
                    sb.Append("] ");
                }
                if (extra != null) {
                    sb.Append(extra).Append(" ");
                }
            }
        }

        /// <summary>
        /// The copy takes index, source, message and extra from this instance; threadId is left
        /// unset.
        /// </summary>
        private LogCategory CopyIfRequired() {
            if (!requiresClone)
                return this;

            LogCategory o = new LogCategory(component, subComponent, false, fullName, false);
            o.index = index;
            o.source = source;
            o.message = message;
            o.extra = extra;
            return o;
        }
    }
}
