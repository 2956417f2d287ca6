/*
 * Returns the numeric UTF-16 code of the first character of one string argument.
 */
using System;
using MelmeTro;

namespace dwo240f {
	class DNu : DMq, RSBFormatter {

        public String Info() {
			string info="<rsb:info title='UNICODE(" +
					  "ncharacter_expression)' " +
					  "desc='Returns the integer value defined by the Unicode standard"+
								" of the first character of the input expression.'>" +
					  "<ns prefix=SqlString \t" +
					  "name=http://www.melmetro.com/formatters/string />" +
					  "<input name='ncharacter_expression' " +
					  "desc='The Unicode character expression.' req=true/>" +
					  "<output desc='The integer code as defined by the Unicode"+
										" standard of the first character.' " +
						"xs:type='int'/>" +
					  "</rsb:info>";
			return info;
		}

        /// <summary>
        /// Exactly one argument is required, and null gives "0". Only the first char is read, so
        /// "ABC" gives "65". A character outside the Basic Multilingual Plane yields its
        /// high-surrogate value rather than the full code point.
        /// </summary>
        public override String Mr(string[] a) {
			if(a.Length != 1) {
				throw DuB.c(LA.hn(this), "You must set one parameter.");
			}

			string str;

			if(a[0] == null) {
				str = 0+"";
				return str;
			}

			str = (int)(a[0][0]) + "";

			return str;
		}

	}
}
