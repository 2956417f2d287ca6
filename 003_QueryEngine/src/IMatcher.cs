/*
 * Declares a test of a pattern against a LocationResolver.
 */
namespace QueryEngine {
internal interface IMatcher {
bool Matches(LocationResolver resolver, string pattern);
}
}
