/*
 * Declares an empty internal class with no fields and no behavior.
 */
namespace rro150C {
    using Wid;

    internal class FeedOperationMarker {
        public FeedOperationMarker() {
        }
    }
}
