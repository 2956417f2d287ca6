using System;

namespace owo240q
{
	/*===============================================================
	 *	This class manages parsing of a PUT or a GET statement, and 
	 *	hence keeping track of where we are in the statement.
	 *==============================================================*/
	internal sealed class RYv
	{
		/// <summary>
		/// Single quotes delimit tokens that may contain spaces. A doubled quote inside stands for
		/// one literal quote.
		/// </summary>
		private readonly static char quote = '\'';

		private string text;
		private int position = 0;

		
		public RYv(string text)
		{
			this.text = text;
		}
		/*============================================================
		 *	This method returns the next token that has not been parsed,
		 *	and updates the state of this object accordingly.
		 *=========================================================*/
		public string u()
		{
			Ruv token = new Ruv();

			this.SkipWhiteSpace();

			bool quoted;

			// At the end of the input an empty token is returned, not an exception.
			if (this.q())
			{
				return "";
			}
			quoted = false;
			while (!this.q())
			{
				char c = this.NextChar();

				if (!quoted && Char.IsWhiteSpace(c))
				{
					break;
				}

				if (c == RYv.quote)
				{
					if (quoted)
					{
						// Inside quotes, a quote ends the token unless the next character is
						// another quote. So 'a''b' gives a'b, and the doubled quote is consumed.
						if (this.q() || this.NextChar() != RYv.quote)
						{
							break;
						}
					}
					else
					{
						// The opening quote itself is not kept in the token.
						quoted = true;
						continue;
					}
				}
				token.xe(c);
			}
			return token.ToString();
		}
		/*============================================================
		 *	This method determines whether the whole string has been
		 *	parsed.
		 *===========================================================*/
		public bool q()
		{
			bool done = this.position >= this.text.Length;
			return done;
		}
		/*============================================================
		 *	This method returns sSubstring of this string that has not
		 *	been parsed.
		 *
		 *	@return A string representing the substring that has not been
		 *	parsed.
		 *===========================================================*/
		public string J()
		{
			string rest;

			if (this.q())
			{
				rest = "";
			}
			else
			{
				// The rest of the text from the current position is returned unparsed, for option
				// parsing.
				rest = this.text.Substring(this.position);
			}
			return rest;
		}
		/*=====================================================
		 *	This method skips white spaces.
		 *=====================================================*/
		private void SkipWhiteSpace()
		{
			while (!this.q())
			{
				char c = this.NextChar();

				// NUL characters are skipped like whitespace.
				if (!Char.IsWhiteSpace(c) && c != 0)
				{
					this.StepBack();

					return;
				}
			}
		}
		/*=====================================================
		 *	Returns the next character in this string.
		 *
		 *	@return The next character in this string.
		 *	@exception fL
		 *	  If there are no more characters to return.
		 *============================================================**/
		private char NextChar()
		{
			if (this.q())
			{
				throw new fL("SnowflakeDialect", "End of input text was reached.");
			}
			// This throws at the end of the input. Callers check q() first.
			return this.text[this.position++];
		}
		//	This method rolls back the string pointer by 1.
		private void StepBack()
		{
			--this.position;
		}
	}
}
