/*
 * String-keyed registry that can translate, rename, assign an int, delete, and test whether a key
 * exists.
 */
namespace Ado.Email {
    internal interface IKeyRegistry {
        string Translate(string key);
        void Rename(string oldKey, string newKey);
        void Assign(string key, int value);
        void Delete(string key);
        bool Exists(string key);
    }
}
