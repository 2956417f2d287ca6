/*
 * Sets an integer start and end range.
 */
namespace AccessDataProvider {
    internal interface IRangeSetter {
        void SetRange(int start, int end);
    }
}
