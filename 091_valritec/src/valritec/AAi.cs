namespace valritec
{
	/// <summary>
	/// This class is the implementation of the STARTSWITH(character_expression, character_prefix) primitive
	/// <para />&lt;rsb:info title='STARTSWITH(character_expression, character_prefix)' desc='Returns 1 if character_expression starts with character_prefix; otherwise, 0.'&gt;
	/// &lt;ns prefix=SqlString         name=http://www.melmetro.com/formatters/string /&gt;
	/// &lt;input name='character_expression' desc='The character expression.' req='true'/&gt;
	/// &lt;input name='character_prefix' desc='The character prefix to search for.' req='true'/&gt;
	/// &lt;output desc='Returns 1 if character_expression starts with character_prefix; otherwise, 0.' xs:type='int'/&gt;
	/// &lt;/rsb:info&gt;
	/// <para>The reference manual provides further details about this primitive.</para>
	/// </summary>
	internal class AAi : gh, gU
	{
		/// <summary>
		/// One formatter is shared by every call, because it is static.
		/// </summary>
		private static AVl startsWithFormatter = new AVl();
		public string fz()
		{
			// Descriptor text for STARTSWITH.
			string result = "<rsb:info title='STARTSWITH(character_expression, character_prefix)' desc='Returns 1 if character_expression starts with character_prefix; otherwise, 0.'><ns prefix=SqlString         name=http://www.melmetro.com/formatters/string /><input name='character_expression' desc='The character expression.' req='true'/><input name='character_prefix' desc='The character prefix to search for.' req='true'/><output desc='Returns 1 if character_expression starts with character_prefix; otherwise, 0.' xs:type='int'/></rsb:info>";
			return result;
		}

		public override string Ng(string[] args)
		{
			// Exactly two arguments, the text and the prefix, are required.
			if (args.Length != 2)
			{
				throw Fj.o(Any.Ql(this), "Two parameters are required.");
			}
			// The prefix is passed together with the values to return for a match ("1") and for no
			// match ("0").
			return startsWithFormatter.Jh(args[0], new string[]
			{
				args[1],
				"1",
				"0"
			});
		}
	}
}
