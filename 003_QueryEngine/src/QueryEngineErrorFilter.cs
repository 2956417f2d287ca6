/*
 * Declares a predicate over a MetadataException and the page context it occurred in.
 */
namespace QueryEngine {
internal delegate bool ErrorFilter(MetadataException error, PageContext context);
}
