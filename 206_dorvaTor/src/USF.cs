/*
 * Cuts a path held in the attribute value down to its directory-like prefix. Uni.Mu is tried
 * first, and if it throws, the value is split by hand at its last separator; USc reuses this
 * class.
 */
namespace dorvaTor 
{
using System;

internal class USF : Unr, Al {
	public string YB() {
		string instruction = "<rsb:info title='[rss:attr | " 
			+ Uni.fM(this) + 
			"()]' desc='Returns the directory name from the path represented by the attribute value.'><ns prefix='Path'           name='http://www.melmetro.com/formatters/path' /><output desc='The directory name.'/></rsb:info>";
		return instruction;
	}

	public override string Ge(string value, string[] args) {
		if (Uni.MB(value)) {
			return "";
		}

		try {
			return Uni.Mu(value);
		} catch (System.Exception) {
			// Any exception from Uni.Mu ends up here. i is the later of the last backslash and the
			// last slash, so both count as separators: "a/b\\c.txt" gives 3.
			int i = Math.Max(value.LastIndexOf("\\"),value.LastIndexOf("/"));
			string retValue = value;

			if (i>=0) {
				retValue=UlQ.I(value, 0, i);
			}

			// A result of exactly "." or ".." becomes an empty string.
			if (retValue.Equals("..") || retValue.Equals(".")) {
				return "";
			} else {
				return retValue;
			}
		}
	}
}
}
