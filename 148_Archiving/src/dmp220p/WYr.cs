using System;

namespace dmp220p
{
	 internal class WYr : WYJ, gF
	 {
		 /// <summary>
		 /// True if the value arrives as a single binary byte.
		 /// </summary>
		 private bool binaryFormat;
		 private readonly mg converter;
		 private readonly lNK column;
		 private sbyte value;
		 private bool isNull;
		 private readonly BJ parser;

		 /// <summary>
		 /// Overridden to return variable length numeric data with the SQL type data.
		 /// </summary>
		 /// <param name="sqlType"> target SQL type </param>
		 /// <exception cref="Exception"> </exception>
		 public object dz(int sqlType)
		 {
			 string text;
			 object result;
			 if (isNull)
			 {
				 result = null;
			 }
			 else if (sqlType == 2 || sqlType == 13 || sqlType == -99)
			 {
				 result = value;
			 }
			 else
			 {
				 text = Bd.Qg(value);
				 result = converter.y(text, sqlType, column.o());
			 }
			 return result;
		 }

		 /// <summary>
		 /// Clears the buffer so it can be reused.
		 /// </summary>
		 public void ez()
		 {
			 value = 0;
			 isNull = false;
		 }

		 /// <summary>
		 /// Called to create an integer from the bytes.
		 /// </summary>
		 public void CK(byte[] data, int offset, int length)
		 {
			 if (length < 0)
			 {
				 isNull = true;
			 }
			 else if (binaryFormat)
			 {
				 if (length == 0)
				 {
					 isNull = true;
				 }
				 else if (length == 1)
				 {
					 value = (sbyte)WBp.E(data, offset);
				 }
			 }
			 else
			 {
				 // The text path parses through the parser, which calls back into m with the
				 // digits.
				 parser.R(data, offset, length);
			 }
		 }

		 public void i(bool enabled)
		 {
			 this.binaryFormat = enabled;
		 }

		 /// <summary>
		 /// Accumulates into value, so value must be 0 (through ez) before each parse. The sign is
		 /// applied at the end, and the sbyte casts wrap outside -128..127.
		 /// </summary>
		 public void m(char[] digits, int offset, int length)
		 {
			 int mod = 1;
			 //
			 // Get the value of the numeric as an integer
			 //
			 for (int i = 0; i < length; i++)
			 {
				 char ch = digits[offset + i];
				 if (i == 0)
				 {
					 if (ch == '-')
					 {
						 mod = -1;
						 continue;
					 }
					 else if (ch == '+')
					 {
						 continue;
					 }
				 }
				 value = (sbyte)(value * 10 + (ch - '0'));
			 }
			 value = (sbyte)(value * mod);
		 }

		 public WYr(string encodingName, lNK column, mg converter)
		 {
			 parser = new BJ(encodingName, this);
			 this.column = column;
			 this.converter = converter;
		 }
	 }
}
