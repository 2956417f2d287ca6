/*
 * Incremental parser that turns text of bracketed, comma-separated rows such as ["a",null],[1]
 * into string rows, passing each finished row to the GoC's EV. All parsing state lives in fields,
 * so input may arrive over several p calls split at any character. The same row object is passed
 * each time and cleared right after EV returns, so receivers must copy it.
 */
using System;

using System.Security.Cryptography;

namespace owo220a {
	internal class GoZ {
		private GoC parser;

		private int state = 0;

		private VCG row = new VCG();
		private VCR value = new VCR();

		private char[] hexDigits = new char[8];
		private int hexCount = 0;

		bool isQuoted = false;

		public GoZ(GoC _parser) {
			parser = _parser;
		}

		public void p(char[] buffer, int index, int length) {
			Parse(buffer, index, length);
		}

		private void Parse(char[] c, int i, int l) {
			// l is used as the end index, not a count, so characters i through l-1 are read.
			for(int index = i; index < l; index++) {
				char ch = c[index];
				switch(state) {
					case 0:
					{
						if(ch == '[') {
							state = 1;
						}
						break;
					}
					case 1:
					{
						if(ch == ']') {
							EndValue();
							parser.EV(row);
							row.Clear();
							state = 2;
						} else if(ch == ',') {
							EndValue();
						} else if(ch == '"') {
							isQuoted = true;
							state = 3;
						} else if(!Char.IsWhiteSpace(ch)) {
							isQuoted = false;
							value.AT(ch);
							state=6;
						}
						break;
					}
					case 3:
					{
						if(ch == '"') {
							state=4;
						} else if(ch == '\\') {
							state=5;
						} else {
							value.AT(ch);
						}
						break;
					}
					case 4:
					{
						if(ch == ',') {
							EndValue();
							state=1;
						} else if(ch == ']') {
							EndValue();
							parser.EV(row);
							row.Clear();
							state = 2;
						}
						break;
					}
					case 2:
					{
						if(ch == ',') {
							state = 0;
						} else if(Char.IsWhiteSpace(ch)) {
							; // skip
						} else {
							// Anything after a row other than ',' or whitespace sets -1, after
							// which the next character and every later call return at once.
							state = -1;
							break;
						}
						break;
					}
					case 6:
					{
						if(ch == ',') {
							EndValue();
							state=1;
						} else if(ch == ']') {
							EndValue();
							parser.EV(row);
							row.Clear();
							state = 2;
						} else {
							// Whitespace inside an unquoted token is dropped, so 1 2 becomes 12.
							if(!Char.IsWhiteSpace(ch))
								value.AT(ch);
						}
						break;
					}
					case 5:
					{
						if(ch == '"')
							value.AT("\"");
						else if(ch == '\\')
							value.AT("\\");
						else if(ch == '/')
							value.AT("/");
						else if(ch == 'b')
							value.AT("\b");
						else if(ch == 'f')
							value.AT("\f");
						else if(ch == 'n')
							value.AT("\n");
						else if(ch == 'r')
							value.AT("\r");
						else if(ch == 't')
							value.AT("\t");
						else if(ch == 'u') {
							state = 8;
							hexCount = 0;
							break;
						} else
							value.AT(ch);

						state=3;
						break;
					}
					case 8:
					{
						if(!IsHexDigit(ch))
							throw new Ad("ChunkDataParser", "Invalid unicode escape sequence found.");

						hexDigits[hexCount++] = ch;
						if(hexCount == 4)
							AppendUnicode();
						break;
					}
					case -1:
					{
						return;
					}
				}
			}
		}

		private bool IsHexDigit(char c) {
			return (Char.IsDigit(c) || (c >= 'a' && c <= 'f') || (c >= 'A' && c <= 'F'));
		}

		private void AppendUnicode() {
			string t1 = new string(hexDigits, 0, hexCount);
			value.AT((char) Int32.Parse(t1, System.Globalization.NumberStyles.HexNumber));
			state = 3;
		}

		private void EndValue() {
			if(IsNullLiteral(value, isQuoted)) {
				row.Add(null);
			} else {
				string rowData = value.ToString();
				row.Add(rowData);
			}

			value.I(0);
		}

		private bool IsNullLiteral(VCR data, bool isStringType) {
			// Only an unquoted token of exactly the four letters null becomes a null entry; "null"
			// in quotes stays a string.
			if(!isStringType && data.F() == 4) {
				char c0 = data.w(0);
				char c1 = data.w(1);
				char c2 = data.w(2);
				char c3 = data.w(3);
				if(c0 == 'n' && c1 == 'u' &&  c2 == 'l' && c3 == 'l')
					return true;
			}
			return false;
		}


	}
}
