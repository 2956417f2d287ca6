using System;


namespace ue230D
{
	/// <summary>
	/// A class used for building an object version of a filter statement, which can be sent to and interpreted by an LDAP server.
	/// </summary>
	internal sealed class FilterParser
	{
		/// <summary>
		/// Error code carried by every parse failure thrown from this class.
		/// </summary>
		private const int FilterError = 335;

		private const int FilterAnd = 160;
		private const int FilterOr = 161;
		private const int FilterNot = 162;
		private const int FilterEqualityMatch = 163;
		private const int FilterSubstrings = 164;
		private const int FilterGreaterOrEqual = 165;
		private const int FilterLessOrEqual = 166;
		private const int FilterPresent = 135;
		private const int FilterApproxMatch = 168;
		private const int FilterExtensibleMatch = 169;

		private const int MatchingRuleTag = 129;
		private const int MatchTypeTag = 130;
		private const int MatchValueTag = 131;
		private const int DnAttributesTag = 132;

		private const int SubstringInitial = 128;
		private const int SubstringAny = 129;
		private const int SubstringFinal = 130;

		private byte[] filterBytes;
		private int position;
		private IJp filter = null;
	
		/// <summary>
		/// Creates a Filter parser.
		/// Filter syntax follows the character positions of the passed in array, such that bytes[0] is the zeroeth character in bytes.
		/// New filters are started recursively when meeting an opening parenthesis, so that e.g. (&(a=b)(c=d)(|(e=f)(g=h))) uses three Filter objects.	 
		/// </summary>
		/// <param name="bytes">contains filter text.	 </param>
		/// <param name="start">specifies the filter's corresponding starting position in bytes. The Filter object does not modify the passed in array.
		///  That way each Filter object can reference different parts of the same array without copying any of its contents.	 </param>
		internal FilterParser(byte[] bytes, int start) {
			this.filterBytes = bytes;
			this.position = start;
		}
	
		/// <summary>
		/// Creates a new Filter object beginning at the current position in the
		/// characters.  Intended for internal use only.
		/// </summary>
		/// <returns> A new Filter object, possibly containing nested Filter objects
		/// </returns>
		private FilterParser NextFilter() {
			// Spaces and the control bytes 9 to 13 (tab through carriage return) are skipped
			// between operands. This indexes without a bounds check, so the text must end in a
			// non-blank byte.
			while (filterBytes[position] == ' ' || (filterBytes[position] >= 9 && filterBytes[position] <= 13)) {
				position++;
			}
			
			// The depth counter starts at zero and the first '(' raises it to one. The child
			// filter ends when its matching ')' brings the depth back to zero.
			int nOpenParen = 0;
			int startIndex = position;
			FilterParser value = null;
			if (filterBytes[position] == '(') {
				while (true) {
					byte ch = filterBytes[position++];
					switch (ch) {
								
						// A backslash consumes the next byte, so an escaped parenthesis does not
						// change the depth.
						case (byte) '\\': position++; 
							break;
							
						case (byte) '(': nOpenParen++; 
							break;
							
						case (byte) ')': nOpenParen--; 
							break;
							
						default: break;
												
					}
					
					if (0 == nOpenParen) {
						value = new FilterParser(filterBytes, startIndex);
						break;
					}
					else if (position >= filterBytes.Length) {
						throw new gMz(FilterError, "Error in filter.");
					}
				}
			}
			
			// A null result, when the next non-blank byte is not '(', ends the operand loop in
			// Parse.
			return value;
		}
	
	
		// parse foo:dn:oid:= into sections
		// (foo:dn:oid:=bar), we would get foo as att, oid, then dn
		private void ParseExtensibleMatch(IJp target, string spec, string matchValue) {
			int f = spec.IndexOf(":dn", System.StringComparison.Ordinal);
			// get specified attributes and whether dn is specified
			string aList = "";
			string attr = "";
	
			bool dnAttrs = f >= 0;
			if (dnAttrs) {
				attr = WMb.Rk(spec, 0, f);
				aList = (f + 4 <= spec.Length) ? WMb.lx(spec, f + 4) : "";
			}
			else {
				// Without ":dn", the first ':' splits the attribute from the matching rule. With
				// no ':' at all, the whole spec is the attribute.
				f = spec.IndexOf(":", System.StringComparison.Ordinal);
				if (f > - 1) {
					attr = WMb.Rk(spec, 0, f);
					aList = WMb.lx(spec, f + 1);
				}
				else {
					attr = spec;
				}
			}
			// The rule and the type are optional and are only added when non-empty. The match
			// value and the dnAttributes flag are always added.
			if (aList.Length > 0) {
				target.Z(WMb.US(aList), MatchingRuleTag);
			}
			if (attr.Length > 0) {
				target.Z(WMb.US(attr), MatchTypeTag);
			}
			target.Z(WMb.US(matchValue), MatchValueTag);
			target.h(dnAttrs, DnAttributesTag);
			target.h(FilterExtensibleMatch);
		}

		/// <summary>
		/// The scan relies on an '=' existing; without one it runs past the array, and the
		/// exception becomes a filter error.
		/// </summary>
		private void SkipToEquals() {
			// skip to matching portion -- next '=' is what we need
			while (filterBytes[position] != '=') {
				this.position++;
			}
		}
	
