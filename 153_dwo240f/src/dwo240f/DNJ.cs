/*
 * Answers whether the first argument starts with the second by delegating to a shared JrP
 * instance.
 */
using System;
using MelmeTro;

namespace dwo240f {
	class DNJ : DMq, RSBFormatter {

        public String Info() {
			string info="<rsb:info title='STARTSWITH(" +
					  "character_expression, character_prefix)' " +
									 "desc='Returns 1 if character_expression starts"+
										" with character_prefix; otherwise, 0.'>" +
					  "<ns prefix=SqlString \t" +
					  "name=http://www.melmetro.com/formatters/string />" +
					  "<input name='character_expression' " +
					  "desc='The character expression.' req='true'/>" +
					  "<input name='character_prefix' " +
					  "desc='The character prefix to search for.' req='true'/>" +
					  "<output desc='Returns 1 if character_expression"+
										" starts with character_prefix;"+
										" otherwise, 0.' xs:type='int'/>" +
					  "</rsb:info>";
			return info;
		}

        /// <summary>
        /// Exactly two arguments are required. The prefix is passed together with the strings "1"
        /// and "0", which are the two results the descriptor documents.
        /// </summary>
        public override String Mr(string[] a)
        {
			if(a.Length != 2)
			{
				throw DuB.c(LA.hn(this), "Two parameters are required.");
			}

			string result19 = formatter.Format(a[0], new string[]{a[1],"1","0"});
			return result19;
		}

        /// <summary>
        /// Static, so one JrP instance serves every DNJ object and every call.
        /// </summary>
        private static JrP formatter = new JrP();
	}
}
