/*
 * Implements ASIN as an RSB formatter. Mr requires one argument, parses it with DBA.R and returns
 * Math.Asin of it in radians as text.
 */
using System;
using MelmeTro;
using dwo240f;
using dwo244b;

namespace dwo240f 
{
	internal class DMu : DMq, MelmeTro.RSBFormatter
	{

		public string Info()
		{
			string info = "<rsb:info title='ASIN ( float_expression )' desc='Returns the arc sine, the angle in radians whose sine is the specified float expression.'><ns prefix=SqlMath        name=http://www.melmetro.com/formatters/string /><input name='float_expression' desc='The float expression that specifies the sine of the angle to be returned. Values outside the range from -1 to 1 return null.' required='true' /><output desc='The angle in radians.' xs:type='double'/></rsb:info>";
			return info;
		}




		public override string Mr(string[] cnt)
		{
			// Exactly one argument is required; zero or two or more throw before any parsing.
			if (cnt.Length != 1) 
			{
				throw DuB.c("ASIN", "You must set one parameter.");
			}

			double[] midpoints = new double[1];
			bool hasParseFailed = !DBA.R(cnt[0], midpoints);
			if (hasParseFailed) {
				DBA.S("ASIN", cnt[0]);
			}

			// No range check is made here, unlike ACOS. Math.Asin returns NaN for values outside
			// -1..1, and that NaN is formatted as the result.
			string tmp = System.Math.Asin(midpoints[0]).ToString();
			return tmp;
		}



	}
	
}
