using System;
using System.Data;
using System.IO;
using BigQueryConnector;

namespace System.Data.CData.GoogleBigQuery
{
	/// <summary>
    /// Represents a parameter in GoogleBigQueryCommand based on the model of the DbParameter class introduced in ADO.NET 2.0.
	/// </summary>
	public class GoogleBigQueryParameter : BigQueryConnector.ProviderParameter, ICloneable
	{
		/// <summary>
		/// Constructs a new GoogleBigQueryParameter.
		/// </summary>
		public GoogleBigQueryParameter() : this(null)
		{
		}
		
		/// <summary>
		/// Constructs a new GoogleBigQueryParameter.
		/// </summary>
		public GoogleBigQueryParameter(string name, DbType dbType) : this(name)
		{
			// Setting DbType through the property marks it explicit, which stops SetValue from
			// inferring a type.
			this.DbType = dbType;
		}
		
		/// <summary>
		/// Constructs a new GoogleBigQueryParameter.
		/// </summary>
		public GoogleBigQueryParameter(string name, Object value) : this(name)
		{
			// The value goes through SetValue, so the type is inferred and byte arrays and streams
			// are wrapped.
			this.Value = value;
		}
		
		/// <summary>
		/// Constructs a new GoogleBigQueryParameter.
		/// </summary>
		public GoogleBigQueryParameter(string name, int value) : this(name)
		{
			this.Value = value;
		}
		
		/// <summary>
		/// Constructs a new GoogleBigQueryParameter.
		/// </summary>
		public GoogleBigQueryParameter(string name, Object value, DbType dbType) : this(name)
		{
			// The type is set before the value, so an explicit Binary type makes SetValue wrap
			// byte arrays and streams without re-inferring.
			this.DbType = dbType;
			this.Value = value;
		}

		/// <summary>
		/// Constructs a new GoogleBigQueryParameter.
		/// </summary>
		public GoogleBigQueryParameter(string name, DbType dbType, int size) : this(name)
		{
			// Size is set after the type so that a later byte array value is trimmed to this size.
			this.DbType = dbType;
			this.Size = size;
		}
		
		/// <summary>
		/// Constructs a new GoogleBigQueryParameter.
		/// </summary>
		public GoogleBigQueryParameter(string name, DbType dbType, int size, string sourceColumn) : this(name)
		{
			this.DbType = dbType;
			this.Size = size;
			this.SourceColumn = sourceColumn;
		}

		/// <summary>
		/// Constructs a new GoogleBigQueryParameter.
		/// </summary>
		public GoogleBigQueryParameter(string name, DbType dbType, string sourceColumn) : this(name)
		{
			this.DbType = dbType;
			this.SourceColumn = sourceColumn;
		}

		/// <summary>
		/// Constructs a new GoogleBigQueryParameter.
		/// </summary>
		private GoogleBigQueryParameter(string name)
		{
			// NameText is written directly, bypassing any checks in the ParameterName setter.
			this.NameText = name;
			this.RawValue = null;
			this.SourceColumnName = null;
			this.NullableFlag = true;
			this.VersionValue = DataRowVersion.Current;
			this.ParamDirection = ParameterDirection.Input;
			this.ParamDbType = System.Data.DbType.Object;
			this.TypeExplicit = false;
			// -1 means no declared size; GetSize then falls back to the length of the value.
			this.DeclaredSize = -1;
		}

		/// <summary>
		/// Tests a string for a leading @ that would indicate it names a parameter.
		/// </summary>
		public static bool IsParam(string name)
		{
		   // Throws ArgumentNullException for null or empty names instead of returning false.
		   return ((BigQueryConnector.ProviderParameter.IsNamedParameter(name)));
		}

		/// <summary>
		/// Gets or sets the System.DbType of the parameter.
		/// </summary>
		public override DbType DbType
		{
			get 
			{ 
				return this.GetDbType();
			}
			set 
			{
				// Any assignment, even DbType.Object, marks the type as explicit.
				this.SetDbTypeExplicit(value);
			}
		}
		
        /// <summary>
        /// Gets or sets a value that indicates whether the parameter is input-only, output-only, bidirectional, or a stored procedure return value parameter.
        /// </summary>
		public override ParameterDirection Direction
		{
			get 
			{ 
				return this.GetDirection();
			}
			set 
			{
				this.SetDirection(value);
			}
		}
		
        /// <summary>
        /// Gets or sets a value that indicates whether the parameter accepts null values.
        /// </summary>
		public override bool IsNullable 
		{ 
			get 
			{
				return this.GetIsNullable();
			}
			set
			{
				this.SetIsNullable(value);
			}
		}

