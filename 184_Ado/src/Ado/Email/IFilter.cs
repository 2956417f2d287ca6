/*
 * Contract turning one CommandRequest, given a CommandHost, into an array of requests.
 */
namespace Ado.Email {
    internal interface IFilter {
        CommandRequest[] Filter(CommandHost host, CommandRequest request);
    }
}
