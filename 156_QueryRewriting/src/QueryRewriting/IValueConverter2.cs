/*
 * Declares public conversions from an object to text, integers, bytes, bool, floating and decimal
 * numbers, or DateValue. Each takes a fallback of the target type as its last argument.
 */
using System.Text;


namespace QueryRewriting
{
	public interface IValueConverter2
	{
		string ConvertToText(object value, string defaultValue);

		long ConvertToLong(object value, long defaultValue);

		int ConvertToInt(object value, int defaultValue);

		short ConvertToShort(object value, short defaultValue);

		byte ConvertToByte(object value, byte defaultValue);

		/// <summary>
		/// Besides the value and fallback, this takes a System.Text.Encoding; ConvertWithDefault is
		/// the other member with extra inputs.
		/// </summary>
		byte[] ConvertToBytes(object value, Encoding encoding, byte[] defaultValue);

		bool ConvertToBool(object value, bool defaultValue);

		double ConvertToDouble(object value, double defaultValue);

		float ConvertToFloat(object value, float defaultValue);

		decimal ConvertToDecimal(object value, decimal defaultValue);

		/// <summary>
		/// Takes and returns DateValue.
		/// </summary>
		DateValue ConvertToEnumValue(object value, DateValue defaultValue);

		/// <summary>
		/// Takes an int precision and scale, and works on object for both the value and its
		/// fallback.
		/// </summary>
		object ConvertWithDefault(object value, int precision, int scale, object defaultValue);
	}
}
