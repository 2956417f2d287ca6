namespace valritec
{
	/// <summary>
	/// This class is the implementation of the TRIM(character_expression) primitive
	/// <para />&lt;rsb:info title='TRIM(character_expression)' desc='Returns the character expression with leading and trailing blanks removed.'&gt;
	/// &lt;ns prefix=SqlString         name=http://www.melmetro.com/formatters/string /&gt;
	/// &lt;input name='character_expression' desc='The character expression.' req='true'/&gt;
	/// &lt;output desc='The character expression with leading and trailing blanks removed.'/&gt;
	/// &lt;/rsb:info&gt;
	/// <para>The reference manual provides further details about this primitive.</para>
	/// </summary>
	internal class AAc : gh, gU
	{
		/// <summary>
		/// One trim formatter is shared by every call, because it is static.
		/// </summary>
		private static ATy trimFormatter = new ATy();
		public string fz()
		{
			// Descriptor text for TRIM.
			string result = "<rsb:info title='TRIM(character_expression)' desc='Returns the character expression with leading and trailing blanks removed.'><ns prefix=SqlString         name=http://www.melmetro.com/formatters/string /><input name='character_expression' desc='The character expression.' req='true'/><output desc='The character expression with leading and trailing blanks removed.'/></rsb:info>";
			return result;
		}

		public override string Ng(string[] args)
		{
			if (args.Length != 1)
			{
				throw Fj.o(Any.Ql(this), "You must set one parameter.");
			}
			// The formatter takes no extra parameters, so an empty array is passed.
			return trimFormatter.Jh(args[0], new string[0]);
		}
	}
}
