/*
 * Hands its RequestHandler to StorageClientCore and implements IS3Storage, the owner type
 * S3StorageProvider forwards flags and events to.
 */
namespace QueryRewriting
{
internal sealed class ConfigurableStorageClient: StorageClientCore<ObjectRequest, ObjectItem, ObjectEvent>, IS3Storage, IFileOperations, IDirectoryOperations, IAuthProvider, IB2Session
{
    public ConfigurableStorageClient(RequestHandler handler): base(handler)
    {
    }
}
}
