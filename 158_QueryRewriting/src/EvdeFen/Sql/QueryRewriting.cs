/*
 * Records errors and looks up name/value settings for the query rewriting code. An ErrorRecord
 * holds a source category, a numeric code, a message, one formatted stack frame and a dictionary
 * of string properties. It is filled directly by its constructors or step by step through
 * ErrorRecordBuilder, and it can be written out as short or verbose text. In the second namespace,
 * most settings are kept as flat string lists that alternate key and value, and PairListHelper
 * searches them case-insensitively, falling back to an "OTHER:"-prefixed key. NameValueSet lays an
 * override list over a base list. The remaining types are immutable holders for server,
 * connection, field, column and option data that hand key lookups to the same helper.
 */
#pragma warning disable 0108, 1591

namespace EvdeFen.Sql {
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Reflection;
    using System.Runtime.CompilerServices;
    using QueryRewriting;
    /// <summary>
    /// One error with a source category, an integer code, a message, the stack frame it was raised
    /// from, and free-form string properties. After construction it is changed only through its
    /// nested builder, which writes into the same instance that Build hands out.
    /// </summary>
    [Serializable]
    internal class ErrorRecord {
        /// <summary>
        /// Keys for the _properties dictionary. The code here reads or writes three of them:
        /// PRP_EXCEPTION_MESSAGE through SetExceptionMessage, PRP_EXCEPTION_CODE through
        /// FromException, and PRP_EXCEPTION_VENDOR_CODE through GetVendorCode.
        /// </summary>
        public const string PRP_HTTP_URL = "http.url";
        public const string PRP_HTTP_METHOD = "http.method";
        public const string PRP_HTTP_CODE = "http.status_code";
        public const string PRP_TCP_SERVER = "tcp.address";
        public const string PRP_TCP_PORT = "tcp.port";
        public const string PRP_SSL_SERVERCERT = "tls.server_certificate";
        public const string PRP_SQL_TEXT = "sql.text";
        public const string PRP_EXCEPTION_MESSAGE = "exception.message";
        public const string PRP_EXCEPTION_CODE = "exception.code";
        public const string PRP_OAUTH_ERR = "oauth.error";
        public const string PRP_OAUTH_ERR_DESC = "oauth.error.description";
        public const string PRP_OAUTH_ERR_URI = "oauth.error.uri";
        public const string PRP_EXCEPTION_SQLSTATE = "exception.sqlstate";
        public const string PRP_EXCEPTION_SERVER_SQLSTATE = "exception.server_sqlstate";
        public const string PRP_EXCEPTION_VENDOR_CODE = "exception.vendor_code";
        public const string PRP_EXCEPTION_REQUIRED_COLUMNS = "exception.required_columns";
        /// <summary>
        /// Used by FormatStackFrame with four arguments: the declaring type's full name, the method
        /// name, the source file name and the line number.
        /// </summary>
        public const string STACK_FRAME_FORMAT = "  at {0}.{1} ({2}:{3})";
        /// <summary>
        /// Fills in one ErrorRecord through chained setters. Every setter returns this same
        /// builder. Build and BuildWithSource both return the one record being filled, not a copy,
        /// so setter calls made after Build still change a record that has already been handed out.
        /// </summary>
        public sealed class ErrorRecordBuilder {
            /// <summary>
            /// Created in the constructor and shared with every record this builder returns.
            /// </summary>
            private ErrorRecord record;
            /// <summary>
            /// Let Build tell an explicit SetCode(0) or SetSource call apart from a field that was
            /// never set, so it knows which defaults to apply.
            /// </summary>
            private bool codeSet;
            private bool sourceSet;
            /// <summary>
            /// FormatStackFrame(1) skips its own frame and this constructor, so the default stack
            /// frame names the method that created the builder.
            /// </summary>
            public ErrorRecordBuilder() {
                this.record = new ErrorRecord();
                this.record._stackFrame = FormatStackFrame(1);
            }
            /// <summary>
            /// Replaces the frame captured by the constructor. Passing null removes it, and WriteTo
            /// then prints no frame line.
            /// </summary>
            public ErrorRecord.ErrorRecordBuilder SetStackFrame(string stackFrame) {
                this.record._stackFrame = stackFrame;
                ErrorRecordBuilder builder = this;
                return builder;
            }
            /// <summary>
            /// Marks the source as explicit, so Build will not derive a source from the code.
            /// </summary>
            public ErrorRecord.ErrorRecordBuilder SetSource(ErrorCode source) {
                this.sourceSet = true;
                this.record._source = source;
                ErrorRecordBuilder builder = this;
                return builder;
            }
            /// <summary>
            /// Marks the code as explicit. After SetCode(0), Build still derives MISC as the source
            /// when no source was set, because that choice tests the value, not the flag.
            /// </summary>
            public ErrorRecord.ErrorRecordBuilder SetCode(int code) {
                this.codeSet = true;
                this.record._code = code;
                ErrorRecordBuilder builder = this;
                return builder;
            }
            public ErrorRecord.ErrorRecordBuilder SetMessage(string message) {
                this.record._message = message;
                ErrorRecordBuilder builder = this;
                return builder;
            }
            /// <summary>
            /// The message comes from StringUtil.VD with the format, true and the arguments.
            /// FormatStackFrame calls the same helper with false.
            /// </summary>
            public ErrorRecord.ErrorRecordBuilder SetMessageFormat(string format, params object[] args) {
                this.record._message = StringUtil.VD(format, true, args);
                ErrorRecordBuilder builder = this;
                return builder;
            }
            /// <summary>
            /// The message is whatever CoreInitializer.q returns for the transform, key and
            /// arguments.
            /// </summary>
            public ErrorRecord.ErrorRecordBuilder SetMessageCategory(IStringTransform transform, string key, params object[] args) {
                this.record._message = CoreInitializer.q(transform, key, args);
                ErrorRecordBuilder builder = this;
                return builder;
            }
            /// <summary>
            /// Calls formatter.OU with the key and an empty argument array, then stores the result
            /// through SetMessage.
            /// </summary>
            public ErrorRecord.ErrorRecordBuilder SetMessageResource(IFormatter formatter, string key) {
                ErrorRecord.ErrorRecordBuilder builder = this.SetMessage(formatter.OU(key, new object[0]));
                return builder;
            }
            /// <summary>
            /// Runs in two steps. OU is called with the key and no arguments, and its result is
            /// then used as the format string for SetMessageFormat with args.
            /// </summary>
            public ErrorRecord.ErrorRecordBuilder SetMessageResourceFormat(IFormatter formatter, string key, params object[] args) {
                ErrorRecord.ErrorRecordBuilder builder = this.SetMessageFormat(formatter.OU(key, new object[0]), args);
                return builder;
            }
            /// <summary>
            /// A null value is ignored, so any value already stored under that name stays. A
            /// non-null value replaces an existing entry with the same name, because the dictionary
            /// indexer assigns rather than adds.
            /// </summary>
            public ErrorRecord.ErrorRecordBuilder SetProperty(string name, string value) {
                ErrorRecordBuilder builder;
                bool isNull = value == null;
                if (!isNull) {
                    this.record._properties[name] = value;
                }
                builder = this;
                return builder;
            }
            /// <summary>
            /// Like SetProperty, except the value is skipped whenever StringUtil.uu(value) returns
            /// true, not only when it is null.
            /// </summary>
            public ErrorRecord.ErrorRecordBuilder SetPropertyIfValid(string name, string value) {
                ErrorRecordBuilder builder;
                bool isEmpty = StringUtil.uu(value);
                if (!isEmpty) {
                    this.record._properties[name] = value;
                }
                builder = this;
                return builder;
            }
            /// <summary>
            /// Copies the message as it is at call time, so call this after the message setters.
            /// While the message is still null, nothing is stored.
            /// </summary>
            public ErrorRecord.ErrorRecordBuilder SetExceptionMessage() {
                ErrorRecordBuilder builder = this.SetProperty(ErrorRecord.PRP_EXCEPTION_MESSAGE, this.record._message);
                return builder;
            }
            /// <summary>
            /// Applies defaults before returning. Without SetCode the code is reset to 0. Without
            /// SetSource, a code of 0 gives MISC and any other code goes through SourceFromCode.
            /// For example, SetCode(c) alone yields SourceFromCode(c), and an untouched builder
            /// yields MISC with code 0.
            /// </summary>
            public ErrorRecord Build() {
                ErrorRecord result;
                bool flag = this.codeSet;
                if (!flag) {
                    this.record._code = 0;
                }
                flag = this.sourceSet;
                if (!flag) {
                    flag = !(this.record._code == 0);
                    if (!flag) {
                        this.record._source = ErrorCode.MISC;
                    } else {
                        this.record._source = ErrorRecord.SourceFromCode(this.record._code);
                    }
                }
                result = this.record;
                return result;
            }
            /// <summary>
            /// Returns the record as it stands, without Build's defaults. Without SetSource the
            /// source is left at the enum's default value, and a record from this builder keeps
            /// code 0 unless SetCode was called.
            /// </summary>
            public ErrorRecord BuildWithSource() {
                ErrorRecord result;
                result = this.record;
                return result;
            }
        }
        /// <summary>
        /// Written only by the constructors and the nested builder. _properties starts empty, and
        /// only SetProperty and SetPropertyIfValid add to it.
        /// </summary>
        private ErrorCode _source;
        private int _code;
        private string _message;
        private string _stackFrame;
        private Dictionary<string, string> _properties = new Dictionary<string, string>();
        /// <summary>
        /// The only constructor that takes the stack frame as given. The shorter overloads chain
        /// here and capture the frame themselves.
        /// </summary>
        public ErrorRecord(ErrorCode source, int code, string message, string stackFrame) {
            this._source = source;
            this._code = code;
            this._message = message;
            this._stackFrame = stackFrame;
        }
        /// <summary>
        /// The FormatStackFrame(1) argument is evaluated from inside this constructor, so it
        /// records the frame of the code that called new ErrorRecord.
        /// </summary>
        public ErrorRecord(ErrorCode source, int code, string message) : this(source, code, message, FormatStackFrame(1)) {
        }
        /// <summary>
        /// The source is derived from the code through SourceFromCode, the same mapping Build uses.
        /// </summary>
        public ErrorRecord(int code, string message) : this(SourceFromCode(code), code, message, FormatStackFrame(1)) {
        }
        public ErrorRecord(ErrorCode source, string message) : this(source, 0, message, FormatStackFrame(1)) {
        }
        /// <summary>
        /// Message only, with source MISC and code 0.
        /// </summary>
        public ErrorRecord(string message) : this(ErrorCode.MISC, 0, message, FormatStackFrame(1)) {
        }
        /// <summary>
        /// Switches on the value BitHelper.GetHighWord returns for the code. Values 1, 2, 3, 4, 6
        /// and 8 map to SOCKET, HTTP, CRYPTO, FILE, ORACLE_OCI and HPUXIPC. Every other value, 5
        /// and 7 included, maps to OTHER. For example, a code whose high word is 2 gives HTTP.
        /// </summary>
        public static ErrorCode SourceFromCode(int code) {
            ErrorCode source;
            switch (BitHelper.GetHighWord(code)) {
            case 1:
                source = ErrorCode.SOCKET;
                break;
            case 2:
                source = ErrorCode.HTTP;
                break;
            case 3:
                source = ErrorCode.CRYPTO;
                break;
            case 4:
                source = ErrorCode.FILE;
                break;
            case 6:
                source = ErrorCode.ORACLE_OCI;
                break;
            case 8:
                source = ErrorCode.HPUXIPC;
                break;
            default:
                source = ErrorCode.OTHER;
                break;
            }
            return source;
        }
        /// <summary>
        /// Frame 0 of the captured trace is this method itself, so skipFrames is offset by one.
        /// With skipFrames = 1, index 2 is read, which is the caller of the method that called
        /// FormatStackFrame.
        /// </summary>
        public static string FormatStackFrame(int skipFrames) {
            int frameIndex = skipFrames + 1;
            // Passing true asks StackTrace for file and line data. Without debug symbols,
            // GetFileName returns null and GetFileLineNumber returns 0, and those values go into
            // the text as they are.
            StackTrace trace = new StackTrace(true);
            string text;
            // A stack too shallow to hold the requested frame gives null rather than an exception.
            bool tooShort = trace.FrameCount <= frameIndex;
            if (!tooShort) {
                StackFrame frame = trace.GetFrame(frameIndex);
                string format = STACK_FRAME_FORMAT;
                bool flag = false;
                object[] args = new object[4];
                args[0] = frame.GetMethod().DeclaringType.FullName;
                args[1] = frame.GetMethod().Name;
                args[2] = frame.GetFileName();
                args[3] = frame.GetFileLineNumber();
                text = StringUtil.VD(format, flag, args);
            } else {
                text = null;
            }
            return text;
        }
        /// <summary>
        /// Returns the first line of the exception's stack trace, trimmed. If the trace has no line
        /// feed, the whole trace is returned without trimming. A null or empty trace gives null.
        /// </summary>
        public static string FirstStackLine(Exception exception) {
            string line = null;
            string stackTrace = exception.StackTrace;
            bool isEmpty = string.IsNullOrEmpty(stackTrace);
            if (!isEmpty) {
                line = stackTrace;
                int newLine;
                isEmpty = (newLine = line.IndexOf('\n')) == -1;
                if (!isEmpty) {
                    // Only the text before the first '\n' is kept. Trim removes the '\r' left
                    // behind by a CRLF line ending.
                    line = line.Substring(0, newLine).Trim();
                }
            }
            string result = line;
            return result;
        }
        /// <summary>
        /// Leaves every field at its default. Only the nested builder uses it and then fills the
        /// fields itself.
        /// </summary>
        protected ErrorRecord() {
        }
        public ErrorCode GetSource() {
            ErrorCode source = this._source;
            return source;
        }
        public int GetCode() {
            int code = this._code;
            return code;
        }
        /// <summary>
        /// Reads the PRP_EXCEPTION_VENDOR_CODE property. The result is 0 when StringUtil.uu reports
        /// the text absent and when StringUtil.nJ throws a CodedException. Otherwise it is whatever
        /// nJ returns for the text with 0 as its second argument.
        /// </summary>
        public int GetVendorCode() {
            string text = this.GetProperty(PRP_EXCEPTION_VENDOR_CODE);
            int code;
            bool present = !StringUtil.uu(text);
            if (!present) {
                code = 0;
            } else {
                try {
                    code = StringUtil.nJ(text, 0);
                } catch (CodedException) {
                    code = 0;
                }
            }
            return code;
        }
        public string GetMessage() {
            string message = this._message;
            return message;
        }
        public string GetStackFrame() {
            string stackFrame = this._stackFrame;
            return stackFrame;
        }
        /// <summary>
        /// Returns null for a name that was never stored. Because SetProperty never stores null, a
        /// null result always means the name is absent.
        /// </summary>
        public string GetProperty(string name) {
            string value;
            bool missing = !this._properties.ContainsKey(name);
            if (!missing) {
                value = this._properties[name];
            } else {
                value = null;
            }
            return value;
        }
        /// <summary>
        /// Returns the dictionary's live key collection, so it reflects properties added later
        /// through the builder.
        /// </summary>
        public ICollection<string> GetPropertyNames() {
            ICollection<string> names = this._properties.Keys;
            return names;
        }
        /// <summary>
        /// Writes the source name, then " [code]" only when the code is non-zero, then a space and
        /// the message. For example, source MISC with code 0 and message "x" gives "MISC x". In
        /// verbose mode, the stack frame and each property follow, each on its own CRLF-started
        /// line.
        /// </summary>
        public void WriteTo(TextBuilder builder, bool verbose) {
            builder.ZT(((object) (this.GetSource())).ToString());
            bool flag = this._code == 0;
            if (!flag) {
                builder.ZT(" [").ZT(StringUtil.Fl(this.GetCode(), false)).ZT("]");
            }
            builder.ZT(" ").ZT(this.GetMessage());
            flag = !verbose;
            if (!flag) {
                bool noStackFrame = this._stackFrame == null;
                if (!noStackFrame) {
                    // Properties follow the stack frame, each written as two spaces, the name, ":
                    // " and the value. The order is the dictionary's enumeration order.
                    builder.ZT("\r\n").ZT(this.GetStackFrame());
                }
                IEnumerator<string> enumerator = this.GetPropertyNames().GetEnumerator();
                try {
                    while (enumerator.MoveNext()) {
                        string name = enumerator.Current;
                        string value = this._properties[name];
                        // A value containing CR or LF would break the one-line-per-property
                        // layout, so it is replaced by "(encoded) " followed by StringUtil.uf's
                        // result. If uf throws DecodeException, the raw value is written
                        // unchanged.
                        flag = !value.Contains("\r") && !value.Contains("\n");
                        if (!flag) {
                            try {
                                value = "(encoded) " + StringUtil.uf(value);
                            } catch (DecodeException) {
                            }
                        }
                        builder.ZT("\r\n").ZT("  ");
                        builder.ZT(name).ZT(": ").ZT(value);
                    }
                } finally {
                    flag = enumerator == null;
                    if (!flag) {
                        enumerator.Dispose();
                    }
                }
            }
        }
        /// <summary>
        /// Same output as WriteTo, collected into a new TextBuilder and returned as a string.
        /// </summary>
        public string ToText(bool verbose) {
            TextBuilder builder = new TextBuilder();
            this.WriteTo(builder, verbose);
            string text = builder.ToString();
            return text;
        }
        /// <summary>
        /// Starts a builder from an exception: source MISC, code 0, and the message produced by
        /// StringUtil.hR. The result is a builder rather than a record, so callers can add
        /// properties before calling Build.
        /// </summary>
        public static ErrorRecord.ErrorRecordBuilder FromException(Exception exception) {
            string stackLine = FirstStackLine(exception);
            ErrorRecord.ErrorRecordBuilder builder = new ErrorRecord.ErrorRecordBuilder().SetSource(ErrorCode.MISC).SetCode(0).SetMessage(StringUtil.hR(exception));
            // Only a CodedException adds a code property, taken from ReadCode. SetProperty drops
            // it if ReadCode returns null.
            bool skip = !(exception is CodedException);
            if (!skip) {
                builder.SetProperty(PRP_EXCEPTION_CODE, ((CodedException) exception).ReadCode());
            }
            // When StringUtil.uu rejects the exception's first stack line, the builder keeps the
            // frame captured by its own constructor. That frame names FromException, the method
            // that created the builder.
            skip = StringUtil.uu(stackLine);
            if (!skip) {
                builder.SetStackFrame(stackLine);
            }
            ErrorRecord.ErrorRecordBuilder result = builder;
            return result;
        }
    }
}

