/*
 * Holds one column's description in readonly fields, and every public constructor eventually
 * reaches the protected one. Most shorter overloads fill defaults such as position -1 and empty
 * catalog, name and schema, then go through the Hashtable overload. That overload adds precision
 * 0, packs the seven booleans into one byte with AttributeHelper.C and converts the overrides with
 * AttributeHelper.n. The static Derive and WithOverrides build new instances rather than changing
 * one. The Is... getters read single bits of that byte, while GetAttribute and GetAttributes query
 * the stored string list.
 */
using System.Collections;
using System.Collections.Generic;

namespace JiraConnector
{
	/// <summary>
	/// Immutable class to store information about a single column.
	/// </summary>
	public class ColumnMetadata : MetadataItem
	{
		/// <summary>
		/// Reaches the base constructor via the Hashtable overload with size 16, precision 0, scale
		/// 2000, max length 0 and flags 0; since size is not 1, precision stays 0.
		/// </summary>
		public ColumnMetadata(string dataTypeName, string typeNameAlias)
			: this(-1, "", "", "", "", dataTypeName, typeNameAlias, 16, 2000, 0, 0, false, false, false, true, true, false, 
				false, null, null, null)
		{
		}
		/// <summary>
		/// Only the type name, size and scale vary. For example, size 1 with scale 0 ends up with
		/// precision 1, because the base constructor raises a zero precision when size is 1.
		/// </summary>
		public ColumnMetadata(string dataTypeName, int size, int scale)
			: this(-1, "", "", "", "", dataTypeName, null, size, scale, 0, 0, false, false, false, true, true, false, 
				false, null, null, null)
		{
		}
		public ColumnMetadata(int position, string schema, string schemaAlias, string dataTypeName, string typeNameAlias, int size, int scale)
			: this(position, "", "", schema, schemaAlias, dataTypeName, typeNameAlias, size, scale, 0, 0, false, false, false, true, true, false, 
				false, null, null, null)
		{
		}
		public ColumnMetadata(string schema, string schemaAlias, string dataTypeName, string typeNameAlias, int size, int scale)
			: this(-1, "", "", schema, schemaAlias, dataTypeName, typeNameAlias, size, scale, 0, 0, false, false, false, true, true, false, 
				false, null, null, null)
		{
		}
		/// <summary>
		/// Copies every field of source except position, passing the byte and the list straight to
		/// the base constructor, so the clone shares source's list instance.
		/// </summary>
		public ColumnMetadata(int position, ColumnMetadata source)  //' clone ' 
			: this(position, source.catalog, source.name, source.schema, null, source.dataTypeName, null, 
				source.size, source.precision, source.scale, source.maxLength, source.flags, source.attributes, source.baseTable, source.baseColumn, source.enumValues)
		{
		}
		/// <summary>
		/// Reuses schema as the schema alias and the type name as the type alias.
		/// </summary>
		public ColumnMetadata(int position, string catalog, string name, string schema, string dataTypeName, 
			int size, int scale, int maxLength, int flags, 
			bool attribute1, bool attribute2, bool attribute3, bool attribute4, bool attribute5, bool attribute6, 
			bool attribute7, string baseTable, string baseColumn, Hashtable overrides)
			: this(position, catalog, name, schema, schema, dataTypeName, dataTypeName, 
				size, scale, maxLength, flags, attribute1, attribute2, attribute3, attribute4, attribute5, attribute6, 
				attribute7, baseTable, baseColumn, overrides)
		{
		}
		/// <summary>
		/// Supplies precision 0 and forwards everything else unchanged.
		/// </summary>
		public ColumnMetadata(int position, string catalog, string name, string schema, string schemaAlias, 
			string dataTypeName, string typeNameAlias, int size, int scale, int maxLength, int flags, 
			bool attribute1, bool attribute2, bool attribute3, bool attribute4, bool attribute5, bool attribute6, 
			bool attribute7, string baseTable, string baseColumn, Hashtable overrides)
			: this(position, catalog, name, schema, schemaAlias, dataTypeName, typeNameAlias, size, 0, scale, maxLength, flags, 
				attribute1, attribute2, attribute3, attribute4, attribute5, attribute6, attribute7, baseTable, baseColumn, overrides)
		{
		}
		/// <summary>
		/// AttributeHelper.n receives null as its first argument here, whereas WithOverrides passes
		/// an existing list.
		/// </summary>
		public ColumnMetadata(int position, string catalog, string name, string schema, string schemaAlias, 
			string dataTypeName, string typeNameAlias, int size, int precision, int scale, int maxLength, 
			int flags, bool attribute1, bool attribute2, bool attribute3, bool attribute4, bool attribute5, bool attribute6, 
			bool attribute7, string baseTable, string baseColumn, Hashtable overrides)
			: this(position, catalog, name, schema, schemaAlias, dataTypeName, typeNameAlias, size, precision, scale, maxLength, flags, 
				AttributeHelper.C(attribute1, attribute2, attribute3, attribute4, attribute5, attribute6, attribute7), baseTable, baseColumn, AttributeHelper.n(null, overrides))
		{
		}
		/// <summary>
		/// Takes the list as given, without going through AttributeHelper.n, and passes null for
		/// both aliases.
		/// </summary>
		public ColumnMetadata(int position, string catalog, string name, string schema, string dataTypeName, int size, int precision, 
			int scale, int maxLength, int flags, bool attribute1, bool attribute2, bool attribute3, bool attribute4, bool attribute5, bool attribute6, bool attribute7, 
			string baseTable, string baseColumn, IList<string> enumValues)
			: this(position, catalog, name, schema, null, dataTypeName, null, size, precision, 
				scale, maxLength, flags, AttributeHelper.C(attribute1, attribute2, attribute3, attribute4, attribute5, attribute6, attribute7), 
				baseTable, baseColumn, enumValues)
		{
		}

