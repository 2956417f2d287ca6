/*
 * Turns a parenthesized search filter held as bytes into a BerWriter tree. BuildFilter parses once
 * and caches the result. Parse checks the opening '(' and either handles a single comparison
 * through ParseSimpleFilter or, for '&', '|' or '!', uses ReadNextFilter to cut out each bracketed
 * subfilter. Each subfilter is then built by a new FilterParser, recursing for nested chains. All
 * these parsers share one byte array, each with its own position, and every failure surfaces as
 * ArchiveException with FilterErrorCode.
 */
namespace DataProvider
{
	using System;

	// parser for directory search filter strings
	internal sealed class FilterParser
	{
		/// <summary>
		/// One error code is used for every filter failure thrown in this class.
		/// </summary>
		private const int FilterErrorCode = 335;

		private byte[] filter = null;
		private int position = 0;
		private BerWriter result = null;

		internal FilterParser(byte [] filter, int pos)
		{
			this.filter = filter;
			position = pos;
		}

		// private

		// reads the next relative filter
		// returns null if end of filter list
		private FilterParser ReadNextFilter()
		{
			// remove whitespace
			while (filter[position] == (byte)' ' || 
				(filter[position] >= (byte)'\x9' && filter[position] <= (byte)'\xD'))
				position++;

			int brackCount = 0;
			int start = position;

			// A byte other than '(' after the whitespace, normally the ')' that closes the
			// enclosing chain, ends the list.
			if(filter[position] != (byte)'(')
				return null;

			do 
			{
				switch(filter[position++])
				{
					// The byte after a backslash is skipped, so an escaped bracket does not change
					// the count.
					case (byte)'\\':
						position++; // skip escape character
						break;
					case (byte)'(':
						brackCount++;
						break;
					case (byte)')':
						brackCount--;
						break;
				}
			
				// In "(&(a=1)(b=2))" the first call starts at index 2 and stops when the ')' at
				// index 6 brings the count to zero, leaving position at 7. The call at 12 meets
				// ')' and returns null.
				if(brackCount==0)
					return new FilterParser(filter, start);

			} while( position < filter.Length);
			
			// The bytes ran out before the brackets balanced.
			throw new ArchiveException( FilterErrorCode, "Error in filter." );
		}


		// internal

		// parses extensible match filters
		private void AddExtensibleMatch( BerWriter filt, string val, string value ) // throws ArchiveException
		{
			// directives are split internally at ':'

			int sep = val.IndexOf(":dn", StringComparison.Ordinal);
			string typ = "";
			string desc = "";

			// val is the left side of ":=" and value is the assertion. For "cn:dn:rule", sep is 2,
			// so typ is built from the first 2 characters and desc from index 6, past ":dn:".
			// Without ":dn", the first ':' splits type from rule, and a bare "cn" is all type.
			bool dnAttr = (sep >= 0);
			if(dnAttr)
			{
				typ = StringHelper.yN(val, 0, sep);
				// The length guard leaves desc empty when nothing follows ":dn".
				desc = (sep+4 <= val.Length) ? StringHelper.ss(val, sep+4) : "";

			} else
			{
				sep = val.IndexOf(":", StringComparison.Ordinal);

				if(sep > -1)
				{
					typ = StringHelper.yN(val, 0, sep);
					desc = StringHelper.ss(val, sep+1);

				} else
				{
					// no description
					typ = val;
				}
			}

			// Empty parts are left out, but the value under 131 and the dnAttr flag under 132 are
			// always written.
			if(desc.Length > 0)
				filt.A( (StringHelper.wr(desc)), 129);

			if(typ.Length > 0)
				filt.A( (StringHelper.wr(typ)), 130);

			filt.A((StringHelper.wr(value)), 131);

			// 132 : controls.  1 indicates dnAttributes
			filt.B(dnAttr, 132);

			filt.m(169);
		}


		// advances to the next '='
		private void SkipToEquals() // throws ArchiveException
		{
			while(filter[position] != (byte)'=')
				position++;
		}

