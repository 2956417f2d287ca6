/*
 * Mutable value type that bundles a column's name, base name, type name, size, CLR type and
 * description.
 */
using System;
using System.Windows.Forms;

namespace QueryEngine
{
	internal struct ColumnDescriptor2
	{
		public string Name;
		public string BaseName;
		public string TypeName;
		public int Size;
		public Type DataType;
		public string Description;
	}
}
