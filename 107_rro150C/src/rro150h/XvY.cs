/*
 * Declares two members keyed by a stream id; W also takes text, O takes nothing else.
 */
namespace rro150h {
    internal interface XvY {
        void W(int streamId, string text);
        void O(int streamId);
    }
}