namespace QueryRewriting {
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Diagnostics.CodeAnalysis;
    using System.IO;
    using Microsoft.Win32;
    using System.Reflection;
    using System.Runtime.CompilerServices;
    using System.Security;
    using System.Threading;
    using System.Xml.Xsl;

    /// <summary>
    /// A read-only set of key/value pairs in two flat lists that alternate key and value. Lookups
    /// check overridePairs first and then basePairs. Neither list is ever modified here: RemoveKeys
    /// returns a new set or this same one.
    /// </summary>
    public sealed class NameValueSet : INameValueSource {

        /// <summary>
        /// Either list may be null. Create stores null for any list it receives that is null or for
        /// which D() returns true.
        /// </summary>
        private readonly ValueList<string> basePairs;
        private readonly ValueList<string> overridePairs;

        private NameValueSet(ValueList<string> basePairs, ValueList<string> overridePairs) {
            this.basePairs = basePairs;
            this.overridePairs = overridePairs;
        }

        /// <summary>
        /// Both lists absent gives the shared Empty instance, so two empty sets may be the same
        /// object.
        /// </summary>
        public static NameValueSet Create(ValueList<string> basePairs, ValueList<string> overridePairs) {
            ValueList<string> baseList = (basePairs == null || basePairs.D()) ? null : basePairs;
            ValueList<string> overrideList = (overridePairs == null || overridePairs.D()) ? null : overridePairs;
            NameValueSet result;
            bool hasAny = baseList != null || overrideList != null;
            if (!hasAny) {
                result = NameValueSet.Empty;
            } else {
                result = new NameValueSet(baseList, overrideList);
            }
            return result;
        }

