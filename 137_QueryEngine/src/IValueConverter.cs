/*
 * Converts an object under the given sync options.
 */
namespace QueryEngine {
	internal interface IValueConverter {
		object ConvertValue(object value, QueryEngine.SyncOptions options);
	}

}
