/*
 * Splits a format text into eHL tokens, one per call to k, keeping only the text and a read
 * position. Backslash escapes, quoted text and an underscore pair become kind 2, and bracketed
 * content becomes kind 1. Digit runs, AM/PM-style markers, exponent markers, star pairs and single
 * other characters become kind 3, and end of input gives eHL.J.
 */
using System;
using System.Text;

namespace rxo200P
{
	internal sealed class eHs
	{
		private static string[] meridiemTokens;

		private static string[] exponentTokens;

		private string text;

		private int position;

		private eHL current;

		public eHs(string text)
		{
			this.text = text;
			position = 0;
			current = eHL.J;
		}

		public eHL k()
		{
			if (B())
			{
				current = eHL.J;
				return eHL.J;
			}
			char ch = Peek();
			current = eHL.J;
			if (ch == '\\')
			{
				Next();
				if (!B())
				{
					current = new eHL(2, Next().ToString());
				}
			}
			else if (ch == '"')
			{
				Next();
				current = A();
			}
			else if (ch == '[')
			{
				Next();
				current = J();
			}
			else if (ch == '_')
			{
				Next();
				// The character after the underscore is consumed, and the token text is a single
				// space.
				if (!B())
				{
					Next();
					current = new eHL(2, " ");
				}
			}
			else if (ch == '*')
			{
				Next();
				if (!B())
				{
					// ch is still '*', so the token is the star plus the next character, for
					// example *- from input *-.
					current = new eHL(3, ch.ToString() + Next());
				}
			}
			else
			{
				if (char.IsDigit(ch))
				{
					current = c();
					return current;
				}
				current = Q();
				// Q does not advance, so a matched marker is skipped here by its length; at AM/PM
				// the position moves by 5.
				if (current.u == 3)
				{
					position += current.w.Length;
				}
				else
				{
					Next();
					current = new eHL(3, ch + "");
				}
			}
			return current;
		}

		public eHL Q()
		{
			for (int i = 0; i < meridiemTokens.Length; i++)
			{
				string token = meridiemTokens[i];
				// Markers are tried in array order, so AM/PM comes before A/P, and E+ or E- before
				// a bare E.
				if (position >= text.Length || !eAg.lT(text, position).StartsWith(token))
				{
					continue;
				}
				return new eHL(3, token);
			}
			for (int i = 0; i < exponentTokens.Length; i++)
			{
				string token2 = exponentTokens[i];
				if (position < text.Length && eAg.lT(text, position).StartsWith(token2))
				{
					return new eHL(3, token2);
				}
			}
			return eHL.J;
		}

		public eHL A()
		{
			StringBuilder stringBuilder = new StringBuilder();
			while (!B())
			{
				char ch = Next();
				if (ch == '"')
				{
					break;
				}
				stringBuilder.Append(ch);
			}
			// An empty pair of quotes gives eHL.J; a missing closing quote takes the rest of the
			// text.
			if (stringBuilder.Length <= 0)
			{
				return eHL.J;
			}
			return new eHL(2, stringBuilder.ToString());
		}

		public eHL J()
		{
			StringBuilder stringBuilder = new StringBuilder();
			while (!B())
			{
				char ch = Next();
				if (ch == ']')
				{
					break;
				}
				stringBuilder.Append(ch);
			}
			if (stringBuilder.Length <= 0)
			{
				return eHL.J;
			}
			return new eHL(1, stringBuilder.ToString());
		}

		public eHL c()
		{
			StringBuilder stringBuilder = new StringBuilder();
			while (!B())
			{
				char ch = Next();
				if (char.IsDigit(ch))
				{
					stringBuilder.Append(ch);
					continue;
				}
				// Steps back so the non-digit that ended the run is read by the next call; 12h
				// yields 12 and leaves the position on h.
				o();
				break;
			}
			if (stringBuilder.Length <= 0)
			{
				return eHL.J;
			}
			return new eHL(3, stringBuilder.ToString());
		}

		private char Next()
		{
			if (B())
			{
				// Reading past the end throws, so every caller here checks B() first.
				throw new Exception("End of input text was reached.");
			}
			return text[position++];
		}

		private char Peek()
		{
			// Has no bounds check; k calls it only after B() is false.
			char result = text[position];
			return result;
		}

		public bool B()
		{
			return position >= text.Length;
		}

		public void o()
		{
			position--;
		}

		static eHs()
		{
			meridiemTokens = new string[4] { "AM/PM", "am/pm", "A/P", "a/p" };
			exponentTokens = new string[6] { "E+", "E-", "e+", "e-", "E", "e" };
		}
	}
}
