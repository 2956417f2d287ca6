/*
 * Declares an internal class with no fields, members or behavior.
 */
namespace DataProvider {
	internal class EmptyDefaults {
	}
}
