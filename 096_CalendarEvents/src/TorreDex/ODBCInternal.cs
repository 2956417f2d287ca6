using System;            // TORMENEX
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Diagnostics.CodeAnalysis;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Runtime.Versioning;
using System.Security;
using System.Security.Permissions;


namespace TorreDex {
	/// <summary>
	/// Pairs a driver-side concise type with its standard verbose type code and interval subcode,
	/// and optionally the TypeInfo row it came from. All values are fixed at construction and
	/// exposed read-only.
	/// </summary>
	internal sealed class TypeIdentityItem<TConciseType> {
		private TConciseType conciseType;
		private short verbose;
		private short intervalCode;
		private bool isSupported;
		private TypeInfo typeInfo;
		
		public TypeIdentityItem(TConciseType conciseType,
							short verbose,
							short intervalCode) {
			this.conciseType = conciseType;
			this.verbose = verbose;
			this.intervalCode = intervalCode;
			// Neither constructor sets this to false, so IsSupported is true for every item.
			this.isSupported = true;
			// This constructor takes no TypeInfo argument, so the field is assigned its own
			// default and TypeInfo stays null for items built here.
			this.typeInfo = typeInfo;
		}

		/// <summary>
		/// typeInfo must not be null; its fields are read before anything is stored, so a null
		/// argument throws a NullReferenceException.
		/// </summary>
		public TypeIdentityItem(TConciseType type, TypeInfo typeInfo) {
			this.conciseType = type;
			// The verbose code comes from sql_data_type, not data_type; the two can differ for
			// datetime and interval types, where the subtype is held separately in
			// sql_datetime_sub.
			this.verbose = typeInfo.sql_data_type;
			// A null datetime subcode is stored as 0, so IntervalCode reads 0 both for types
			// without a subcode and for a subcode of 0.
			this.intervalCode = (typeInfo.sql_datetime_sub != null ? (short)typeInfo.sql_datetime_sub : (short)0);
			this.isSupported = true;
			this.typeInfo = typeInfo;
		}

		public TConciseType ConciseType { 
			get {
				return conciseType;
			}
		}

		public short Verbose { 
			get {
				return verbose;
			}
		}

		public short IntervalCode { 
			get {
				return intervalCode;
			}
		}

		public bool IsSupported { 
			get {
				return isSupported;
			}
		}

		public TypeInfo TypeInfo {
			get {
				return typeInfo;
			}
		}
	}

	/// <summary>
	/// One row of type metadata with fields named after the type-info result columns. Nullable
	/// fields stand for columns that may be NULL for a given type.
	/// </summary>
	internal sealed class TypeInfo {
		/// <summary>String representing the name of the data type corresponding to this <see cref="DataRow"/>. For example, this contains "CHAR", "VARCHAR", "BIT", "MONEY", etc.</summary>
		public string type_name;

		/// <summary>SQL data type code of the type named in the <b>TYPE_NAME</b> field.</summary>
		public short data_type;

		/// <summary>The maximum length for a character or graphic data type, or the precision for the indicated decimal or numeric data type</summary>
		public int column_size;

		/// <summary>Character or characters used to prefix a literal; for example, a single quotation mark ('') for character data types or 0x for binary data types, is returned. NULL is returned for data types where a literal prefix is not applicable.</summary>
		public string literal_prefix;

		/// <summary>Character or characters used to terminate a literal; for example, a single quotation mark ('') for character data types is returned. NULL is returned for data types where a literal suffix is not applicable.</summary>
		public string literal_suffix;

		/// <summary>List of keywords, separated by commas, corresponding to each create parameter used in creating the data type as returned in <b>TYPE_NAME</b>. For example, the <b>CREATE_PARAMS</b> for NCHAR would be "Length". <see cref="DBNull"/> is returned for data types that do not have create params such as INTEGER.</summary>
		public string create_params;
		/// <summary>Specifies whether the data type accepts a NULL value.</summary>
		public short nullable;

		/// <summary>Specifies whether a character data type is case-sensitive.</summary>
		public short case_sensitive;

		/// <summary>Indicates how the data type can be used in a WHERE clause.</summary>
		public short searchable;

		/// <summary>Specifies whether a numeric data type is unsigned. <b>NULL</b> is returned for nonnumeric data types.</summary>
		public short? unsigned_attribute;

		/// <summary>Specifies whether a numeric data type has predefined fixed precision and scale (which would be true of a MONEY data type, for example).</summary>
		public short fixed_prec_scale;

		/// <summary>True if the column is autoincrementing. NULL is returned for non-numeric data types that cannot be autoincrementing.</summary>
		public short? auto_unique_value;

		/// <summary>Localized version of the data source-dependent name of the data type. NULL is returned if a localized name is not supported by the data source.</summary>
		public string local_type_name;

		/// <summary>Minimum scale of the data type on the data source. If a data type has a fixed scale, then MINIMUM_SCALE is the same as MAXIMUM_SCALE. NULL is returned where scale is not applicable.</summary>
		public short? minimum_scale;

		/// <summary>Maximum scale of the data type on the data source. NULL is returned where scale is not applicable.</summary>
		public short? maximum_scale;

		/// <summary>The SQL data type code of the type. For datetime and interval data types, the specific subtype is given in the <b>SQL_DATETIME_SUB</b> field.</summary>
		public short sql_data_type;

		/// <summary>When the val for the <b>SQL_DATA_TYPE</b> field is of datetime or interval data type; the subcode for the specific data type for that datetime or interval data type is given here otherwise, this field is null.</summary>
		public short? sql_datetime_sub;

		/// <summary>Radix of the column size for numeric data types: 2 when the size is a number of bits, 10 when it is a number of decimal digits. NULL is returned for data types where it is not applicable.</summary>
		public int? num_prec_radix;

		/// <summary>If the data type is an interval data type, the column value is the maximum number of digits allowed in the leading field (the interval leading precision). <b>NULL</b> is returned for all other data types.</summary>
		public short? interval_precision;

		/// <summary>Constructs a default schema data type object.</summary>
		public TypeInfo() {
			// An empty name and a data type of 0 are placeholders; both columns are required, so
			// callers are expected to overwrite them.
			this.type_name = string.Empty;			// Type_name is required in the ODBC data source reference table.
			this.data_type = 0;						// Data_type is required in the ODBC data source reference table.
			this.column_size = 0;
			this.literal_prefix = null;
			this.literal_suffix = null;
			this.create_params = null;
			// By default a type accepts NULL, is not case-sensitive and can be used with any
			// comparison in a WHERE clause.
			this.nullable = 1 /* SQL_NULLABLE */;
			this.case_sensitive = 0 /* SQL_FALSE */;
			this.searchable = 2 /* SQL_SEARCHABLE */;
			// Nullable attributes start as null so that non-numeric or non-datetime types report
			// NULL rather than 0.
			this.unsigned_attribute = null;		// Is a null value if the data type corresponding to this TypeInfo object is non-numeric.
			this.fixed_prec_scale = 0;  /* SQL_FALSE */
			// This starts as 0 rather than null, so a type reports "not autoincrementing" unless a
			// caller changes it.
			this.auto_unique_value = 0; /* SQL_FALSE */
			this.local_type_name = null;
			this.minimum_scale = null;
			this.maximum_scale = null;
			this.sql_data_type = 0;
			this.sql_datetime_sub = null;
			this.num_prec_radix = null;
			this.interval_precision = null;
		}
	} // sealed class TypeInfo.
} // namespace TorreDex
