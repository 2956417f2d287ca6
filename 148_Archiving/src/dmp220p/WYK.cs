using System;
using System.Text;

namespace dmp220p
{
	 /// <summary>
	 /// Column value buffer for character data.
	 /// </summary>
	 internal sealed class WYK : WYJ
	 {
		 private readonly mg converter;
		 private readonly System.Text.Encoding cyq;
		 private readonly lNK column;
		 private string value;
		 private bool isNull;

		 /// <summary>
		 /// Returns the value converted to the target SQL type.
		 /// </summary>
		 /// <param name="sqlType"> target SQL type </param>
		 /// <exception cref="Exception"> </exception>
		 public object dz(int sqlType)
		 {
			 object result;
			 if (isNull)
			 {
				 result = null;
			 }
			 else if (sqlType == 13 || sqlType == -99)
			 {
				 result = value;
			 }
			 else
			 {
				 result = converter.y(value, sqlType, column.o());
			 }
			 return result;
		 }

		 /// <summary>
		 /// Clears the buffer and sets it to its initial state.
		 /// </summary>
		 public void ez()
		 {
			 value = null;
			 // ez must run between rows, since CK with a null length never clears the old value.
			 isNull = false;
		 }

		 /// <summary>
		 /// Called to decode a sized byte array (segment) into the string value.
		 /// </summary>
		 /// <param name="data"> array holding the segment. </param>
		 /// <param name="offset"> offset of the segment in data </param>
		 /// <param name="length"> length of the segment in data; negative for a null value </param>
		 public void CK(byte[] data, int offset, int length)
		{
			 if (length < 0)
			 {
				 isNull = true;
			 }
			 else
			 {
				 // Decodes with the connection encoding given to the constructor.
				 value = cyq.GetString(data, offset, length);
			 }
		}

		 public WYK(Encoding encoding, lNK column, mg converter)
		 {
			 cyq = encoding;
			 this.column = column;
			 this.converter = converter;
		 }

		 /// <summary>
		 /// Returns <code>true</code> if provided value cannot be interpreted as date type.
		 /// </summary>
		 /// <param name="value"> </param>
		 /// <param name="sqlType"> </param>
		 /// <returns> <code>true</code> if default value for zero dates or date time                is used. </returns>
		 public static bool Fe(string value, int sqlType)
		 {
			 string zeroValue = null;
			 switch (sqlType)
			 {
			 case 13 :
				 zeroValue = "0000";
				 break;
			 case 10:
				 zeroValue = "0000-00-00";
				 break;
			 case 11 :
			 case 19 :
				 zeroValue = "00:00:00";
				 break;
			 case 12 :
			 case 18 :
				 zeroValue = "0000-00-00 00:00:00";
				 break;
			 case 7 :
			 case 17 :
				 zeroValue = "0000-00-00 00:00:00.0000";
				 break;
			 default :
				 break;
			 }

			 return !(value != null && (zeroValue == null || !hth.M(value, zeroValue)));
		 }
	 }
}
