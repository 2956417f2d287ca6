/*
 * Parses a parenthesised filter, held as bytes, into a tree of FilterNode objects. Build parses on
 * its first call and caches the node. Parse reads the opening '(' and then takes one of two paths.
 * A leading '&', '|' or '!' marks a composite: NextSubFilter finds each bracketed child, and each
 * child is built by its own FilterParser over the same byte array. Otherwise ParseItem handles a
 * single comparison. Every parse failure is raised as InteropException with code 335.
 */
using System;

namespace QueryRewriting
{
	internal sealed class FilterParser
	{
		/// <summary>
		/// The array is not copied, so sub-parsers share it with their parent. fromIndex must point
		/// at the item's opening '('.
		/// </summary>
		internal FilterParser(byte[] b, int fromIndex)
		{
			this.data = b;
			this.position = fromIndex;
		}

		private FilterParser NextSubFilter()
		{
			// Skips spaces and the control bytes 9 to 13 that come before the next child.
			while (this.data[this.position] == 32 || (this.data[this.position] >= 9 && this.data[this.position] <= 13))
			{
				this.position++;
			}
			FilterParser result;
			int num = 0;
			int i = this.position;
			// Any byte other than '(' ends the child list, which is normally the parent's closing
			// ')'. Parse stops its loop when this returns null.
			if (this.data[this.position] != 40)
			{
				result = null;
				return result;
			}
			while (this.position < this.data.Length)
			{
				// Tracks bracket depth, and a backslash skips the byte after it so an escaped
				// bracket is not counted. When depth returns to zero, position sits just past the
				// matching ')', ready for the next sibling.
				switch (this.data[this.position++])
				{
				case 40:
					num++;
					break;
				case 41:
					num--;
					break;
				case 92:
					this.position++;
					break;
				}
				if (num == 0)
				{
					result = new FilterParser(this.data, i);
					return result;
				}
			}
			// The end of the data was reached before the brackets balanced.
			throw new InteropException(335, "Error in filter.");
		}

		/// <summary>
		/// Splits the text left of ':=' into two parts. If it contains ':dn', the part before ':dn'
		/// is sent with 130, the part after ':dn:' with 129, and the flag sent with 132 is true.
		/// Otherwise the first ':' splits the text the same way. With no colon at all, the whole
		/// text is the 130 part. Empty parts are left out, while the value is always sent with 131.
		/// </summary>
		private void AddExtensibleMatch(FilterNode B, string _str, string _filt)
		{
			int colonPos = _str.IndexOf(":dn", StringComparison.Ordinal);
			string matchingOrganization = "";
			string matchingDN = "";
			bool haveColonDN = colonPos >= 0;
			if (haveColonDN)
			{
				matchingDN = StringHelper2.rF(_str, 0, colonPos);
				// Adding 4 steps over ':dn:'. A string that ends at ':dn' leaves the second part
				// empty.
				matchingOrganization = (colonPos + 4 <= _str.Length) ? StringHelper2.RT(_str, colonPos + 4) : "";
			}
			else
			{
				colonPos = _str.IndexOf(":", StringComparison.Ordinal);
				bool haveColon = colonPos > -1;
				if (haveColon)
				{
					matchingDN = StringHelper2.rF(_str, 0, colonPos);
					matchingOrganization = StringHelper2.RT(_str, colonPos + 1);
				}
				else
				{
					matchingDN = _str;
				}
			}
			bool length = matchingOrganization.Length > 0;
			if (length)
			{
				B.YJ(StringHelper2.iN(matchingOrganization), 129);
			}
			length = matchingDN.Length > 0;
			if (length)
			{
				B.YJ(StringHelper2.iN(matchingDN), 130);
			}
			B.YJ(StringHelper2.iN(_filt), 131);
			B.b(haveColonDN, 132);
			B.L(169);
		}

		private void SkipToEquals()
		{
			while (this.data[this.position] != 61)
			{
				this.position++;
			}
		}

