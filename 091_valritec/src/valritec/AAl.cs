namespace valritec
{
	/// <summary>
	/// This is an implementation of the of the YEAR(date expression)   primitive which is
	/// equivalent to the SQL Server YEAR(date expression) function.
	///
	/// <para />It provides the implementation for:
	/// <para />&lt;rsb:info title='YEAR(date)' desc='Returns the integer that specifies the year of the specified date.'&gt;&lt;ns prefix=SqlDate         name=http://www.melmetro.com/formatters/string /&gt;
	/// &lt;input name='date' desc='The datetime string.' req=true/&gt;
	/// &lt;output desc='The integer that specifies the year of the specified date.' xs:type='int'/&gt;
	/// &lt;/rsb:info&gt;
	/// <para>The reference manual provides further details about this primitive.</para>
	///
	/// </summary>
	internal class AAl : gh, gU
	{
		/// <summary>
		/// One year formatter is shared by every call, because it is static.
		/// </summary>
		private static ATR yearFormatter = new ATR();
		public string fz()
		{
			// Descriptor text for YEAR.
			string result = "<rsb:info title='YEAR(date)' desc='Returns the integer that specifies the year of the specified date.'><ns prefix=SqlDate         name=http://www.melmetro.com/formatters/string /><input name='date' desc='The datetime string.' req=true/><output desc='The integer that specifies the year of the specified date.' xs:type='int'/></rsb:info>";
			return result;
		}

		public override string Ng(string[] args)
		{
			if (args.Length != 1)
			{
				throw Fj.o("YEAR", "You must set one parameter.");
			}
			// The date text is passed with no extra parameters.
			return yearFormatter.Jh(args[0], new string[0]);
		}
	}
}
