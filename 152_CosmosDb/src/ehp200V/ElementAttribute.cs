using System;

namespace ehp200V
{
	/**
	 * Attribute of an element.
	 */
	class ElementAttribute
	{
		/// <summary>
		/// Prefix of the attribute, set from the reader's first attribute field.
		/// </summary>
		public String U = "";

		// Name of the attribute
		public String T = "";

		// Value of the attribute
		public String B = "";

		public bool c = false;

		public bool w = false;

		public ElementAttribute()
		{
		}

		/// <summary>
		/// The last two flags are copied as given; nothing in this class reads them.
		/// </summary>
		public ElementAttribute(String prefix, String name, String value, bool firstFlag, bool secondFlag)
		{
			this.U = prefix;
			this.T = name;
			this.B = value;
			this.c = firstFlag;
			this.w = secondFlag;
		}

		/// <summary>
		/// Shallow copy; all fields are strings or bools.
		/// </summary>
		public ElementAttribute I()
		{
			return new ElementAttribute(U, T, B, c, w);
		}
	}
}
