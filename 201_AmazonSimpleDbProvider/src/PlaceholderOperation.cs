/*
 * An empty class with no members.
 */
namespace AmazonSimpleDbProvider {
    internal class PlaceholderOperation { }
}
