/*
 * Extracts the year from a date string by delegating to a shared JkY instance with no options.
 */
using System;
using MelmeTro;

namespace dwo240f {
	class DNr : DMq, RSBFormatter {

        public String Info() {
			string info="<rsb:info title='YEAR(" +
					  "date)' " +
					  "desc='Returns the integer that specifies the "+
								"year of the specified date.'>" +
					  "<ns prefix=SqlDate \t" +
					  "name=http://www.melmetro.com/formatters/string />" +
					  "<input name='date' " +
					  "desc='The datetime string.' req=true/>" +
					  "<output desc='The integer that specifies the year"+
										" of the specified date.' xs:type='int'/>" +
					  "</rsb:info>";
			return info;
		}

        /// <summary>
        /// Exactly one argument is required, and errors are labeled YEAR. The text, null included,
        /// goes to JkY unchanged.
        /// </summary>
        public override String Mr(string[] a) {
			if(a.Length != 1) {
				throw DuB.c("YEAR", "You must set one parameter.");
			}

			string str = formatter.Format(a[0], new string[]{});
			return str;
		}

        /// <summary>
        /// One static instance serves every call.
        /// </summary>
        private static JkY formatter = new JkY();
	}
}
