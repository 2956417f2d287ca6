/*
 * Declares one operation that applies a header to a given attribute row.
 */
using SapConnector;

namespace SapConnector
{
    interface IHeaderApplier
    {
        void ApplyHeader(SapConnector.IAttributeRow row);
    }
}
