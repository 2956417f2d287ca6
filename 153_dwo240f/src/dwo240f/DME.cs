/*
 * Implements ABS as an RSB formatter. Mr requires exactly one argument, parses it to a double with
 * DBA.R and returns Math.Abs of it as text; Info describes the function.
 */
using System;
using MelmeTro;
using dwo240f;
using dwo244b;

namespace dwo240f 
{
	internal class DME : DMq , MelmeTro.RSBFormatter
	{

		public string Info()
		{
			string info = "<rsb:info title='ABS ( numeric_expression )' desc='Returns the absolute (positive) value of the specified numeric expression.'><ns prefix=SqlMath        name=http://www.melmetro.com/formatters/string /><input name='numeric_expression' desc='The expression of an indeterminate numeric data type except for the bit data type.' required='true' /><output desc='The absolute (positive) value of the specified numeric expression.' xs:type='double'/></rsb:info>";
			return info;
		}




		public override string Mr(string[] cnt)
		{
			if (cnt.Length != 1) {
				throw DuB.c("ABS", "You must set one parameter.");
			}

			double[] midpoints = new double[1];
			// DBA.R fills slot 0 of the array and returns false when the text cannot be parsed, in
			// which case DBA.S is called with the function name and the raw text.
			bool hasParseFailed = !DBA.R(cnt[0], midpoints);
			if (hasParseFailed) {
				DBA.S("ABS", cnt[0]);
			}

			// For example "-2.5" gives "2.5"; ToString uses the current culture's number format.
			string tmp = System.Math.Abs(midpoints[0]).ToString();
			return tmp;
		}

	}
	
}
