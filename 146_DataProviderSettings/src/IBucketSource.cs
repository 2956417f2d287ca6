/*
 * Expands one command request into an array of requests for a connection.
 */
namespace DataProviderSettings {
    internal interface IBucketSource {
        CommandRequest[] Expand(SageConnection op, CommandRequest list);
    }
}
