using System;
namespace valritec
{
	/// <summary>
	/// This primitve is an implementation of the TAN(Float expression) primitive
	/// <para />It provides the implementation for:
	/// <para />&lt;rsb:info title='TAN ( float_expression )' desc='Returns the tangent of the input expression.'&gt;
	/// &lt;ns prefix=SqlMath        name=http://www.melmetro.com/formatters/string /&gt;
	/// &lt;input name='float_expression' desc='The expression of type float.' required='true' /&gt;
	/// &lt;output desc='The tangent of the input expression.' xs:type='double'/&gt;
	/// &lt;/rsb:info&gt;
	/// <para>The reference manual provides further details about this primitive.</para>
	/// </summary>
	internal class AAh : gh, gU
	{
		/// <summary>
		/// Descriptor text for TAN.
		/// </summary>
		public string fz()
		{
			string result = "<rsb:info title='TAN ( float_expression )' desc='Returns the tangent of the input expression.'><ns prefix=SqlMath        name=http://www.melmetro.com/formatters/string /><input name='float_expression' desc='The expression of type float.' required='true' /><output desc='The tangent of the input expression.' xs:type='double'/></rsb:info>";
			return result;
		}

		public override string Ng(string[] args)
		{
			// Only a missing argument is rejected; any arguments after the first are ignored.
			if (args.Length < 1)
			{
				throw Fj.o("TAN", "You must set one parameter.");
			}
			double[] array = new double[1];
			if (!ABp.t(args[0], array))
			{
				ABp.Y("TAN", args[0]);
			}
			// The angle is taken in radians; values near π/2 give very large results.
			return Math.Tan(array[0]).ToString();
		}
	}
}