        /// <summary>
        /// The given pairs are wrapped in a new ValueList and used as the override list, with no
        /// base list. A null argument gives Empty.
        /// </summary>
        public static NameValueSet FromList(IList<string> pairs) {
            NameValueSet result = Create(null, pairs == null ? null : new ValueList<string>((IEnumerable<string>) pairs));
            return result;
        }

        /// <summary>
        /// An override value hides a base value for the same key, matched case-insensitively by
        /// PairListHelper.FindValue. A key found in neither list gives null.
        /// </summary>
        public string Get(string key) {
            string value = PairListHelper.FindValue(this.overridePairs, key);
            string result;
            bool found = value != null;
            if (!found) {
                result = PairListHelper.FindValue(this.basePairs, key);
            } else {
                result = value;
            }
            return result;
        }

        /// <summary>
        /// Only the keys are returned, in the order ToFlatList produces them.
        /// </summary>
        public string[] ToArray() {
            string[] keys = PairListHelper.KeysOf(this.ToFlatList());
            return keys;
        }

        /// <summary>
        /// Merges both lists into one. Base entries keep their order unless the override list holds
        /// the same key. All override entries follow, in their own order. For example, base
        /// [a,1,b,2] with override [B,3] gives [a,1,B,3].
        /// </summary>
        public ValueList<string> ToFlatList() {
            int baseCount;
            int overrideCount;
            bool hasBase = this.basePairs != null && !this.basePairs.D();
            ValueList<string> result;
            if (!hasBase) {
                // With no usable base list, the override list itself is returned rather than a
                // copy, or a new empty list when there are no overrides.
                result = this.overridePairs == null ? new ValueList<string>() : this.overridePairs;
            } else {
                baseCount = this.basePairs.lK();
                overrideCount = this.overridePairs == null ? 0 : this.overridePairs.lK();
                ValueList<string> merged;
                merged = new ValueList<string>(baseCount + overrideCount);
                int index;
                for (index = 0; index < baseCount; index += 2) {
                    string key = this.basePairs.RX(index);
                    // A base entry is kept if its key is null, if there are no overrides, or if
                    // FindKeyIndex finds no case-insensitive match among the override keys.
                    bool keep = key == null || overrideCount <= 0 || PairListHelper.FindKeyIndex(this.overridePairs, overrideCount, key, key.Length) <= -1;
                    if (!keep) {
                    } else {
                        merged.Add(key);
                        merged.Add(this.basePairs.RX(index + 1));
                    }
                }
                // Every override element is appended one at a time, so each override key stays
                // next to its value.
                for (index = 0; index < overrideCount; index++) {
                    merged.Add(this.overridePairs.RX(index));
                }
                result = merged;
            }
            return result;
        }

