/*
 * Splits a number-format string into FormatToken values, one per call of R. It keeps the read
 * position and the most recent token in current. R looks at the next character and handles
 * backslash escapes, quoted text, bracketed sections, '_' and '*' pairs and digit runs. Anything
 * else becomes an AM/PM or exponent keyword, or else a single character. FormatToken.G (kind 4)
 * comes back at end of input and also whenever a branch yields nothing, and w() tells these two
 * cases apart.
 */
using  rxo220u;
using System;



namespace rxo220u
{
	/// <summary>
	/// Splits a cell number format into tokens.
	/// </summary>
	internal sealed class WWG {
		private string text;
		private int position = 0;
		private FormatToken current;
		public WWG(string format) {
			this.text = format;
			position = 0;
			current = FormatToken.G;
		}
		public FormatToken R() {
			if (w()) {
				current = FormatToken.G;
				return FormatToken.G;
			}
			char rc = n();
			current = FormatToken.G;
			// The backslash is consumed and the next character becomes literal text of kind 2; a
			// backslash in last place yields G.
			if (rc == '\\') {
				A();
				if (!w()) {
					current = new FormatToken(2, "" + A());
				}
			}
			else if (rc == '\"') {
				A();
				current = G();
			}
			else if (rc == '[') {
				A();
				current = j();
			}
			else if (rc == '_') {
				// '_' consumes itself and the character after it and stands for one space, so "_)"
				// gives the literal " ".
				A();
				if (!w()) {
					A();
					current = new FormatToken(2, " ");
				}
			}
			else if (rc == '*') {
				// '*' together with the following character forms a kind 3 token, such as "*-"; a
				// trailing '*' yields G.
				A();
				if (!w())
					current = new FormatToken(3, "" + rc + A());
			}
			else if (char.IsDigit(rc))
				current = C();
			else {
				current = x();
				// x() does not move the position, so a keyword match is skipped over here. For
				// example, "E+00" gives "E+" and then the digit run "00".
				if (current.R == 3)
					position = position + current.k.Length;
				else {
					A();
					current = new FormatToken(3, "" + rc);
				}
			}
			return current;
		}
		private static string[] meridiemTokens;
		public FormatToken x() {
			// The meridiem forms are tried before the exponents, and "E+" and "E-" before a bare
			// "E", so the longer form wins. Matching is case-sensitive and limited to the listed
			// spellings.
			for (int index = 0;index < meridiemTokens.Length; index++) {
				string token = meridiemTokens[index];
				if (position < this.text.Length && cuZ.l(this.text, position).StartsWith(token))
					return new FormatToken(3, token);
			}
			string[] tokens = exponentTokens;
			for (int index = 0;index < tokens.Length; index++) {
				string token = tokens[index];
				if (position < this.text.Length && cuZ.l(this.text, position).StartsWith(token))
					return new FormatToken(3, token);
			}
			return FormatToken.G;
		}
		public FormatToken G() {
			ckS builder = new ckS();
			while (!w()) {
				char ch = A();
				if (ch == '\"')
					break;
				builder.Mg(ch);
			}
			// An empty quoted string gives G, and a quote that is never closed takes in the rest
			// of the text.
			return builder.Y() > 0?new FormatToken(2, builder.ToString()) : FormatToken.G;
		}
		public FormatToken j() {
			ckS builder = new ckS();
			while (!w()) {
				char ch = A();
				if (ch == ']')
					break;
				builder.Mg(ch);
			}
			// The bracket content comes back as kind 1 with its brackets removed, so "[Red]" gives
			// "Red".
			return builder.Y() > 0?new FormatToken(1, builder.ToString()) : FormatToken.G;
		}
		public FormatToken C() {
			ckS builder = new ckS();
			while (!w()) {
				char ch = A();
				if (char.IsDigit(ch))
					builder.Mg(ch);
				else {
					// Steps back over the non-digit so the next R call starts on it; "00.0" yields
					// "00" and then ".".
					i();
					break;
				}
			}
			return builder.Y() > 0?new FormatToken(3, builder.ToString()) : FormatToken.G;
		}
		/// <summary>
		/// Throws at end of input, which is why each branch of R checks w() before reading a second
		/// character.
		/// </summary>
		private char A() {
			if (w())
				throw new Exception("End of input text was reached.");
			return this.text[position++];
		}
		private char n() { return this.text[position]; }
		public bool w() { return position >= this.text.Length; }
		public void i() { position--; }
		private static string[] exponentTokens;
		static WWG() {
			meridiemTokens = (new string[]{"AM/PM", "am/pm", "A/P", "a/p"});
			exponentTokens = (new string[]{"E+", "E-", "e+", "e-", "E", "e"});
		}
	}
}
