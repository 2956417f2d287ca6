using System;
namespace valritec
{
	/// <summary>
	/// This primitve is an implementation of the SQRT(Float expression) primitive
	/// <para />It provides the implementation for:
	/// <para />&lt;rsb:info title='SQRT ( float_expression )' desc='Returns the square root of the specified float value.'&gt;&lt;ns prefix=SqlMath        name=http://www.melmetro.com/formatters/string /&gt;
	/// &lt;input name='float_expression' desc='The expression of type float.' required='true' /&gt;
	/// &lt;output desc='The square root of the specified float expression.' xs:type='double'/&gt;
	/// &lt;/rsb:info&gt;
	/// <para>The reference manual provides further details about this primitive.</para>
	/// </summary>
	internal class AAA : gh, gU
	{
		/// <summary>
		/// Descriptor text for SQRT.
		/// </summary>
		public string fz()
		{
			string result = "<rsb:info title='SQRT ( float_expression )' desc='Returns the square root of the specified float value.'><ns prefix=SqlMath        name=http://www.melmetro.com/formatters/string /><input name='float_expression' desc='The expression of type float.' required='true' /><output desc='The square root of the specified float expression.' xs:type='double'/></rsb:info>";
			return result;
		}

		public override string Ng(string[] args)
		{
			// Unlike SIN, only a missing argument is rejected; any arguments after the first are
			// ignored.
			if (args.Length < 1)
			{
				throw Fj.o("SQRT", "You must set one parameter.");
			}
			double[] array = new double[1];
			// The argument is parsed by ABp.t, and a failure is reported under the name SQRT.
			if (!ABp.t(args[0], array))
			{
				ABp.Y("SQRT", args[0]);
			}
			// A negative input gives NaN from Math.Sqrt, which is then turned into text.
			return Math.Sqrt(array[0]).ToString();
		}
	}
}
