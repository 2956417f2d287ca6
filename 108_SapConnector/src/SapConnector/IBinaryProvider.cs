/*
 * Declares a single member that returns a byte array on request.
 */
namespace SapConnector
{
    interface IBinaryProvider
    {
        byte[] GetBinary();
    }
}