        /// <summary>
        /// Returns a set with the given values laid over the overrides, except for entries whose
        /// value already matches the base list and whose key has no override; those are dropped as
        /// redundant. If nothing is left to add, this same instance is returned.
        /// </summary>
        public NameValueSet RemoveKeys(Hashtable values) {
            Hashtable remaining;
            bool isEmpty = values == null || values.Count == 0;
            NameValueSet result;
            if (!isEmpty) {
                remaining = values;
                isEmpty = this.basePairs == null;
                if (!isEmpty) {
                    // Iterates over a snapshot of the keys, so removals from the table cannot
                    // disturb the loop. The keys are cast to string, so every key in values must
                    // be a string.
                    ArrayList keys = new ArrayList(values.Keys);
                    int baseCount = this.basePairs.lK();
                    IEnumerator enumerator = keys.GetEnumerator();
                    try {
                        while (enumerator.MoveNext()) {
                            object current = enumerator.Current;
                            string key = (string) current;
                            int found = PairListHelper.FindKeyIndex(this.basePairs, baseCount, key, key.Length);
                            bool isFound = found >= 0;
                            if (!isFound) {
                            } else {
                                string value = (string) values[current];
                                string baseValue = this.basePairs.RX(found + 1);
                                // Only a base value that matches, as decided by StringUtil.nh, on
                                // a key with no override lets the entry be dropped; any other
                                // entry stays and later becomes an override.
                                bool differs = !StringUtil.nh(baseValue, value) || (this.overridePairs != null
                                    && PairListHelper.FindKeyIndex(this.overridePairs, this.overridePairs.lK(), key,
                                        key.Length) >= 0);
                                if (!differs) {
                                    // The first removal happens on a new ColumnEncodings built
                                    // from values, never on values itself. Later removals reuse
                                    // that new table.
                                    bool copied = !ReferenceEquals(remaining, values);
                                    if (!copied) {
                                        remaining = new ColumnEncodings(values);
                                    }
                                    remaining.Remove(current);
                                }
                            }
                        }
                    } finally {
                        IDisposable disposable = enumerator as IDisposable;
                        bool noDisposable = disposable == null;
                        if (!noDisposable) {
                            disposable.Dispose();
                        }
                    }
                }
                // Reached with every entry of values when basePairs is null, because no entry can
                // then be dropped.
                if (remaining.Count == 0) {
                    result = this;
                } else {
                    // MergePairs replaces override values whose keys already exist and appends new
                    // keys. Create then builds a new set over the same base list.
                    ValueList<string> merged = (ValueList<string>) PairListHelper.MergePairs(this.overridePairs, remaining);
                    result = NameValueSet.Create(this.basePairs, merged);
                }
            } else {
                result = this;
            }
            return result;
        }

