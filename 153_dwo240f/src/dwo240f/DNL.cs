/*
 * Returns its first argument unchanged as text; Info returns the descriptor.
 */
using System;
using MelmeTro;

namespace dwo240f {
	class DNL : DMq, RSBFormatter {

        public String Info() {
			string info="<rsb:info title='TOSTRING(" +
					  "string_value1)' " +
					  "desc='Converts the value of this instance to its "+
								"equivalent string representation.'>" +
					  "<ns prefix=SqlString \t" +
					  "name=http://www.melmetro.com/formatters/string />" +
					  "<input name='string_value1' " +
					  "desc='The string to be converted.' req=true/>" +
					  "<output desc='The string value.'" +
						" />" +
					  "</rsb:info>";
			return info;
		}

        /// <summary>
        /// A null or empty argument array yields an empty string, a null first argument is returned
        /// as null, and arguments after the first are ignored.
        /// </summary>
        public override String Mr(string[] a)
        {
			string str;
			if(a == null || a.Length <= 0)
				str = "";
			else
				str = a[0];
			return str;
		}

	}
}