		// throws ArchiveException
		private BerWriter ParseSimpleFilter()
		{

			int start = position;
			int sflags = 0;

			byte[] filterId = null;

			BerWriter cur = new BerWriter();
			
			BerWriter chainCur = null;

			try 
			{
				SkipToEquals();
	
				// The byte before '=' picks the operator: '~', '>' and '<' set their tag, ':'
				// makes an extensible match, and anything else leaves sflags at 0.
				switch (filter[position - 1])
				{
					case (byte)'~': 
						sflags = 168;
						goto default;
					case (byte)'>': 
						sflags = 165;
						goto default;
					case (byte)'<': 
						sflags = 166;
						goto default;
					case (byte)':':
						string typ = StringHelper.yi(filter, start, (position-1) - start );
						// desc runs to the end of the whole shared buffer, not just this
						// subfilter, which is why it is cut at the first ')' below.
						string desc = StringHelper.yi(filter, position+1, filter.Length-(position+1));
						
						// trim off ending ) for correct matching
						if(desc.IndexOf(")", StringComparison.Ordinal) > 0)
							desc = StringHelper.yN(desc, 0, desc.IndexOf(")", StringComparison.Ordinal));

						AddExtensibleMatch(cur, typ, desc);

						chainCur = new BerWriter();

						chainCur.tF( cur );
						// This path never enters the value loop, and the extensible item is
						// wrapped once more in a new BerWriter.
						return chainCur;
				
					default:
				
						// When an operator byte precedes '=', the name ends one byte earlier so
						// that the operator is not copied into it.
						int tmp = (sflags == 0) ? position : position - 1; // adjust if default
						filterId = new byte[tmp - start];
						// attribute name
						IoUtil.CopyRange(filter, start, filterId, 0, tmp - start);
						cur.tU( filterId );
						
						position++;
				
						MemoryOutputStream curUnparsed = new MemoryOutputStream();

						// sflags tracks the value so far: 0 for nothing, 163 for plain text, 135
						// for a lone '*' and 164 for text with wildcards. For "cn=ab*cd*)", 'a'
						// gives 163, and the first '*' moves to 164, storing "ab" under 128. The
						// second '*' stores "cd" under 129, and ')' adds nothing because the last
						// piece is empty.
						while( true )
						{
							byte curChar = filter[position++]; // gets next char
							switch (curChar)
							{
								case (byte)'*':
									switch(sflags)
									{
										case 0:
											sflags = 135;
											break;
										case 135:
											sflags = 164;
											break;
										case 163:
											sflags = 164;
											chainCur = new BerWriter();
											chainCur.A(curUnparsed.x(), 128);
											break;
										case 164:
											byte[] parsed = curUnparsed.x();
											if(parsed.Length > 0)
												chainCur.A(parsed, 129);
											break;
										default:	
											// A '*' after '~', '>' or '<' is rejected.
											throw new ArchiveException( FilterErrorCode, "Error in filter." );
									}

									// Each '*' starts a new piece.
									curUnparsed = new MemoryOutputStream();
									continue;
								
								case (byte)')': 					
									// the end of a filter
									switch(sflags)
									{
										// "cn=*)" ends here, and the item is rebuilt with only the
										// name under 135.
										case 135: // present
											cur = new BerWriter();
											cur.A(filterId, sflags);
											return cur;

										case 164:
											byte[] parsed = curUnparsed.x();
											if(parsed.Length > 0)
												chainCur.A(parsed, 130);
											chainCur.Ut();
											cur.tF( chainCur );
											break;

										case 163:
										case 165:
										case 166:
										case 168:
											cur.tU( curUnparsed.x() );
											break;

										case 167:
											break;
									}
									cur.m(sflags);
									return cur;
								
								default:
									switch(sflags)
									{
										case 0:
											sflags = 163;
											break;
										
										case 135: // present
											// For "cn=*x)" the '*' set 135, this 'x' switches to
											// 164 with no leading piece, and ')' later stores "x"
											// under 130.
											sflags = 164;
											chainCur = new BerWriter();
											break;
									}

									if(curChar == (byte)'\\')
									{
										// escape char: resolve next char
										if(!(((filter[position] >= (byte)'0' && filter[position] <= (byte)'9') || 
											(filter[position] >= (byte)'A' && filter[position] <= (byte)'F') || 
											(filter[position] >= (byte)'a' && filter[position] <= (byte)'f'))))
										{
											curChar = filter[position++];
										} else
										{
											curChar = BerBuffer.W(filter, position);
											position += 2;
										}
									}
									break;
							} // end switch

							curUnparsed.ZO((int)curChar);
						} // end while
				} // end switch
			} // end try
			catch (Exception e) 
			{
				// Any failure, including reading past the end of the array when the ')' is
				// missing, is rewrapped with FilterErrorCode.
				string st = "Error in filter: "+
					ArchiveException.A(e);
				throw new ArchiveException( FilterErrorCode, st);
			}
		}


		// throws ArchiveException
		void Parse()
		{
			try 
			{
				// position moves past '(' here, so the attribute name in ParseSimpleFilter starts
				// at the following byte.
				if(filter[position++] != (byte)'(')
				{
					throw new ArchiveException( FilterErrorCode, "Error in filter." );	
				}

				result = new BerWriter();

				int chainType = 0;

				switch(filter[position])
				{
				case (byte)'&': 
					chainType = 160; // chainmust
					break;
				case (byte)'|': 
					chainType = 161; // chainmay
					break;
				case (byte)'!':
					chainType = 162; // chainmustnot
					break;
				
				default:	// no chaining filter
					result.tF(this.ParseSimpleFilter()); // throws ArchiveException
					return;
				} // end switch

				position++;

				FilterParser next;

				// adding all subfilters to this chain
				while((next = this.ReadNextFilter()) != null)
				{
					result.tF(next.BuildFilter());
				}

				// The chain tag is applied only after all subfilters have been added.
				result.m(chainType);
			} // end try
			catch (Exception e) 
			{
				String st = "Error in filter: "+
					ArchiveException.A(e);
				throw new ArchiveException( FilterErrorCode, st);
			}
		}

		// public
		internal BerWriter BuildFilter()
		{
			BerWriter ret;
			
			// Parsing runs only on the first call, and later calls return the same BerWriter
			// instance.
			if(result == null)
				this.Parse();

			ret = result;
			return ret;
		}
	}
}
