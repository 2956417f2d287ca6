/*
 * Hands its RequestHandler to StorageClientCore and implements IWasabiStorage, the owner type
 * whose Mr and d WasabiStorageProvider calls.
 */
namespace QueryRewriting
{
internal sealed class LoggingStorageClient: StorageClientCore<ObjectRequest, ObjectItem, ObjectEvent>, IWasabiStorage, IFileOperations, IDirectoryOperations, IAuthProvider, IB2Session
{
    public LoggingStorageClient(RequestHandler handler): base(handler)
    {
    }
}
}
