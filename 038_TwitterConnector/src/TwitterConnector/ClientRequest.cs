/*
 * Adds only constructors to RequestBase; the handler defaults to null.
 */
namespace TwitterConnector
{
internal class ClientRequest : RequestBase
{
public ClientRequest() : this(null)
{
}
public ClientRequest(RequestHandler handler) : base(handler)
{
}
}
}
