/*
 * Counts non-overlapping occurrences of the required first argument inside the attribute value and
 * returns the count through Uni.MT.
 */
namespace dorvaTor 
{
using System;

internal class USQ : Unr, Al {
	public string YB() {
		string instruction = "<rsb:info title='[rss:attr | " 
			+ "count(substring)]' desc='Returns the number of occurrences in the attribute value of a substring specified by the first parameter.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><input name='substring' desc='The substring to search for in the attribute value.' required='true' /><output desc='The number of occurrences of the substring.'/></rsb:info>";
		return instruction;
	}

	public override string Ge(string value, string[] args) {
		if (args.Length < 1) {
			throw new UgQ(Uni.fM(this), "You must set at least one parameter.");
		}

		string str=args[0];
		int occurrences=0;
		int start=0;
		// start jumps past each match, so matches never overlap: "aaaa" searched for "aa" counts
		// 2, not 3. The Uni.MB check on str runs before every search.
		while (!Uni.MB(str)  && (start=value.IndexOf(str,start))!=-1) {
			start+=str.Length;
			occurrences++;
		}

		return Uni.MT(occurrences);
	}
}
}
