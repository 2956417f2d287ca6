using System;
namespace valritec
{
	/// <summary>
	/// This class is the implementation of the SIN(float_expression) primitive.
	/// <para />It provides the implementation for:
	/// <para />&lt;rsb:info title='SIN ( float_expression )' desc='Returns the trigonometric sine of the angle in radians.'&gt;
	/// &lt;ns prefix=SqlMath        name=http://www.melmetro.com/formatters/string /&gt;
	/// &lt;input name='float_expression' desc='The float expression specifying the angle in radians.' required='true' /&gt;
	/// &lt;output desc='The trigonometric sine.' xs:type='double'/&gt;
	/// &lt;/rsb:info&gt;
	/// <para>The reference manual provides further details about this primitive.</para>
	/// </summary>
	internal class ABx : gh, gU
	{
		/// <summary>
		/// Returns the same descriptor text as the class summary, so the title, inputs and output
		/// type stay in step with Ng.
		/// </summary>
		public string fz()
		{
			string result = "<rsb:info title='SIN ( float_expression )' desc='Returns the trigonometric sine of the angle in radians.'><ns prefix=SqlMath        name=http://www.melmetro.com/formatters/string /><input name='float_expression' desc='The float expression specifying the angle in radians.' required='true' /><output desc='The trigonometric sine.' xs:type='double'/></rsb:info>";
			return result;
		}

		public override string Ng(string[] args)
		{
			// Exactly one argument is accepted; zero or two or more fail before any parsing.
			if (args.Length != 1)
			{
				throw Fj.o("SIN", "You must set one parameter.");
			}
			double[] array = new double[1];
			// ABp.t fills array[0] when it can read the text as a number. On failure ABp.Y reports
			// the bad argument under the name SIN.
			if (!ABp.t(args[0], array))
			{
				ABp.Y("SIN", args[0]);
			}
			// The angle is taken in radians, so "3.14159" gives a value close to zero.
			return Math.Sin(array[0]).ToString();
		}
	}
}
