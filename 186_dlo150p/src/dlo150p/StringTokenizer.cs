/*
 * Splits a string into tokens separated by any character in dels. With returnDels set, each
 * delimiter comes back as its own one-character token. D() looks ahead and stores the next token
 * start in maxPos, and r() reuses that position, so calling D() before r() does not skip twice.
 * delChar, the highest delimiter character, lets any higher character be ruled out without
 * searching dels.
 */
using System;

namespace dlo150p
{
	/// <summary>
	/// Summary description for StringTokenizerEnumerator.
	/// </summary>
	internal sealed class StringTokenizer : ListEnumerator
	{
		private int pos;
		private int maxPos;
		private int val_cnt;
		private string block;
		private string dels;
		private bool retDels;
		private bool retDelsSet;
		private char delChar;

		/// <summary>
		/// For dels ", ;" the highest character is ';' (0x3B), so every character above 0x3B counts
		/// as a non-delimiter at once.
		/// </summary>
		private void compute_max_delimiter()
		{
			if (dels == null)
			{
				delChar = '\0';
				return;
			}

			char c = '\0';

			int i = 0;
			while (i < this.dels.Length)
			{
				char val = dels[i];

				if (c < val)
				{
					c = val;
				}

				i++;
			}

			delChar = c;
		}

		internal StringTokenizer (string str, string dels, bool returnDels) {
			pos = 0;
			maxPos = -1;
			retDelsSet = false;

			if (str == null)
			{
				str = "";
			}

			this.block = str;
			val_cnt = str.Length;
			this.dels = dels;
			retDels = returnDels;
			compute_max_delimiter();
		}

		internal StringTokenizer (string str, string dels) : this(str, dels, false) {}

		/// <summary>
		/// When delimiters are returned as tokens, nothing is skipped, so they reach scan_token. A
		/// null dels throws here.
		/// </summary>
		private int skip_delimiters(int startPos)
		{
			if (this.dels == null)
			{
				throw new System.NullReferenceException();
			}

			int i = startPos;

			while (!retDels && i < val_cnt)
			{
				char c = block[i];

				if (c > delChar || this.dels.IndexOf(c) < 0)
				{
					break;
				}

				i++;
			}

			int ret = i;
			return ret;
		}

		private int scan_token(int startPos)
		{
			int i = startPos;

			while (i < val_cnt)
			{
				char c = block[i];

				if (c <= delChar && this.dels.IndexOf(c) >= 0)
				{
					break;
				}

				i++;
			}

			// A scan that stopped at once sits on a delimiter, which then becomes a token by
			// itself. For "a,b" with "," this gives "a", ",", "b".
			if (retDels && (startPos == i))
			{
				char c = block[i];

				if (c <= delChar && this.dels.IndexOf(c) >= 0)
				{
					i++;
				}
			}

			return i;
		}

		internal bool D()
		{
			maxPos = skip_delimiters (pos);
			bool ret = maxPos < val_cnt;
			return ret;
		}

		internal string r()
		{
			// The position stored by D() is used when present; otherwise delimiters are skipped
			// here. A plain Exception is thrown when no token remains.
			pos = ((maxPos >= 0) && (!retDelsSet)) ? (maxPos) : skip_delimiters (pos);
			retDelsSet = false;
			maxPos = -1;

			if ((pos >= val_cnt))
			{
				throw new System.Exception();
			}

			int start = pos;
			pos = scan_token (pos);
			string ret = block.Substring (start, pos - start);
			return ret;
		}

		public override bool jW()
		{
			return D();
		}

		public override object ji()
		{
			object ret = r();
			return ret;
		}
	}
}
