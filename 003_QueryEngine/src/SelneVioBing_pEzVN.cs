namespace QueryEngine {
	internal sealed class ColumnInfo {
		private readonly int index;
		private readonly string table;
		private readonly string schema;
		private readonly string owner;
		private readonly string key;
		private readonly string source;
		private readonly string name;
		private readonly string alias;
		private readonly int size;
		private readonly int scale;
		private readonly int typeCode;
		private readonly int width;
		private readonly string defaultValue;
		private readonly bool isNullable;
		private readonly bool isPrimary;
		private readonly bool isUnique;
		private readonly bool isAutoIncrement;
		private readonly bool isReadOnly;
		private readonly bool isComputed;
		private readonly bool isHidden;
		private readonly string comment;
		private readonly string description;
		/// <summary>
		/// Attribute map owned by this instance. It is always a fresh map, and its keys are stored
		/// in upper case.
		/// </summary>
		private readonly ColumnOptions attributes;
		/// <summary>
		/// Builds a bare column with index -1, empty table, schema, owner, key and source, size 16
		/// and scale 2000. The default-value slot receives TypeNameFor(16), which is "string".
		/// Because source is passed as "" rather than null, it does not fall back to key.
		/// </summary>
		public ColumnInfo(string name, string alias) : this(-1, "", "", "", "", "", name, alias, 16, 2000, 0, 0, TypeNameFor(16), false, false, false, true, true, false, false, null, null, null) {
		}

		/// <summary>
		/// The default-value slot gets TypeNameFor(size). For example, size 8 yields "double",
		/// while a size with no case in the switch, such as 4, yields "".
		/// </summary>
		public ColumnInfo(string name, string alias, int size, int scale) : this(-1, "", "", "", "", "", name, alias, size, scale, 0, 0, TypeNameFor(size), false, false, false, true, true, false, false, null, null, null) {
		}

		public ColumnInfo(string key, string source, string name, string alias, int size, int scale) : this(-1, "", "", "", key, source, name, alias, size, scale, 0, 0, TypeNameFor(size), false, false, false, true, true, false, false, null, null, null) {
		}

		/// <summary>
		/// Copies every field of other but gives the copy a new position. The attributes are copied
		/// entry by entry in the full constructor, so the copy does not share other's map.
		/// </summary>
		public ColumnInfo(int index, ColumnInfo other) : this(index, other.table, other.schema, other.owner, other.key, other.source, other.name, other.alias, other.size, other.scale, other.typeCode, other.width, other.defaultValue, other.isNullable, other.isPrimary, other.isUnique, other.isAutoIncrement, other.isReadOnly, other.isComputed, other.isHidden, other.comment, other.description, other.attributes) {
		}

		/// <summary>
		/// Replaces index, table, key and source. Passing a null source makes the new column's
		/// source equal the new key.
		/// </summary>
		public ColumnInfo(int index, string table, string key, string source, ColumnInfo other) : this(index, table, other.schema, other.owner, key, source, other.name, other.alias, other.size, other.scale, other.typeCode, other.width, other.defaultValue, other.isNullable, other.isPrimary, other.isUnique, other.isAutoIncrement, other.isReadOnly, other.isComputed, other.isHidden, other.comment, other.description, other.attributes) {
		}

		/// <summary>
		/// Replaces index, key, source, name and alias. A null alias falls back to the new name,
		/// not to other's alias.
		/// </summary>
		public ColumnInfo(int index, string key, string source, string name, string alias, ColumnInfo other) : this(index, other.table, other.schema, other.owner, key, source, name, alias, other.size, other.scale, other.typeCode, other.width, other.defaultValue, other.isNullable, other.isPrimary, other.isUnique, other.isAutoIncrement, other.isReadOnly, other.isComputed, other.isHidden, other.comment, other.description, other.attributes) {
		}

		/// <summary>
		/// Passes key as both key and source, and name as both name and alias, so Source() and
		/// Alias() start out equal to Key() and Name().
		/// </summary>
		public ColumnInfo(int index, string table, string schema, string owner, string key, string name, int size, int scale, int typeCode, int width, string defaultValue, bool isNullable, bool isPrimary, bool isUnique, bool isAutoIncrement, bool isReadOnly, bool isComputed, bool isHidden, string comment, string description, ColumnOptions attributes) : this(index, table, schema, owner, key, key, name, name, size, scale, typeCode, width, defaultValue, isNullable, isPrimary, isUnique, isAutoIncrement, isReadOnly, isComputed, isHidden, comment, description, attributes) {
		}

		/// <summary>
		/// Same column with a different attribute map. A null map leaves the copy with an empty
		/// map.
		/// </summary>
		public ColumnInfo(ColumnInfo other, ColumnOptions attributes) : this(other.index, other.table, other.schema, other.owner, other.key, other.source, other.name, other.alias, other.size, other.scale, other.typeCode, other.width, other.defaultValue, other.isNullable, other.isPrimary, other.isUnique, other.isAutoIncrement, other.isReadOnly, other.isComputed, other.isHidden, other.comment, other.description, attributes) {
		}

		public ColumnInfo(int index, string table, string schema, string owner, string key, string source, string name, string alias, int size, int scale, int typeCode, int width, string defaultValue, bool isNullable, bool isPrimary, bool isUnique, bool isAutoIncrement, bool isReadOnly, bool isComputed, bool isHidden, string comment, string description, ColumnOptions attributes) {
			this.index = index;
			this.table = table;
			this.schema = schema;
			this.owner = owner;
			this.key = key;
			// Only null falls back to key; an empty string is kept as given.
			this.source = source == null ? key : source;
			this.name = name;
			this.alias = alias == null ? name : alias;
			this.size = size;
			this.scale = scale;
			this.typeCode = typeCode;
			this.width = width;
			this.defaultValue = defaultValue;
			this.isNullable = isNullable;
			this.isPrimary = isPrimary;
			this.isUnique = isUnique;
			this.isAutoIncrement = isAutoIncrement;
			this.isReadOnly = isReadOnly;
			this.isComputed = isComputed;
			this.isHidden = isHidden;
			this.comment = comment;
			this.description = description;
			// A new map is created even when attributes is null, so later reads of this.attributes
			// have an object to work on.
			this.attributes = new ColumnOptions();
			if (attributes != null) {
				ConnectionStringEntries entries = attributes.y();
				while (entries.cS()) {
					string entryKey = (string) entries.cY();
					// The value is read with the original key but stored under the upper-cased
					// key. This lets GetAttribute find "scale", "Scale" or "SCALE" alike.
					this.attributes.r(entryKey.ToUpper(), attributes.a(entryKey));
				}
			}
		}

		public int Index() {
			return index;
		}

		public string Table() {
			return table;
		}

		public string Schema() {
			return schema;
		}

		public string Owner() {
			return owner;
		}

		public string Key() {
			return key;
		}

		public string Source() {
			return source;
		}

		public string Name() {
			return name;
		}

		public string Alias() {
			return alias;
		}

		public int Size() {
			return size;
		}

		public int Scale() {
			return scale;
		}

		public int TypeCode() {
			return typeCode;
		}

		public int Width() {
			return width;
		}

		public string DefaultValue() {
			return defaultValue;
		}

		public bool IsNullable() {
			return isNullable;
		}

		public bool IsPrimary() {
			return isPrimary;
		}

		public bool IsUnique() {
			return isUnique;
		}

		public bool IsAutoIncrement() {
			return isAutoIncrement;
		}

		public bool IsReadOnly() {
			return isReadOnly;
		}

		public bool IsComputed() {
			return isComputed;
		}

		public bool IsHidden() {
			return isHidden;
		}

		public string Comment() {
			return comment;
		}

		public string Description() {
			return description;
		}

		/// <summary>
		/// Returns a separate map holding the same entries, so a caller can change it without
		/// touching this column. The keys are already upper case, and ToUpper leaves them
		/// unchanged.
		/// </summary>
		public ColumnOptions CopyAttributes() {
			ColumnOptions copy = new ColumnOptions();
			ConnectionStringEntries entries = attributes.y();
			while (entries.cS()) {
				string entryKey = (string) entries.cY();
				copy.r(entryKey.ToUpper(), attributes.a(entryKey));
			}
			return copy;
		}

		/// <summary>
		/// Case-insensitive lookup. It returns null for a null name or an absent key, and otherwise
		/// casts the stored value to string.
		/// </summary>
		public string GetAttribute(string attributeName) {
			if (attributes == null || attributeName == null) {
				return null;
			}
			// Keys were upper-cased on entry, so the query must be upper-cased too for ContainsKey
			// to match.
			string upperName = attributeName.ToUpper();
			if (!attributes.ContainsKey(upperName)) {
				return null;
			}
			return (string) attributes.a(upperName);
		}

		/// <summary>
		/// Names come back in their stored upper-case form, in the order the map's enumeration
		/// yields them.
		/// </summary>
		public string[] GetAttributeNames() {
			ResultList<string> names = new ResultList<string>();
			if (attributes != null) {
				ConnectionStringEntries entries = attributes.y();
				while (entries.cS()) {
					names.Add((string) entries.cY());
				}
			}
			return names.M(typeof(string));
		}

		/// <summary>
		/// Hands its own map to the full constructor, which copies the entries into a new map, so
		/// the clone and the original never share attributes.
		/// </summary>
		public ColumnInfo Clone() {
			return new ColumnInfo(index, table, schema, owner, key, source, name, alias, size, scale, typeCode, width, defaultValue, isNullable, isPrimary, isUnique, isAutoIncrement, isReadOnly, isComputed, isHidden, comment, description, attributes);
		}

		/// <summary>
		/// Maps a numeric type code to a lowercase type name. Codes with no case here, such as 4, 9
		/// or 14, give an empty string.
		/// </summary>
		private static string TypeNameFor(int code) {
			string typeName;
			switch (code) {
				case 1:
					typeName = "binary";
					break;
				case 3:
					typeName = "boolean";
					break;
				case 5:
					typeName = "date";
					break;
				case 6:
					typeName = "datetime";
					break;
				case 7:
					typeName = "decimal";
					break;
				case 8:
					typeName = "double";
					break;
				case 2:
					typeName = "tinyint";
					break;
				case 10:
					typeName = "smallint";
					break;
				case 11:
					typeName = "integer";
					break;
				case 12:
					typeName = "bigint";
					break;
				case 15:
					typeName = "float";
					break;
				case 16:
					typeName = "string";
					break;
				case 17:
					typeName = "time";
					break;
				case 13:
					typeName = "object";
					break;
				default:
					typeName = "";
					break;
			}
			return typeName;
		}
	}

	/// <summary>
	/// Read-only snapshot of connection settings taken from a PropertyBag. Each value is read once
	/// in the constructor.
	/// </summary>
	internal sealed class ConnectionInfo {
		public readonly bool IsRequired;
		public readonly bool IsCaseSensitive;
		public readonly string[] Tags;
		public readonly string[] Aliases;
		public readonly bool IsTemporary;
		public readonly bool IsVisible;
		public readonly string Prefix;
		public readonly string Source;
		/// <summary>
		/// A missing key, or a value of the wrong type, gives the fallback instead. Flags become
		/// false, arrays become empty and strings become "", so no field is ever null unless a null
		/// array or string was stored.
		/// </summary>
		public ConnectionInfo(PropertyBag settings) {
			IsRequired = settings.GetBoolOrDefault(SettingKey.Required, false);
			IsCaseSensitive = settings.GetBoolOrDefault(SettingKey.CaseSensitive, false);
			Tags = settings.GetStringArrayOrDefault(SettingKey.Tags, new string[0]);
			Aliases = settings.GetStringArray(SettingKey.Aliases);
			IsTemporary = settings.GetBoolOrDefault(SettingKey.Temporary, false);
			IsVisible = settings.GetBoolOrDefault(SettingKey.Visible, false);
			Prefix = settings.GetString(SettingKey.Prefix);
			Source = settings.GetString(SettingKey.Source);
		}

		public bool ReadRequired() {
			return IsRequired;
		}

		public string[] ReadAliases() {
			return Aliases;
		}

		public bool ReadVisible() {
			return IsVisible;
		}

		public string ReadSource() {
			return Source;
		}
	}

	/// <summary>
	/// Settings keyed by SettingKey with typed reads. A stored value only counts when its runtime
	/// type matches the getter.
	/// </summary>
	internal class PropertyBag {
		/// <summary>
		/// Keeps the first value stored for a key, and later calls for that key are ignored. For
		/// example, Set(Required, true).Set(Required, false) leaves GetBool(Required) returning
		/// true. It returns this so calls can be chained.
		/// </summary>
		public PropertyBag Set(SettingKey key, object value) {
			AddIfAbsent(key, value);
			return this;
		}

		public string GetString(SettingKey key) {
			return GetStringOrDefault(key, "");
		}

		public string GetStringOrDefault(SettingKey key, string defaultValue) {
			object value = Find(key);
			// A value of any other type, such as an int stored under a key read as a string,
			// yields defaultValue.
			return value is string ? (string) value : defaultValue;
		}

		public string[] GetStringArray(SettingKey key) {
			return GetStringArrayOrDefault(key, new string[0]);
		}

		public string[] GetStringArrayOrDefault(SettingKey key, string[] defaultValue) {
			object value = Find(key);
			return value is string[] ? (string[]) value : defaultValue;
		}

		public bool GetBool(SettingKey key) {
			return GetBoolOrDefault(key, false);
		}

		public bool GetBoolOrDefault(SettingKey key, bool defaultValue) {
			object value = Find(key);
			// A string such as "true" is not converted, so it yields defaultValue.
			return value is bool ? (bool) value : defaultValue;
		}

		/// <summary>
		/// Absent or non-int values read as -1 unless another default is given.
		/// </summary>
		public int GetInt(SettingKey key) {
			return GetIntOrDefault(key, -1);
		}

		public int GetIntOrDefault(SettingKey key, int defaultValue) {
			object value = Find(key);
			return value is int ? (int) value : defaultValue;
		}

		public object GetObject(SettingKey key) {
			return Find(key);
		}

		/// <summary>
		/// Builds a ConnectionInfo from the values present now. Values added by later Set calls do
		/// not reach an instance already built.
		/// </summary>
		public ConnectionInfo ToOptions() {
			return new ConnectionInfo(this);
		}

		private void AddIfAbsent(SettingKey key, object value) {
			if (!values.ContainsKey(key)) {
				values.Set(key, value);
			}
		}

		/// <summary>
		/// Returns null both when the key is absent and when null was stored under it, so callers
		/// cannot tell the two apart.
		/// </summary>
		private object Find(SettingKey key) {
			if (values.ContainsKey(key)) {
				return values.Get(key);
			}
			return null;
		}

		private TypedHashtable<SettingKey, object> values = new TypedHashtable<SettingKey, object>();
	}

	/// <summary>
	/// A named value bound into a query, with a type code, a precision and optional formats used
	/// when it is turned into text.
	/// </summary>
	internal class QueryParameter {
		private string name;
		private int typeCode;
		private int precision;
		private object value;
		private string[] formats = null;

		/// <summary>
		/// Defaults to type code 16 and precision 0.
		/// </summary>
		public QueryParameter(string name, object value) : this(name, 16, 0, value) {
		}

		public QueryParameter(string name, int typeCode, object value) : this(name, typeCode, 0, value) {
		}

		public QueryParameter(string name, int typeCode, int precision, object value) {
			this.name = name;
			this.typeCode = typeCode;
			this.precision = precision;
			this.value = value;
		}

		public string Name() {
			return name;
		}

		public void SetName(string name) {
			this.name = name;
		}

		public int TypeCode() {
			return typeCode;
		}

		public object Value() {
			return value;
		}

		public void SetValue(object value) {
			this.value = value;
		}

		public void SetFormats(string[] formats) {
			this.formats = formats;
		}

		public string ToText() {
			return ToText(System.Globalization.CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// A null value gives null, and a string is returned unchanged. Any other value goes to
		/// FormatValue with the first entry of formats, or "yyyy-MM-dd HH:mm:ss" when no formats
		/// were set.
		/// </summary>
		public string ToText(System.Globalization.CultureInfo culture) {
			if (value == null) {
				return null;
			}
			if (value is string) {
				return (string) value;
			}
			return FormatValue(value, culture, formats != null && formats.Length > 0 ? formats[0] : "yyyy-MM-dd HH:mm:ss");
		}

		/// <summary>
		/// Unlike ToText, a null value gives "" here.
		/// </summary>
		public static string FormatValue(object value, System.Globalization.CultureInfo culture, string format) {
			if (value == null) {
				return "";
			}
			if (value is DateTimeValue) {
				return ((DateTimeValue) value).Af(format);
			}
			// DateTime is tested before IFormattable because DateTime also implements
			// IFormattable. Reversing the order would drop the format and print the culture's
			// default date form.
			if (value is System.DateTime) {
				return ((System.DateTime) value).ToString(format, culture);
			}
			// Numbers and other formattable values ignore format and use the culture's general
			// form. For example, 1.5 gives "1.5" under the invariant culture and "1,5" under a
			// culture that uses a decimal comma.
			if (value is System.IFormattable) {
				return ((System.IFormattable) value).ToString(null, culture);
			}
			// Anything else falls back to its own ToString, which ignores the culture.
			return value.ToString();
		}
	}
}
