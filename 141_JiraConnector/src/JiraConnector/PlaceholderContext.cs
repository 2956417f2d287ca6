/*
 * An empty class with no members, state or behavior.
 */
namespace JiraConnector {
    internal class PlaceholderContext {
    }
}
