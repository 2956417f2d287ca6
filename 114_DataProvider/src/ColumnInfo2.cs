/*
 * Plain mutable column-metadata struct; assigning it copies every field, so changing a copy leaves
 * the original untouched.
 */
using System;

namespace DataProvider
{
	internal struct ColumnInfo2
	{
		public string Name;
		public string TableName;
		public string SchemaName;
		public int Size;
		public Type DataType;
		public string Description;
	}
}
