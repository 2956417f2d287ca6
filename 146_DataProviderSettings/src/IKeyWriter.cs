/*
 * Writes keys, values and indexed values between named group begin and end markers.
 */
namespace DataProviderSettings {
    internal interface IKeyWriter {
        void WriteKey(string key);
        void WriteValue(string value);
        void WriteIndexed(int index, string value);
        void BeginGroup(string name);
        void EndGroup(string name);
    }
}
