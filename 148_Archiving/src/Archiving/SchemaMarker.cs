/*
 * Declares an empty internal type with no members or behavior.
 */
namespace Archiving {
	internal class SchemaMarker {
	}
}
