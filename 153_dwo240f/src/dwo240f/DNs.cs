/*
 * Builds a string of spaces whose count is given by one argument; Info returns the descriptor.
 */
using System;
using MelmeTro;

namespace dwo240f {
  class DNs : DMq, RSBFormatter {
        public String Info() {
            string info="<rsb:info title='SPACE(repeatcount)' " +
                "desc='Returns the string that consists of repeated spaces.'>" +
                  "<ns prefix=SqlString \t" +
                  "name=http://www.melmetro.com/formatters/string />" +
                  "<input name='repeatcount' " +
                     "desc='The number of spaces.' required='true' />" +
                  "<output desc='The string of spaces.'/>" +
                  "</rsb:info>";
            return info;
        }

        /// <summary>
        /// Exactly one argument is required; a null argument yields an empty string.
        /// </summary>
        public override String Mr(string[] a) {
			if (a.Length != 1) {
				throw DuB.c(LA.hn(this), "You must set one parameter.");
			}

			if (a[0] == null) {
				string result = "";
				return result;
			}

			int param = 0;

			try {
				param = int.Parse(a[0]);
			} catch(Exception e) {
				// If the string passed in is a not an integer, it returns integer 0.
				// Eval block without if statement to suppress warning.
				e.GetType();
			}

			string str = "";
			// A non-integer falls back to 0, so it and any zero or negative count produce an empty
			// string. "3" produces three spaces, appended one at a time.
			while (param > 0) {
				str += " ";
				param--;
			}

			string result1 = str;
			return result1;
        }

  }
}
