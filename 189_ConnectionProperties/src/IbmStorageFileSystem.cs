/*
 * The constructor hands session and settings to the IBM-compatible provider base and stores the
 * storage context in the context field.
 */
namespace ConnectionProperties {

    internal sealed partial class IbmStorageFileSystem : S3CompatibleProvider {

        public IbmStorageFileSystem(object session, object settings, StorageContext context) : base(session, settings) {
            this.context = context;
        }
    }
}
