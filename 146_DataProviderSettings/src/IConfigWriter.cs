/*
 * Writes configuration values by name or index, groups them in named sections, removes entries and
 * writes raw bytes. It tracks a dirty flag, a version number and a read-only switch, with Save as
 * a separate call from the setters.
 */
namespace DataProviderSettings {
    internal interface IConfigWriter {
        void SetValue(string name, string value);
        void AddValue(string name, string value);
        void Save();
        void SetIndexed(int index, string value);
        bool IsDirty();
        void SetVersion(int version);
        int GetVersion();
        void BeginSection(string name);
        void EndSection(string name);
        void Remove(string name);
        void WriteBytes(byte[] data, int offset, int count);
        void SetReadOnly(bool readOnly);
        string GetPath();
    }
}
