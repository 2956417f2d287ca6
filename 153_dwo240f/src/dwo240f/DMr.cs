/*
 * Implements CEILING as an RSB formatter. Mr parses its first argument to a double with DBA.R and
 * returns DBA.y of that value as text; Info describes the function.
 */
using MelmeTro;
using dwo240f;
using dwo244b;

namespace dwo240f 
{
	internal class DMr : DMq, MelmeTro.RSBFormatter
	{
        
		public string Info()
		{
			string info = "<rsb:info title='CEILING ( numeric_expression )' desc='Returns the smallest integer greater than or equal to the specified numeric expression.'><ns prefix=SqlMath        name=http://www.melmetro.com/formatters/string /><input name='numeric_expression' desc='The expression of an indeterminate numeric data type except for the bit data type.' required='true' /><output desc='The smallest integer greater than or equal to the specified numeric expression.' xs:type='int'/></rsb:info>";
			return info;
		}



		public override string Mr(string[] cnt)
		{
            // Any count of one or more is accepted; only cnt[0] is read.
            if (cnt.Length < 1) {
                throw DuB.c("CEILING", "At least one parameter is required.");
			}

			var midpoints = new double[1];
			// DBA.R fills slot 0 and returns false on unparsable text, which sends the raw value
			// to DBA.S with the function name.
			if (!DBA.R(cnt[0], midpoints)) {
				DBA.S("CEILING", cnt[0]);
			}

			// The rounding itself is done by DBA.y; this method only formats what it returns.
			var tmp = DBA.y(midpoints[0]).ToString();
			return tmp;
		}


	}
	
}
