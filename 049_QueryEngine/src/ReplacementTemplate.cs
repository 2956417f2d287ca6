using System;

namespace QueryEngine {
	/// <summary>
	/// Quotes identifiers with format and parameters with paramFormat. Flags control case forcing
	/// and how names are handled.
	/// </summary>
	class ReplacementTemplate {
		
        private string format;
        private string paramFormat;
        private bool upperCase;
        private bool lowerCase;
        private bool allowsEmpty;
        private bool allowsSpaces;
        private bool stripsDots;
        private bool wholeName = false;
        private bool wrapsNames = false;

		/// <summary>
		/// These shared instances can be changed through the setters, and a change affects every
		/// user. Change a Clone instead. The seven-argument constructor leaves wrapsNames false.
		/// </summary>
		static public ReplacementTemplate SquareBrackets = new ReplacementTemplate(
			"[{0}]", "@{0}", true, false, true, false, false
		);
		static public ReplacementTemplate SquareBracketsPlain = new ReplacementTemplate(
			"[{0}]", "@{0}", false, true, false, false, false
		);
		static public ReplacementTemplate Backticks = new ReplacementTemplate(
			"`{0}`", "@{0}", true, false, true, false, false
		);
		static public ReplacementTemplate DoubleQuotesPlain = new ReplacementTemplate(
			"\"{0}\"", "@{0}", false, false, false, false, false
		);
		static public ReplacementTemplate DoubleQuotesParam = new ReplacementTemplate(
			"\"{0}\"", "@{0}", true, false, true, false, false
		);
		static public ReplacementTemplate StandardQuotes = new ReplacementTemplate(
			"\"{0}\"", "@{0}", true, false, true, false, false
		);

		/**
		 * <p>Constructs a template instance from the specified
		 * arguments.</p>
		 *
		 * @param format the format of the quoted identifier
		 * @param paramFormat the format of the quoted variable
		 * @param upperCase true if always use uppercase, false otherwise
		 * @param lowerCase true if always use lowercase, false otherwise
		 */
		public ReplacementTemplate(String format,
							String paramFormat,
							bool allowsEmpty,
							bool allowsSpaces,
							bool stripsDots,
							bool upperCase,
							bool lowerCase,
							bool wrapsNames) {
			this.format = format;
			this.paramFormat = paramFormat;
			this.upperCase = upperCase;
			this.lowerCase = lowerCase;
			this.allowsEmpty = allowsEmpty;
			this.allowsSpaces = allowsSpaces;
			this.stripsDots = stripsDots;
			this.wrapsNames = wrapsNames;
		}

		/**
		 * <p>Constructs a template instance from the specified
		 * arguments.</p>
		 *
		 * @param format the format of the quoted identifier
		 * @param paramFormat the format of the quoted variable
		 * @param upperCase true if always use uppercase, false otherwise
		 * @param lowerCase true if always use lowercase, false otherwise
		 */
		public ReplacementTemplate(String format,
							String paramFormat,
							bool allowsEmpty,
							bool allowsSpaces,
							bool stripsDots,
							bool upperCase,
							bool lowerCase) :
					this(
						format, paramFormat, allowsEmpty, allowsSpaces,
						stripsDots, upperCase, lowerCase, false) {
		}

		private ReplacementTemplate() {
		}

		public bool GetAllowsEmpty() {
			return allowsEmpty;
		}
		public void SetAllowsEmpty(bool value) {
			allowsEmpty = value;
		}

		public bool GetAllowsSpaces() {
			return allowsSpaces;
		}

		public bool GetStripsDots() {
			return stripsDots;
		}
		public void SetStripsDots(bool value) {
			stripsDots = value;
		}

		/**
		 * <p>Determine if names will be forced to upper case.</p>
		 */
		public bool GetUpperCase() {
			return upperCase;
		}
		public void SetUpperCase(bool forceIdentifiersToUpperCase) {
			upperCase = forceIdentifiersToUpperCase;
		}

		/**
		 * <p>Determine if names will be forced to lower case.</p>
		 */
		public bool GetLowerCase() {
			return lowerCase;
		}
		public void SetLowerCase(bool forceIdentifiersToLowerCase) {
			lowerCase = forceIdentifiersToLowerCase;
		}

		public void SetWrapsNames(bool value) {
			wrapsNames = value;
		}
		public bool GetWrapsNames() {
			return wrapsNames;
		}

		public string QuoteName(String token) {
			// Null, empty and "*" come back unchanged, so SELECT * and missing names are never
			// wrapped.
			if (token == null || token.Length <= 0) return token;
			if ("*".Equals(token)) return token;

			// Upper case wins when both case flags are set. Trimming happens only when a case is
			// forced.
			if (GetUpperCase()) {
				token = token.Trim().ToUpper();
			} else if (GetLowerCase()) {
				token = token.Trim().ToLower();
			}

			TextBuilder sb = new TextBuilder();

			if (wholeName) {
				sb.NV(String.Format(format, token));
				return sb.ToString();
			}
			// Each dotted part is wrapped on its own. With "\"{0}\"", s.t becomes "s"."t".
			String[] toks = token.Split('.');
			for (int i = 0; i < toks.Length; i++) {
				if (i > 0) sb.NV(".");
				sb.NV("*".Equals(toks[i]) ? toks[i] : String.Format(format, toks[i]));
			}
			return sb.ToString();
		}

		/// <summary>
		/// Same as QuoteName but without splitting. With "\"{0}\"", s.t becomes "s.t".
		/// </summary>
		public string QuoteWhole(string token) {
			if (token == null || token.Length <= 0) return token;
			if ("*".Equals(token)) return token;

			if (GetUpperCase()) {
				token = token.Trim().ToUpper();
			} else if (GetLowerCase()) {
				token = token.Trim().ToLower();
			}
			TextBuilder b = new TextBuilder();
			b.NV(String.Format(format, token));
			return b.ToString();
		}

		public string GetFormat() {
			return format;
		}
		public void SetFormat(string surroundValue) {
			format = surroundValue;
		}

		public string GetParamFormat() {
			return paramFormat;
		}
		public void SetParamFormat(string variable) {
			paramFormat = variable;
		}
		
		/// <summary>
		/// Returns a separate instance, so its setters leave the original unchanged.
		/// </summary>
		public ReplacementTemplate Clone() {
			ReplacementTemplate clone = new ReplacementTemplate();
			clone.format = format;
			clone.paramFormat = paramFormat;
			clone.upperCase = upperCase;
			clone.lowerCase = lowerCase;
			clone.allowsEmpty = allowsEmpty;
			clone.allowsSpaces = allowsSpaces;
			clone.stripsDots = stripsDots;
			clone.wholeName = wholeName;
			return clone;
		}

		/// <summary>
		/// Formats an empty name and takes the first and last characters. For example, "[{0}]"
		/// gives [ and ]. A result shorter than two characters gives two empty strings.
		/// </summary>
		public string[] GetDelimiters() {
			string quoted = string.Format(format, "");
			if (quoted != null && quoted.Length > 1) {
				return new String[]{
					"" + quoted[0],
					"" + quoted[quoted.Length - 1]
				};
			} else {
				return new String[]{ "", "" };
			}
		}
	}
}
