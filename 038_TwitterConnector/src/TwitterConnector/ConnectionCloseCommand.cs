/*
 * Provides help text declaring a required connectionid input, and closes a connection by passing
 * that context value to ConnectionRegistry.S.
 */
using TwitterConnector;
namespace TwitterConnector
{
internal class ConnectionCloseCommand : CommandBase
{
public string GetHelpXml()
{
return "<rsb:info desc='Close the alive http connections.'><input name='connectionid' desc='The connection id.' required='true' />" + "</rsb:info>";
}
public void CloseConnection(OperationContext context)
{
ConnectionRegistry.S(context.Gr("connectionid"));
}
}
}
