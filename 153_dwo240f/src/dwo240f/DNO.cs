/*
 * Extracts part of a string from a 1-based start and a length, passing a 0-based start and an end
 * index to JqD.Q.
 */
using System;
using MelmeTro;

namespace dwo240f {
	class DNO : DMq, RSBFormatter {
        public string Info() {
            string info="<rsb:info title='" +
							  "SUBSTRING" + "(" +
							  "expression,integer_start,integer_length" +
							  ")' " +
					  "desc='Returns the part of the string with the specified "+
							"length; starts at the specified index.'>" +
					  "<ns prefix=SqlString \t" +
					  "name=http://www.melmetro.com/formatters/string />" +
					  "<input name='expression' " +
					  "desc='The character string.' req='true' />" +
					  "<input name='start' " +
					  "desc='The positive integer that specifies"+
							" the start index of characters to return.' req='true'/>" +
					  "<input name='length' " +
					  "desc='The positive integer that specifies how"+
							" many characters will be returned.' req='true'/>" +
					  "<output desc='The part of the string.'/>" +
					  "</rsb:info>";
			return info;
		}

        /// <summary>
        /// A null array or any count other than three throws. A null string returns null before the
        /// numbers are read.
        /// </summary>
        public override String Mr(string[] a) {
			if(a != null && a.Length == 3) {
				if(a[0] == null){
					return null;
				}

				string input = a[0];
				int start = -1;
				int length = -1;

				try {
					// Note that SQL Server treats strings as 1-indexed
					start = int.Parse(a[1]) - 1;
				}
				catch(Exception e) {
					// Eval block without if statement to suppress warning.
					e.GetType();
				}

				// An unparseable start stays -1 and, like a start of 0 or below, is clamped to
				// index 0. A start past the end returns an empty string before the length is
				// checked.
				if(start < 0){
					start = 0;
				}
				if(start >= input.Length) {
					return "";
				}

				try {
					length = int.Parse(a[2]);
				}
				catch(Exception e) {
					// If the input is a non-integer, length equals -1.
					// Eval block without if statement to suppress warning.
					e.GetType();
				}
				// A missing or non-integer length stays -1 and throws. The end index is clamped to
				// the string length: ("Hello", "2", "10") passes start 1 and end 5.
				if(length < 0) {
					throw DuB.c(LA.hn(this), "You must specify a positive number for the length.");
				}

				return JqD.Q(input, start, Math.Min(input.Length, start+length));
			} else {
				throw DuB.c(LA.hn(this), "You must set three parameters.");
			}
		}
	}
}
