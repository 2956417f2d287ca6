/*
 * Stores a name, a value and an optional type string, and formats them as text. The two-argument
 * constructor sets type to "".
 */
using System;

namespace ConnectionProperties
{

	sealed class PropertyEntry : CertificateItemBase
	{
		private System.String name = "";
		private System.String value = "";
		private System.String type = "";


		public PropertyEntry()
		{
		}

		public PropertyEntry(System.String name, System.String value):this(name, value, "")
		{
		}

		public PropertyEntry(System.String name, System.String value, System.String type)
		{
			this.name = name;
			this.value = value;
			this.type = type;
		}



		public System.String GetName()
		{
			string text = this.name;
			return text;
		}

		/// <summary>
		/// This hides object.GetType. Through a PropertyEntry reference it returns the stored type
		/// string; through an object reference it returns the runtime Type.
		/// </summary>
		public System.String GetType()
		{
			string type = this.type;
			return type;
		}

		public System.String GetValue()
		{
			string value = this.value;
			return value;
		}

		/// <summary>
		/// The format is {[type]name=value}; for type "", name "a" and value "1" it gives
		/// "{[]a=1}".
		/// </summary>
		public override System.String ToString()
		{
			System.String result;
			System.String[] parts = new System.String[]{"{[", type, "]", name, "=", value, "}"};
			result = System.String.Concat(parts);
			return result;
		}
	}
}
