namespace valritec
{
	/// <summary>
	/// This is an implementation of the UNICODE(ncharacter_expression) primitive which is
	/// equivalent to the SQL Server UNICODE(ncharacter_expression ) function.
	/// <para />It provides the implementation for:
	/// <para />&lt;rsb:info title='UNICODE(ncharacter_expression)' desc='Returns the integer value defined by the Unicode standard of the first character of the input expression.'&gt;
	/// &lt;ns prefix=SqlString         name=http://www.melmetro.com/formatters/string /&gt;
	/// &lt;input name='ncharacter_expression' desc='The Unicode character expression.' req=true/&gt;
	/// &lt;output desc='The integer code as defined by the Unicode standard of the first character.' xs:type='int'/&gt;
	/// &lt;/rsb:info&gt;
	/// <para>The reference manual provides further details about this primitive.</para>
	/// </summary>
	internal class AAn : gh, gU
	{
		/// <summary>
		/// Descriptor text for UNICODE.
		/// </summary>
		public string fz()
		{
			string result = "<rsb:info title='UNICODE(ncharacter_expression)' desc='Returns the integer value defined by the Unicode standard of the first character of the input expression.'><ns prefix=SqlString         name=http://www.melmetro.com/formatters/string /><input name='ncharacter_expression' desc='The Unicode character expression.' req=true/><output desc='The integer code as defined by the Unicode standard of the first character.' xs:type='int'/></rsb:info>";
			return result;
		}

		public override string Ng(string[] args)
		{
			if (args.Length != 1)
			{
				throw Fj.o(Any.Ql(this), "You must set one parameter.");
			}
			// Null or empty input returns "0".
			if (string.IsNullOrEmpty(args[0]))
			{
				return 0.ToString();
			}
			// This is the UTF-16 code unit of the first char, so a character outside the Basic
			// Multilingual Plane returns its high surrogate.
			return ((int)args[0][0]).ToString();
		}
	}
}
