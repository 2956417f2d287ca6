/*
 * Strips terminal escape sequences out of a byte stream and keeps the text around them. Filter
 * walks the input once. Plain bytes go to the output buffer in ranges that start at segmentStart.
 * From each escape byte on, bytes collect in the sequence buffer until IsSequenceComplete sees a
 * byte that closes the sequence; that method names the sequence through Matches and
 * IsControlSequence and passes the name to OnSequence. The sequence buffer, textMode and inQuotes
 * are kept between Filter calls, so a sequence split across two inputs is still removed whole.
 */
using System;
using System.Net.Security;
using evdefen.jutilities.cs;
using AmazonS3Metadata;

namespace AmazonS3Metadata
{
	internal sealed class EscapeSequenceFilter
	{
		/// <summary>
		/// Worked example: ten bytes with an escape at index 3 that closes at index 6. The loop
		/// passes bounds 0 and 3 to output.i and sets segmentStart to 7. After the loop it passes 7
		/// and 10, so indices 3 to 6 are never handed to the output.
		/// </summary>
		public byte[] Filter(byte[] data) 
		{
			ByteBuffer output = new ByteBuffer();
			// Reset on every call because it indexes into this call's data. A sequence still open
			// from the previous call keeps taking bytes from index 0.
			this.segmentStart = 0;
          	
			for (int i = 0; i < data.Length; i++) 
			{
				// While a sequence is open every byte after the introducing escape goes into the
				// sequence buffer until a final byte closes it.
				if (this.textMode == true) 
				{
          			// An escape byte met here is buffered like any other byte, so a second escape
          			// does not restart the sequence.
          			sequence.y(data[i]);
					if (IsSequenceComplete(data[i]) == true) 
            		{
            			// Text resumes after the closing byte, and ResetSequence(false) empties
            			// the buffer for the next sequence.
            			this.segmentStart = i + 1;
						ResetSequence(false);
            		}
          		} 
          		else if (data[i] == 27) 
          		{
					// Text before the escape is passed out first. The escape byte itself is never
					// added to the sequence buffer, so the literals given to Matches leave it out.
					output.i(data, this.segmentStart, i);
          			ResetSequence(true);
          		}
        	}
  
			// If the input ends inside a sequence, nothing after segmentStart is passed out; those
			// bytes wait in the sequence buffer for the next call.
			if (this.textMode != true) 
			{
				output.i(data, this.segmentStart, data.Length);
			}
  
        	return output.i();
      	}
  		
