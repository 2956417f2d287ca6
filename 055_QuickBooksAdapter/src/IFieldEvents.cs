/*
 * Field callbacks extending iX: values, defaults and flag arrays keyed by name and index, byte
 * data with a last flag, and an end signal for each name.
 */
namespace QuickBooksAdapter {
    interface IFieldEvents : iX {
        void OnField(string name, int index, string value);
        void OnFlags(string name, int index, bool[] flags);
        void OnData(string name, byte[] data, bool last);
        void OnValue(string name, int index, string value);
        void OnDefault(string name, int index, string value);
        void OnEnd(string name);
    }
}
