/*
 * String-keyed store of StoredValue with Store, Load, Remove and Clear.
 */
namespace Ado.Email {
    internal interface IItemStore {
        void Store(string key, StoredValue value);
        StoredValue Load(string key);
        void Remove(string key);
        void Clear();
    }
}
