/*
 * Hands its RequestHandler to StorageClientCore and implements IStorageClient, the owner type
 * StorageProxy forwards flags and events to.
 */
namespace QueryRewriting
{
internal sealed class DefaultStorageClient: StorageClientCore<ObjectRequest, ObjectItem, ObjectEvent>, IStorageClient, IFileOperations, IDirectoryOperations, IAuthProvider, IB2Session
{
    public DefaultStorageClient(RequestHandler handler): base(handler)
    {
    }
}
}
