/*
 * Hands its RequestHandler to StorageClientCore and implements ILinodeStorage, the owner type
 * LinodeStorageProvider forwards callbacks to.
 */
namespace QueryRewriting
{
internal sealed class CachingStorageClient: StorageClientCore<ObjectRequest, ObjectItem, ObjectEvent>, ILinodeStorage, IFileOperations, IDirectoryOperations, IAuthProvider, IB2Session
{
    public CachingStorageClient(RequestHandler handler): base(handler)
    {
    }
}
}
