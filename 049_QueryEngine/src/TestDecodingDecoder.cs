/*
 * Splits each test_decoding row into an operation and its column name/value pairs. SetRawText
 * strips a fixed-length prefix and ReadOperation reads the operation and moves position past its
 * label; ParseColumns must run after that and starts scanning from position. The scan is a
 * character state machine: quotes and brackets decide which characters are literal, a colon
 * outside them switches from the name to the value, and a space outside them stores the finished
 * pair.
 */
namespace QueryEngine {

	/// <summary>
	/// Decodes the output of the test_decoding plug-in.
	/// </summary>
	internal class TestDecodingDecoder : ChangeDecoder {
		/// <summary>
		/// Position of the data portion
		/// </summary>
		private		int dataOffset;

		/// <summary>
		/// Offset of the data portion
		/// </summary>
		private		int position;

		/// <summary>
		/// Operation type (output)
		/// </summary>
		private		int operation;

		/// <summary>
		/// Creates a new instance of the <see cref="TestDecodingDecoder"/> class.
		/// </summary>
		/// <param name="b">Position of the data portion</param>
		public	TestDecodingDecoder(int b) {
			this.dataOffset = b;
		}

		/// <summary>
		/// Loads next data set
		/// </summary>
		/// <param name="b">Raw data</param>
		public	override void SetRawText(string b) {
			// Keeps the text after the first dataOffset characters; position stays 0 until
			// ReadOperation moves it past the operation label.
			this.rawText = StringUtil2.SubstringFrom(b, this.dataOffset);
			this.position = 0;
		}

		/// <summary>
		/// Never returns 3, so any row without one of the three labels, such as a commit row,
		/// throws.
		/// </summary>
		public	override int ReadOperation() {
			string ins = "INSERT: ";
			string upd = "UPDATE: ";
			string del = "DELETE: ";
			int ret;
			
			if(this.rawText.StartsWith(ins)) {
				this.position = ins.Length;
				this.operation = 0;
			}
			else if(this.rawText.StartsWith(upd)) {
				this.position = upd.Length;
				this.operation = 1;
			}
			else if(this.rawText.StartsWith(del)) {
				this.position = upd.Length;
				this.operation = 2;
			}
			else throw new System.Exception("Unknown operation type, data: " + this.rawText);
			
			ret = this.operation;
			return ret;
		}

		/// <summary>
		/// Returns the column names and values
		/// </summary>
		/// <param name="b">Result</param>
		public	override void ParseColumns(SynchronizedTable<string, string> b) {
			bool cl1 = false;
			bool cl2 = false;
			bool cl3 = false;
			TextBuilder sb1 = new TextBuilder();
			TextBuilder sb2 = new TextBuilder();
			bool i6 = true;
			bool i7 = false;
			bool i8 = false;
			bool i9 = false;
			try {
				// One extra pass with a virtual trailing space stores the last pair, e.g.
				// "id[integer]:1" yields id=1.
				for(int i = this.position; i < (this.rawText.Length + 1); i++) {
					char ch = (i < this.rawText.Length) ? this.rawText[i] : ' ';

					if(ch == '\'') {
						if(cl2 == false) {
							// Inside single quotes a doubled quote is one literal quote, and i++
							// skips its second half.
							if(cl1 && (i + 1) < this.rawText.Length && this.rawText[i + 1] == '\'') {
								if(cl3 == false) this.AppendChar(i6, '\'', sb1, sb2);
								i++;
							}
							else {
								cl1 = !cl1;
								// i9 marks a quoted value, so a quoted 'null' is kept as the text
								// null instead of becoming a missing value.
								if(!i6 && cl1) i9 = true;
							}
						}
						else {
							if(cl3 == false) this.AppendChar(i6, '\'', sb1, sb2);
						}
					}
					else if(ch == '"') {
						if(cl1 == false) cl2 = !cl2;
						else {
							if(cl3 == false) this.AppendChar(i6, '\"', sb1, sb2);
						}
					}
					else if(ch == '[') {
						if(cl2 == true || cl1 == true) this.AppendChar(i6, '[', sb1, sb2);
						else cl3 = true;
					}
					else if(ch == ']') {
						if(cl2 == true || cl1 == true) this.AppendChar(i6, ']', sb1, sb2);
						else {
							cl3 = false;
							// i8 marks a name followed by a bracketed type, so such a name is
							// never taken for old-key, new-tuple or (no-tuple-data).
							if(i6) i8 = true;
						}
					}
					else if(ch == ' ') {
						if(cl2 == false && cl1 == false && cl3 == false) {
							string name = sb1.ToString();
							if(!i8 && name.Equals("(no-tuple-data)")) return;
							string val = sb2.ToString();
							if(!i9 && val.Equals("null")) val = null;
							// While i7 is set, the pairs between old-key: and new-tuple: are
							// parsed but not stored.
							if(val != null && !i7) b.Swap(name, val);
							sb1.SetLength(0);
							sb2.SetLength(0);
							i6 = true;	
							i8 = false;
							i9 = false;
						}
						else {
							if(cl3 == false) this.AppendChar(i6, ' ', sb1, sb2);
						}
					}
					else if(ch == ':') {
						// i++ in these branches skips the space after the keyword's colon; any
						// other colon ends the name.
						if(cl2 == false && cl1 == false && cl3 == false) {
							if(i8 == false && sb1.ToString().Equals("old-key")) {
								i7 = true;
								sb1.SetLength(0);
								i++;
							}
							else if(i7 && i8 == false && sb1.ToString().Equals("new-tuple")) {
								i7 = false;
								sb1.SetLength(0);
								i++;
							}
							else i6 = false;
						}
						else {
							if(cl3 == false) this.AppendChar(i6, ':', sb1, sb2);
						}
					}
					else {
						if(i6) {
							if(cl3 == false) sb1.Append(ch);
						}
						else {
							sb2.Append(ch);
						}
					} 
				}
			}
			catch(System.Exception ex) {
				throw new SinkException("[TestDecoding]", "Failed to parse log data, raw value: " + this.rawText, ex);
			}
		}

		/// <summary>
		/// Sends the character to the name builder while c is true, else to the value builder.
		/// </summary>
		private	void AppendChar(bool c, char d, TextBuilder e, TextBuilder f) {
			if(c == true) e.Append(d);
			else f.Append(d);
		}
	}
}
