/*
 * Holds a key-value pair in public fields alongside an index and type name.
 */
using System;

namespace App.Labels
{
	class KeyValueEntry
	{
		public string Key;

		public object Value;

		public int Index;

		public string TypeName;

		public KeyValueEntry(string a, object c)
		{
			this.Key = a;
            this.Value = c;
            // Set to "String" whatever the value's runtime type.
            this.TypeName = "String";
		}
	}
}
