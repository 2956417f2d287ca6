/*
 * Holds the state behind an ADO.NET parameter in internal fields, with get and set helpers that
 * subclasses expose as DbParameter properties. SetValue does most of the work. It first clears any
 * size taken from the previous value and may trim a byte array to the declared size. Unless a type
 * was set explicitly, it then sets DbType from the value. Byte arrays and streams are wrapped in
 * StreamWrapper. GetSize then reports a size in priority order: the length recorded for a wrapped
 * byte array, then a declared size, then one measured from the value.
 */
namespace QueryRewriting
{
	using System;
	using System.Data;
	using System.Data.Common;
	using QueryRewriting;

	public abstract class ParameterBase : DbParameter {
		internal DbType ColumnDbType;
		internal ParameterDirection ParamDirection;
		internal bool NullableFlag;
		internal string ParamNameText;
		internal int SizeValue;
		/// <summary>
		/// -1 means unset. SetValue fills it with a byte array's length when it wraps the array,
		/// and in GetSize it wins over SizeValue.
		/// </summary>
		internal int ExplicitSize;
		internal string SourceColumnName;
		internal bool SourceNullMapping;
		internal DataRowVersion SourceRowVersion;
		internal object ParamValue;
		/// <summary>
		/// When true, SetValue keeps ColumnDbType and only wraps binary values. When false,
		/// SetValue replaces ColumnDbType on every assignment.
		/// </summary>
		internal bool TypeExplicitlySet;

		public ParameterBase() {
			this.TypeExplicitlySet = false;
			this.ExplicitSize = -1;
		}

		internal DbType GetDbType() {
			return this.ColumnDbType;
		}

		internal void SetDbType(DbType dbType) {
			this.SetDbTypeWithFlag(dbType, true);
		}

		internal void SetDbTypeWithFlag(DbType dbType, bool explicitType) {
			this.ColumnDbType = dbType;
			this.TypeExplicitlySet = explicitType;
		}
		
		internal ParameterDirection GetDirection() {
			return this.ParamDirection;
		}

		internal void SetDirection(
			ParameterDirection direction) {
			this.ParamDirection = direction;
		}

		internal bool GetIsNullable() {
			return this.NullableFlag;
		}

		internal void SetIsNullable(
			bool isNullable) {
			this.NullableFlag = isNullable;
		}

		internal String GetParameterName() {
			return this.ParamNameText;
		}

		internal void SetParameterName(
			String parameterName) {
			this.ParamNameText = parameterName;
		}

		/// <summary>
		/// Example: with SizeValue at -1 and the value "abcd", the result is 4. A stream longer
		/// than Int32.MaxValue, or a value of any other type, gives 0.
		/// </summary>
		internal int GetSize() {
			if (this.ExplicitSize > -1) {
				return this.ExplicitSize;
			} else if (this.SizeValue == -1) {
				if (this.ParamValue is String) {
					return ((String)this.ParamValue).Length;
				} else if (this.ParamValue is Byte[]) {
					return ((Byte[])this.ParamValue).Length;
				} else if (this.ParamValue is System.IO.Stream) {
					if (((System.IO.Stream)this.ParamValue).Length <= Int32.MaxValue) {
						return (Int32)((System.IO.Stream)this.ParamValue).Length;
					}
					return 0;
				}
				return 0;
			} else {
				return this.SizeValue;
			}
		}

		internal void SetSize(int value) {
			this.SizeValue = value;
		}

		internal String GetSourceColumn() {
			return this.SourceColumnName;
		}

		internal void SetSourceColumn(String value) {
			this.SourceColumnName = value;
		}

		internal bool GetSourceColumnNullMapping() {
			return this.SourceNullMapping;
		}

		internal void SetSourceColumnNullMapping(bool value) {
			this.SourceNullMapping = value;
		}

		internal DataRowVersion GetSourceVersion() {
			return this.SourceRowVersion;
		}

		internal void SetSourceVersion(DataRowVersion value) {
			this.SourceRowVersion = value;
		}

		internal object GetValue() {
			return this.ParamValue;
		}

		internal bool IsTypeExplicit() {
			return this.TypeExplicitlySet;
		}

		/* from DbParameter */
		public override void ResetDbType() {
			// Clearing the flag lets the next SetValue choose the type from its value again.
			this.ColumnDbType = System.Data.DbType.Object;
			this.TypeExplicitlySet = false;
		}

		/// <summary>
		/// Null and empty names both throw ArgumentNullException. Otherwise the result is true only
		/// when the name starts with '@'.
		/// </summary>
		internal static bool HasAtPrefix(String name) {
			if (string.IsNullOrEmpty(name))
			{
				throw new System.ArgumentNullException("name");
			}
			return name.StartsWith("@");
		}

		internal string GetNameWithoutPrefix() {
			if (string.IsNullOrEmpty(this.ParameterName))
			{
				return this.ParameterName;
			}

			if (this.ParameterName[0] == '@')
			{
				return this.ParameterName.Substring(1);
			}

			return this.ParameterName;
		}

		internal void SetValue(object value) {
			// Cleared first so that a length recorded for an earlier byte array does not outlive
			// that array.
			this.ExplicitSize = -1;

			// With a declared size, a longer byte array is cut to its first SizeValue bytes: a
			// size of 4 and a 10-byte array keep bytes 0 to 3. A shorter array keeps its length,
			// since the minimum is then its own length.
			if (this.SizeValue != -1 && value != null && value is byte[]) {
				byte[] value2 = (byte[])value;
				if (value2.Length != this.SizeValue) {
					int length = (this.SizeValue < value2.Length ? this.SizeValue : value2.Length);

					System.Array.Resize(ref value2, length);
					value = value2;
				}
			}

			// Stored before the type check so the stream and byte-array branches can replace it
			// with a wrapper.
			this.ParamValue = value;

			if (this.TypeExplicitlySet == false) {
				// determine DbType from the value

				if (value == null)
				{
					this.ColumnDbType = System.Data.DbType.Object;
				}
				else if (value is System.IO.Stream)
				{
					this.ColumnDbType = System.Data.DbType.Binary;
					this.ParamValue = new StreamWrapper((System.IO.Stream)value);
				}
				else if (value is System.Byte[])
				{
					this.ColumnDbType = System.Data.DbType.Binary;
					// The array is exposed through a MemoryStream inside StreamWrapper. Its length
					// is saved as ExplicitSize because the stored value is no longer a byte array
					// for GetSize to measure.
					this.ParamValue = new StreamWrapper((System.IO.Stream)new System.IO.MemoryStream((System.Byte[])value));
					this.ExplicitSize = ((System.Byte[])value).Length;
				}
				else
				{
					this.ColumnDbType = DataTypeConverter.N(value.GetType());
				}

			} else {

				// With an explicit non-binary type the value is stored as given, byte arrays
				// included. Only an explicit Binary type causes wrapping.
				if (this.ColumnDbType == System.Data.DbType.Binary) {
					if (value is System.Byte[]) {
						this.ParamValue = new StreamWrapper((System.IO.Stream)new System.IO.MemoryStream((System.Byte[])value));
						this.ExplicitSize = ((System.Byte[])value).Length;
					} else if (value is System.IO.Stream) {
						this.ParamValue = new StreamWrapper((System.IO.Stream)value);
					}
				}
			}
		}
	}
}