        /// <summary>
        /// With no set, the result is built from values alone. When values is null or empty,
        /// MergePairs returns null and FromList gives Empty.
        /// </summary>
        public static NameValueSet Except(NameValueSet set, Hashtable values) {
            NameValueSet result = set != null ? set.RemoveKeys(values) : FromList(PairListHelper.MergePairs(null, values));
            return result;
        }

        public static string Lookup(NameValueSet set, string key) {
            string result = set == null ? null : set.Get(key);
            return result;
        }

        /// <summary>
        /// A null set gives the shared NoStrings array rather than null.
        /// </summary>
        public static string[] ToStringArray(NameValueSet set) {
            string[] result = set == null ? PairListHelper.NoStrings : set.ToArray();
            return result;
        }

        public static NameValueSet Empty = new NameValueSet(null, null);
    }

    /// <summary>
    /// Immutable server connection details plus a flat key/value list. Key lookups go to
    /// PairListHelper, so a null list gives null from Get and an empty array from ToArray.
    /// </summary>
    internal sealed class ServerDetails : INameValueSource {

        private readonly short port;
        private readonly string host;
        private readonly string database;
        private readonly string user;
        private readonly string password;
        private readonly string schema;
        private readonly string charset;
        private readonly string domain;
        private readonly string instance;
        private readonly string realm;
        private readonly string catalog;
        private readonly int options;
        /// <summary>
        /// Kept as the caller's own list, not copied, so changes the caller makes later show
        /// through Get and ToArray.
        /// </summary>
        private readonly IList<string> pairs;

        public ServerDetails(short port, string host, string database, string user, string password, string schema, string charset, string domain, string instance, string realm, string catalog, int options, IList<string> pairs) {
            this.port = port;
            this.host = host;
            this.database = database;
            this.user = user;
            this.password = password;
            this.schema = schema;
            this.charset = charset;
            this.domain = domain;
            this.instance = instance;
            this.realm = realm;
            this.catalog = catalog;
            this.options = options;
            this.pairs = pairs;
        }

        public short GetPort() {
            short value = this.port;
            return value;
        }

        public string GetHost() {
            string value = this.host;
            return value;
        }

        public string GetDatabase() {
            string value = this.database;
            return value;
        }

        public string GetUser() {
            string value = this.user;
            return value;
        }

        public string GetPassword() {
            string value = this.password;
            return value;
        }

        public string GetSchema() {
            string value = this.schema;
            return value;
        }

        public string GetCharset() {
            string value = this.charset;
            return value;
        }

        public string GetDomain() {
            string value = this.domain;
            return value;
        }

        public string GetInstance() {
            string value = this.instance;
            return value;
        }

        public string GetRealm() {
            string value = this.realm;
            return value;
        }

        public string GetCatalog() {
            string value = this.catalog;
            return value;
        }

        public string Get(string key) {
            string value = PairListHelper.FindValue(this.pairs, key);
            return value;
        }

        public string[] ToArray() {
            string[] keys = PairListHelper.KeysOf(this.pairs);
            return keys;
        }
    }

    internal class ConnectionMarker {

        public ConnectionMarker() {
        }
    }

    internal class SessionMarker {

        public SessionMarker() {
        }
    }

    /// <summary>
    /// Immutable connection parameters with a flat key/value list. The fields are public and
    /// readonly, and each getter returns one of them unchanged.
    /// </summary>
    internal sealed class ConnectionSettings : INameValueSource {

        public readonly string Host;
        public readonly string Database;
        public readonly string Login;
        public readonly string Secret;
        public readonly string Schema;
        public readonly string Role;
        public readonly bool Pooling;
        public readonly bool Encrypted;
        public readonly int Timeout;
        public readonly int Retries;
        public readonly IList<string> Pairs;

        public ConnectionSettings(string host, string database, string login, string secret, string schema, bool pooling, bool encrypted, int timeout, string role, int retries, IList<string> pairs) {
            this.Host = host;
            this.Database = database;
            this.Login = login;
            this.Secret = secret;
            this.Schema = schema;
            this.Pooling = pooling;
            this.Encrypted = encrypted;
            this.Timeout = timeout;
            this.Role = role;
            this.Retries = retries;
            this.Pairs = pairs;
        }

        /// <summary>
        /// Every value except Pairs comes from the arguments. Only Pairs is taken from source, and
        /// that same list is then shared by both objects.
        /// </summary>
        public static ConnectionSettings CopyWith(ConnectionSettings source, string host, string database, string login, string secret, string schema, bool pooling, bool encrypted, int timeout, string role, int retries) {
            ConnectionSettings copy = new ConnectionSettings(host, database, login, secret, schema, pooling, encrypted, timeout, role, retries, source.Pairs);
            return copy;
        }

        public string GetHost() {
            string value = this.Host;
            return value;
        }

        public string GetDatabase() {
            string value = this.Database;
            return value;
        }

        public string GetLogin() {
            string value = this.Login;
            return value;
        }

        public string GetSecret() {
            string value = this.Secret;
            return value;
        }

        public string GetSchema() {
            string value = this.Schema;
            return value;
        }

        public int GetTimeout() {
            int value = this.Timeout;
            return value;
        }

        public string GetRole() {
            string value = this.Role;
            return value;
        }

        public bool IsPooling() {
            bool value = this.Pooling;
            return value;
        }

        public bool IsEncrypted() {
            bool value = this.Encrypted;
            return value;
        }

        public int GetRetries() {
            int value = this.Retries;
            return value;
        }

        /// <summary>
        /// Matches keys case-insensitively, with the "OTHER:" fallback in
        /// PairListHelper.IndexOfKey. Returns null when Pairs is null.
        /// </summary>
        public string Get(string key) {
            string value = PairListHelper.FindValue(this.Pairs, key);
            return value;
        }

        public string[] ToArray() {
            string[] keys = PairListHelper.KeysOf(this.Pairs);
            return keys;
        }
    }

    /// <summary>
    /// Static helpers for flat string lists in which even indexes hold keys and the following odd
    /// index holds each key's value.
    /// </summary>
    internal class PairListHelper {

