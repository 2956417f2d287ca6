namespace valritec
{
	/// <summary>
	/// This primitve is an implementation of the SQUARE(Float expression) primitive
	/// <para />It provides the implementation for:
	/// <para />&lt;rsb:info title='SQUARE ( float_expression )' desc='Returns the square of the specified float value.'&gt;&lt;ns prefix=SqlMath        name=http://www.melmetro.com/formatters/string /&gt;
	/// &lt;input name='float_expression' desc='The expression of type float.' required='true' /&gt;
	/// &lt;output desc='The square of the specified float value.' xs:type='double'/&gt;
	/// &lt;/rsb:info&gt;
	/// <para>The reference manual provides further details about this primitive.</para>
	/// </summary>
	internal class AAj : gh, gU
	{
		/// <summary>
		/// Descriptor text for SQUARE.
		/// </summary>
		public string fz()
		{
			string result = "<rsb:info title='SQUARE ( float_expression )' desc='Returns the square of the specified float value.'><ns prefix=SqlMath        name=http://www.melmetro.com/formatters/string /><input name='float_expression' desc='The expression of type float.' required='true' /><output desc='The square of the specified float value.' xs:type='double'/></rsb:info>";
			return result;
		}

		public override string Ng(string[] args)
		{
			// Only a missing argument is rejected; any arguments after the first are ignored.
			if (args.Length < 1)
			{
				throw Fj.o("SQUARE", "You must set one parameter.");
			}
			double[] array = new double[1];
			// The argument is parsed by ABp.t, and a failure is reported under the name SQUARE.
			if (!ABp.t(args[0], array))
			{
				ABp.Y("SQUARE", args[0]);
			}
			double square = array[0];
			double factor = array[0];
			// The value is multiplied by itself, so "3" gives "9" and "-2" gives "4".
			square *= factor;
			return square.ToString();
		}
	}
}
