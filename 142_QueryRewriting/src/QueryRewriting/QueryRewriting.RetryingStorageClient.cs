/*
 * Hands its RequestHandler to StorageClientCore and implements IIbmStorage, the owner type
 * IbmStorageProvider forwards callbacks to.
 */
namespace QueryRewriting
{
internal sealed class RetryingStorageClient: StorageClientCore<ObjectRequest, ObjectItem, ObjectEvent>, IIbmStorage, IFileOperations, IDirectoryOperations, IAuthProvider, IB2Session
{
    public RetryingStorageClient(RequestHandler handler): base(handler)
    {
    }
}
}