        /// <summary>
        /// Returns a new list: the pairs are copied first, then each table entry either overwrites
        /// a matching key's value or is appended. For example, [x,1] with {X:2, y:3} gives
        /// [x,2,y,3]. With null or empty values, the result is a copy of pairs, or null when pairs
        /// is null.
        /// </summary>
        public static IList<string> MergePairs(IList<string> pairs, Hashtable values) {
            bool hasPairs = pairs != null && pairs.Count > 0;
            ValueList<string> result = null;
            bool flag = pairs != null;
            if (!flag) {
            } else {
                int count = pairs.Count;
                result = new ValueList<string>(count);
                int index;
                for (index = 0; index < count; index++) {
                    result.Add(pairs[index]);
                }
            }
            flag = !(values == null || values.Count <= 0);
            if (!flag) {
            } else {
                flag = pairs == null;
                if (!flag) {
                } else {
                    // With no pairs, a fresh list is sized for every table entry as a key/value
                    // pair.
                    result = new ValueList<string>(values.Count * 2);
                }
                ArrayList keys = new ArrayList(values.Keys);
                int position;
                for (position = 0; position < keys.Count; position++) {
                    string key = (string) keys[position];
                    string value = (string) values[key];
                    // Matching is skipped when pairs was null or empty. In that case every table
                    // entry is appended, even two keys differing only by case. Otherwise the
                    // search also covers pairs appended earlier in this loop, so such a second key
                    // overwrites the first one's value.
                    if (!hasPairs) {
                    } else {
                        int found = PairListHelper.FindKeyIndex(result, result.Count, key, key.Length);
                        if (found <= -1) {
                        } else {
                            result[found + 1] = value;
                            continue;
                        }
                    }
                    result.Add(key);
                    result.Add(value);
                }
            }
            IList<string> merged = result;
            return merged;
        }

        /// <summary>
        /// Adds to the given list in place, so the caller's list changes. Only a null list leads to
        /// a new one.
        /// </summary>
        public static IList<string> AddPair(IList<string> pairs, string key, string value) {
            IList<string> list;
            bool isNull = pairs == null;
            if (!isNull) {
                list = pairs;
            } else {
                list = new ValueList<string>(2);
            }
            list.Add(key);
            list.Add(value);
            IList<string> result = list;
            return result;
        }

        /// <summary>
        /// Returns the element that follows the matched key. A null list or a null key gives null
        /// without searching.
        /// </summary>
        public static string FindValue(IList<string> pairs, string key) {
            string value;
            bool missing = !(pairs != null && key != null);
            if (!missing) {
                int index;
                index = PairListHelper.IndexOfKey(pairs, key);
                missing = index <= -1;
                if (!missing) {
                    value = pairs[index + 1];
                } else {
                    value = null;
                }
            } else {
                value = null;
            }
            string result = value;
            return result;
        }

        /// <summary>
        /// A null column gives null, which FindValue and KeysOf both accept.
        /// </summary>
        public static IList<string> PairsOf(ColumnDescriptor column) {
            IList<string> pairs;
            bool present = !(column == null);
            if (!present) {
                pairs = null;
            } else {
                pairs = column.GetPropertyKeys();
            }
            IList<string> result = pairs;
            return result;
        }

        /// <summary>
        /// An even-length list of n elements gives n/2 keys, for example [a,1,b,2] gives [a,b]. A
        /// null list gives the shared NoStrings array.
        /// </summary>
        public static string[] KeysOf(IList<string> pairs) {
            string[] keys = null;
            bool present = pairs != null;
            if (!present) {
            } else {
                keys = new string[pairs.Count / 2];
                int index;
                for (index = 0; index < pairs.Count; index += 2) {
                    keys[index / 2] = pairs[index];
                }
            }
            string[] result = (keys == null) ? NoStrings : keys;
            return result;
        }

        /// <summary>
        /// Rebuilds a flat key/value list from any source by asking Get for each key ToArray
        /// returns. Get's case-insensitive and "OTHER:" matching decide which value each key
        /// receives.
        /// </summary>
        public static IList<string> Flatten(INameValueSource source) {
            string[] keys = source.ToArray();
            List<string> list = new List<string>(keys.Length * 2);
            string[] items = keys;
            int index;
            for (index = 0; index < items.Length; index++) {
                string key = items[index];
                list.Add(key);
                list.Add(source.Get(key));
            }
            IList<string> result = list;
            return result;
        }

        /// <summary>
        /// The bit order differs from the parameter order: readOnly 1, hidden 2, expression 4,
        /// signed 8, nullable 16, unique 32, autoIncrement 64. For example, readOnly and nullable
        /// with all others false give 17. Bit 128 is never set.
        /// </summary>
        public static byte PackFlags(bool unique, bool autoIncrement, bool readOnly, bool hidden, bool expression, bool signed, bool nullable) {
            byte flags = 0;
            bool skip = !readOnly;
            if (!skip) {
                flags |= 1;
            }
            skip = !hidden;
            if (!skip) {
                flags |= 2;
            }
            skip = !expression;
            if (!skip) {
                flags |= 4;
            }
            skip = !signed;
            if (!skip) {
                flags |= 8;
            }
            skip = !nullable;
            if (!skip) {
                flags |= 16;
            }
            skip = !unique;
            if (!skip) {
                flags |= 32;
            }
            skip = !autoIncrement;
            if (!skip) {
                flags |= 64;
            }
            byte result = flags;
            return result;
        }

        /// <summary>
        /// A null array gives an empty array. Elements that are already ErrorInfo are reused as
        /// they are. Any other column is rebuilt through FromErrorData with its ordinal, schema
        /// name and native type name.
        /// </summary>
        public static ErrorInfo[] ToRecords(ColumnDescriptor[] columns) {
            ErrorInfo[] records;
            bool present = !(columns == null);
            if (!present) {
                records = new ErrorInfo[0];
            } else {
                records = new ErrorInfo[columns.Length];
                int index;
                for (index = 0; index < columns.Length; index++) {
                    bool convert = !(columns[index] is ErrorInfo);
                    if (!convert) {
                        records[index] = (ErrorInfo) columns[index];
                    } else {
                        records[index] = ErrorInfo.FromErrorData(columns[index].GetOrdinal(), columns[index].GetSchemaName(), columns[index].GetSchemaName(), columns[index].GetNativeTypeName(), columns[index].GetNativeTypeName(), columns[index]);
                    }
                }
            }
            ErrorInfo[] result = records;
            return result;
        }

