/*
 * Hands its RequestHandler to StorageClientCore; unlike its siblings it lacks IFileOperations and
 * implements IReadOnlyStorage.
 */
namespace QueryRewriting
{
internal sealed class ReadOnlyStorageClient: StorageClientCore<ObjectRequest, ObjectItem, ObjectEvent>, IReadOnlyStorage, IDirectoryOperations, IAuthProvider, IB2Session
{
    public ReadOnlyStorageClient(RequestHandler handler): base(handler)
    {
    }
}
}