     	/// <summary>
     	/// Returns true when value closes the buffered sequence, and false to keep it open. Values
     	/// not listed reach the final else and return false, which is how parameter bytes stay
     	/// inside the sequence. A listed value returns true even when none of its literals match,
     	/// and the sequence is then named as unknown.
     	/// </summary>
     	private bool IsSequenceComplete(byte value)
      	{
	      	// Byte value 34 toggles quoting. While quoting is on, no byte closes the sequence.
	      	if (value == 34)
	      	{
	        	inQuotes = !inQuotes;
	      	}
  
	      	if (inQuotes == true)
	      	{
	      		return false;
	      	}
  
	      	// When sequence.W reports true for either prefix table, only byte value 7 closes the
	      	// sequence, and no name is reported.
	      	if (sequence.W(iconAndTitlePrefix) == true || sequence.W(titlePrefix) == true)
			{
				return value == 7;
			}
  
			string description = "";
	
        	if (value == 99) 
        	{
          		if (this.Matches("c") == true)
          		{
            		description = "Reset Device";
          		}
          		else if (this.Matches("[c") == true)
          		{
            		description = "Query Device Code";
          		}
          		else if (IsControlSequence() == true)
          		{
            		description = "Report Device Code";
          		}
        	} 
        	else if (value == 110) 
        	{
          		// These checks are not chained with else, but Matches needs an exact match of the
          		// whole sequence, so at most one of them sets description.
          		if (this.Matches("[5n") == true)
          		{
            		description = "Query Device Status";
          		}
          		if (this.Matches("[0n") == true)
          		{
            		description = "Report Device OK";
          		}
          		if (this.Matches("[3n") == true)
          		{
            		description = "Report Device Failure";
          		}
          		if (this.Matches("[6n") == true)
          		{
            		description = "Query Cursor Position";
          		}
        	}
        	else if (value == 82) 
        	{
          		if (IsControlSequence() == true)
          		{
            		description = "Report Cursor Position";
          		}
        	}
        	else if (value == 104) 
        	{
          		if (this.Matches("[7h") == true)
          		{
            		description = "Enable Line Wrap";
          		}
          		else if (this.Matches("[?12h") == true)
          		{
            		description = "Text Cursor Enable Blinking";
          		}
          		else if (this.Matches("[?25h") == true)
          		{
            		description = "Text Cursor Enable Mode Show";
          		}
        	}
        	else if (value == 108)
        	{
          		if (this.Matches("[7l") == true)
          		{
            		description = "Disable Line Wrap";
          		}
          		else if (this.Matches("[?12l") == true)
          		{
            		description = "Text Cursor Disable Blinking";
          		}
          		else if (this.Matches("[?25l") == true)
          		{
            		description = "Text Cursor Enable Mode Hide";
          		}
		    }
        	else if (value == 40) 
        	{
          		if (this.Matches("(") == true)
          		{
            		description = "Font Set G0";
          		}
        	}
        	else if (value == 41) 
        	{
          		if (this.Matches(")") == true)
          		{
            		description = "Font Set G1";
          		}
        	}
        	else if (value == 72) 
        	{
          		if (this.Matches("H") == true)
          		{
            		description = "Set Tab";
          		}
          		else if (IsControlSequence() == true)
          		{
            		description = "Cursor Home";
          		}
        	}
        	else if (value == 65) 
        	{
          		if (IsControlSequence() == true)
          		{
            		description = "Cursor Up";
          		}
        	}
        	else if (value == 66) 
        	{
          		if (IsControlSequence() == true)
          		{
            		description = "Cursor Down";
          		}
        	}
        	else if (value == 67) 
        	{
          		if (IsControlSequence() == true)
          		{
            		description = "Cursor Forward";
          		}
        	}
        	else if (value == 68) 
        	{
          		if (this.Matches("D") == true)
          		{
            		description = "Scroll Down";
          		}
          		else if (IsControlSequence() == true)
          		{
            		description = "Cursor Backward";
          		}
        	}
        	else if (value == 102) 
        	{
          		if (IsControlSequence() == true)
          		{
            		description = "Force Cursor Position";
          		}
        	}
        	else if (value == 115) 
        	{
          		if (this.Matches("[s") == true)
          		{
            		description = "Save Cursor";
          		}
        	}
        	else if (value == 117) 
        	{
          		if (this.Matches("[u") == true)
          		{
            		description = "Unsave Cursor";
          		}
        	}
        	else if (value == 55) 
        	{
          		// Unlike the other listed values, 55 and 56 close the sequence only when it is
          		// exactly that single byte. Otherwise they return false like parameter bytes.
          		if (this.Matches("7") == true)
          		{
            		description = "Save Cursor & Attrs";
          		}
          		else 
          		{
            		return false;
          		}
        	}
        	else if (value == 56) 
        	{
          		if (this.Matches("8") == true)
          		{
            		description = "Restore Cursor & Attrs";
          		}
          		else 
          		{
            		return false;
          		}
        	}
        	else if (value == 114) 
        	{
          		if (this.Matches("[r") == true)
          		{
            		description = "Scroll Screen";
          		}
          		else if (IsControlSequence() == true)
          		{
            		description = "Scroll Screen";
          		}
        	}
        	else if (value == 77) 
        	{
          		if (this.Matches("M") == true)
          		{
            		description = "Scroll Up";
          		}
        	}
        	else if (value == 103) 
        	{
          		if (this.Matches("[g") == true)
          		{
            		description = "Clear Tab";
          		}
          		else if (this.Matches("[3g") == true)
          		{
            		description = "Clear All Tabs";
          		}
        	}
        	else if (value == 75) 
        	{
          		if (this.Matches("[K") == true)
          		{
            		description = "Erase End of Line";
          		}
          		else if (this.Matches("[1K") == true)
          		{
            		description = "Erase Start of Line";
          		}
          		else if (this.Matches("[2K") == true)
          		{
            		description = "Erase Line";
          		}
        	}
        	else if (value == 74) 
        	{
          		if (this.Matches("[J") == true)
          		{
            		description = "Erase Down";
          		}
          		else if (this.Matches("[1J") == true)
          		{
            		description = "Erase Up";
          		}
          		else if (this.Matches("[2J") == true)
          		{
            		description = "Erase Screen";
          		}
        	}
        	else if (value == 105) 
        	{
          		if (this.Matches("[i") == true)
          		{
            		description = "Print Screen";
          		}
          		else if (this.Matches("[1i") == true)
          		{
            		description = "Print Line";
          		}
          		else if (this.Matches("[4i") == true)
          		{
            		description = "Stop Print Log";
          		}
          		else if (this.Matches("[5i") == true)
          		{
            		description = "Start Print Log";
          		}
        	}
        	else if (value == 112)
        	{
        	}
        	else if (value == 109) 
        	{
          		if (IsControlSequence() == true)
          		{
            		description = "Set Attribute Mode";
				}
			}
			else if (value == 88)
			{
				if (IsControlSequence() == true)
				{
					description = "Erase Character";
				}
			}
			else
			{
				return false;
			}
  
        	// Reached when no literal or control-sequence test named the sequence. The sequence
        	// still closes, and the name carries the text from sequence.f().
        	if (description.Length == 0)
        	{
        		description = "Unknown Escape sequence '" + sequence.f() + "'";
        	}
  
        	this.OnSequence(description);
			return true;
       }
  
