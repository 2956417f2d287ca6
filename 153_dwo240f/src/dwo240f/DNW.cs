/*
 * Replaces a run of characters in a string with another string, using a 1-based start and a
 * length. Out-of-range positions return null.
 */
using System;
using MelmeTro;

namespace dwo240f {
	class DNW : DMq, RSBFormatter {
        public string Info() {
		    string info="<rsb:info title='STUFF(" +
						"character_expression " +
						", integer_start " +
						", integer_length "+
						", replaceWith_expression" +
					")' " +
					  "desc='Inserts a string into another string. It deletes the specified length"+
					  " of characters in the first string at the start position and then inserts"+
					  " the second string into the first string at the start position.'>" +
					  "<ns prefix=SqlString \t" +
					  "name=http://www.melmetro.com/formatters/string />" +
					  "<input name='character_expression' " +
					  "desc='The string expression.' req='true' />" +
					  "<input name='start' " +
					  "desc='The integer value that specifies the location to start deletion and insertion."+
					  " If start or length is negative, null is returned. If start is longer than the string to"+
					  " be modified, character_expression, null is returned.' req='true' />" +
					  "<input name='length' " +
					  "desc='The integer that specifies the number of characters to delete."+
					  " If length is longer than character_expression, deletion occurs up to"+
					  " the last character in replaceWith_expression.' req='true' />" +
					  "<input name='replaceWith_expression' desc='The expression of character"+
					  " data that will replace length characters of character_expression"+
					  " beginning at the start value.' req='true' />" +
					  "<output desc='The new string.'/>" +
					  "</rsb:info>";
			return info;
		}

        /// <summary>
        /// Requires exactly four arguments; a null source string returns null before the numbers
        /// are parsed.
        /// </summary>
        public override String Mr(string[] a) {
			if (a == null || a.Length != 4) {
				throw DuB.c(LA.hn(this), "You must set four parameters.");
			}

			if (a[0] == null) {
				return null;
			}

			string param1 = a[0];
			string param4 = a[3];
			// Note that SQL Server treats strings as 1-indexed
			int param2 = 0;
			int param3 = 0;
			// A non-integer start or length throws rather than falling back to a default value.
			try {
				param2 = int.Parse(a[1]) - 1;
			} catch (Exception e) {
				throw DuB.c(LA.hn(this), "You must specify an integer for the start position.");
			}
			try {
				param3 = int.Parse(a[2]);
			} catch (Exception e) {
				throw DuB.c(LA.hn(this), "You must specify an integer for the length.");
			}

			// After the shift to 0-based, a start below 1, a start past the last character or a
			// negative length returns null. A length of 0 inserts without deleting anything.
			if (param2 < 0 || param2 >= param1.Length || param3 < 0) {
				return null;
			}

			// The deleted span ends at start+length, clamped to the string end. Example:
			// ("abcdef", "2", "3", "XY") keeps "a", inserts "XY" and resumes at index 4, giving
			// "aXYef". A null replacement concatenates as empty.
			return param1.Substring(0, param2) + param4 +
							param1.Substring(Math.Min(param1.Length, param2+param3));
		}

    }
}
