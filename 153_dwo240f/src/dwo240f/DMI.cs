/*
 * Implements COT as an RSB formatter. Mr parses its first argument to a double with DBA.R and
 * returns cos/sin of that angle in radians as text; Info describes the function.
 */
using System;
using MelmeTro;
using dwo240f;
using dwo244b;

namespace dwo240f 
{
	internal class DMI : DMq, MelmeTro.RSBFormatter
	{

		public string Info()
		{
			string info = "<rsb:info title='COT ( float_expression )' desc='Returns the trigonometric cotangent of the angle in radians specified by float_expression.'><ns prefix=SqlMath        name=http://www.melmetro.com/formatters/string /><input name='float_expression' desc='The float expression of the angle in radians.' required='true' /><output desc='Returns the trigonometric cotangent of the angle in radians.' xs:type='double'/></rsb:info>";
			return info;
		}




		public override string Mr(string[] cnt)
		{
			// Only cnt[0] is read: any count of one or more passes this check, and extra arguments
			// are ignored.
			if (cnt.Length < 1) 
			{
				throw DuB.c("COT", "You must set one parameter.");
			}

			double[] midpoints = new double[1];
			bool hasParseFailed = !DBA.R(cnt[0], midpoints);
			if (hasParseFailed) {
				DBA.S("COT", cnt[0]);
			}

			// The cotangent is computed as cos divided by sin. At 0 the sine is 0, so 1/0 in
			// double arithmetic gives positive infinity instead of throwing.
			string tmp = (System.Math.Cos(midpoints[0]) / System.Math.Sin(midpoints[0])).ToString();
			return tmp;
		}



	}
	
}
