/*
 * Supplies one object value.
 */
namespace QueryEngine {
	internal interface IValueSource {
		object GetValue();
	}

}