        /// <summary>
        /// Tries an exact case-insensitive match first. Failing that, it looks for the key stored
        /// with an "OTHER:" prefix, so a lookup of "port" can find "other:PORT".
        /// </summary>
        private static int IndexOfKey(IList<string> pairs, string key) {
            int count = pairs.Count;
            int keyLength = key.Length;
            int found = PairListHelper.FindKeyIndex(pairs, count, key, keyLength);
            int result;
            bool isFound = found != -1;
            if (!isFound) {
                // A key that itself starts with "OTHER:" and is longer than the prefix gets no
                // second search and gives -1.
                bool searchPrefixed = keyLength <= PairListHelper.PrefixLength || !key.StartsWith("OTHER:", StringComparison.OrdinalIgnoreCase);
                if (!searchPrefixed) {
                    result = -1;
                } else {
                    // A candidate must be exactly the prefix plus the key in length, start with
                    // "OTHER:" in any case, and match the key case-insensitively from the prefix
                    // on.
                    int wantedLength = keyLength + PairListHelper.PrefixLength;
                    int index;
                    for (index = 0; index < count; index += 2) {
                        string candidate = pairs[index];
                        bool sameLength = candidate != null && wantedLength == candidate.Length;
                        if (!sameLength) {
                        } else {
                            bool matches = candidate.StartsWith("OTHER:", StringComparison.OrdinalIgnoreCase) && string.Compare(candidate, PairListHelper.PrefixLength, key, 0, keyLength, StringComparison.OrdinalIgnoreCase) == 0;
                            if (!matches) {
                            } else {
                                return index;
                            }
                        }
                    }
                    result = -1;
                }
            } else {
                result = found;
            }
            return result;
        }

        /// <summary>
        /// Checks only even indexes below count, comparing lengths before the case-insensitive
        /// comparison. Returns the key's index, so the value sits at index + 1. Returns -1 when
        /// nothing matches, including when count is 0.
        /// </summary>
        public static int FindKeyIndex(IList<string> pairs, int count, string key, int keyLength) {
            int index;
            for (index = 0; index < count; index += 2) {
                string candidate = pairs[index];
                bool sameLength = candidate != null && keyLength == candidate.Length;
                if (!sameLength) {
                } else {
                    bool matches = key.Equals(candidate, StringComparison.OrdinalIgnoreCase);
                    if (!matches) {
                    } else {
                        return index;
                    }
                }
            }
            return -1;
        }

        public PairListHelper() {
        }

        /// <summary>
        /// The length of "OTHER:", used to offset comparisons and to size expected candidate keys.
        /// </summary>
        private static int PrefixLength = "OTHER:".Length;
        /// <summary>
        /// One shared empty array returned wherever a key list is missing.
        /// </summary>
        public static string[] NoStrings = new string[0];
    }

    /// <summary>
    /// A pair of Options, one for reading and one for writing, built through ProfileSetBuilder.
    /// </summary>
    internal class ProfileSet {

        private readonly Options readOptions;
        private readonly Options writeOptions;

        private ProfileSet(Options readOptions, Options writeOptions) {
            this.readOptions = readOptions;
            this.writeOptions = writeOptions;
        }

        public Options GetReadOptions() {
            Options value = this.readOptions;
            return value;
        }

        public Options GetWriteOptions() {
            Options value = this.writeOptions;
            return value;
        }

        public static ProfileSet.ProfileSetBuilder NewBuilder() {
            ProfileSet.ProfileSetBuilder builder = new ProfileSet.ProfileSetBuilder();
            return builder;
        }

        /// <summary>
        /// Both options start as Options.Default, and a null argument restores Default instead of
        /// storing null, so a built ProfileSet never holds null options.
        /// </summary>
        public sealed class ProfileSetBuilder {

            private Options readOptions;
            private Options writeOptions;

            public ProfileSetBuilder() {
                this.readOptions = Options.Default;
                this.writeOptions = Options.Default;
            }

            public ProfileSet.ProfileSetBuilder WithReadOptions(Options options) {
                this.readOptions = (options != null) ? options : Options.Default;
                ProfileSet.ProfileSetBuilder builder = this;
                return builder;
            }

            public ProfileSet.ProfileSetBuilder WithWriteOptions(Options options) {
                this.writeOptions = (options != null) ? options : Options.Default;
                ProfileSet.ProfileSetBuilder builder = this;
                return builder;
            }

            public ProfileSet Build() {
                ProfileSet result = new ProfileSet(this.readOptions, this.writeOptions);
                return result;
            }
        }
        /// <summary>
        /// Built from Default options on both sides, the same result an untouched builder gives.
        /// </summary>
        public static ProfileSet Default = ProfileSet.NewBuilder().WithReadOptions(Options.Default).WithWriteOptions(Options.Default).Build();
    }

    /// <summary>
    /// Immutable flags for caching, read-only and trace, plus a list of entries. The entries list
    /// is never null, because the constructor puts a new empty list in place of null.
    /// </summary>
    internal class Options {

        private readonly bool useCache;
        private readonly ValueList<string> entries;
        private readonly bool readOnly;
        private readonly bool trace;

        private Options(bool useCache, bool readOnly, bool trace, ValueList<string> entries) {
            this.useCache = useCache;
            this.readOnly = readOnly;
            this.trace = trace;
            this.entries = (entries != null) ? entries : new ValueList<string>();
        }

        public bool GetUseCache() {
            bool value = this.useCache;
            return value;
        }

        public bool IsReadOnly() {
            bool value = this.readOnly;
            return value;
        }

        public bool IsTrace() {
            bool value = this.trace;
            return value;
        }

        public ValueList<string> GetEntries() {
            ValueList<string> value = this.entries;
            return value;
        }

        public static Options.OptionsBuilder NewBuilder() {
            Options.OptionsBuilder builder = new Options.OptionsBuilder();
            return builder;
        }

        /// <summary>
        /// Starts with all three flags false. No builder method sets entries, so every Options it
        /// builds gets its own new empty entries list.
        /// </summary>
        public sealed class OptionsBuilder {

            private bool useCache;
            private bool readOnly;
            private bool trace;
            private ValueList<string> entries;

            public OptionsBuilder() {
                this.useCache = false;
                this.readOnly = false;
                this.trace = false;
            }

            public Options.OptionsBuilder WithUseCache(bool value) {
                this.useCache = value;
                Options.OptionsBuilder builder = this;
                return builder;
            }

            public Options.OptionsBuilder WithReadOnly(bool value) {
                this.readOnly = value;
                Options.OptionsBuilder builder = this;
                return builder;
            }

            /// <summary>
            /// Turning trace on also turns readOnly on. Turning it off leaves readOnly as it was,
            /// and a later WithReadOnly(false) clears readOnly again even with trace on, so call
            /// order matters.
            /// </summary>
            public Options.OptionsBuilder WithTrace(bool value) {
                this.trace = value;
                bool off = !value;
                if (!off) {
                    this.readOnly = true;
                }
                Options.OptionsBuilder builder = this;
                return builder;
            }

