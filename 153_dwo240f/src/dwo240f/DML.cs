/*
 * Implements ACOS as an RSB formatter. Mr requires one argument, parses it with DBA.R and returns
 * Math.Acos of it in radians as text. Inputs outside -1..1 return null.
 */
using System;
using MelmeTro;
using dwo240f;
using dwo244b;

namespace dwo240f 
{
	internal class DML : DMq, MelmeTro.RSBFormatter
	{

		public string Info()
		{
			string info = "<rsb:info title='ACOS ( float_expression )' desc='Returns the arc cosine, the angle in radians whose cosine is the specified float expression.'><ns prefix=SqlMath        name=http://www.melmetro.com/formatters/string /><input name='float_expression' desc='The float expression that specifies the cosine of the angle to be returned. Values outside the range from -1 to 1 return null.' req=true /><output desc='The angle in radians.' xs:type='double'/></rsb:info>";
			return info;
		}


		public override string Mr(string[] cnt)
		{
			if (cnt.Length != 1) 
			{
				throw DuB.c("ACOS", "You must set one parameter.");
			}

			double[] midpoints = new double[1];
			bool hasParseFailed = !DBA.R(cnt[0], midpoints);
			if (hasParseFailed) {
				// On a parse failure this method calls DBA.U, where the other math formatters here
				// call DBA.S.
				DBA.U("ACOS", cnt[0]);
			}

			// This range check runs on the parsed double, before Math.Acos is called.
			if (-1.0 > midpoints[0] || midpoints[0] > 1.0) {
				// For example 1.5 returns null instead of reaching Math.Acos, while 0.5 gives
				// about 1.0472 (pi/3).
				return null;
			}

			string tmp = System.Math.Acos(midpoints[0]).ToString();
			return tmp;
		}



	}
	
}
