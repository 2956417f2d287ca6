/*
 * Resolves targets by building the request with false passed to BuildRequest.
 */
namespace QueryEngine
{
    internal class ConnectorWithoutPaging : DeleteOperation
    {
        public override void ResolveTargets()
        {
            BuildRequest(false);
        }
    }
}
