/*
 * Opens and closes a resource and reports its current position as a long.
 */
namespace AccessDataProvider {
    internal interface ICloseable {
        void Open();
        void Close();
        long GetPosition();
    }
}
