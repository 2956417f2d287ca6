/*
 * An empty class with no members, state or behavior.
 */
namespace QueryEngine {
    internal class ColumnPlaceholder {
    }
}
