/*
 * Six-field value struct; assigning it copies every field, not a reference.
 */
using System;

namespace QueryRewriting {
	internal struct ConnectionSettings2
	{
		public string Name;

		public string Value;

		public string Category;

		public int Size;

		public Type ValueType;

		public string Label;
	}
}