		private IJp ParseSimpleFilter() {
			int begin = position;
			int type = 0;
			IJp result = new IJp();
			IJp ext = null;
	
			try {
				// find what the op is, so we can skip matching rule parsing/value parsing if need be
				SkipToEquals();
				// The byte before '=' picks the operator, so "a>=5" gives greater-or-equal and
				// plain "a=5" leaves type at 0.
				byte op = filterBytes[position - 1];
				switch (op) {
					case (byte) '~':
						type = FilterApproxMatch;
						break;
					
					case (byte) '>':
						type = FilterGreaterOrEqual;
						break;
					
					case (byte) '<':
						type = FilterLessOrEqual;
						break;
	
					case (byte) ':':
						string attrSpec = WMb.RE(filterBytes, begin, position - 1 - begin);
						// The value is cut at the first ')' only when it is past index 0. An empty
						// value followed by ')' therefore keeps the ')'.
						string tmp = WMb.RE(filterBytes, position + 1, filterBytes.Length - (position + 1));
						if (tmp.IndexOf(")", System.StringComparison.Ordinal) > 0) {
							tmp = WMb.Rk(tmp, 0, tmp.IndexOf(")", System.StringComparison.Ordinal));
						}
						ParseExtensibleMatch(result, attrSpec, tmp);
						ext = new IJp();
						ext.tC(result);
						return ext;

					default:
						break;
				}
	
				// For operators of two characters, the attribute name stops before the operator
				// byte.
				int len = (type != 0) ? position - 1 : position;
				byte[] attr = new byte[len - begin];
				Wry.a(filterBytes, begin, attr, 0, len - begin);
	
				result.ty(attr);
				// Steps past '=' onto the first value byte.
				position ++;
	
				// this is an equality match
				WrN sb = new WrN();
				while (true) {
					byte ch = filterBytes[position++];
					// A '*' moves the type from equality or present into substrings. Text before
					// the first '*' is the initial part, and non-empty text between stars is an
					// "any" part.
					if (ch == (byte) '*') {
						switch (type) {
							
							// A lone "a=*" stays as present. If further bytes follow, the filter
							// becomes substrings.
							case 0: type = FilterPresent; 
								break;
								
							case FilterPresent: type = FilterSubstrings; 
								break;
								
							case FilterEqualityMatch:
								type = FilterSubstrings;
								ext = new IJp();
								ext.Z(sb.a(), SubstringInitial); 
								break;
								
							case FilterSubstrings:
								byte[] set = sb.a();
								if (set.Length > 0) {
									ext.Z(set, SubstringAny); 
								}
								
								break;
								
							default: 
								throw new gMz(FilterError, "Error in filter.");
							
						}
						sb = new WrN();
						continue;
					}
					else if (ch == (byte) ')') {
						switch (type) {
							
							// Present is encoded as the attribute name alone under its own tag,
							// replacing the built result.
							case FilterPresent: 
								result = new IJp();
								result.Z(attr, type); 
								return result;
								
							case FilterSubstrings:
								byte[] set = sb.a();
								if (set.Length > 0) {
									// Text after the last '*' becomes the final part, so "a=x*y"
									// gives initial "x" and final "y".
									ext.Z(set, SubstringFinal); 
								}
								
								ext.KQ();
								result.tC(ext); 
								
								break;
								
							case FilterEqualityMatch:
							case FilterGreaterOrEqual:
							case FilterLessOrEqual:
							case FilterApproxMatch:
								result.ty(sb.a()); 
								break;

							default:
								break;
							
						}
						result.h(type);
						return result;
					}
					else {
						switch (type) {
							
							case 0: 
								type = FilterEqualityMatch; 
								break;
								
							// A value starting with '*' ("a=*x") opens substrings without an
							// initial part.
							case FilterPresent: 
								type = FilterSubstrings; 
								ext = new IJp(); 
								break;
						}
						
						if (ch == '\\') {
							// A backslash followed by a hex digit is read as a two-digit hex
							// escape, so "\2a" yields one byte. Any other escaped byte is taken
							// literally.
							if ((((filterBytes[position] >= '0' && filterBytes[position] <= '9') || (filterBytes[position] >= 'A' && filterBytes[position] <= 'F')) || (filterBytes[position] >= 'a' && filterBytes[position] <= 'f'))) {
								ch = IHy.U(filterBytes, position);
								position += 2;
							}
							else {
								ch = filterBytes[position++];
							}
						}
					}
					
					sb.XW(ch);
				}
			}
			catch (Exception x) {
				throw new gMz(FilterError, "Error in filter: " + gMz.b(x));
			}
		}
	
	
		/// <summary>
		/// Find what kind of Filter this is by looking for an &, !, or |.  Else try
		/// for simple value comparison.
		/// </summary>
		private void Parse() {
			try {
				// ignore the first '('
				bool opening = filterBytes[position++] == '(';
				if (!opening) {
					throw new gMz(FilterError, "Error in filter.");
				}
				int type;
				
				// this is a composite (multi-dimensional) Filter
				filter = new IJp();
				switch (filterBytes[position]) {					
					case (byte) '&': type = FilterAnd; 
						break;
						
					case (byte) '|': type = FilterOr; 
						break;
						
					case (byte) '!': type = FilterNot; 
						break;
						
					// Anything other than &, | or ! is parsed as a single comparison inside this
					// one pair of parentheses.
					default: filter.tC(ParseSimpleFilter()); 
						return;
				}
	
				position ++;
				
				FilterParser op;
				// add as many operands as we can possibly find
				while ((op = NextFilter()) != null) {
					// Each operand is parsed by its own parser that shares the same array. Nesting
					// is handled by recursion.
					filter.tC(op.GetFilter()); 
				}
				filter.h(type);
			}
			catch (Exception x) {
				throw new gMz(FilterError, "Error in filter: " + gMz.b(x));
			}
		}
	
		/// <summary>
		/// Gets an IJp from this Filter object.  This is all public users of Filter should need for now.
		/// </summary>
		/// <returns>A new IJp based on the binary content of this Filter object.
		/// </returns>
		internal IJp GetFilter() {
			// Parsing is lazy and runs only once. Later calls return the cached structure.
			if (filter == null) {
				Parse();
			}
			return filter;
		}
	}
}
