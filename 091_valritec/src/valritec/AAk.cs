namespace valritec
{
	/// <summary>
	/// This class is the implementation of the TOSTRING(string_value) primitive.
	/// <para />&lt;rsb:info title='TOSTRING(string_value1)' desc='Converts the value of this instance to its equivalent string representation.'&gt;
	/// &lt;ns prefix=SqlString         name=http://www.melmetro.com/formatters/string /&gt;
	/// &lt;input name='string_value1' desc='The string to be converted.' req=true/&gt;
	/// &lt;output desc='The string value.' /&gt;
	/// &lt;/rsb:info&gt;
	/// <para>The reference manual provides further details about this primitive.</para>
	/// </summary>
	internal class AAk : gh, gU
	{
		/// <summary>
		/// Descriptor text for TOSTRING.
		/// </summary>
		public string fz()
		{
			string result = "<rsb:info title='TOSTRING(string_value1)' desc='Converts the value of this instance to its equivalent string representation.'><ns prefix=SqlString         name=http://www.melmetro.com/formatters/string /><input name='string_value1' desc='The string to be converted.' req=true/><output desc='The string value.' /></rsb:info>";
			return result;
		}

		public override string Ng(string[] args)
		{
			string result;
			// With no arguments, the result is an empty string. A null first argument is returned
			// as null.
			if (args != null && args.Length > 0)
			{
				result = args[0];
			}
			else
			{
				result = "";
			}
			return result;
		}
	}
}
