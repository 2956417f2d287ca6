/*
 * JSON event callbacks: element start and end, keys, strings, numbers with a kind code, null and
 * boolean. SetValue is also declared here.
 */
namespace QuickBooksAdapter {
    interface IJsonEvents {
        void SetValue(string value);
        void OnNull();
        void OnEndElement(string name);
        void OnNumber(int kind, string value);
        void OnString(string value);
        void OnKey(string name);
        void OnBoolean();
        void OnStartElement(string name);
    }
}
