/*
 * Declares an empty class with only a public parameterless constructor.
 */
namespace QueryEngine {
internal class ConnectorHelper {
public ConnectorHelper() {
}
}
}
