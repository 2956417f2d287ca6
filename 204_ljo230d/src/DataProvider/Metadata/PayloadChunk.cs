/*
 * Groups raw payload bytes with a name and an ODataRequestContext.
 */
namespace DataProvider.Metadata {
    internal sealed class PayloadChunk {
        internal byte[] Content = null;
        internal string Name = null;
        internal ODataRequestContext Context = null;
    }
}
