using System;
using nortedex;
using MelmeTro;
namespace nortedex {
	// Standadized way to quote SQL identifiers based on provider specification.  This class may be overriden to support provider-specific identifier handling.
	internal class pKb {
		// Flag to specify whether to reserve words.
		protected internal bool processReservedWords = true;
		// Flag to specify whether to quote identifiers.
		protected internal bool quoteIdentifiers = false;
		// Default quote tokens to be used for SQL identifiers.
		protected internal char[] quoteIdentifierTokens = new char[] { '[', ']' };
		// Characters that require an identifier to be quoted.
		protected internal string specialCharacters = @" ";
		// Turns on identifier quoting.
		public void k(bool isEnabled) {
			this.quoteIdentifiers = isEnabled;
		}
		// Quotes the token when it needs quotes or when reserved word management is on.
		public virtual string C(string token) {
			string returnValue = token;
			// processReservedWords is true by default, so every token gets brackets unless a
			// subclass turns it off; "Name" becomes "[Name]".
			if (this.isInNeedOfQuote(returnValue) || this.processReservedWords) {
				returnValue = this.quoteToken(returnValue, quoteIdentifierTokens);
			}
			return returnValue;
		}
		// Check whether a string must be quoted or not inside sql.  The outcome depends on the presence of whitespaces.
		public virtual string y(string token) {
			string returnValue = token;
			if (this.isInNeedOfQuote(returnValue)) {
				returnValue = quoteIdentifierTokens[0] + returnValue + quoteIdentifierTokens[1];
			}
			return returnValue;
		}
		// Check whether a string contains at least one of the characters that needs to be quoted within SQL statements.
		protected internal virtual bool isInNeedOfQuote(string token) {
			// A null or empty identifier throws here, so C() and y() also reject it.
			if (token == null || token.Length == 0) {
				throw new pvE(@"identifier: Identifier name not specified in query.");
			}
			// When quoting is forced, every identifier is quoted whatever characters it contains.
			if (this.quoteIdentifiers) {
				return true;
			}
			// By default only a space triggers quoting, so "a b" needs quotes but "a-b" does not.
			char[] characters = specialCharacters.ToCharArray();
			for (int i = 0; i < characters.Length; i++) {
				if (token.IndexOf(characters[i]) != -1) {
					return true;
				}
			}
			return false;
		}
		protected virtual string quoteToken(string token, char[] tokens) {
			// The token is wrapped in the delimiters without escaping, so a "]" inside the token
			// is kept as it is.
			string returnValue = tokens[0] + token + tokens[1];
			return returnValue;
		}
		// Pluggable method to allow subclasses to perform post-processing on the temporary table column name.
		public virtual string S(string token) {
			string returnValue = token;
			return returnValue;
		}
	}
}
