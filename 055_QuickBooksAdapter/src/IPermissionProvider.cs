/*
 * Returns the FXS permissions for a table.
 */
namespace QuickBooksAdapter {
    interface IPermissionProvider {
        FXS GetPermissions(TableMeta table);
    }
}
