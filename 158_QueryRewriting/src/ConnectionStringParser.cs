/*
 * Reads, checks and writes connection settings for a data driver. A state-machine parser splits a
 * connection string into key/value pairs, and a writer produces text in the same quoting rules.
 * Settings are read lazily and cached, either one value per getter or all at once under a lock.
 * Configured validators check property values and gather their messages into one error that is
 * thrown at the end. A cursor walks a flat string table in rows of 19 cells.
 */
using System;
namespace QueryRewriting {
	/// <summary>
	/// Each getter reads its value from the source on first call, parses it and caches it in a
	/// nullable field, so later calls skip the lookup. A value that fails to parse is cached as the
	/// fallback and is not read again.
	/// </summary>
	internal class CachedSettings {
		private ConfigSource source;
		private int? verbosity = null;
		private bool? queryPassthrough = null;
		private bool? disableTelemetry = null;
		private bool? realDb = null;
		private bool? upperCaseIdentifiers = null;
		private System.Globalization.CultureInfo culture = null;
		public CachedSettings(ConfigSource source) {
			this.source = source;
		}
		public int GetVerbosity() {
			if(!this.verbosity.HasValue) {
				string value = this.source.GetLocalProperty("Verbosity");
				try {
					this.verbosity = StringUtil.ParseInt(value, 1);
				}
				catch(CodedException ) {
					this.verbosity = 1;
				}
			}
			return this.verbosity.Value;
		}
		public bool GetQueryPassthrough() {
			if(!this.queryPassthrough.HasValue) {
				// The local property name is itself looked up: the uri connection flag is read
				// with "QueryPassthrough" as its fallback, and the resulting string is used as the
				// key.
				string value = this.source.GetLocalProperty(this.source.GetStringProperty(ConnectionFlag.uri, "QueryPassthrough"));
				try {
					this.queryPassthrough = StringUtil.ParseBool(value, false);
				}
				catch(CodedException ) {
					this.queryPassthrough = false;
				}
			}
			return this.queryPassthrough.Value;
		}
		public bool GetDisableTelemetry() {
			if(!this.disableTelemetry.HasValue) {
				string value = this.source.GetLocalProperty("DisableTelemetry");
				// An empty local setting falls back to the process environment variable of the
				// same name.
				if(StringUtil.IsNullOrEmpty(value)) {
					value = System.Environment.GetEnvironmentVariable("DisableTelemetry");
				}
				try {
					this.disableTelemetry = StringUtil.ParseBool(value, false);
				}
				catch(CodedException ) {
					this.disableTelemetry = false;
				}
			}
			return this.disableTelemetry.Value;
		}
		public bool GetRealDb() {
			if(!this.realDb.HasValue) {
				// The product-wide RealDB property, not the connection source, decides this,
				// compared against "TRUE" ignoring case.
				this.realDb = StringUtil.EqualsIgnoreCase(DriverConfig.GetProductProperty("RealDB"), "TRUE");
			}
			return this.realDb.Value;
		}
		public bool GetUpperCaseIdentifiers() {
			if(!this.upperCaseIdentifiers.HasValue) {
				this.upperCaseIdentifiers = this.source.GetBoolSetting("UpperCaseIdentifiers", false);
			}
			return this.upperCaseIdentifiers.Value;
		}
		public System.Globalization.CultureInfo GetCulture() {
			// A null field means "not yet loaded". The culture property wins, and the locale
			// connection flag is used only when it is empty.
			if(this.culture == null) {
				string name = this.source.GetLocalProperty("culture");
				if(StringUtil.IsNullOrEmpty(name)) {
					name = this.source.GetStringProperty(ConnectionFlag.locale, null);
				}
				this.culture = ValueParser2.GetInvariantCulture(name);
			}
			return this.culture;
		}
	}
	/// <summary>
	/// Treats the source's flat string array as consecutive rows of 19 cells. MoveNext must succeed
	/// before GetValueAt or ReadFlag can read the current row.
	/// </summary>
	internal class ArrayCursor {
		private string[] values;
		private int offset;
		public ArrayCursor(IConnectionPropertySource source) {
			this.values = source.GetPropertyTable();
			// Starting one row before zero lets the first MoveNext land on offset 0.
			this.offset = -19;
		}
		public bool MoveNext() {
			if(this.values == null) {
				return false;
			}
			// Each row takes 19 consecutive cells in the flat table. With 38 cells, the offsets
			// are 0 and then 19; a third call sees 38 + 19 > 38 and stops. A trailing partial row of
			// fewer than 19 cells is never entered.
			int next = this.offset + 19;
			if(next + 19 > this.values.Length) {
				return false;
			}
			this.offset = next;
			return true;
		}
		public bool ReadFlag() {
			try {
				// Reads cell 8 of the current row. A missing, unparsable or unreachable value
				// counts as true. Before the first MoveNext the index would be -11, and that
				// exception is caught here too.
				return StringUtil.ParseBool(this.GetValueAt(8), true);
			}
			catch(System.Exception ) {
				return true;
			}
		}
		public string GetValueAt(int index) {
			// Indexes outside 0..18 return null rather than spilling into a neighbouring row.
			if(-1 < index && index < 19) {
				return this.values[this.offset + index];
			}
			return null;
		}
	}
	/// <summary>
	/// Runs each property's validators against the supplied values and appends the failures to one
	/// shared error buffer. ValidateAll fills that buffer, and ThrowIfErrors turns it into a single
	/// exception afterwards.
	/// </summary>
	internal class ValidationRunner {
		public ValidationRunner(LookupTable<string, object> values, ValueList<DataTypeInfo> properties, ValueParser2 parser) {
			this.values = values;
			this.parser = parser;
			this.errors = new TextBuilder();
			// The stored value is cast to string, so a non-string "isunittest" entry would throw
			// here.
			this.isUnitTest = StringUtil.ParseBoolOrDefault((string)values.Get("isunittest"), false);
			this.properties = new LookupTable<string, DataTypeInfo>();
			if(properties != null) {
				for(int i = 0; i < properties.Size(); i++) {
					DataTypeInfo info = properties.Get(i);
					// Names are stored lowercased so that ValidateProperty, which receives
					// lowercased keys, finds them regardless of the original casing.
					this.properties.Put(info.Name.ToLower(), info);
				}
			}
		}
		public void ValidateAll(LookupTable<string, ValidatorBase[]> validators) {
			if(validators == null || validators.Size() == 0) {
				return;
			}
			string[] keys;
			// Sorting the keys in unit-test mode makes the order of error messages reproducible.
			// Otherwise the table's own key order is used.
			if(this.isUnitTest) {
				keys = StringUtil.GetSortedKeys<string, ValidatorBase[]>(validators);
			}
			else {
				keys = StringUtil.GetKeys<string, ValidatorBase[]>(validators);
			}
			foreach(string key in keys) {
				string name = key.ToLower();
				object value = this.values.Get(name);
				// Only properties that actually have a value are validated. Absent ones are
				// skipped even if validators are registered.
				if(value != null) {
					this.ValidateProperty(name, value, validators.Get(key));
				}
			}
		}
		/// <summary>
		/// Returns null when nothing failed. Otherwise it throws and never returns, so callers
		/// cannot receive a non-null result.
		/// </summary>
		public CodedException ThrowIfErrors() {
			if(this.errors.Length() > 0) {
				throw ExceptionFactory.FromRecord(new EvdeFen.Sql.ErrorRecord.ErrorRecordBuilder().SetMessage(this.errors.ToString()).SetSource(ErrorCode.native_error).SetCode(327683).Build());
			}
			return null;
		}
		private void ValidateProperty(string name, object value, ValidatorBase[] validators) {
			if(validators == null || validators.Length == 0) {
				return;
			}
			ValueList<string> messages = new ValueList<string>();
			DataTypeInfo info = this.properties.Get(name);
			// A property without metadata is skipped silently, because the validators need its
			// DataTypeInfo.
			if(info == null) {
				return;
			}
			string description = info.Description;
			foreach(ValidatorBase validator in validators) {
				ValidationResult result = validator.Validate(info, value, this.parser);
				if(!result.IsValid()) {
					messages.Add(result.GetMessage());
					// A failure flagged recoverable stops the remaining validators for this
					// property and reports the messages gathered so far. Other failures let the
					// loop continue.
					if(result.IsRecoverable()) {
						this.AppendErrors(description, messages.Size(), messages);
						return;
					}
				}
			}
			// All collected messages for the property form one block. For example, two failures
			// give a header in plural form followed by two bullet lines.
			int count = messages.Size();
			if(count > 0) {
				this.AppendErrors(description, count, messages);
			}
		}
		private void AppendErrors(string property, int count, ValueList<string> messages) {
			// Each property's block starts on a new line, so blocks from several properties stay
			// separate in the final message.
			this.errors.Append("\r\n");
			TextBuilder text = new TextBuilder();
			TextBuilder header = text.Append("------------------------------------------------").Append("\r\n");
			string[] parts = new string[5];
			parts[0] = "Validation error";
			// A count of 1 gives "Validation error for property 'X': ", and a count of 2 gives
			// "Validation errors for property 'X': ".
			parts[1] = ((count == 1) ? "" : "s");
			parts[2] = " for property '";
			parts[3] = property;
			parts[4] = "': ";
			header.Append(string.Concat(parts)).Append("\r\n");
			for(int i = 0; i < count; i++) {
				if(i > 0) {
					text.Append("\r\n");
				}
				text.Append("• ").Append(messages.Get(i));
			}
			this.errors.Append(text);
		}
		private readonly LookupTable<string, object> values;
		private readonly ValueParser2 parser;
		private readonly LookupTable<string, DataTypeInfo> properties;
		private readonly TextBuilder errors;
		private readonly bool isUnitTest;
	}
	/// <summary>
	/// Builds a connection string pair by pair, using quoting that ConnectionStringParser reads
	/// back.
	/// </summary>
	internal class ConnectionStringWriter {
		private TextBuilder text = new TextBuilder();
		public void Append(string key, string value) {
			AppendPair(this.text, key, value);
		}
		public string Build() {
			return this.text.ToString();
		}
		private static void AppendPair(TextBuilder text, string key, string value) {
			if(key == null) {
				return;
			}
			// A ';' is inserted only between pairs, and not when the text already ends with one.
			if(text.Length() > 0 && ';' != text.CharAt(text.Length() - 1)) {
				text.Append(";");
			}
			// Doubling '=' lets the parser tell a literal '=' in a key from the key/value divider.
			// Key "a=b" is written "a==b=", and the parser's "==" handling turns it back into
			// "a=b".
			text.Append(key.Replace("=", "=="));
			text.Append("=");
			// A null value leaves just "key=", which the parser reads back as a key with a null
			// value.
			if(value == null) {
				return;
			}
			// A value with no quotes, '=', ';', whitespace or control characters is written bare.
			// The empty string also matches and is written as '' so that it survives as a quoted
			// empty value.
			if(PlainValue.IsMatch(value)) {
				text.Append("".Equals(value) ? "''" : value);
			}
			else if(value.IndexOf('\"') > -1 && -1 == value.IndexOf('\'')) {
				text.Append('\'');
				text.Append(value);
				text.Append('\'');
			}
			else {
				// Any remaining value is double-quoted with inner double quotes doubled. For
				// example, a"b'c becomes "a""b'c".
				text.Append('"');
				text.Append(value.Replace("\"", "\"\""));
				text.Append('"');
			}
		}
		private static System.Text.RegularExpressions.Regex PlainValue = new System.Text.RegularExpressions.Regex("^[^\"'=;\\s\\p{Cc}]*$", System.Text.RegularExpressions.RegexOptions.Compiled);
	}
	/// <summary>
	/// Each ReadPair call consumes one key/value pair from the current position and leaves the
	/// position after its separator. It returns null once the text is exhausted. The result holds
	/// the trimmed raw key in cursor, the normalized key in token and the value in nextToken.
	/// </summary>
	internal class ConnectionStringParser {
		public ConnectionStringParser(string text) {
			if(text == null) {
				throw CacheErrorFactory.Create(ErrorCode.native_error, "The connection string is invalid.");
			}
			this.text = text;
			this.position = 0;
			this.buffer = new TextBuilder();
		}
		public void SetAllowBraces(bool value) {
			this.allowBraces = value;
		}
		public void SetStrictMode(bool value) {
			this.strict = value;
		}
		public void SetSeparator(char value) {
			this.separator = value;
		}
		public PagingToken ReadPair() {
			if(this.position >= this.text.Length) {
				return null;
			}
			PagingToken pair = new PagingToken();
			this.buffer.SetLength(0);
			// States: 1 skip leading, 2 key, 3 after '=', 4 value start, 5 bare value, 6/7
			// double-quoted, 8/9 single-quoted, 13/14/15 braces, 10 after a quoted value, 11 after
			// NUL, 12 strict key without '='.
			int state = 1;
			int length = this.text.Length;
			char c = '\0';
			while(this.position < length) {
				c = this.text[this.position];
				switch(state) {
				case 1:
					// Leading separators and whitespace are skipped, so ";; a=1" yields key "a". A
					// NUL ends meaningful input.
					if(!(this.separator == c || char.IsWhiteSpace(c))) {
						if(c == '\0') {
							state = 11;
						}
						else if('=' != c) {
							state = 2;
							this.buffer.Append(c);
						}
						else {
							state = 3;
						}
					}
					break;
				case 2:
					if('=' == c) {
						state = 3;
					}
					else if(this.strict && this.separator == c) {
						state = 12;
						pair.cursor = TrimKey(this.buffer);
						pair.token = StringUtil.NormalizeKey(pair.cursor);
					}
					else {
						this.buffer.Append(c);
					}
					break;
				case 3:
					// "==" is an escaped '='. The parser returns to the key state and keeps a
					// single '='.
					if('=' == c) {
						state = 2;
						this.buffer.Append('=');
					}
					else {
						// Any other character ends the key. Because the state becomes 4 before the
						// code after the switch runs, that same character is then treated as the
						// first value character. For example, "a=1" at '1' goes 3→4→5 and appends
						// '1'.
						pair.cursor = TrimKey(this.buffer);
						pair.token = StringUtil.NormalizeKey(pair.cursor);
						// An empty key is rejected. For example, "=1" reaches '1' with an empty
						// buffer and throws.
						if(!(pair.token != null && 0 < pair.token.Length)) {
							throw CacheErrorFactory.Create(ErrorCode.native_error, "Invalid connection string syntax at index [{0}]", this.position);
						}
						if(!IsValidKey(pair.token, this.separator)) {
							throw CacheErrorFactory.Create(ErrorCode.native_error, "Invalid connection string key name [{0}]", pair.token);
						}
						this.buffer.SetLength(0);
						state = 4;
					}
					break;
				case 4:
					break;
				case 5:
					break;
				case 6:
					if('"' == c) {
						// A quote here may close the value or start a doubled quote. State 7
						// decides on the next character.
						state = 7;
					}
					else {
						if('\0' == c) {
							throw CacheErrorFactory.Create(ErrorCode.native_error, "Invalid connection string syntax at index [{0}]", this.position);
						}
						this.buffer.Append(c);
					}
					break;
				case 7:
					// A doubled quote is a literal quote, so "x""y" yields x"y.
					if('"' == c) {
						state = 6;
						this.buffer.Append(c);
					}
					else {
						// The character after a closing quote moves to state 10. The code after
						// the switch then accepts only whitespace, the separator or NUL, so "x"y
						// throws.
						pair.nextToken = TrimValue(this.buffer, false);
						state = 10;
					}
					break;
				case 8:
					if('\'' == c) {
						state = 9;
					}
					else {
						if('\0' == c) {
							throw CacheErrorFactory.Create(ErrorCode.native_error, "Invalid connection string syntax at index [{0}]", this.position);
						}
						this.buffer.Append(c);
					}
					break;
				case 9:
					if('\'' == c) {
						state = 8;
						this.buffer.Append(c);
					}
					else {
						pair.nextToken = TrimValue(this.buffer, false);
						state = 10;
					}
					break;
				case 13:
					if('}' == c) {
						state = 14;
					}
					else {
						if('\0' == c) {
							throw CacheErrorFactory.Create(ErrorCode.native_error, "Invalid connection string syntax at index [{0}]", this.position);
						}
						this.buffer.Append(c);
					}
					break;
				case 15:
					// A second '}' right after a leading '}' opens a braced value. Otherwise '}'
					// is kept literally and the value continues bare, so "a=}x" gives "}x".
					if('}' == c) {
						state = 13;
					}
					else {
						this.buffer.Append('}');
						state = 5;
					}
					break;
				case 14:
					if('}' == c) {
						// Inside braces, "}}" is a literal '}', and a single '}' followed by
						// anything else closes the value.
						state = 13;
						this.buffer.Append(c);
					}
					else {
						pair.nextToken = TrimValue(this.buffer, false);
						state = 10;
					}
					break;
				case 10:
					break;
				case 11:
					// After a NUL only further NULs or whitespace may follow. Anything else is a
					// syntax error.
					if(c != 0 && !char.IsWhiteSpace(c)) {
						throw CacheErrorFactory.Create(ErrorCode.native_error, "Invalid connection string syntax at index [{0}]", this.position);
					}
					break;
				default:
					throw CacheErrorFactory.Create(ErrorCode.native_error, "Invalid connection string syntax at index [{0}]", this.position);
				}
				// In a bare value the separator ends the loop without advancing. The position is
				// moved past it after the final switch.
				if(state == 5) {
					if(this.separator == c) {
						break;
					}
					this.buffer.Append(c);
				}
				else if(state == 4) {
					// The first value character chooses the quoting style. Braces count only when
					// SetAllowBraces(true) was called.
					if('\'' == c) {
						state = 8;
					}
					else if('"' == c) {
						state = 6;
					}
					else if(this.allowBraces && '{' == c) {
						state = 13;
					}
					else if(this.allowBraces && '}' == c) {
						state = 15;
					}
					else {
						// A separator or NUL right at the value start ends the pair with whatever
						// nextToken holds: null, or "" if whitespace was seen.
						if(!(this.separator != c && c != 0)) {
							break;
						}
						if(!char.IsWhiteSpace(c)) {
							state = 5;
							this.buffer.Append(c);
						}
						else {
							pair.nextToken = ""; // a blank value gives ""; a value that follows replaces it
						}
					}
				}
				else if(state == 10 || state == 12) {
					// After a quoted value or a strict bare key, only whitespace may come before
					// the separator. NUL switches to the trailing state, and anything else throws.
					if(!char.IsWhiteSpace(c)) {
						if(this.separator == c) {
							break;
						}
						if(c == '\0') {
							state = 11;
						}
						else {
							throw CacheErrorFactory.Create(ErrorCode.native_error, "Invalid connection string syntax at index [{0}]", this.position);
						}
					}
				}
				this.position++;
			}
			// Ends the pair according to the state reached when the text ran out. An
			// all-whitespace remainder ends in state 1 and returns a pair with no key.
			switch(state) {
			case 1:
			case 4:
			case 11:
				break;
			case 2:
				// A trailing key with no '=' is accepted only in strict mode, with a null value.
				// Otherwise "abc" throws.
				if(this.strict) {
					pair.cursor = TrimKey(this.buffer);
					pair.token = StringUtil.NormalizeKey(pair.cursor);
					pair.nextToken = null;
				}
				else {
					throw CacheErrorFactory.Create(ErrorCode.native_error, "Invalid connection string syntax at index [{0}]", this.position);
				}
				break;
			case 6:
			case 8:
			case 13:
				throw CacheErrorFactory.Create(ErrorCode.native_error, "Invalid connection string syntax at index [{0}]", this.position);
			// Text ending right after '=' gives the key with a null value. For example, "a=" ends
			// here, while "a= " ends in state 4 with value "".
			case 3:
				pair.cursor = TrimKey(this.buffer);
				pair.token = StringUtil.NormalizeKey(pair.cursor);
				if(!(pair.token != null && pair.token.Length > 0)) {
					throw CacheErrorFactory.Create(ErrorCode.native_error, "Invalid connection string syntax at index [{0}]", this.position);
				}
				break;
			case 5:
				// Bare values are trimmed on both sides. A value still ending in a quote means an
				// unbalanced quote, so a=x' throws.
				pair.nextToken = TrimValue(this.buffer, true);
				if(pair.nextToken.Length > 0) {
					char last = pair.nextToken[pair.nextToken.Length - 1];
					if('\'' == last || '"' == last) {
						throw CacheErrorFactory.Create(ErrorCode.native_error, "Invalid connection string syntax at index [{0}]", this.position);
					}
				}
				break;
			case 7:
			case 9:
			case 10:
			case 14:
				// Quoted and braced values keep their inner whitespace untouched.
				pair.nextToken = TrimValue(this.buffer, false);
				break;
			case 12:
				pair.nextToken = null;
				break;
			default:
				throw CacheErrorFactory.Create(ErrorCode.native_error, "Invalid connection string syntax at index [{0}]", this.position);
			}
			// c holds the last character examined. Stepping over a separator means the next call
			// starts on the following pair.
			if(this.separator == c && this.position < this.text.Length) {
				this.position++;
			}
			return pair;
		}
		private static string TrimKey(TextBuilder text) {
			int end = text.Length();
			// Only trailing whitespace needs removing, because state 1 already skipped the leading
			// whitespace.
			while(0 < end && char.IsWhiteSpace(text.CharAt(end - 1))) {
				end--;
			}
			return StringSlice.Substring(text, 0, end);
		}
		private static string TrimValue(TextBuilder text, bool trim) {
			int end = text.Length();
			int start = 0;
			if(trim) {
				while(start < end && char.IsWhiteSpace(text.CharAt(start))) {
					start++;
				}
				while(start < end && char.IsWhiteSpace(text.CharAt(end - 1))) {
					end--;
				}
			}
			return StringSlice.Substring(text, start, end);
		}
		/// <summary>
		/// Rejects a key starting with the separator or whitespace, or holding a NUL, even if the
		/// normalized form is non-empty.
		/// </summary>
		private static bool IsValidKey(string key, char separator) {
			return key != null && 0 < key.Length && separator != key[0] && !char.IsWhiteSpace(key[0]) && -1 == key.IndexOf('\0');
		}
		private string text;
		private int position;
		private TextBuilder buffer;
		private bool strict = false;
		private char separator = ';';
		private bool allowBraces = false;
	}
	internal class DefaultConfig {
	}
	/// <summary>
	/// Loads connection settings once per instance into public fields. A null nullable field means
	/// the setting was absent or did not parse.
	/// </summary>
	internal class ServerConfiguration {
		private bool initialized;
		public int? defaultColumnSize;
		public int? defaultDecimalPrecision;
		public int? defaultDecimalScale;
		public int? defaultTimestampScale;
		public int? booleanColumnSize;
		public int? dateTimeColumnSize;
		public int? timeColumnSize;
		public int? dateColumnSize;
		public string logFile;
		public string logModules;
		public int? maxColumnSize;
		public int? maxPrecision;
		public int? maxKeyColumnSize;
		public bool? offline;
		public bool? queryPassthrough;
		public bool? disableTelemetry;
		public bool returnCatalog;
		public bool returnSchema;
		public bool returnViewsAsTables;
		public bool mapResultColumnsAsOutParameters;
		public string browsableCatalogs;
		public string browsableSchemas;
		public string tables;
		public string views;
		public bool upperCaseIdentifiers;
		public bool convertDateTimeToGmt;
		public string queryEngineMode;
		public bool caseSensitive;
		public ServerConfiguration() {
			this.initialized = false;
		}
		public void Initialize(DataConnection connection) {
			// The check outside the lock avoids locking once loaded, and the check inside stops a
			// second thread that waited on the lock from loading again.
			if(!this.initialized) {
				lock(this) {
					if(this.initialized) {
						return;
					}
					this.defaultColumnSize = this.ReadInt(connection, "defaultcolumnsize");
					this.defaultDecimalPrecision = this.ReadInt(connection, "defaultdecimalprecision");
					this.defaultDecimalScale = this.ReadInt(connection, "defaultdecimalscale");
					this.defaultTimestampScale = this.ReadInt(connection, "defaulttimestampscale");
					this.booleanColumnSize = this.ReadInt(connection, "booleancolumnsize");
					this.dateTimeColumnSize = this.ReadInt(connection, "datetimecolumnsize");
					this.dateColumnSize = this.ReadInt(connection, "datecolumnsize");
					this.timeColumnSize = this.ReadInt(connection, "timecolumnsize");
					this.logFile = this.GetLogFile(connection);
					this.logModules = this.GetLogModules(connection);
					this.maxPrecision = this.ReadInt(connection, "maxprecision");
					this.maxKeyColumnSize = this.ReadInt(connection, "MaxKeyColumnSize");
					this.offline = this.ReadBool(connection, "offline");
					// As in CachedSettings, the key is resolved through the uri flag with
					// "QueryPassthrough" as its fallback.
					this.queryPassthrough = this.ReadBool(connection, connection.GetStringProperty(ConnectionFlag.uri, "QueryPassthrough"));
					this.disableTelemetry = this.ReadBool(connection, "DisableTelemetry");
					// The environment variable is consulted only when the connection value was
					// missing or unparsable.
					if(!this.disableTelemetry.HasValue) {
						this.disableTelemetry = this.ReadEnvironmentBool("DisableTelemetry");
					}
					this.returnCatalog = connection.GetBoolSetting("ReturnCatalog", true);
					this.returnSchema = connection.GetBoolSetting("ReturnSchema", true);
					this.returnViewsAsTables = connection.GetBoolSetting("ReturnViewsAsTables", false);
					this.mapResultColumnsAsOutParameters = connection.GetBoolSetting("MapResultColumnsAsOutParameters", false);
					this.browsableCatalogs = connection.GetLocalProperty("BrowsableCatalogs");
					this.browsableSchemas = connection.GetLocalProperty("BrowsableSchemas");
					this.tables = connection.GetLocalProperty("Tables");
					this.views = connection.GetLocalProperty("Views");
					this.upperCaseIdentifiers = connection.GetBoolSetting("UpperCaseIdentifiers", false);
					this.convertDateTimeToGmt = connection.GetBoolSetting("convertdatetimetogmt", false);
					this.queryEngineMode = connection.GetLocalProperty("QueryEngineMode");
					this.caseSensitive = StringUtil.EqualsIgnoreCase(this.queryEngineMode, "CaseSensitive");
					this.initialized = true;
				}
			}
		}
		/// <summary>
		/// Only clears the flag. The fields keep their old values until the next Initialize reloads
		/// them.
		/// </summary>
		public void Reset() {
			this.initialized = false;
		}
		private string GetLogModules(DataConnection connection) {
			return connection.GetLocalProperty("Logmodules");
		}
		private string GetLogFile(DataConnection connection) {
			// The environment variable overrides the connection's Logfile setting whenever it is
			// non-empty.
			string path = DataTypeConverter.GetEnvironmentValue("EVDEFEN_LOG_FILE", null, null);
			if(StringUtil.IsNullOrEmpty(path)) {
				path = connection.GetLocalProperty("Logfile");
			}
			if(path != null && path.Length > 0) {
				// A relative path is resolved against the connection's location, or the current
				// directory when that is empty. Paths containing "://" are left as they are.
				if(!(StringUtil.IsPathRooted(path) || path.IndexOf("://") >= 0)) {
					try {
						path = StringUtil.CombinePath(this.GetDirectory(connection.GetLocationPath()), path);
					}
					catch(System.Exception ) {
					}
				}
			}
			return path;
		}
		/// <summary>
		/// Both a missing value and a parse failure give null, so callers cannot tell them apart.
		/// </summary>
		private int? ReadInt(DataConnection connection, string name) {
			string value = connection.GetLocalProperty(name);
			if(!StringUtil.IsNullOrEmpty(value)) {
				try {
					return StringUtil.ParseInt(value, 0);
				}
				catch(System.Exception ) {
				}
			}
			return null;
		}
		private bool? ReadBool(DataConnection connection, string name) {
			string value = connection.GetLocalProperty(name);
			if(!StringUtil.IsNullOrEmpty(value)) {
				try {
					return StringUtil.ParseBool(value, false);
				}
				catch(System.Exception ) {
				}
			}
			return null;
		}
		private bool? ReadEnvironmentBool(string name) {
			string value = System.Environment.GetEnvironmentVariable(name);
			if(!StringUtil.IsNullOrEmpty(value)) {
				try {
					return StringUtil.ParseBool(value, false);
				}
				catch(System.Exception ) {
				}
			}
			return null;
		}
		private string GetDirectory(string path) {
			return StringUtil.IsNullOrEmpty(path) ? System.IO.Directory.GetCurrentDirectory() : path;
		}
	}
	internal class SettingsAccessor : SettingsBase {
		public string GetSetting(string name) {
			// Names starting with "_" bypass the settings table and are read straight from the
			// store without normalization.
			if(name.StartsWith("_")) {
				return this.store.GetLocalProperty(name);
			}
			string key = StringUtil.NormalizeKey(name);
			if(this.settings.ContainsKey(key)) {
				return this.settings.Get(key);
			}
			return null;
		}
		public bool GetBool(string name, bool defaultValue) {
			return StringUtil.ParseBoolOrDefault(this.GetSetting(name), defaultValue);
		}
		public int GetInt(string name, int defaultValue) {
			try {
				return StringUtil.ParseInt(this.GetSetting(name), defaultValue);
			}
			catch(System.Exception ) {
				return defaultValue;
			}
		}
		public void SetSetting(string name, string value) {
			try {
				this.store.ReplaceConfigPrefix(name, value);
			}
			catch(System.Exception ) {
			}
		}
		public ConfigReader GetSettingsStore() {
			return this.store;
		}
		private ConfigReader store;
		private LookupTable<string, string> settings;
	}
	/// <summary>
	/// Immutable outcome of one validator call. Success carries no message, and Failure is never
	/// recoverable.
	/// </summary>
	internal class ValidationResult {
		public static ValidationResult Success() {
			return new ValidationResult(true, null, false);
		}
		public static ValidationResult Failure(string message) {
			return ValidationResult.Create(message, false);
		}
		public static ValidationResult Create(string message, bool recoverable) {
			return new ValidationResult(false, message, recoverable);
		}
		private ValidationResult(bool valid, string message, bool recoverable) {
			this.valid = valid;
			this.message = message;
			this.recoverable = recoverable;
		}
		public bool IsValid() {
			return this.valid;
		}
		public string GetMessage() {
			return this.message;
		}
		public bool IsRecoverable() {
			return this.recoverable;
		}
		private readonly bool valid;
		private readonly string message;
		private readonly bool recoverable;
	}
	internal class Base64Validator : ValidatorBase {
		private Base64Validator() {
		}
		public ValidationResult Validate(DataTypeInfo info, object value, ValueParser2 parser) {
			// Values that are not strings pass unchecked. A string passes only if decoding it does
			// not throw.
			if(value is string) {
				try {
					StringUtil.FromBase64((string)value);
				}
				catch(System.Exception ) {
					return ValidationResult.Failure("Invalid BASE64 value \'" + value + "\'.");
				}
			}
			return ValidationResult.Success();
		}
		private static Base64Validator instance = new Base64Validator();
	}
	internal class AllowedValuesValidator : ValidatorBase {
		private AllowedValuesValidator() {
		}
		public static AllowedValuesValidator instance = new AllowedValuesValidator();
		public ValidationResult Validate(DataTypeInfo info, object value, ValueParser2 parser) {
			if(value is string) {
				// A value equal to the Schema field, ignoring case, is accepted before the
				// comma-separated Label list is checked.
				if(StringUtil.EqualsIgnoreCase((string)value, info.Schema)) {
					return ValidationResult.Success();
				}
				string[] allowed = StringUtil.Split(info.Label, ",");
				if(!StringUtil.Contains(allowed, (string)value, true)) {
					// For example, value "x" with Label "a,b" gives: The value 'x' is not allowed.
					// Possible values are: 'a,b'.
					object[] parts = new object[5];
					parts[0] = "The value \'";
					parts[1] = value;
					parts[2] = "\' is not allowed. Possible values are: \'";
					parts[3] = info.Label;
					parts[4] = "\'";
					return ValidationResult.Failure(string.Concat(parts));
				}
			}
			return ValidationResult.Success();
		}
	}
	internal class GuidValidator : ValidatorBase {
		private GuidValidator(bool allowList) {
			this.allowList = allowList;
		}
		private static GuidValidator single = new GuidValidator(false);
		private static GuidValidator list = new GuidValidator(true);
		public ValidationResult Validate(DataTypeInfo info, object value, ValueParser2 parser) {
			if(!(value is string)) {
				return ValidationResult.Success();
			}
			string text = (string)value;
			// An empty or null string passes, so an unset property never fails this check.
			if(StringUtil.IsNullOrEmpty(text)) {
				return ValidationResult.Success();
			}
			string[] parts;
			if(!this.allowList) {
				string guid = text.Trim();
				if(!GuidValidator.IsGuid(guid)) {
					parts = new string[5];
					parts[0] = "Invalid GUID value \'";
					parts[1] = guid;
					parts[2] = "\' for the property \'";
					parts[3] = GuidValidator.GetPropertyName(info);
					parts[4] = "\'.";
					return ValidationResult.Failure(string.Concat(parts));
				}
				return ValidationResult.Success();
			}
			// In list mode, each comma-separated item is trimmed and checked, and the first bad
			// item is reported.
			string[] items = StringUtil.Split(text, ",");
			for(int i = 0; i < items.Length; i++) {
				string item = items[i].Trim();
				if(!GuidValidator.IsGuid(item)) {
					parts = new string[5];
					parts[0] = "Invalid GUID value \'";
					parts[1] = item;
					parts[2] = "\' for the property \'";
					parts[3] = GuidValidator.GetPropertyName(info);
					parts[4] = "\'. Specify a comma-separated list of GUIDs.";
					return ValidationResult.Failure(string.Concat(parts));
				}
			}
			return ValidationResult.Success();
		}
		/// <summary>
		/// The message prefers the description, then the name, then an empty string.
		/// </summary>
		private static string GetPropertyName(DataTypeInfo info) {
			if(info == null) {
				return "";
			}
			if(!StringUtil.IsNullOrEmpty(info.Description)) {
				return info.Description;
			}
			return ((info.Name == null) ? "" : info.Name);
		}
		/// <summary>
		/// Accepts only the 36-character 8-4-4-4-12 form with dashes at 8, 13, 18 and 23 and hex
		/// digits of either case elsewhere. A braced form is 38 long and fails.
		/// </summary>
		public static bool IsGuid(string value) {
			if(!(value != null && 36 == value.Length)) {
				return false;
			}
			for(int i = 0; i < value.Length; i++) {
				char c = value[i];
				bool isDashPosition = i == 8 || i == 13 || i == 18 || i == 23;
				if(isDashPosition) {
					if(c != '-') {
						return false;
					}
				}
				else if("0123456789abcdefABCDEF".IndexOf(c) < 0) {
					return false;
				}
			}
			return true;
		}
		private readonly bool allowList;
	}
	internal class LengthRangeValidator : ValidatorBase {
		private readonly object minimum;
		private readonly object maximum;
		private bool checkLength;
		public ValidationResult Validate(DataTypeInfo info, object value, ValueParser2 parser) {
			if(value is string) {
				object number = null;
				int typeCode = -99;
				// In length mode the string length is compared as an int under type code 11.
				// Otherwise the string is parsed as the type named in info.Catalog.
				if(this.checkLength) {
					typeCode = 11;
					number = ((string)value).Length;
				}
				else {
					string typeName = info.Catalog;
					if(!StringUtil.IsNullOrEmpty(typeName)) {
						typeCode = DefaultValues2.ParseTypeCode(typeName);
						try {
							number = parser.ParseValue((string)value, typeCode, -1);
						}
						catch(System.Exception ) {
							return ValidationResult.Failure("Value \'" + value + "\' is not a valid number.");
						}
					}
				}
				// Only these four type codes are range-checked, and any other parsed type passes.
				// Code 8 takes the double branch.
				bool isNumeric = typeCode == 11 || typeCode == 12 || typeCode == 15 || typeCode == 8;
				if(number != null && typeCode != -99 && isNumeric) {
					bool outOfRange = false;
					switch(typeCode) {
					case 11:
						// The casts unbox, so minimum and maximum must be boxed as the same type
						// as the parsed value, or an InvalidCastException follows.
						int intValue = (int)number;
						if(this.minimum != null && intValue < (int)this.minimum) {
							outOfRange = true;
						}
						if(this.maximum != null && intValue > (int)this.maximum) {
							outOfRange = true;
						}
						break;
					case 12:
						long longValue = (long)number;
						if(this.minimum != null && longValue < (long)this.minimum) {
							outOfRange = true;
						}
						if(this.maximum != null && longValue > (long)this.maximum) {
							outOfRange = true;
						}
						break;
					case 15:
						float floatValue = (float)number;
						if(this.minimum != null && floatValue < (float)this.minimum) {
							outOfRange = true;
						}
						if(this.maximum != null && floatValue > (float)this.maximum) {
							outOfRange = true;
						}
						break;
					default:
						double doubleValue = (double)number;
						if(this.minimum != null && doubleValue < (double)this.minimum) {
							outOfRange = true;
						}
						if(this.maximum != null && doubleValue > (double)this.maximum) {
							outOfRange = true;
						}
						break;
					}
					if(outOfRange) {
						return ValidationResult.Failure(this.BuildMessage(value));
					}
				}
			}
			return ValidationResult.Success();
		}
		private string BuildMessage(object value) {
			// For example, length mode with bounds 1 and 5 and value "abcdef" gives: Length of
			// value 'abcdef' must be between 1 and 5 characters.
			string prefix = this.checkLength ? "Length of value \'" + value + "\'" : "Value \'" + value + "\'";
			if(this.minimum != null && this.maximum != null) {
				// Equal bounds produce an "exactly" message instead of a range.
				if(this.minimum.Equals(this.maximum)) {
					return prefix + (this.checkLength ? " must be exactly " + this.minimum + " characters." : " must be exactly " + this.minimum + ".");
				}
				object[] parts;
				string range;
				if(!this.checkLength) {
					parts = new object[5];
					parts[0] = " is out of range [";
					parts[1] = this.minimum;
					parts[2] = ", ";
					parts[3] = this.maximum;
					parts[4] = "].";
					range = string.Concat(parts);
				}
				else {
					parts = new object[5];
					parts[0] = " must be between ";
					parts[1] = this.minimum;
					parts[2] = " and ";
					parts[3] = this.maximum;
					parts[4] = " characters.";
					range = string.Concat(parts);
				}
				return prefix + range;
			}
			if(this.minimum != null) {
				return prefix + (this.checkLength ? " must not be less than " + this.minimum + " characters." : " must not be less than " + this.minimum + ".");
			}
			if(this.maximum != null) {
				return prefix + (this.checkLength ? " must not exceed " + this.maximum + " characters." : " must not be greater than " + this.maximum + ".");
			}
			// Reached only when neither bound is set, which the range check above cannot trigger.
			return prefix + (this.checkLength ? " has an invalid length." : " is invalid.");
		}
	}
}
