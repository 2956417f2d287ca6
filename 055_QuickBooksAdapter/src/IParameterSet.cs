/*
 * Named string parameters, readable as a map or as a list of names. They can be serialized, or
 * read one at a time, with an encode flag, and cleared.
 */
namespace QuickBooksAdapter {
    interface IParameterSet {
        KeyValueMap<string,string> GetValues();
        JsonFragmentList<string> GetNames();
        string Serialize(bool encode);
        string GetValue(string name, bool encode);
        void Clear();
    }
}
