/*
 * Carries one column's metadata as public fields that ListColumnsOperation fills from dictionary
 * rows, adjusts and then writes out. The constructor sets every field except Label, Comments and
 * Projection, which callers assign later when they have them.
 */
using System;
namespace bn200L {
	
	
	internal class ColumnDefinition {
		
		public System.String Name;
		
		public System.String DataType;
		
		public System.String TableName;
		
		public System.String InternalType;
		
		public System.String References;
		
		/// <summary>
		/// Kept as received text; WriteColumn emits it unparsed as NumericPrecision or ColumnSize,
		/// depending on DataType.
		/// </summary>
		public System.String MaxLength;
		
		public bool IsDomainId;
		
		public System.String Label;
		
		public System.String Comments;
		
		/// <summary>
		/// Source column that a derived _link or _display_value column stands for; WriteColumn
		/// falls back to Name when this is empty.
		/// </summary>
		public System.String Projection;
		
		public bool IsKey = false;
		
		public bool IsPseudoColumn = false;
		
		public ColumnDefinition(System.String name, System.String dataType, System.String tableName, bool isKey, System.String internalType, System.String references, bool isPseudoColumn, bool isDomainId, System.String maxLength) {
			this.Name = name;
			this.DataType = dataType;
			this.TableName = tableName;
			this.IsKey = isKey;
			this.InternalType = internalType;
			this.References = references;
			this.MaxLength = maxLength;
			this.IsPseudoColumn = isPseudoColumn;
			this.IsDomainId = isDomainId;
		}
	}
}