            public Options Build() {
                Options result = new Options(this.useCache, this.readOnly, this.trace, this.entries);
                return result;
            }
        }
        /// <summary>
        /// All flags false. It is shared by ProfileSet's builder and default.
        /// </summary>
        public static Options Default = Options.NewBuilder().WithUseCache(false).WithReadOnly(false).WithTrace(false).Build();
    }

    /// <summary>
    /// A ColumnDescriptor that also carries a base schema name and a base column name, returned
    /// through the overridden getters.
    /// </summary>
    internal class ErrorInfo : ColumnDescriptor {

        private readonly string baseSchemaName;
        private readonly string baseColumnName;

        public ErrorInfo(int ordinal, string columnName, string tableName, string schemaName, string baseSchemaName, string nativeTypeName, string baseColumnName, int columnSize, int precision, int scale, int flags, int offset, bool unique, bool autoIncrement, bool readOnly, bool hidden, bool expression, bool signed, bool nullable, string baseTableName, string catalogName, IList<string> properties) : base(ordinal, columnName, tableName, schemaName, nativeTypeName, columnSize, precision, scale, flags, offset, unique, autoIncrement, readOnly, hidden, expression, signed, nullable, baseTableName, catalogName, properties) {
            this.baseSchemaName = baseSchemaName;
            this.baseColumnName = baseColumnName;
        }

        /// <summary>
        /// Used by the two factories. It passes null for two base-class arguments and packs the
        /// seven booleans into a byte through PairListHelper.PackFlags, in addition to passing them
        /// one by one.
        /// </summary>
        private ErrorInfo(int ordinal, string columnName, string tableName, string schemaName, string baseSchemaName, string nativeTypeName, string baseColumnName, int columnSize, int precision, int scale, int flags, int offset, bool unique, bool autoIncrement, bool readOnly, bool hidden, bool expression, bool signed, bool nullable, string baseTableName, string catalogName, NameValueSet properties) : base(ordinal, columnName, tableName, schemaName, null, nativeTypeName, null, columnSize, precision, scale, flags, offset, PairListHelper.PackFlags(unique, autoIncrement, readOnly, hidden, expression, signed, nullable), baseTableName, catalogName, properties) {
            this.baseSchemaName = baseSchemaName;
            this.baseColumnName = baseColumnName;
        }

        /// <summary>
        /// Copies every other value from the column and takes the ordinal and the four names from
        /// the arguments. PairListHelper.ToRecords passes the column's schema name twice and its
        /// native type name twice.
        /// </summary>
        public static ErrorInfo FromErrorData(int ordinal, string schemaName, string baseSchemaName, string nativeTypeName, string baseColumnName, ColumnDescriptor column) {
            ErrorInfo result = new ErrorInfo(ordinal, column.GetColumnName(), column.GetTableName(), schemaName, baseSchemaName, nativeTypeName, baseColumnName, column.GetColumnSize(), column.GetPrecision(), column.GetScale(), column.GetFlags(), column.GetOffset(), column.IsUnique(), column.IsAutoIncrement(), column.IsReadOnly(), column.IsHidden(), column.IsExpression(), column.IsSigned(), column.IsNullable(), column.GetBaseTableName(), column.GetCatalogName(), column.GetPropertyBag());
            return result;
        }

        /// <summary>
        /// Copies every value from source, base names included, and changes only the ordinal.
        /// </summary>
        public static ErrorInfo WithCode(int ordinal, ErrorInfo source) {
            ErrorInfo result = new ErrorInfo(ordinal, source.GetColumnName(), source.GetTableName(), source.GetSchemaName(), source.GetBaseSchemaName(), source.GetNativeTypeName(), source.GetBaseColumnName(), source.GetColumnSize(), source.GetPrecision(), source.GetScale(), source.GetFlags(), source.GetOffset(), source.IsUnique(), source.IsAutoIncrement(), source.IsReadOnly(), source.IsHidden(), source.IsExpression(), source.IsSigned(), source.IsNullable(), source.GetBaseTableName(), source.GetCatalogName(), source.GetPropertyBag());
            return result;
        }

        public override string GetBaseSchemaName() {
            string value = this.baseSchemaName;
            return value;
        }

        public override string GetBaseColumnName() {
            string value = this.baseColumnName;
            return value;
        }
    }

    internal class TextHolder {

        private readonly string text;

        public TextHolder(string text) {
            this.text = text;
        }

        public string GetText() {
            string value = this.text;
            return value;
        }
    }

    /// <summary>
    /// Holds record and row arrays and returns them without copying, so callers share the same
    /// arrays.
    /// </summary>
    internal class ResultSet {

        private readonly ErrorInfo[] records;
        private readonly ResultRow[] rows;

        public ResultSet(ErrorInfo[] records, ResultRow[] rows) {
            this.records = records;
            this.rows = rows;
        }

        public virtual ErrorInfo[] GetRecords() {
            ErrorInfo[] value = this.records;
            return value;
        }

        public virtual ResultRow[] GetRows() {
            ResultRow[] value = this.rows;
            return value;
        }
    }

    /// <summary>
    /// An immutable field description with a flat key/value list. Key lookups go to PairListHelper,
    /// so a null list gives null from Get and an empty array from ToArray.
    /// </summary>
    internal sealed class FieldDescriptor : INameValueSource {

        private readonly short kind;
        private readonly string name;
        private readonly string type;
        private readonly string label;
        private readonly string value;
        private readonly string description;
        private readonly IList<string> pairs;

        public FieldDescriptor(short kind, string name, string type, string label, string value, string description, IList<string> pairs) {
            this.kind = kind;
            this.name = name;
            this.type = type;
            this.label = label;
            this.value = value;
            this.description = description;
            this.pairs = pairs;
        }

        public short GetKind() {
            short result = this.kind;
            return result;
        }

        public string GetName() {
            string result = this.name;
            return result;
        }

        /// <summary>
        /// This hides object.GetType. Calls through a FieldDescriptor reference get the type
        /// string, while calls through object or an interface still get the runtime Type.
        /// </summary>
        public string GetType() {
            string result = this.type;
            return result;
        }

        public string GetLabel() {
            string result = this.label;
            return result;
        }

        public string GetValue() {
            string result = this.value;
            return result;
        }

        public string GetDescription() {
            string result = this.description;
            return result;
        }

        public string Get(string key) {
            string result = PairListHelper.FindValue(this.pairs, key);
            return result;
        }

        public string[] ToArray() {
            string[] keys = PairListHelper.KeysOf(this.pairs);
            return keys;
        }
    }
}
