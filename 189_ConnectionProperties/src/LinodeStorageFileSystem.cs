/*
 * The constructor hands session and settings to the object-storage provider base and stores the
 * storage context in the context field.
 */
namespace ConnectionProperties {

    internal sealed partial class LinodeStorageFileSystem : ObjectStorageProvider {
        public LinodeStorageFileSystem(object session, object settings, StorageContext context) : base(session, settings) {
            this.context = context;
        }
    }
}
