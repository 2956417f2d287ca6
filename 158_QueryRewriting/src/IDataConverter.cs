/*
 * Public conversion contract. Values are parsed between integer-coded source and target types,
 * optionally with a UTC flag, or formatted into strings.
 */
namespace QueryRewriting {
	public interface IDataConverter
	{
		object ParseValue(object value, int sourceType, int targetType);

		object ParseValueWithUtc(object value, int sourceType, int targetType, bool useUtc);

		string FormatDateValue(object value);

		string FormatValue(object value, string format);
	}
}
