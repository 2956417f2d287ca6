using System.Security;

namespace dlo150T
{
	/// <summary>
	/// Represents a custom ExtendedContact property defined by the user.
	/// </summary>
	internal sealed class SZG
	{
		private string name = "";
		private string value = "";
		private SZx propertyType = SZx.Q;

		/// <summary>
		/// Constructs a new ExtendedContactExtendedProperty.
		/// </summary>
		/// <param name="name">The name of the xml element.</param>
		/// <param name="value">The value of the xml element.</param>
		/// <param name="extendedPropertyType">The type of this extended property.</param>
		public SZG(string name, string value, SZx extendedPropertyType)
		{
			this.name = name;
			this.value = value;
			this.propertyType = extendedPropertyType;
		}

		/// <summary>
		/// Returns the name of the extendedproperty.
		/// </summary>
		/// <returns></returns>
		public string R()
		{
			return name;
		}

		/// <summary>
		/// Outputs typically would be rsOutput variables.
		/// </summary>
		/// <param name="output"></param>
		public void R(SaO output)
		{
			output.EA("extendedpropertyname#", name);
			output.EA("extendedpropertyvalue#", value);
		}

		/// <summary>
		/// Returns the ExtendedContactExtendedProperty as an xml element.
		/// </summary>
		/// <returns></returns>
		public string v()
		{
			// A property with an empty name or value is omitted from the XML.
			if (!SKh.KO(name) && !SKh.KO(value))
			{
				// Key/value properties escape the value into an attribute. XML blob properties
				// insert the value unescaped as element content, so it has to be well-formed XML
				// already.
				return (propertyType == SZx.Q) ? "<gd:extendedProperty name='" + SecurityElement.Escape(name) + "' " + "value='" + SecurityElement.Escape(value) + "'/>" : "<gd:extendedProperty name='" + SecurityElement.Escape(name) + "' >" + value + "</gd:extendedProperty>";
			}
			else
			{
				return "";
			}
		}
	}
}
