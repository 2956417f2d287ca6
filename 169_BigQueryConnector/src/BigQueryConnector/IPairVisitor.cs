/*
 * Visits one key and value pair per call.
 */
namespace BigQueryConnector
{
    internal interface IPairVisitor
    {
        void Visit(mIn key, mIJ value);
    }
}
