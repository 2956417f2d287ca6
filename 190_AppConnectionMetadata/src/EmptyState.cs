/*
 * Declares a class with no fields, methods or base type.
 */
namespace App.ConnectionMetadata{
class EmptyState{
	}
}
