/*
 * Lets an object be flagged as disposed through a single call.
 */
namespace BigQueryConnector
{
    internal interface IDisposeMarker
    {
        void MarkDisposed();
    }
}