		//' base ctor ' 
		protected ColumnMetadata(int position, string catalog, string name, string schema, string schemaAlias, 
			string dataTypeName, string typeNameAlias, int size, int precision, int scale, int maxLength, 
			int flags, byte attributes, string baseTable, string baseColumn, IList<string> enumValues)
		{
			this.position = position; this.catalog = catalog; this.name = name; this.schema = schema; this.dataTypeName = dataTypeName; 
			// A column of size 1 with no precision gets precision 1. Size 1 with precision 0
			// stores 1, size 1 with precision 5 keeps 5, and size 10 with precision 0 keeps 0.
			this.size = size; this.precision = ((size == 1 && precision == 0) ? 1 : precision); 
			this.scale = scale; this.maxLength = maxLength; this.flags = flags; this.attributes = attributes; this.baseTable = baseTable; this.baseColumn = baseColumn; this.enumValues = enumValues;
		}

		//' clones and mutators ' 
		public static ColumnMetadata Derive(ColumnMetadata source, 
			int position, string catalog, string name, string schema, string schemaAlias, string dataTypeName, string typeNameAlias, 
			int size, int precision, int scale, int maxLength, int flags, bool attribute1, bool attribute2, bool attribute3, bool attribute4, bool attribute5, 
			bool attribute6, bool attribute7, string baseTable, string baseColumn
			)
		{
			// Every value comes from the arguments except the list, which is the same instance as
			// in source.
			ColumnMetadata result = new ColumnMetadata(position, catalog, name, schema, schemaAlias, dataTypeName, typeNameAlias, 
				size, precision, scale, maxLength, flags, AttributeHelper.C(attribute1, attribute2, attribute3, attribute4, attribute5, attribute6, attribute7), baseTable, baseColumn, source.enumValues);
			return result;
		}
		public static ColumnMetadata WithOverrides(ColumnMetadata source, Hashtable overrides)
		{
			// Keeps all of source's fields, including position and the packed byte, and replaces
			// only the list with AttributeHelper.n applied to the old list and the overrides.
			ColumnMetadata result = new ColumnMetadata(source.position, source.catalog, source.name, source.schema, null, source.dataTypeName, 
				null, source.size, source.precision, source.scale, source.maxLength, source.flags, source.attributes, source.baseTable, source.baseColumn, AttributeHelper.n(source.enumValues, overrides));
			return result;
		}

		//' Public Methods ' 
		public int GetPosition()
		{
			return this.position;
		}
		public string GetCatalog()
		{
			return this.catalog;
		}
		public string GetName()
		{
			return this.name;
		}
		public string GetSchema()
		{
			return this.schema;
		}
		/// <summary>
		/// Virtual and null here; derived types can supply a base catalog.
		/// </summary>
		public virtual string GetBaseCatalog()
		{
			return null;
		}
		public string GetDataTypeName()
		{
			return this.dataTypeName;
		}
		public virtual string GetBaseSchema()
		{
			return null;
		}
		public int GetSize()
		{
			return this.size;
		}
		public int GetPrecision()
		{
			return this.precision;
		}
		public int GetScale()
		{
			return this.scale;
		}
		public int GetMaxLength()
		{
			return this.maxLength;
		}
		public int GetFlags()
		{
			return this.flags;
		}
		public virtual string GetSystemDataType()
		{
			// Without a list there is nothing to look up, so null is returned before GetAttribute
			// runs.
			if (this.enumValues != null)
			{
				return this.GetAttribute("SystemDataType");
			}
			return null;
		}
		public bool IsFixedLength()
		{
			// Tests bit 32 of the packed byte; the other flag getters test bits 1, 2, 4, 8, 16 and
			// 64.
			return ((this.attributes & 32) != 0);
		}
		public bool IsLong()
		{
			return ((this.attributes & 64) != 0);
		}
		public bool IsNullable()
		{
			return ((this.attributes & 1) != 0);
		}
		public bool IsKey()
		{
			return ((this.attributes & 2) != 0);
		}
		public bool IsAutoIncrement()
		{
			return ((this.attributes & 4) != 0);
		}
		public bool IsReadOnly()
		{
			return ((this.attributes & 8) != 0);
		}
		public bool IsHidden()
		{
			return ((this.attributes & 16) != 0);
		}
		public string GetBaseTable()
		{
			return this.baseTable;
		}
		public string GetBaseColumn()
		{
			return this.baseColumn;
		}
		public string GetAttribute(string key)
		{
			return AttributeHelper.K(this.enumValues, key);
		}
		public string[] GetAttributes()
		{
			return AttributeHelper.i(this.enumValues);
		}

		/// <summary>
		/// Gives internal access to the raw list, the same instance the attribute lookups read.
		/// </summary>
		internal IList<string> GetEnumValues()
		{
			return this.enumValues;
		}

		//' Fields ' 
		protected readonly int position;
		protected readonly string catalog;
		protected readonly string name;
		protected readonly string schema;
		protected readonly string dataTypeName;
		protected readonly int size;
		protected readonly int precision;
		protected readonly int scale;
		protected readonly int maxLength;
		protected readonly int flags;
		/// <summary>
		/// Holds the flags tested by the Is... getters, bits 1 through 64.
		/// </summary>
		protected readonly byte attributes;
		protected readonly string baseTable;
		protected readonly string baseColumn;
		protected readonly IList<string> enumValues;
	}
}
