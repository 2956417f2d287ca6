/*
 * Hands out Kwj permissions, either for a CollectionField or by name, mode and owner, takes them
 * back through Release, and answers per-field access checks.
 */
namespace QuickBooksAdapter {
    interface IAccessControl {
        Kwj GetPermission(CollectionField field);
        Kwj GetPermission(string name, int mode, string owner);
        void Release(Kwj permission);
        bool CanAccess(TableMeta table, CollectionField field);
    }
}
