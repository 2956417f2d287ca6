/*
 * Implements CHAR as an RSB formatter. Mr turns a 0 to 255 integer argument into a one-character
 * string. It returns null for out-of-range or unparsable input and the character 0 for a null
 * argument.
 */
using System;
using MelmeTro;
using dwo240f;
using dwo244b;

namespace dwo240f 
{
	internal class DMk : DMq, MelmeTro.RSBFormatter
	{

		public string Info()
		{
			string info = "<rsb:info title='CHAR(integer_expression)' desc='Converts the integer ASCII code to the corresponding character.'><ns prefix=SqlString         name=http://www.melmetro.com/formatters/string /><input name='integer_expression' desc='The integer from 0 through 255.' req=true /><output desc='The character corresponding to the specified ASCII code. A value of null is returned if the integer is not in the range from 0 to 255.'/></rsb:info>";
			return info;
		}


		
		public override string Mr(string[] cnt)
		{
			if (cnt.Length != 1) {
				// This check throws RSBException directly rather than using DuB.c.
				throw new MelmeTro.RSBException("CHAR", DuB.S("You must set one parameter."));
			}

			string cd;
			if (cnt[0] == null) {
				// A null argument gives a string holding the single character with code 0, not
				// null.
				cd = ((char) 0).ToString();
			} else {
				var chrIntVal = -1;
				try {
					// A parse failure is swallowed and leaves -1, which then falls outside the
					// range and yields null.
					chrIntVal = int.Parse(cnt[0]);
				} catch (System.Exception) {
				}

				// For example, "65" gives "A", while "256" and "abc" both give null.
				if (chrIntVal >= 0 && chrIntVal <= 255) {
					var retStr = ((char) chrIntVal).ToString();
					cd = retStr;
				} else {
					cd = null;
				}
			}

			return cd;
		}
	}
	
}