        /// <summary>
        /// Gets or sets the name of the GoogleBigQueryParameter.
        /// </summary>
		public override string ParameterName
		{
		    get 
		    { 
				return this.GetName();
			}
		    set 
		    { 
				this.SetName(value); 
			}
		}
				 
		/// <summary>
		/// Gets or sets the maximum size in bytes of the GoogleBigQueryParameter.
		/// </summary>
		public override int Size
		{
			get 
			{ 
				return this.GetSize();
			}
			set
			{ 
				this.SetSize(value);
			}
		}
		
		/// <summary>
		/// Gets or sets the SourceColumn mapped to the GoogleBigQueryParameter.
		/// </summary>
		public override string SourceColumn
		{
			get 
			{ 
				return this.GetSourceColumn();
			}
			set
			{ 
				this.SetSourceColumn(value);
			}
		}

		/// <summary>
		/// Gets or sets a boolean value which indicates whether source column is nullable.
		/// </summary>
		public override bool SourceColumnNullMapping
		{
			get 
			{ 
				return this.GetMapsNullSource();
			}
			set
			{ 
				this.SetMapsNullSource(value);
			}
		}

		/// <summary>
		/// Gets or sets the DataRowVersion to use when loading the GoogleBigQueryParameter value.
		/// </summary>
		public override DataRowVersion SourceVersion
		{
			get 
			{ 
				return this.GetSourceVersion();
			}
			set
			{ 
				this.SetSourceVersion(value);
			}
		}
		
		/// <summary>
		/// Gets or sets the value of the GoogleBigQueryParameter.
		/// </summary>
		public override Object Value
		{
			get 
			{ 
				return this.GetValue();
			}
			set
			{
				// The stored value may be a wrapper, so Value can return a StreamParameterValue
				// instead of the object assigned.
				this.SetValue(value);
			}
		}

        /// <summary>
        /// Implements the ICloneable interface to provide more specific cloning.
        /// </summary>
        object ICloneable.Clone()
        {
            return this.Clone();
        }

        /// <summary>
        /// Constructs a clone of this object.
        /// </summary>
        public virtual GoogleBigQueryParameter Clone()
        {
            // The private constructor resets every field to its default before the copy below.
            GoogleBigQueryParameter clone = new GoogleBigQueryParameter(this.NameText);

            // The value is shared, not deep-copied, so a wrapped stream is used by both
            // parameters.
            clone.RawValue = this.RawValue;
            clone.SourceColumnName = this.SourceColumnName;     
            clone.NullableFlag = this.NullableFlag;         
            clone.VersionValue = this.VersionValue;  
            clone.ParamDirection = this.ParamDirection;   
            clone.ParamDbType = this.ParamDbType;       
			clone.TypeExplicit = this.TypeExplicit;

			// CachedSize and MapsNullSource are not copied; the clone gets -1 and false for them.
			clone.DeclaredSize = this.DeclaredSize;
            
            return clone;
        }
	}
}

namespace BigQueryConnector
{
	/// <summary>
	/// Base parameter that keeps the state behind the public parameter properties.
	/// </summary>
	public abstract class ProviderParameter : System.Data.Common.DbParameter
	{
		internal System.Data.DbType ParamDbType;
		internal System.Data.ParameterDirection ParamDirection;
		internal bool NullableFlag;
		internal string NameText;
		internal int DeclaredSize;
		internal int CachedSize;
		internal string SourceColumnName;
		internal bool MapsNullSource;
		internal System.Data.DataRowVersion VersionValue;
		internal object RawValue;
		internal bool TypeExplicit;

		/// <summary>
		/// Default constructor.
		/// </summary>
		public ProviderParameter()
		{
			TypeExplicit = false;
			// -1 means no size is cached; GetSize then uses the declared size or the value's
			// length.
			this.CachedSize = -1;
		}

		internal System.Data.DbType GetDbType()
		{
			return ParamDbType;
		}

		internal void SetDbTypeExplicit(System.Data.DbType dbType)
		{
			SetDbTypeInternal(dbType, true);
		}

		internal void SetDbTypeInternal(System.Data.DbType dbType, bool isExplicit)
		{
			ParamDbType = dbType;
			TypeExplicit = isExplicit;
		}

		internal System.Data.ParameterDirection GetDirection()
		{
			return ParamDirection;
		}

		internal void SetDirection(System.Data.ParameterDirection direction)
		{
			ParamDirection = direction;
		}

		internal bool GetIsNullable()
		{
			return NullableFlag;
		}

		internal void SetIsNullable(bool isNullable)
		{
			NullableFlag = isNullable;
		}

		internal string GetName()
		{
			return NameText;
		}

		internal void SetName(string name)
		{
			NameText = name;
		}

