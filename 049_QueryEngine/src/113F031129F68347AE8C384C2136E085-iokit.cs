/*
 * Holds query metadata and runtime values, plus a set of single-argument and two-argument math and
 * text functions. PropertyBag keeps settings in a synchronized table keyed by SettingKey and
 * returns typed reads with fallbacks. FieldDefinition, ColumnSpec, IndexDefinition,
 * NamedDescriptor, ModuleDescriptor, ScanSettings and CacheKey are readonly records whose extra
 * properties live in one flat list of alternating names and values, read through
 * NameValueHelper.LookupPair and ToKeyArray. DataValue turns stored objects into text, covering
 * date patterns, unsigned reinterpretation of negative integers and hex for binary data.
 * SessionContext hands out generated names from a shared locked counter. The FunctionBase
 * subclasses return null when their argument check fails and otherwise compute through
 * System.Math.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
namespace QueryEngine
{	internal class PropertyBag
	{
		/// <summary>
		/// Stores value only when key has no entry yet, so the first write for a key wins and later
		/// calls with the same key leave the old value in place. Returns this so calls can be
		/// chained; e.g. bag.SetValue(a, 1).SetValue(a, 2) leaves 1 stored for a.
		/// </summary>
		public PropertyBag SetValue(SettingKey key, object value)
		{
			AddIfMissing(key, value);
			PropertyBag bag = this;
			return bag;
		}
		/// <summary>
		/// Missing keys and values of other types both come back as the empty string, never null.
		/// </summary>
		public string GetString(SettingKey key)
		{
			string text = GetStringOrDefault(key, "");
			return text;
		}
		/// <summary>
		/// Accepts two stored shapes: a plain string is returned as is, and a string[] is handed to
		/// StringUtil.Fr together with "," and true. Any other stored type, a stored null, or a
		/// missing key yields defaultValue.
		/// </summary>
		public string GetStringOrDefault(SettingKey key, string defaultValue)
		{
			object value = Lookup(key);
			string result;
			bool skip = !(value is string);
			if (!skip)
			{
				result = (string)value;
			}
			else
			{
				skip = !(value is string[]);
				if (!skip)
				{
					result = StringUtil.Fr(",", (string[])value, true);
				}
				else
				{
					result = defaultValue;
				}
			}
			return result;
		}
		/// <summary>
		/// Builds a new empty array on each call when the key is absent or holds something other
		/// than string[]; a stored single string is not wrapped into an array.
		/// </summary>
		public string[] GetStringArray(SettingKey key)
		{
			string[] result = GetStringArrayOrDefault(key, new string[0]);
			return result;
		}
		/// <summary>
		/// Only an exact string[] matches. The stored array object itself goes back to the caller,
		/// so writes to its elements show up in the bag.
		/// </summary>
		public string[] GetStringArrayOrDefault(SettingKey key, string[] defaultValue)
		{
			object value = Lookup(key);
			string[] result;
			bool skip = !(value is string[]);
			if (!skip)
			{
				result = (string[])value;
			}
			else
			{
				result = defaultValue;
			}
			return result;
		}
		/// <summary>
		/// Absent keys and non-bool values read as false, so false and missing cannot be told apart
		/// here; GetBoolOrDefault with true as the fallback can detect absence.
		/// </summary>
		public bool GetBool(SettingKey key)
		{
			bool result = GetBoolOrDefault(key, false);
			return result;
		}
		public bool GetBoolOrDefault(SettingKey key, bool defaultValue)
		{
			object value = Lookup(key);
			bool result;
			bool skip = !(value is bool);
			if (!skip)
			{
				result = (bool)value;
			}
			else
			{
				result = defaultValue;
			}
			return result;
		}
		/// <summary>
		/// Uses -1 as the fallback, so a stored -1 and a missing or non-int entry look the same to
		/// callers. Only a boxed int matches; a stored long or short also reads as -1.
		/// </summary>
		public int GetInt(SettingKey key)
		{
			int result = this.GetIntOrDefault(key, -1);
			return result;
		}
		public int GetIntOrDefault(SettingKey key, int defaultValue)
		{
			object value = Lookup(key);
			int result;
			bool skip = !(value is int);
			if (!skip)
			{
				result = (int)value;
			}
			else
			{
				result = defaultValue;
			}
			return result;
		}
		/// <summary>
		/// Returns null both for a missing key and for a key stored with null.
		/// </summary>
		public object GetObject(SettingKey key)
		{
			object result = Lookup(key);
			return result;
		}
		/// <summary>
		/// The fallback applies both when the key is absent and when it maps to null, since Lookup
		/// reports both cases as null.
		/// </summary>
		public object GetObjectOrDefault(SettingKey key, object defaultValue)
		{
			object value = Lookup(key);
			object result;
			bool skip = !(value == null);
			if (!skip)
			{
				result = defaultValue;
			}
			else
			{
				result = value;
			}
			return result;
		}
		/// <summary>
		/// Tests ContainsKey first so an existing entry is never replaced; the write through
		/// values.Swap happens only for new keys.
		/// </summary>
		private void AddIfMissing(SettingKey key, object value)
		{
			bool exists = values.ContainsKey(key);
			if (!exists)
			{
				values.Swap(key, value);
			}
		}
		
		/// <summary>
		/// Backing store read by every getter; created once in the constructor and never
		/// reassigned.
		/// </summary>
		private readonly SynchronizedTable<SettingKey, object> values;
		/// <summary>
		/// Returns null for absent keys instead of calling GetItem, which sends every typed getter
		/// down its fallback path for unknown keys.
		/// </summary>
		private object Lookup(SettingKey key)
		{
			object result;
			bool missing = !values.ContainsKey(key);
			if (!missing)
			{
				result = values.GetItem(key);
			}
			else
			{
				result = null;
			}
			return result;
		}
		public PropertyBag()
		{
			values = new SynchronizedTable<SettingKey, object>();
		}
	}
}
namespace QueryEngine
{	internal sealed class FieldDefinition : IValueSource
	{
		public short GetKind()
		{
			short result = kind;
			return result;
		}
		public string GetTableName()
		{
			string result = tableName;
			return result;
		}
		public string GetSchemaName()
		{
			string result = schemaName;
			return result;
		}
		public string GetColumnName()
		{
			string result = columnName;
			return result;
		}
		public string GetDefaultValue()
		{
			string result = defaultValue;
			return result;
		}
		public string GetCollation()
		{
			string result = collation;
			return result;
		}
		public string GetComment()
		{
			string result = comment;
			return result;
		}
		public string GetAlias()
		{
			string result = alias;
			return result;
		}
		public string GetExpression()
		{
			string result = expression;
			return result;
		}
		public string GetDomain()
		{
			string result = domain;
			return result;
		}
		public string GetLabel()
		{
			string result = label;
			return result;
		}
		/// <summary>
		/// The name match ignores case, and a name without an "OTHER:" prefix is also tried as
		/// "OTHER:" + name. Returns null when the list is null or neither form is present.
		/// </summary>
		public string LookupValue(string key)
		{
			string result = NameValueHelper.LookupPair(properties, key);
			return result;
		}
		/// <summary>
		/// Returns the names at even positions of the properties list; a null list gives the shared
		/// empty array.
		/// </summary>
		public string[] GetKeyArray()
		{
			string[] result = NameValueHelper.ToKeyArray(properties);
			return result;
		}
		
		
		private readonly string tableName;
		private readonly string schemaName;
		private readonly string columnName;
		private readonly string defaultValue;
		private readonly string collation;
		private readonly string comment;
		private readonly string alias;
		private readonly string expression;
		private readonly string domain;
		private readonly string label;
		private readonly short kind;
		private readonly int position;
		/// <summary>
		/// Flat list of alternating names and values, e.g. ["width", "10", "unit", "px"]; kept by
		/// reference as passed in, not copied.
		/// </summary>
		private readonly System.Collections.Generic.IList<string> properties;
		/// <summary>
		/// Stores every argument as given, with no null checks; properties stays the caller's list
		/// object.
		/// </summary>
		public FieldDefinition(short kind, string tableName, string schemaName, string columnName, string defaultValue, string collation, string comment, string alias, string expression, string domain, string label, int position, System.Collections.Generic.IList<string> properties)
		{
			this.kind = kind;
			this.tableName = tableName;
			this.schemaName = schemaName;
			this.columnName = columnName;
			this.defaultValue = defaultValue;
			this.collation = collation;
			this.comment = comment;
			this.alias = alias;
			this.expression = expression;
			this.domain = domain;
			this.label = label;
			this.position = position;
			this.properties = properties;
		}
	}
}
namespace QueryEngine
{	internal class LegacyOptions
	{
	}
}
namespace QueryEngine
{	internal class DebugOptions
	{
	}
}
namespace QueryEngine
{	internal sealed class ColumnSpec : IValueSource
	{
		/// <summary>
		/// Builds a new spec from the given values and reuses only source.properties; the new
		/// instance shares that same list object with source, so both see later changes made to it.
		/// </summary>
		public static ColumnSpec CopyWith(ColumnSpec source, string columnName, string alias, string expression, string label, string defaultValue, bool isNullable, bool isKey, int position, string collation, int length)
		{
			ColumnSpec copy = new ColumnSpec(columnName, alias, expression, label, defaultValue, isNullable, isKey, position, collation, length, source.properties);
			return copy;
		}
		public string GetColumnName()
		{
			string result = columnName;
			return result;
		}
		public string GetAlias()
		{
			string result = alias;
			return result;
		}
		public string GetExpression()
		{
			string result = expression;
			return result;
		}
		public string GetLabel()
		{
			string result = label;
			return result;
		}
		public string GetDefaultValue()
		{
			string result = defaultValue;
			return result;
		}
		public int GetPosition()
		{
			int result = position;
			return result;
		}
		public string GetCollation()
		{
			string result = collation;
			return result;
		}
		public bool GetIsNullable()
		{
			bool result = isNullable;
			return result;
		}
		public bool GetIsKey()
		{
			bool result = this.isKey;
			return result;
		}
		public int GetLength()
		{
			int result = length;
			return result;
		}
		public string LookupValue(string key)
		{
			string result = NameValueHelper.LookupPair(properties, key);
			return result;
		}
		public string[] GetKeyArray()
		{
			string[] result = NameValueHelper.ToKeyArray(properties);
			return result;
		}
		public readonly string columnName;
		public readonly string alias;
		public readonly string expression;
		public readonly string label;
		public readonly string defaultValue;
		public readonly string collation;
		public readonly bool isNullable;
		public readonly bool isKey;
		public readonly int position;
		public readonly int length;
		/// <summary>
		/// The field is readonly, but the list behind it stays mutable and may be shared with other
		/// ColumnSpec instances made by CopyWith.
		/// </summary>
		public readonly System.Collections.Generic.IList<string> properties;
		public ColumnSpec(string columnName, string alias, string expression, string label, string defaultValue, bool isNullable, bool isKey, int position, string collation, int length, System.Collections.Generic.IList<string> properties)
		{
			this.columnName = columnName;
			this.alias = alias;
			this.expression = expression;
			this.label = label;
			this.defaultValue = defaultValue;
			this.isNullable = isNullable;
			this.isKey = isKey;
			this.position = position;
			this.collation = collation;
			this.length = length;
			this.properties = properties;
		}
	}
}
namespace QueryEngine
{	internal class NameValueHelper
	{
		/// <summary>
		/// Merges table into the flat pairs list and returns the list that now holds the result. A
		/// null or empty table returns pairs untouched, even when pairs is null. A null pairs gets
		/// a new TypedList sized for two slots per table entry. Names already present (matched
		/// ignoring case, without the OTHER: retry) get their value slot overwritten in place; new
		/// names are appended as name then value. E.g. pairs [A, 1] with table {a: 2, b: 3} gives
		/// [A, 2, b, 3].
		/// </summary>
		public static System.Collections.Generic.IList<string> MergeHashtable(System.Collections.Generic.IList<string> pairs, System.Collections.Hashtable table)
		{
			// Captured before pairs may be replaced, so a list created here skips the duplicate
			// search; the table's own keys are unique, so appending them cannot create duplicates.
			bool hadPairs = pairs != null && pairs.Count > 0;
			System.Collections.Generic.IList<string> result;
			bool skip = table == null || !(table.Count > 0);
			if (!skip)
			{
				skip = !(pairs == null);
				if (!skip)
				{
					pairs = new TypedList<string>(table.Count * 2);
				}
				// Keys are copied into an ArrayList before the loop. Both keys and values are cast
				// to string, so a non-string entry in the table throws InvalidCastException.
				System.Collections.ArrayList keys = new System.Collections.ArrayList(table.Keys);
				for (int i = 0; i < keys.Count; i++)
				{
					string key = (string)keys[i];
					string value = (string)table[key];
					if (hadPairs)
					{
						int index = FindKeyIndex(pairs, key, false);
						if (index > -1)
						{
							// index points at the name, so index + 1 is its value slot.
							pairs[index + 1] = value;
							continue;
						}
					}
					pairs.Add(key);
					pairs.Add(value);
				}
			}
			result = pairs;
			return result;
		}
		/// <summary>
		/// Returns null for a null list and for a missing name; a name stored with a null value
		/// also yields null, so the three cases look alike to callers.
		/// </summary>
		public static string LookupPair(System.Collections.Generic.IList<string> pairs, string key)
		{
			int index;
			string result;
			bool skip = !(pairs == null);
			if (!skip)
			{
				result = null;
			}
			else
			{
				// tryOther is true here, so a lookup of "width" that misses falls back to
				// "OTHER:width".
				index = FindKeyIndex(pairs, key, true);
				skip = index <= -1;
				if (!skip)
				{
					result = pairs[index + 1];
				}
				else
				{
					result = null;
				}
			}
			return result;
		}
		/// <summary>
		/// Returns the column's own facet list as is, or null for a null column.
		/// </summary>
		public static System.Collections.Generic.IList<string> ToPairList(ColumnMetadata column)
		{
			System.Collections.Generic.IList<string> result;
			bool skip = !(column == null);
			if (!skip)
			{
				result = null;
			}
			else
			{
				result = column.GetFacetList();
			}
			return result;
		}
		/// <summary>
		/// Expects an even-length list of name/value pairs; the result has Count / 2 entries, e.g.
		/// [a, 1, b, 2] gives [a, b].
		/// </summary>
		public static string[] ToKeyArray(System.Collections.Generic.IList<string> pairs)
		{
			string[] keys = null;
			string[] result;
			bool skip = pairs == null;
			if (!skip)
			{
				keys = new string[pairs.Count / 2];
				for (int i = 0; i < pairs.Count; i += 2)
				{
					keys[i / 2] = pairs[i];
				}
			}
			// A null list yields the static EmptyArray shared by all callers, so the returned
			// array must not be written to in that case.
			result = keys == null ? EmptyArray : keys;
			return result;
		}
		/// <summary>
		/// Unlike ToPairList, builds a fresh List by asking the column for each facet name's value,
		/// so the result reflects the values at call time. column is dereferenced at once and must
		/// not be null.
		/// </summary>
		public static System.Collections.Generic.IList<string> FlattenDescriptor(ColumnMetadata column)
		{
			string[] names = column.GetFacetNames();
			System.Collections.Generic.List<string> pairs = new System.Collections.Generic.List<string>(names.Length * 2);
			System.Collections.Generic.IList<string> result;
			for (int i = 0; i < names.Length; i++)
			{
				string name = names[i];
				pairs.Add(name);
				pairs.Add(column.GetFacetValue(name));
			}
			result = pairs;
			return result;
		}
		/// <summary>
		/// Packs seven booleans into one byte, in an order that does not follow the parameter
		/// order: d=1, e=2, f=4, h=8, j=16, b=32, c=64. The top bit is never set. E.g. b and d true
		/// with all others false gives 32 + 1 = 33.
		/// </summary>
		public static byte BuildFlags(bool b, bool c, bool d, bool e, bool f, bool h, bool j)
		{
			byte flags = 0;
			byte result;
			bool skip = !d;
			if (!skip)
			{
				flags |= 1;
			}
			skip = !e;
			if (!skip)
			{
				flags |= 2;
			}
			skip = !f;
			if (!skip)
			{
				flags |= 4;
			}
			skip = !h;
			if (!skip)
			{
				flags |= 8;
			}
			skip = !j;
			if (!skip)
			{
				flags |= 16;
			}
			skip = !b;
			if (!skip)
			{
				flags |= 32;
			}
			skip = !c;
			if (!skip)
			{
				flags |= 64;
			}
			result = flags;
			return result;
		}
		/// <summary>
		/// Null input yields a new empty array. Elements already of type ExtendedDescriptor are
		/// reused as the same objects; others are wrapped via FromDescriptor with their own
		/// ordinal, the schema name in both the schema and catalog slots, and the display name in
		/// both the display and table slots. A null element reaches columns[i].GetOrdinal() and
		/// throws NullReferenceException.
		/// </summary>
		public static ExtendedDescriptor[] ConvertAll(ColumnMetadata[] columns)
		{
			ExtendedDescriptor[] converted;
			ExtendedDescriptor[] result;
			bool skip = !(columns == null);
			if (!skip)
			{
				result = new ExtendedDescriptor[0];
			}
			else
			{
				converted = new ExtendedDescriptor[columns.Length];
				for (int i = 0; i < columns.Length; i++)
				{
					skip = !(columns[i] is ExtendedDescriptor);
					if (!skip)
					{
						converted[i] = (ExtendedDescriptor)columns[i];
					}
					else
					{
						converted[i] = ExtendedDescriptor.FromDescriptor(columns[i].GetOrdinal(), columns[i].GetSchemaName(), columns[i].GetSchemaName(), columns[i].GetDisplayName(), columns[i].GetDisplayName(), columns[i]);
					}
				}
				result = converted;
			}
			return result;
		}
		/// <summary>
		/// Scans only even indices, where names sit, comparing with OrdinalIgnoreCase, and returns
		/// the index of the matching name or -1. With tryOther set and a key not already prefixed,
		/// it retries once as "OTHER:" + key, passing false so the recursion stops after one step.
		/// A null list or null key gives -1.
		/// </summary>
		private static int FindKeyIndex(System.Collections.Generic.IList<string> pairs, string key, bool tryOther)
		{
			bool skip = pairs == null || key == null;
			if (!skip)
			{
				int count = pairs.Count;
				for (int i = 0; i < count; i += 2)
				{
					string name = pairs[i];
					if (key.Equals(name, System.StringComparison.OrdinalIgnoreCase))
					{
						return i;
					}
				}
				// HasPrefix stops a second prefix: a key that already starts with "OTHER:" is not
				// retried as "OTHER:OTHER:...".
				skip = !tryOther || HasPrefix(key, "OTHER:");
				if (!skip)
				{
					return FindKeyIndex(pairs, "OTHER:" + key, false);
				}
			}
			return -1;
		}
		/// <summary>
		/// True only when text is longer than prefix, contains a ":", and starts with prefix
		/// ignoring case. Text equal to "OTHER:" itself returns false because the lengths match.
		/// </summary>
		private static bool HasPrefix(string text, string prefix)
		{
			bool result;
			bool check = text != null && prefix != null;
			if (!check)
			{
				result = false;
			}
			else
			{
				check = text.Length > prefix.Length;
				if (!check)
				{
					result = false;
				}
				else
				{
					check = !(text.IndexOf(":") == -1);
					if (!check)
					{
						result = false;
					}
					else
					{
						result = text.StartsWith(prefix, System.StringComparison.OrdinalIgnoreCase);
					}
				}
			}
			return result;
		}
		
		/// <summary>
		/// Returned by every ToKeyArray call on a null list.
		/// </summary>
		private static string[] EmptyArray = new string[0];
	}
}
namespace QueryEngine
{	internal class ExtendedDescriptor : ColumnMetadata
	{
		/// <summary>
		/// Copies every attribute of source except the names and ordinal given as arguments, and
		/// snapshots its facets through FlattenDescriptor into a new list.
		/// </summary>
		public static ExtendedDescriptor FromDescriptor(int ordinal, string schemaName, string catalogName, string displayName, string tableName, ColumnMetadata source)
		{
			ExtendedDescriptor result = new ExtendedDescriptor(ordinal, source.GetName(), source.GetQualifier(), schemaName, catalogName, displayName, tableName, source.GetPrecision(), source.GetScale(), source.GetMaxLength(), source.GetFieldSize(), source.GetStoreIndex(), source.IsAutoIncrement(), source.IsReadOnly(), source.IsNullable(), source.IsUnique(), source.IsIndexed(), source.IsHidden(), source.IsComputed(), source.GetStoreTypeName(), source.GetCollationName(), NameValueHelper.FlattenDescriptor(source));
			return result;
		}
		public override string GetCatalogName()
		{
			string result = catalogName;
			return result;
		}
		public override string GetTableName()
		{
			string result = tableName;
			return result;
		}
		
		/// <summary>
		/// The two values this subclass adds on top of ColumnMetadata; they back the GetCatalogName
		/// and GetTableName overrides.
		/// </summary>
		private string catalogName;
		private string tableName;
		/// <summary>
		/// Passes all shared values to the ColumnMetadata base; catalogName and tableName are not
		/// given to the base and are kept only here.
		/// </summary>
		public ExtendedDescriptor(int ordinal, string name, string qualifier, string schemaName, string catalogName, string displayName, string tableName, int precision, int scale, int maxLength, int fieldSize, int storeIndex, bool autoIncrement, bool readOnly, bool nullable, bool unique, bool indexed, bool hidden, bool computed, string storeTypeName, string collationName, System.Collections.Generic.IList<string> facets) : base(ordinal, name, qualifier, schemaName, displayName, precision, scale, maxLength, fieldSize, storeIndex, autoIncrement, readOnly, nullable, unique, indexed, hidden, computed, storeTypeName, collationName, facets)
		{
			this.catalogName = catalogName;
			this.tableName = tableName;
		}
	}
}
namespace QueryEngine
{	internal class ValueWrapper
	{
		public string GetValue()
		{
			string result = value;
			return result;
		}
		private readonly string value;
		public ValueWrapper(string value)
		{
			this.value = value;
		}
	}
}
namespace QueryEngine
{	internal class FunctionSignature
	{
		public virtual ExtendedDescriptor[] GetFunctions()
		{
			ExtendedDescriptor[] result = functions;
			return result;
		}
		public virtual kOY[] GetColumns()
		{
			kOY[] result = columns;
			return result;
		}
		/// <summary>
		/// Both getters return these stored arrays themselves, so callers can change their
		/// elements.
		/// </summary>
		private readonly ExtendedDescriptor[] functions;
		private readonly kOY[] columns;
		public FunctionSignature(ExtendedDescriptor[] functions, kOY[] columns)
		{
			this.functions = functions;
			this.columns = columns;
		}
	}
}
namespace QueryEngine
{	internal sealed class IndexDefinition : IValueSource
	{
		public short GetKind()
		{
			short result = kind;
			return result;
		}
		public string GetName()
		{
			string result = name;
			return result;
		}
		public string GetTableName()
		{
			string result = tableName;
			return result;
		}
		public string GetSchemaName()
		{
			string result = schemaName;
			return result;
		}
		public string GetDefaultValue()
		{
			string result = defaultValue;
			return result;
		}
		public string GetComment()
		{
			string result = comment;
			return result;
		}
		public string LookupValue(string key)
		{
			string result = NameValueHelper.LookupPair(properties, key);
			return result;
		}
		public string[] GetKeyArray()
		{
			string[] result = NameValueHelper.ToKeyArray(properties);
			return result;
		}
		
		
		private readonly short kind;
		private readonly string name;
		private readonly string tableName;
		private readonly string schemaName;
		private readonly string defaultValue;
		private readonly string comment;
		/// <summary>
		/// Name/value list read with case-insensitive names and the OTHER: fallback via
		/// NameValueHelper; kept by reference.
		/// </summary>
		private readonly System.Collections.Generic.IList<string> properties;
		public IndexDefinition(short kind, string name, string tableName, string schemaName, string defaultValue, string comment, System.Collections.Generic.IList<string> properties)
		{
			this.kind = kind;
			this.name = name;
			this.tableName = tableName;
			this.schemaName = schemaName;
			this.defaultValue = defaultValue;
			this.comment = comment;
			this.properties = properties;
		}
	}
}
namespace QueryEngine
{	internal class DataValue
	{
		/// <summary>
		/// Defaults: precision 16, scale 0, signed true. Each shorter constructor forwards to the
		/// five-argument one.
		/// </summary>
		public DataValue(string name, object value) : this(name, 16, 0, value)
		{
		}
		public DataValue(string name, int precision, object value) : this(name, precision, 0, value)
		{
		}
		public DataValue(string name, int precision, int scale, object value) : this(name, precision, scale, value, true)
		{
		}
		/// <summary>
		/// Null means FormatText uses the pattern "yyyy-MM-dd HH:mm:ss" for date values.
		/// </summary>
		private string dateFormat = null;
		public DataValue(string name, int precision, int scale, object value, bool signed)
		{
			this.name = name;
			this.precision = precision;
			this.scale = scale;
			this.value = value;
			this.signed = signed;
		}
		public string GetName()
		{
			string result = name;
			return result;
		}
		public void SetName(string name)
		{
			this.name = name;
		}
		public int GetPrecision()
		{
			int result = precision;
			return result;
		}
		public void SetPrecision(int precision)
		{
			this.precision = precision;
		}
		public int GetScale()
		{
			int result = scale;
			return result;
		}
		public object GetValue()
		{
			object result = value;
			return result;
		}
		public void SetValue(object value)
		{
			this.value = value;
		}
		public void SetScale(int scale)
		{
			this.scale = scale;
		}
		public void SetDateFormat(string format)
		{
			dateFormat = format;
		}
		/// <summary>
		/// Same as FormatText with the invariant culture, so decimals print with "." whatever the
		/// current culture is.
		/// </summary>
		public string ToText()
		{
			string result = FormatText(System.Globalization.CultureInfo.InvariantCulture);
			return result;
		}
		/// <summary>
		/// A null value gives null, a string is returned unchanged with no culture or pattern
		/// applied, and everything else goes through FormatValue with the date pattern and the
		/// signed flag.
		/// </summary>
		public string FormatText(System.Globalization.CultureInfo culture)
		{
			string result;
			bool skip = !(value == null);
			if (!skip)
			{
				result = null;
			}
			else
			{
				skip = !(value is string);
				if (!skip)
				{
					result = (string)value;
				}
				else
				{
					result = FormatValue(value, culture, dateFormat != null ? dateFormat : "yyyy-MM-dd HH:mm:ss", signed);
				}
			}
			return result;
		}
		/// <summary>
		/// New DataValue with the same name, precision, scale, value reference and signed flag.
		/// dateFormat is not carried over, so the clone uses the default date pattern until
		/// SetDateFormat is called on it.
		/// </summary>
		public object Clone()
		{
			object result = new DataValue(name, precision, scale, value, signed);
			return result;
		}
		
		/// <summary>
		/// Lower-case hex digit table indexed by nibble value, shared by StreamToHex and
		/// BytesToHex.
		/// </summary>
		private static char[] HexDigits = new char[]{'0', '1', '2', '3', '4', '5', '6', '7', '8', '9', 'a', 'b', 'c', 'd', 'e', 'f'};
		private string name;
		private int precision;
		private int scale;
		private object value;
		/// <summary>
		/// When false, FormatValue prints negative sbyte, short, int and long values as their
		/// unsigned bit patterns.
		/// </summary>
		private bool signed;
		/// <summary>
		/// Rewrites negative integers first when signed is false, then picks text by type in a
		/// fixed order: DateTimeValue, DateTime, IFormattable, IByteStream, byte[], then ToString.
		/// The order matters because a DateTime is also IFormattable and would lose the date
		/// pattern if tested later.
		/// </summary>
		private static string FormatValue(object value, System.Globalization.CultureInfo culture, string format, bool signed)
		{
			string result = null;
			bool skip = !(value == null);
			if (!skip)
			{
				result = "";
			}
			else
			{
				// Only negative values are rewritten; non-negative ones and other types keep their
				// form. sbyte -1 becomes int 255, short -1 becomes int 65535, int -1 becomes long
				// 4294967295 and long -1 becomes ulong 18446744073709551615.
				skip = signed;
				if (!skip)
				{
					skip = !(value is sbyte) || !((sbyte)value < 0);
					if (!skip)
					{
						value = (sbyte)value & 255;
					}
					else
					{
						skip = !(value is short) || !((short)value < 0);
						if (!skip)
						{
							value = (short)value & 65535;
						}
						else
						{
							skip = !(value is int) || !((int)value < 0);
							if (!skip)
							{
								value = (int)value & 4294967295L;
							}
							else
							{
								skip = !(value is long) || !((long)value < 0L);
								if (!skip)
								{
									value = (ulong)(long)value;
								}
							}
						}
					}
				}
				// The rewritten values are boxed int, long or ulong, all IFormattable, so they
				// print through the culture branch below.
				skip = !(value is DateTimeValue);
				if (!skip)
				{
					result = ((DateTimeValue)value).rD(format);
				}
				else
				{
					skip = !(value is System.DateTime);
					if (!skip)
					{
						result = ((System.DateTime)value).ToString(format, culture);
					}
					else
					{
						skip = !(value is System.IFormattable);
						if (!skip)
						{
							// A null format means the general format, e.g. 1.5 prints as "1,5"
							// under a culture that uses comma decimals.
							result = ((System.IFormattable)value).ToString(null, culture);
						}
						else
						{
							bool converted = false;
							skip = !(value is IByteStream);
							if (!skip)
							{
								// Any exception while reading the stream leaves converted false,
								// so the value falls through to the byte[] test and then to
								// ToString.
								try
								{
									result = StreamToHex((IByteStream)value);
									converted = true;
								}
								catch (System.Exception)
								{
									converted = false;
								}
							}
							if (!converted)
							{
								skip = !(value is byte[]);
								if (!skip)
								{
									result = BytesToHex((byte[])value);
								}
								else
								{
									result = value.ToString();
								}
							}
						}
					}
				}
			}
			return result;
		}
		/// <summary>
		/// Reads in 1024-byte chunks while stream.d returns a positive count and writes two hex
		/// digits per byte, high nibble first; e.g. byte 171 gives "a" then "b".
		/// </summary>
		private static string StreamToHex(IByteStream stream)
		{
			TextBuilder builder = new TextBuilder();
			byte[] buffer = new byte[1024];
			int count;
			string result;
			while ((count = stream.d(buffer, 0, buffer.Length)) > 0)
			{
				for (int i = 0; i < count; i++)
				{
					builder.NV(HexDigits[(buffer[i] & 240) >> 4]);
					builder.NV(HexDigits[buffer[i] & 15]);
				}
			}
			result = builder.ToString();
			return result;
		}
		/// <summary>
		/// Null gives an empty string; otherwise the output is twice the array length, e.g. {0x0F,
		/// 0xA0} gives "0fa0".
		/// </summary>
		private static string BytesToHex(byte[] bytes)
		{
			TextBuilder builder;
			string result;
			bool skip = !(bytes == null);
			if (!skip)
			{
				result = "";
			}
			else
			{
				builder = new TextBuilder();
				for (int i = 0; i < bytes.Length; i++)
				{
					builder.NV(HexDigits[(bytes[i] & 240) >> 4]);
					builder.NV(HexDigits[bytes[i] & 15]);
				}
				result = builder.ToString();
			}
			return result;
		}
	}
}
namespace QueryEngine
{	internal sealed class DataValueCollection : ColumnList<DataValue>
	{
		public DataValueCollection()
		{
		}
		public DataValueCollection(int capacity) : base(capacity)
		{
		}
		/// <summary>
		/// Deep copy: each DataValue is cloned into a new collection built with the capacity
		/// constructor from C(), and the sequence from n() is disposed in finally even if a Clone
		/// throws.
		/// </summary>
		public override object CloneAll()
		{
			DataValueCollection copy = new DataValueCollection(C());
			DataValue item;
			object result;
			ItemSequence<DataValue> items = this.n();
			bool skip;
			try
			{
				while (items.MoveNext())
				{
					item = items.Current;
					copy.Add((DataValue)item.Clone());
				}
			}
			finally
			{
				skip = items == null;
				if (!skip)
				{
					((System.IDisposable)items).Dispose();
				}
			}
			result = copy;
			return result;
		}
		/// <summary>
		/// One shared static instance; anything added to it is seen by every user of Instance.
		/// </summary>
		public static DataValueCollection Instance = new DataValueCollection();
	}
}
namespace QueryEngine
{	internal sealed class NamedDescriptor : IValueSource
	{
		/// <summary>
		/// Keeps source.keys by reference; only name and description change.
		/// </summary>
		public static NamedDescriptor Rename(NamedDescriptor source, string name, string description)
		{
			NamedDescriptor result = new NamedDescriptor(name, description, source.keys);
			return result;
		}
		public string GetName()
		{
			string result = name;
			return result;
		}
		public string GetDescription()
		{
			string result = description;
			return result;
		}
		public string LookupValue(string key)
		{
			string result = NameValueHelper.LookupPair(keys, key);
			return result;
		}
		public string[] GetKeyArray()
		{
			string[] result = NameValueHelper.ToKeyArray(keys);
			return result;
		}
		
		public readonly string name;
		public readonly string description;
		public readonly System.Collections.Generic.IList<string> keys;
		public NamedDescriptor(string name, string description, System.Collections.Generic.IList<string> keys)
		{
			this.name = name;
			this.description = description;
			this.keys = keys;
		}
	}
}
namespace QueryEngine
{	internal sealed class ModuleDescriptor : IValueSource
	{
		/// <summary>
		/// hidden and comment come from the arguments; only properties is shared with source.
		/// </summary>
		public static ModuleDescriptor CopyWith(ModuleDescriptor source, string name, string title, string category, string owner, bool hidden, string comment)
		{
			ModuleDescriptor result = new ModuleDescriptor(name, title, category, owner, hidden, comment, source.properties);
			return result;
		}
		public string GetName()
		{
			string result = name;
			return result;
		}
		public string GetTitle()
		{
			string result = title;
			return result;
		}
		public string GetCategory()
		{
			string result = category;
			return result;
		}
		public string GetOwner()
		{
			string result = owner;
			return result;
		}
		public bool IsHidden()
		{
			bool result = this.hidden;
			return result;
		}
		public string GetComment()
		{
			string result = comment;
			return result;
		}
		public string LookupValue(string key)
		{
			string result = NameValueHelper.LookupPair(properties, key);
			return result;
		}
		public string[] GetKeyArray()
		{
			string[] result = NameValueHelper.ToKeyArray(properties);
			return result;
		}
		
		
		
		private readonly string name;
		private readonly string title;
		private readonly string category;
		private readonly string owner;
		private readonly string comment;
		private readonly bool hidden;
		private readonly System.Collections.Generic.IList<string> properties;
		/// <summary>
		/// hidden defaults to false.
		/// </summary>
		public ModuleDescriptor(string name, string title, string category, string owner, string comment, System.Collections.Generic.IList<string> properties) : this(name, title, category, owner, false, comment, properties)
		{
		}
		public ModuleDescriptor(string name, string title, string category, string owner, bool hidden, string comment, System.Collections.Generic.IList<string> properties)
		{
			this.name = name;
			this.title = title;
			this.category = category;
			this.owner = owner;
			this.hidden = hidden;
			this.comment = comment;
			this.properties = properties;
		}
		internal static int[] LookupTable;
	}
}
namespace QueryEngine
{	internal sealed class ScanSettings : IValueSource
	{
		/// <summary>
		/// Every field comes from the arguments except properties, which is the source's own list
		/// object.
		/// </summary>
		public static ScanSettings CopyWithOverrides(ScanSettings source, int mode, string name, string text, string title, string kind, string unit, int width, int height, int depth, int limit, int offset, bool enabled, bool visible, string prefix, string suffix)
		{
			ScanSettings result = new ScanSettings(mode, name, text, title, kind, unit, width, height, depth, limit, offset, enabled, visible, prefix, suffix, source.properties);
			return result;
		}
		public int GetMode()
		{
			int result = mode;
			return result;
		}
		public string GetName()
		{
			string result = name;
			return result;
		}
		public string GetText()
		{
			string result = text;
			return result;
		}
		public string GetTitle()
		{
			string result = this.title;
			return result;
		}
		public string GetKind()
		{
			string result = kind;
			return result;
		}
		public string GetUnit()
		{
			string result = unit;
			return result;
		}
		public int GetWidth()
		{
			int result = width;
			return result;
		}
		public int GetHeight()
		{
			int result = this.height;
			return result;
		}
		public int GetDepth()
		{
			int result = depth;
			return result;
		}
		public int GetLimit()
		{
			int result = limit;
			return result;
		}
		public int GetOffset()
		{
			int result = offset;
			return result;
		}
		public bool IsEnabled()
		{
			bool result = enabled;
			return result;
		}
		public bool IsVisible()
		{
			bool result = visible;
			return result;
		}
		public string GetPrefix()
		{
			string result = prefix;
			return result;
		}
		public string GetSuffix()
		{
			string result = this.suffix;
			return result;
		}
		public string LookupValue(string key)
		{
			string result = NameValueHelper.LookupPair(properties, key);
			return result;
		}
		public string[] GetKeyArray()
		{
			string[] result = NameValueHelper.ToKeyArray(properties);
			return result;
		}
		
		private readonly int mode;
		private readonly string name;
		private readonly string text;
		private readonly string title;
		private readonly string kind;
		private readonly string unit;
		private readonly int width;
		private readonly int height;
		private readonly int depth;
		private readonly int limit;
		private readonly int offset;
		private readonly bool enabled;
		private readonly bool visible;
		private readonly string prefix;
		private readonly string suffix;
		private readonly System.Collections.Generic.IList<string> properties;
		public ScanSettings(int mode, string name, string text, string title, string kind, string unit, int width, int height, int depth, int limit, int offset, bool enabled, bool visible, string prefix, string suffix, System.Collections.Generic.IList<string> properties)
		{
			this.mode = mode;
			this.name = name;
			this.text = text;
			this.title = title;
			this.kind = kind;
			this.unit = unit;
			this.width = width;
			this.height = height;
			this.depth = depth;
			this.limit = limit;
			this.offset = offset;
			this.enabled = enabled;
			this.visible = visible;
			this.prefix = prefix;
			this.suffix = suffix;
			this.properties = properties;
		}
	}
}
namespace QueryEngine
{	internal class SessionContext
	{
		public SqlText GetSession()
		{
			SqlText result = this.session;
			return result;
		}
		public void SetSession(SqlText session)
		{
			this.session = session;
		}
		public int GetId()
		{
			int result = id;
			return result;
		}
		/// <summary>
		/// Replaces the table reference; values stays null until this is called.
		/// </summary>
		public void SetValues(SynchronizedTable<string, object> values)
		{
			this.values = values;
		}
		public SynchronizedTable<string, object> GetValues()
		{
			SynchronizedTable<string, object> result = values;
			return result;
		}
		public string GetName()
		{
			string result = this.name;
			return result;
		}
		public string GetLabel()
		{
			string result = label;
			return result;
		}
		private SqlText session;
		private readonly int id;
		private SynchronizedTable<string, object> values;
		private string name = "";
		private string label = "";
		/// <summary>
		/// Always takes a generated name from the shared counter.
		/// </summary>
		public SessionContext(SqlText session, int id)
		{
			this.session = session;
			this.id = id;
			this.name = NextName();
		}
		/// <summary>
		/// A null or empty name falls back to a generated one, so every context ends up with a
		/// non-empty name.
		/// </summary>
		public SessionContext(SqlText session, int id, string name)
		{
			this.session = session;
			this.id = id;
			bool skip = name == null || !(name.Length > 0);
			if (!skip)
			{
				this.name = name;
			}
			else
			{
				this.name = NextName();
			}
		}
		/// <summary>
		/// Same naming rule as the three-argument constructor; label is stored even when null,
		/// replacing the empty default.
		/// </summary>
		public SessionContext(SqlText session, int id, string name, string label)
		{
			this.session = session;
			this.id = id;
			this.label = label;
			bool skip = name == null || !(name.Length > 0);
			if (!skip)
			{
				this.name = name;
			}
			else
			{
				this.name = NextName();
			}
		}
		/// <summary>
		/// Returns the shared counter's value from before the increment, under counterLock so
		/// concurrent constructors get distinct numbers. Once the counter reaches 32767 that value
		/// is still returned, then the counter resets to 0 and is incremented, so names run 0, 1,
		/// ..., 32767, 1, 2, ...; "0" appears only on first use.
		/// </summary>
		private string NextName()
		{
			int current;
			bool lockTaken = false;
			string result;
			object lockObject = default;
			bool skip;
			try
			{
				System.Threading.Monitor.Enter(lockObject = counterLock, ref lockTaken);
				current = counter;
				skip = counter < 32767;
				if (!skip)
				{
					counter = 0;
				}
				counter++;
				result = string.Concat((object)current);
			}
			finally
			{
				skip = !lockTaken;
				if (!skip)
				{
					System.Threading.Monitor.Exit(lockObject);
				}
			}
			return result;
		}
		/// <summary>
		/// Static, so numbering is shared by all SessionContext instances; read and written only
		/// inside NextName under counterLock.
		/// </summary>
		private static int counter = 0;
		private static object counterLock = new object();
	}
}
namespace QueryEngine
{	internal sealed class CacheKey : IValueSource
	{
		/// <summary>
		/// properties is shared with source; alias, expression, domain and distinct can change
		/// without affecting equality.
		/// </summary>
		public static CacheKey CopyWith(CacheKey source, string schema, string table, string column, string alias, string expression, string domain, bool distinct)
		{
			CacheKey result = new CacheKey(schema, table, column, alias, expression, domain, distinct, source.properties);
			return result;
		}
		public string GetSchema()
		{
			string result = schema;
			return result;
		}
		public string GetTable()
		{
			string result = this.table;
			return result;
		}
		public string GetColumn()
		{
			string result = column;
			return result;
		}
		public string GetAlias()
		{
			string result = alias;
			return result;
		}
		public string GetExpression()
		{
			string result = expression;
			return result;
		}
		public string GetDomain()
		{
			string result = domain;
			return result;
		}
		public bool IsDistinct()
		{
			bool result = distinct;
			return result;
		}
		public string LookupValue(string key)
		{
			string result = NameValueHelper.LookupPair(properties, key);
			return result;
		}
		public string[] GetKeyArray()
		{
			string[] result = NameValueHelper.ToKeyArray(properties);
			return result;
		}
		/// <summary>
		/// Equality looks only at schema, table and column; two keys that differ just in alias,
		/// expression, domain, distinct or properties are equal. Non-CacheKey objects, including
		/// null, are unequal.
		/// </summary>
		public override bool Equals(object other)
		{
			CacheKey key;
			bool result;
			bool skip = !(other is CacheKey);
			if (!skip)
			{
				key = (CacheKey)other;
				result = SameText(this.GetSchema(), key.GetSchema()) && SameText(this.GetTable(), key.GetTable()) && SameText(GetColumn(), key.GetColumn());
			}
			else
			{
				result = false;
			}
			return result;
		}
		/// <summary>
		/// A null first string matches only a null second; otherwise the comparison is done by
		/// StringUtil2.k.
		/// </summary>
		private bool SameText(string first, string second)
		{
			bool result;
			bool skip = !(first == null);
			if (!skip)
			{
				result = second == null;
			}
			else
			{
				result = StringUtil2.k(first, second);
			}
			return result;
		}
		/// <summary>
		/// Combines the same three fields as Equals with 17 and 31 and wrap-around arithmetic,
		/// hashing each with OrdinalIgnoreCase and null as 0, so keys differing only in letter case
		/// hash alike. With all three null the result is 17*31*31*31 = 506447.
		/// </summary>
		public override int GetHashCode()
		{
			int result = 17;
			unchecked
			{
				result = result * 31 + (schema == null ? 0 : System.StringComparer.OrdinalIgnoreCase.GetHashCode(schema));
				result = result * 31 + (table == null ? 0 : System.StringComparer.OrdinalIgnoreCase.GetHashCode(table));
				result = result * 31 + (column == null ? 0 : System.StringComparer.OrdinalIgnoreCase.GetHashCode(column));
			}
			return result;
		}
		
		private readonly string schema;
		private readonly string table;
		private readonly string column;
		private readonly string alias;
		private readonly string expression;
		private readonly string domain;
		private readonly bool distinct;
		private readonly System.Collections.Generic.IList<string> properties;
		public CacheKey(string schema, string table, string column, string alias, string expression, string domain, bool distinct, System.Collections.Generic.IList<string> properties)
		{
			this.schema = schema;
			this.table = table;
			this.column = column;
			this.alias = alias;
			this.expression = expression;
			this.domain = domain;
			this.distinct = distinct;
			this.properties = properties;
		}
	}
}
namespace QueryEngine
{	internal class AbsFunction2 : FunctionBase
	{
		public AbsFunction2() : base("ABS", 8, 1, 1)
		{
		}
		/// <summary>
		/// When the check on args[0] fails the result is null; otherwise the value from lm goes to
		/// Math.Abs and is returned as a boxed double without passing through S, e.g. -2.5 gives
		/// 2.5.
		/// </summary>
		public override object Evaluate(EvaluationContextBase context, object[] args)
		{
			L(args);
			double number;
			object result;
			bool hasValue = !this.g(args[0]);
			if (!hasValue)
			{
				result = null;
			}
			else
			{
				number = FunctionBase.ValueCast.lm(args[0], 0.0);
				result = System.Math.Abs(number);
			}
			return result;
		}
	}
}
namespace QueryEngine
{	internal class AcosFunction2 : FunctionBase
	{
		public AcosFunction2() : base("ACOS", 8, 1, 1)
		{
		}
		/// <summary>
		/// Computes only for inputs in [-1, 1]; values outside give null instead of the NaN
		/// Math.Acos would return. The -2.0 given to lm lies outside that range, so if lm yields it
		/// the result is null too. E.g. 0.5 gives S applied to about 1.0472.
		/// </summary>
		public override object Evaluate(EvaluationContextBase context, object[] args)
		{
			L(args);
			double number;
			object result;
			bool hasValue = !this.g(args[0]);
			if (!hasValue)
			{
				result = null;
			}
			else
			{
				number = FunctionBase.ValueCast.lm(args[0], -2.0);
				// True when number lies within [-1, 1], inclusive at both ends; only then does the
				// else branch compute.
				bool outOfRange = !(-1.0 > number) && !(number > 1.0);
				if (!outOfRange)
				{
					result = null;
				}
				else
				{
					result = S(System.Math.Acos(number));
				}
			}
			return result;
		}
	}
}
namespace QueryEngine
{	internal class AsciiFunction2 : FunctionBase
	{
		public AsciiFunction2() : base("ASCII", 11, 1, 1)
		{
		}
		/// <summary>
		/// Returns the UTF-16 code of the first character as a boxed int, or 0 for an empty string;
		/// e.g. "Abc" gives 65. The code is not capped at 255, so "é" gives 233 and "€" gives 8364.
		/// </summary>
		public override object Evaluate(EvaluationContextBase context, object[] args)
		{
			L(args);
			string text;
			object result;
			bool hasValue = !this.g(args[0]);
			if (!hasValue)
			{
				result = null;
			}
			else
			{
				text = FunctionBase.ValueCast.ll(args[0], "\0");
				int code;
				if (text.Length <= 0)
				{
					code = 0;
				}
				else
				{
					code = text[0];
				}
				result = code;
			}
			return result;
		}
	}
}
namespace QueryEngine
{	internal class AsinFunction2 : FunctionBase
	{
		public AsinFunction2() : base("ASIN", 8, 1, 1)
		{
		}
		/// <summary>
		/// Same null rule as ABS; Math.Asin's result goes through S, e.g. 1 gives S of about
		/// 1.5708.
		/// </summary>
		public override object Evaluate(EvaluationContextBase context, object[] args)
		{
			L(args);
			double number;
			object result;
			bool hasValue = !this.g(args[0]);
			if (!hasValue)
			{
				result = null;
			}
			else
			{
				number = FunctionBase.ValueCast.lm(args[0], 0.0);
				result = S(System.Math.Asin(number));
			}
			return result;
		}
	}
}
namespace QueryEngine
{	internal class AtanFunction2 : FunctionBase
	{
		public AtanFunction2() : base("ATAN", 8, 1, 1)
		{
		}
		/// <summary>
		/// E.g. 1 gives S of about 0.7854, a quarter of pi.
		/// </summary>
		public override object Evaluate(EvaluationContextBase context, object[] args)
		{
			L(args);
			double number;
			object result;
			bool hasValue = !this.g(args[0]);
			if (!hasValue)
			{
				result = null;
			}
			else
			{
				number = FunctionBase.ValueCast.lm(args[0], 0.0);
				result = S(System.Math.Atan(number));
			}
			return result;
		}
	}
}
namespace QueryEngine
{	internal class Atan2Function2 : FunctionBase
	{
		public Atan2Function2() : base("ATN2", 8, 2, 2)
		{
		}
		/// <summary>
		/// Both arguments must pass the check or the result is null. args[0] is y and args[1] is x,
		/// matching Math.Atan2(y, x); e.g. (1, -1) gives S of about 2.3562, an angle in the second
		/// quadrant.
		/// </summary>
		public override object Evaluate(EvaluationContextBase context, object[] args)
		{
			L(args);
			double y, x;
			object result;
			bool hasValues = !this.g(args[0]) && !this.g(args[1]);
			if (!hasValues)
			{
				result = null;
			}
			else
			{
				y = FunctionBase.ValueCast.lm(args[0], 0.0);
				x = FunctionBase.ValueCast.lm(args[1], 0.0);
				result = S(System.Math.Atan2(y, x));
			}
			return result;
		}
	}
}
namespace QueryEngine
{	internal class CeilingFunction2 : FunctionBase
	{
		public CeilingFunction2() : base("CEILING", 11, 1, 255)
		{
		}
		/// <summary>
		/// Rounds up via Math.Ceiling and converts with lP and 0; e.g. 2.1 and -2.1 become 3.0 and
		/// -2.0 before that conversion.
		/// </summary>
		public override object Evaluate(EvaluationContextBase context, object[] args)
		{
			L(args);
			double number;
			object result;
			bool hasValue = !this.g(args[0]);
			if (!hasValue)
			{
				result = null;
			}
			else
			{
				number = FunctionBase.ValueCast.lm(args[0], 0.0);
				result = FunctionBase.ValueCast.lP((object)System.Math.Ceiling(number), 0);
			}
			return result;
		}
	}
}
namespace QueryEngine
{	internal class CharFunction2 : FunctionBase
	{
		public CharFunction2() : base("CHAR", 16, 1, 1)
		{
		}
		/// <summary>
		/// Only codes 0 through 255 produce a one-character string, e.g. 65 gives "A" and 233 gives
		/// "é"; codes outside that range give null. The -1 given to lP is outside the range, so if
		/// lP yields it the result is null.
		/// </summary>
		public override object Evaluate(EvaluationContextBase context, object[] args)
		{
			L(args);
			int code;
			object result;
			bool hasValue = !this.g(args[0]);
			if (!hasValue)
			{
				result = null;
			}
			else
			{
				code = FunctionBase.ValueCast.lP(args[0], -1);
				bool outOfRange = code < 0 || code > 255;
				if (!outOfRange)
				{
					result = string.Concat((object)(char)code);
				}
				else
				{
					result = null;
				}
			}
			return result;
		}
	}
}
