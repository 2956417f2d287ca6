/*
 * Holds a name, value and label triple, all empty by default; only the label has a getter, and
 * Clone makes a shallow copy.
 */
using System;


namespace QbXmlRequests
{
	internal sealed class ValueSet : ICloneable
	{


		public ValueSet() : this("", "", "")
		{
		}

		private string label = "";
		private string name = "";
		private string value = "";

		/// <summary>
		/// Parameter order is name, value, label, which differs from the order of the assignments
		/// below.
		/// </summary>
		public ValueSet(string name, string value, string label)
		{
			this.label = label;
			this.name = name;
			this.value = value;
		}

		public object Clone()
		{
			return base.MemberwiseClone();
		}

		public string GetLabel()
		{
			return this.label;
		}
	}
}
