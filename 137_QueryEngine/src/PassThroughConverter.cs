/*
 * Returns the given value unchanged and ignores the options.
 */
namespace QueryEngine
{
	internal sealed class PassThroughConverter : IValueConverter
	{
		public object ConvertValue(object value, SyncOptions options)
		{
			object result = value;
			return result;
		}
	}
}
