/*
 * Declares checks for whether further or earlier items exist.
 */
namespace QueryEngine {
internal interface IHasMore {
bool HasMore();

bool HasPrevious();
}
}
