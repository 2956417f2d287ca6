using System;

namespace App.Networking
{
	/// <summary>
	/// 
	///  Represents the definition of a field in a record.
	/// 
	/// </summary>
	internal class FieldDefinition {

		/// <summary>
		/// 
		///  Constructor for a named field.
		/// 
		/// </summary>
		public FieldDefinition(string fieldName, string displayName, string defaultValue, string comment,
			int offset, int size, int dataType, int decimals, int length, bool isNullable, bool isReadOnly) {
			this.FieldName = fieldName;
			this.DisplayName = displayName;
			this.DefaultValue = defaultValue;
			this.Comment = comment;
			this.Offset = offset;
			this.Size = size;
			this.DataType = dataType;
			this.Decimals = decimals;
			this.Length = length;
			this.IsNullable = isNullable;
			this.IsReadOnly = isReadOnly;
			this.Index = -1;
			this.Value = null;
		}

		/// <summary>
		/// 
		///  Constructor for a field that carries a value.
		/// 
		/// </summary>
		public FieldDefinition(int offset, int size, int dataType, int decimals,
			int length, bool isNullable, object value) {
			this.FieldName = null;
			this.DisplayName = null;
			this.DefaultValue = null;
			this.Comment = null;
			this.Offset = offset;
			this.Size = size;
			this.DataType = dataType;
			this.Decimals = decimals;
			this.Length = length;
			this.IsNullable = isNullable;
			this.IsReadOnly = false;
			this.Index = -1;
			this.Value = value;
		}

		/// <summary>
		/// 
		///  Represents the name of the field.
		/// 
		/// </summary>
		public readonly string FieldName;

		/// <summary>
		/// 
		///  Represents the display name of the field.
		/// 
		/// </summary>
		public readonly string DisplayName;

		/// <summary>
		/// 
		///  Represents the default value of the field.
		/// 
		/// </summary>
		public readonly string DefaultValue;

		/// <summary>
		/// 
		///  The field description.
		/// 
		/// </summary>
		public readonly string Comment;

		/// <summary>
		/// 
		///  Represents the offset value of an element relative to the start of the record.
		/// 
		/// </summary>
		public readonly int Offset;

		/// <summary>
		/// 
		///  Represents the size (in bytes) of the element value in the buffer.
		/// 
		/// </summary>
		public readonly int Size;

		/// <summary>
		/// 
		///  Represents the data type of the field.
		/// 
		/// </summary>
		public readonly int DataType;

		/// <summary>
		/// 
		///  The scale of the value.
		/// 
		/// </summary>
		public readonly int Decimals;

		/// <summary>
		/// 
		///  The length of the value.
		/// 
		/// </summary>
		public readonly int Length;

		/// <summary>
		/// 
		///  Represents whether the field is nullable.
		/// 
		/// </summary>
		public readonly bool IsNullable;

		/// <summary>
		/// 
		///  Represents whether the field is read-only.
		/// 
		/// </summary>
		public readonly bool IsReadOnly;

		/// <summary>
		/// 
		///  The index of the field.
		/// 
		/// </summary>
		public int Index;

		/// <summary>
		/// 
		///  Represents the value.
		/// 
		/// </summary>
		public object Value;

		/// <summary>
		/// 
		///  Returns whether the field holds binary data.
		/// 
		/// </summary>
		public bool IsBinaryField() {
			return (this.DataType == 15);
		}
	}
}