      	/// <summary>
      	/// True when the buffered content starts with byte value 91 and ArrayUtil.Sj, given the
      	/// remaining text and ";", returns at least one element. It serves as the fallback once the
      	/// exact literals fail, so any parameter list is accepted.
      	/// </summary>
      	private bool IsControlSequence()
      	{
        	byte[] content = sequence.i();
  
        	if (content[0] != 91) 
        	{
          		return false;
        	}
  
        	string s = ArrayUtil.Bx(content, 1, content.Length - 1);
        	string[] parameters = ArrayUtil.Sj(s, ";");
  
        	if (parameters.Length <= 0)
        	{
          		return false;
        	}
  
        	return true;
      	}
  
      	private void OnSequence(string description)
      	{
      	}
  
      	/// <summary>
      	/// This compares the whole sequence, not a prefix. The value from sequence.H() must equal
      	/// the literal's length before any bytes are compared.
      	/// </summary>
      	private bool Matches(string text)
      	{
        	if (sequence.H() != text.Length)
			{
				return false;
			}
  
			byte[] content = sequence.i();
			byte[] expected = ArrayUtil.WD(text);
  
        	return ArrayUtil.o(content, expected);
      	}
  
      	/// <summary>
      	/// Called with true when an escape opens a sequence and with false when a sequence closes.
      	/// Clearing inQuotes keeps an unbalanced quote in one sequence from affecting the next.
      	/// </summary>
      	private void ResetSequence(bool textMode)
      	{
        	sequence.S();
        	this.textMode = textMode;
        	inQuotes = false;
        }
  
  		/// <summary>
  		/// Holds the bytes after the opening escape.
  		/// </summary>
  		private ByteBuffer sequence = new ByteBuffer();
  		/// <summary>
  		/// True while a sequence is open; Filter then buffers bytes instead of passing them out.
  		/// </summary>
  		private bool textMode = false;
  		/// <summary>
  		/// Index in the current data where text not yet passed out begins.
  		/// </summary>
  		private int segmentStart = 0;
  		private bool inQuotes = false;
  		/// <summary>
  		/// Prefix tables checked in IsSequenceComplete; a match makes byte value 7 the only closing
  		/// byte.
  		/// </summary>
  		private static byte[] iconAndTitlePrefix = new byte[]{93, 48, 59};
  		private static byte[] titlePrefix = new byte[]{93, 50, 59};
  }
}
