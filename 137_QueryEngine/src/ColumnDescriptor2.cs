/*
 * Mutable value type describing a column by name, type name, caption, length, CLR type and format
 * string.
 */
namespace QueryEngine {
	using System;

	internal struct ColumnDescriptor2 {
		public string Name;
        public string DataTypeName;
        public string Caption;
        public int Length;
        public System.Type DataType;
        public string Format;
	}
}
