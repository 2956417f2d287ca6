/*
 * Part that is begun, filled by index, checked for fullness and committed.
 */
namespace DataProviderSettings {
    internal interface IWriteBuffer : IPartInfo {
        void Begin();
        void SetValue(int index, string value);
        bool IsFull();
        void Commit();
    }
}