		/// <summary>
		/// Returns the cached size, else the declared size, else the length of the value.
		/// </summary>
		internal int GetSize()
		{
			// A cached size, set only from an inferred byte array, takes priority even over
			// DeclaredSize.
			if (this.CachedSize > -1)
			{
				return this.CachedSize;
			}
			if (DeclaredSize != -1)
			{
				return DeclaredSize;
			}
			if (RawValue is string)
			{
				return ((string)RawValue).Length;
			}
			if (RawValue is byte[])
			{
				return ((byte[])RawValue).Length;
			}
			// A stream longer than int.MaxValue falls through and reports 0. The length is read
			// only for a Stream, not for the StreamParameterValue wrapper SetValue stores, so
			// wrapped values report 0 here.
			if (RawValue is Stream && ((Stream)RawValue).Length <= int.MaxValue)
			{
				return (int)((Stream)RawValue).Length;
			}
			return 0;
		}

		internal void SetSize(int size)
		{
			DeclaredSize = size;
		}

		internal string GetSourceColumn()
		{
			return SourceColumnName;
		}

		internal void SetSourceColumn(string sourceColumn)
		{
			SourceColumnName = sourceColumn;
		}

		internal bool GetMapsNullSource()
		{
			return MapsNullSource;
		}

		internal void SetMapsNullSource(bool mapsNullSource)
		{
			MapsNullSource = mapsNullSource;
		}

		internal System.Data.DataRowVersion GetSourceVersion()
		{
			return VersionValue;
		}

		internal void SetSourceVersion(System.Data.DataRowVersion version)
		{
			VersionValue = version;
		}

		internal object GetValue()
		{
			return RawValue;
		}

		internal bool GetTypeExplicit()
		{
			return TypeExplicit;
		}

		/// <summary>
		/// Resets the parameter's type to its initial state.
		/// </summary>
		public override void ResetDbType()
		{
			// DeclaredSize is left unchanged. TypeExplicit is cleared, so the type is inferred
			// again afterwards.
			ParamDbType = System.Data.DbType.Object;
			TypeExplicit = false;
		}

		/// <summary>
		/// Tests a string for a leading @ that would indicate it names a parameter.
		/// </summary>
		internal static bool IsNamedParameter(string name)
		{
			// Null and empty names both raise ArgumentNullException.
			if (string.IsNullOrEmpty(name))
			{
				throw new ArgumentNullException("name");
			}
			return name.StartsWith("@");
		}

		/// <summary>
		/// Returns the parameter name without a leading @.
		/// </summary>
		internal string GetBareName()
		{
			if (string.IsNullOrEmpty(ParameterName))
			{
				return ParameterName;
			}
			if (ParameterName[0] == '@')
			{
				return ParameterName.Substring(1);
			}
			return ParameterName;
		}

		/// <summary>
		/// Stores the value, trimming binary data to the declared size, wrapping streams
		/// and inferring the type when it was not set explicitly.
		/// </summary>
		internal void SetValue(object value)
		{
			// The cached size is cleared first so it cannot carry over from the previous value.
			this.CachedSize = -1;
			if (DeclaredSize != -1 && value is byte[])
			{
				byte[] bytes = (byte[])value;
				if (bytes.Length != DeclaredSize)
				{
					// Data is only truncated, never padded. Example: declared size 4 with a 6-byte
					// array keeps the first 4 bytes; a 2-byte array stays 2 bytes.
					int length = DeclaredSize < bytes.Length ? DeclaredSize : bytes.Length;
					Array.Resize<byte>(ref bytes, length);
					value = bytes;
				}
			}
			// RawValue is set first so the branches below can replace it with a stream wrapper.
			RawValue = value;
			if (!TypeExplicit)
			{
				if (value == null)
				{
					ParamDbType = System.Data.DbType.Object;
				}
				else if (value is Stream)
				{
					ParamDbType = System.Data.DbType.Binary;
					// A stream is wrapped as it is, not copied, so its position and lifetime stay
					// shared with the caller.
					RawValue = new StreamParameterValue((Stream)value);
				}
				else if (value is byte[])
				{
					ParamDbType = System.Data.DbType.Binary;
					RawValue = new StreamParameterValue(new MemoryStream((byte[])value));
					// The cached size is the length after truncation, because value was replaced
					// above.
					this.CachedSize = ((byte[])value).Length;
				}
				else
				{
					// Every other CLR type is mapped through DbTypeMapper.
					ParamDbType = DbTypeMapper.GetDbType(value.GetType());
				}
			}
			else if (ParamDbType == System.Data.DbType.Binary)
			{
				if (value is byte[])
				{
					RawValue = new StreamParameterValue(new MemoryStream((byte[])value));
					this.CachedSize = ((byte[])value).Length;
				}
				else if (value is Stream)
				{
					RawValue = new StreamParameterValue((Stream)value);
				}
			}
		}
	}
}
