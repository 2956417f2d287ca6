using System.Security;

namespace dlo150T
{
	/// <summary>
	/// Represents a custom ExtendedContact field defined by the user.
	/// </summary>
	internal sealed class SZS
	{
		private string name = "";
		private string value = "";

		/// <summary>
		/// Constructs a new ExtendedContactUserDefinedField.
		/// </summary>
		/// <param name="name">The name of the xml element.</param>
		/// <param name="value">The value of the xml element.</param>
		public SZS(string name, string value)
		{
			this.name = name;
			this.value = value;
		}

		/// <summary>
		/// Returns the ExtendedContactUserDefinedField as an xml element.
		/// </summary>
		/// <returns></returns>
		public string y()
		{
			// Both the key and the value must be non-empty, otherwise no element is written.
			if (!SKh.KO(name) && !SKh.KO(value))
			{
				return "<gContact:userDefinedField key='" + SecurityElement.Escape(name) + "' value='" + SecurityElement.Escape(value) + "'/>";
			}
			else
			{
				return "";
			}
		}

		/// <summary>
		/// Returns the name of the userdefinedfield.
		/// </summary>
		/// <returns></returns>
		public string x()
		{
			return name;
		}

		/// <summary>
		/// Outputs typically would be rsOutput variables.
		/// </summary>
		/// <param name="output"></param>
		public void y(SaO output)
		{
			// The name and value are written as paired indexed outputs, so every field adds
			// exactly one entry to each list.
			output.EA("userdefinedname#", name);
			output.EA("userdefinedvalue#", value);
		}
	}
}
