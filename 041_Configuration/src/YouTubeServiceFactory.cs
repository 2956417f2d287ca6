/*
 * Returns a new hCz instance each time a connector is requested.
 */
namespace Configuration
{
internal sealed class YouTubeServiceFactory : bF
{
    public override gU CreateConnector()
    {
        return new hCz();
    }
}
}
