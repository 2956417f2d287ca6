/*
 * Implements COS as an RSB formatter. Mr parses its first argument to a double with DBA.R and
 * returns Math.Cos of that angle in radians as text; Info describes the function.
 */
using System;
using MelmeTro;
using dwo240f;
using dwo244b;

namespace dwo240f 
{
	internal class DMf : DMq, MelmeTro.RSBFormatter
	{
		
		public string Info()
		{
			string info = "<rsb:info title='COS ( float_expression )' desc='Returns the trigonometric cosine of the specified angle in radians in the specified expression.'><ns prefix=SqlMath        name=http://www.melmetro.com/formatters/string /><input name='float_expression' desc='The float expression of the specified angle in radians.' required='true' /><output desc='The trigonometric cosine of the angle.' xs:type='double'/></rsb:info>";
			return info;
		}




		public override string Mr(string[] cnt)
		{
		    // Any count of one or more passes this check; only cnt[0] is used and extra arguments
		    // are ignored.
		    if (cnt.Length < 1) {
		        throw DuB.c("COS", "You must set one parameter.");
		    }

		    double[] midpoints = new double[1];
		    bool hasParseFailed = !DBA.R(cnt[0], midpoints);
		    if (hasParseFailed) {
		        DBA.S("COS", cnt[0]);
		    }

		    // For example, "0" gives "1"; the text is formatted by double.ToString with the
		    // current culture.
		    string tmp = System.Math.Cos(midpoints[0]).ToString();
		    return tmp;
		}


	}
	
}