		/// <summary>
		/// Parses one item, starting just after its '('. The byte before '=' picks the kind: ':'
		/// means extensible, '~' gives 168, '&gt;' gives 165, '&lt;' gives 166, and anything else
		/// gives 0, which the value then refines. For example, "(cn&gt;=5)" yields attribute "cn",
		/// type 165 and value "5".
		/// </summary>
		private FilterNode ParseItem()
		{
			int startPos = this.position;
			int possibleCompFilterType = 0;
			FilterNode current = new FilterNode();
			FilterNode substrings = null;
			try
			{
				this.SkipToEquals();
				byte b = this.data[this.position - 1];
				switch (b)
				{
				case 58:
				{
					string sstr = StringHelper2.rv(this.data, startPos, this.position - 1 - startPos);
					// The value runs from after '=' up to the first ')' in the rest of the buffer.
					// Backslash escapes are not decoded on this path.
					string _filt = StringHelper2.rv(this.data, this.position + 1, this.data.Length - (this.position + 1));
					bool flag = _filt.IndexOf(")", StringComparison.Ordinal) > 0;
					if (flag)
					{
						_filt = StringHelper2.rF(_filt, 0, _filt.IndexOf(")", StringComparison.Ordinal));
					}
					this.AddExtensibleMatch(current, sstr, _filt);
					// position is not moved past the value, and nothing reads on from it, because
					// each child is parsed by its own parser instance.
					FilterNode result = new FilterNode();
					result.Mb(current);
					return result;
				}
				case 126:
					possibleCompFilterType = 168;
					break;
				case 62:
					possibleCompFilterType = 165;
					break;
				case 60:
					possibleCompFilterType = 166;
					break;
				}
				// For '>=', '<=' and '~=', the operator byte is left out of the attribute name.
				int numAttrChars = (possibleCompFilterType == 0) ? this.position : (this.position - 1);
				byte[] array = new byte[numAttrChars - startPos];
				ArrayHelper.b(this.data, startPos, array, 0, numAttrChars - startPos);
				current.X(array);
				this.position++;
				ByteBuffer3 buffer = new ByteBuffer3();
				for (;;)
				{
					b = this.data[this.position++];
					if (b == 42)
					{
						// Trace of "(cn=a*b*c)": the byte 'a' sets 163. The first '*' switches to
						// 164 and starts the substring list with "a" as 128. The next '*' adds "b"
						// as 129, and ')' adds "c" as 130. A leading '*' instead goes from 0 to
						// 135, then to 164 on the next text byte.
						switch (possibleCompFilterType)
						{
						case 0:
							possibleCompFilterType = 135;
							break;
						case 135:
							possibleCompFilterType = 164;
							break;
						case 163:
							possibleCompFilterType = 164;
							substrings = new FilterNode();
							substrings.YJ(buffer.X(), 128);
							break;
						case 164:
						{
							byte[] part = buffer.X();
							// Empty parts, as produced by consecutive '*' bytes, are not added.
							if (part.Length > 0)
							{
								substrings.YJ(part, 129);
							}
							break;
						}
						default:
							// A '*' inside a '>=', '<=' or '~=' value is rejected.
							throw new InteropException(335, "Error in filter.");
						}
						buffer = new ByteBuffer3();
					}
					else if (b == 41)
					{
						switch (possibleCompFilterType)
						{
						// Only '*' was seen, so the node carries just the attribute name together
						// with 135.
						case 135:
							current = new FilterNode();
							current.YJ(array, possibleCompFilterType);
							return current;
						case 164:
						{
							byte[] last = buffer.X();
							if (last.Length > 0)
							{
								substrings.YJ(last, 130);
							}
							substrings.Qd();
							current.Mb(substrings);
							break;
						}
						case 163:
						case 165:
						case 166:
						case 168:
							current.X(buffer.X());
							break;
						}
						current.L(possibleCompFilterType);
						return current;
					}
					else
					{
						switch (possibleCompFilterType)
						{
						case 0:
							possibleCompFilterType = 163;
							break;
						case 135:
							possibleCompFilterType = 164;
							substrings = new FilterNode();
							break;
						}
						bool flag3 = b == 92;
						if (flag3)
						{
							// After a backslash, a byte that is not a hex digit is taken
							// literally. Otherwise HexEscape.O receives the current position and
							// two bytes are consumed.
							bool flag4 = (this.data[this.position] < 48 || this.data[this.position] > 57) && (this.data[this.position] < 65 || this.data[this.position] > 70) && (this.data[this.position] < 97 || this.data[this.position] > 102);
							if (flag4)
							{
								b = this.data[this.position++];
							}
							else
							{
								b = HexEscape.O(this.data, this.position);
								this.position += 2;
							}
						}
						buffer.JC((int)b);
					}
				}
			}
			catch (Exception ex)
			{
				// Any failure is rethrown as code 335 carrying the inner message. This includes an
				// IndexOutOfRangeException from running past the end without finding '=' or ')'.
				string _str = "Error in filter: " + InteropException.GetFullMessage(ex);
				throw new InteropException(335, _str);
			}
		}

		private void Parse()
		{
			try
			{
				// The first byte must be '('.
				bool flag = this.data[this.position++] != 40;
				if (flag)
				{
					throw new InteropException(335, "Error in filter.");
				}
				this.filter = new FilterNode();
				int num;
				switch (this.data[this.position])
				{
				case 38:
					num = 160;
					break;
				case 124:
					num = 161;
					break;
				case 33:
					num = 162;
					break;
				default:
					// A single item is added to the new node, and the method returns before the L
					// call that composites receive.
					this.filter.Mb(this.ParseItem());
					return;
				}
				// Steps over the operator byte so that NextSubFilter starts at the first child.
				this.position++;
				FilterParser current;
				while ((current = this.NextSubFilter()) != null)
				{
					this.filter.Mb(current.Build());
				}
				this.filter.L(num);
			}
			catch (Exception ex)
			{
				string _str = "Error in filter: " + InteropException.GetFullMessage(ex);
				throw new InteropException(335, _str);
			}
		}

		/// <summary>
		/// Only the first call parses; later calls return the cached node.
		/// </summary>
		internal FilterNode Build()
		{
			bool flag = this.filter == null;
			if (flag)
			{
				this.Parse();
			}
			return this.filter;
		}

		private byte[] data;

		private int position;

		private FilterNode filter = null;
	}
}
