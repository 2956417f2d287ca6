/*
 * Trims a single string argument by handing it to a shared JkL instance with no options.
 */
using System;
using MelmeTro;

namespace dwo240f {
	class DNM : DMq, RSBFormatter {

        public String Info() {
			string info="<rsb:info title='TRIM(" +
					  "character_expression)' " +
					  "desc='Returns the character expression with leading"+
								" and trailing blanks removed.'>" +
					  "<ns prefix=SqlString \t" +
					  "name=http://www.melmetro.com/formatters/string />" +
					  "<input name='character_expression' " +
					  "desc='The character expression.' req='true'/>" +
					  "<output desc='The character expression with leading"+
										" and trailing blanks removed.'" +
						"/>" +
					  "</rsb:info>";
			return info;
		}

        /// <summary>
        /// Exactly one argument is required. It is passed on as is, null included, so the handling
        /// of null and blanks rests with JkL.
        /// </summary>
        public override String Mr(string[] a) {
			if(a.Length != 1) {
				throw DuB.c(LA.hn(this), "You must set one parameter.");
			}

			string str = formatter.Format(a[0], new string[]{});

			return str;
		}

        /// <summary>
        /// One static instance is shared by all DNM objects.
        /// </summary>
        private static JkL formatter = new JkL();
	}
}
