/*
 * Initialized with a count and names; creates, adds and removes write buffers, returns parts by
 * index, and clears.
 */
namespace DataProviderSettings {
    internal interface IGroupStore {
        void Initialize(int count, string[] names);
        IWriteBuffer CreateBuffer();
        void Add(IWriteBuffer buffer);
        IPartInfo GetPart(int index);
        void Remove(IWriteBuffer buffer);
        void Clear();
    }
}
