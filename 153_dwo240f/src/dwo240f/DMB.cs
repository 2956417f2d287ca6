/*
 * Implements ATAN as an RSB formatter. Mr takes exactly one argument, parses it to a double
 * through DBA.R and returns Math.Atan of it as text. Info returns the function's XML description.
 */
using System;
using MelmeTro;
using dwo240f;
using dwo244b;

namespace dwo240f 
{
	internal class DMB : DMq, MelmeTro.RSBFormatter
	{

		public string Info()
		{
			string info = "<rsb:info title='ATAN ( float_expression )' desc='Returns the arc tangent, the angle in radians whose tangent is the specified float expression.'><ns prefix=SqlMath        name=http://www.melmetro.com/formatters/string /><input name='float_expression' desc='The float expression that specifies the tangent of the angle to be returned.' required='true' /><output desc='The angle in radians.' xs:type='double'/></rsb:info>";
			return info;
		}




		public override string Mr(string[] cnt)
		{
			if (cnt.Length != 1) 
			{
				throw DuB.c("ATAN", "You must set one parameter.");
			}

			// DBA.R is given this one-element array and the value is read back from slot 0; its
			// bool return is the success flag.
			double[] midpoints = new double[1];
			bool hasParseFailed = !DBA.R(cnt[0], midpoints);
			if (hasParseFailed) {
				DBA.S("ATAN", cnt[0]);
			}

			// The result is in radians and is formatted by double.ToString with the current
			// culture, so an input of 1 gives about 0.785398 (pi/4).
			string tmp = System.Math.Atan(midpoints[0]).ToString();
			return tmp;
		}



	}
	
}
