/*
 * Sets an integer range from a start and an end.
 */
namespace QuickBooksAdapter {
    interface IRangeSetter {
        void SetRange(int start, int end);
    }
}
