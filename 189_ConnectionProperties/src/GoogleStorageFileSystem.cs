/*
 * The constructor hands session and settings to the Google provider base and keeps the storage
 * context in the context field.
 */
namespace ConnectionProperties {
    internal sealed partial class GoogleStorageFileSystem : GoogleStorageProvider {
        public GoogleStorageFileSystem(object session, object settings, StorageContext context) : base(session, settings) {
            this.context = context;
        }
    }
}
