/*
 * Finds the 1-based start of a LIKE-style pattern in a string. Cp turns a pattern with a % at its
 * start, end or both into a regular expression: it anchors the side without a %, turns '_' into a
 * single-character match and escapes other characters. It returns the first match position as a
 * string, or "0" when nothing matches.
 */
using System;

namespace dxo230F {
///<summary>
///The PATINDEX(pattern, value) function returns the starting index of the provided pattern in the provided value.
///</summary>
internal class CAr : dxo230F.CyP, dxo230F.CyF {
	///<summary>
	///Returns the serialized FunctionInfo data of the function.
	///</summary>
	public string ob() {
		string info;
		 info = @"<rsb:info title='PATINDEX(pattern, expression)' desc='Returns the starting position of the first occurrence of the pattern in the expression. Returns 0 if the pattern is not found.'><ns prefix=SqlString         name=http://www.formatters.example/formatters/string /><input name='pattern' desc='The character expression that contains the sequence to be found. The wild-card character % can be used only at the start or end of the expression.' req='true'/><input name='expression' desc='The expression, typically a column, to search for the pattern.' req='true'/><output desc='The starting position of the first occurrence of the pattern in the expression.' xs:type='int'/></rsb:info>"; return info;
	}
	///<summary>
	///Executes the function.
	///</summary>
	public override string Cp(string[] args) {
		string pattern;
		bool leadingWildcard;
		bool trailingWildcard;
		dxo230F.kke builder;
		int index;
		char current;
		System.Text.RegularExpressions.Regex regex;
		System.Text.RegularExpressions.Match match;
		string result;
		// A null or empty pattern yields null, not "0".
		bool flag = args[0] != null && args[0].Length > 0;
		 if (!flag) {
			 result = null;
		 }
		 else {
			 pattern = args[0];
			 leadingWildcard = false;
			 trailingWildcard = false;
			 flag = !pattern.StartsWith("%");
			 if (!flag) {
				 leadingWildcard = true;
			 }
			 flag = !pattern.EndsWith("%");
			 if (!flag) {
				 trailingWildcard = true;
			 }
			 // A % at both ends leaves the middle unanchored, a leading % alone adds an end anchor
			 // $, and a trailing % alone adds a start anchor ^.
			 flag = !leadingWildcard || !trailingWildcard;
			 if (!flag) {
				 pattern = kkx.M(pattern, 1, pattern.Length - 1);
			 }
			 else {
				 flag = !leadingWildcard ? true : trailingWildcard;
				 if (!flag) {
					 pattern = kkx.n(pattern, 1) + "$";
				 }
				 else {
					 flag = leadingWildcard || !trailingWildcard;
					 if (!flag) {
						 pattern = "^" + kkx.M(pattern, 0, pattern.Length - 1);
					 }
					 else {
						 // A pattern with no % at either end is never searched and always yields
						 // "0".
						 return "0";
					 }
				 }
			 }
			 builder = new dxo230F.kke();
			 bool inSet = false;
			 for (index = 0; index < pattern.Length; index++) {
				 current = pattern[index];
				 // Each '_' becomes ".", which matches exactly one character. The added anchors
				 // and "[...]" sets are copied as they are; every other character is escaped so
				 // it matches literally.
				 flag = !(current == '_') || inSet;
				 if (!flag) {
					 builder.TV(".");
				 }
				 else if (inSet || current == '[' || (index == 0 && !leadingWildcard)
					 || (index == pattern.Length - 1 && !trailingWildcard)) {
					 builder.TV(current);
					 // inSet turns on at '[' and off after ']', so everything from '[' through the
					 // next ']' is copied without escaping.
					 inSet = current != ']' && (inSet || current == '[');
				 }
				 else {
					 builder.TV(System.Text.RegularExpressions.Regex.Escape(current.ToString()));
				 }
			 }
			 pattern = builder.ToString();
			 // Singleline lets the "." made from '_' also match a newline.
			 regex = new System.Text.RegularExpressions.Regex(pattern, System.Text.RegularExpressions.RegexOptions.Singleline);
			 match = regex.Match(args[1]);
			 flag = !match.Success;
			 if (!flag) {
				 // Match.Index is 0-based, hence the +1: '%ab%' searched in "xxab" matches at
				 // index 2 and returns "3".
				 result = "" + (match.Index + 1);
			 }
			 else {
				 result = "0";
			 }
		 }
		 return result;
	}
}
}
