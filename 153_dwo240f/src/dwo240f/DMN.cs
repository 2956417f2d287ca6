/*
 * Implements ATN2 as an RSB formatter. Mr takes exactly two arguments, y first and then x, parses
 * each to a double with DBA.R and returns Math.Atan2 of them as text. Info describes both inputs.
 */
using System;
using MelmeTro;
using dwo244b;

namespace dwo240f 
{
    internal class DMN : DMq, MelmeTro.RSBFormatter
	{

		public string Info()
		{
			string info = "<rsb:info title='ATN2 ( float_expression1 , float_expression2 )' desc='Returns the angle in radians between the positive x-axis and the ray from the origin to the point (y, x) where x and y are the values of the two specified float expressions.'><ns prefix=SqlMath        name=http://www.melmetro.com/formatters/string /><input name='float_expression1' desc='The float expression that is the y-coordinate.' required='true' /><input name='float_expression2' desc='The float expression that is the x-coordinate.' required='true' /><output desc='The angle in radians between the two coordinates.' xs:type='double'/></rsb:info>";
			return info;
		}




		public override string Mr(string[] cnt)
		{
		    if (cnt.Length != 2) {
				throw DuB.c("ATN2", "Two parameters are required.");
			}

			// One array slot is reused for both parses, so each value is copied out before the
			// next DBA.R call overwrites it.
			var midpoints = new double[1];
			if (!DBA.R(cnt[0], midpoints)) {
				DBA.S("ATN2", cnt[0]);
			}

            var realLen1 = midpoints[0];

            if (!DBA.R(cnt[1], midpoints)) {
				DBA.S("ATN2", cnt[1]);
			}

			var realLen2 = midpoints[0];

			// Math.Atan2 takes y first and x second: ATN2(1, 0) gives pi/2 (about 1.5708) and
			// ATN2(1, 1) gives pi/4.
			var tmp = System.Math.Atan2(realLen1, realLen2);
			return tmp.ToString();
		}

	}
	
}
