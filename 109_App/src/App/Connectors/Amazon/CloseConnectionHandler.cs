/*
 * Advertises a handler with a required connectionid input; CloseConnection passes the result of
 * context.AZ for "connectionid" to oWI.j and returns nothing.
 */
using App.Connectors.Amazon;
using System.Xml.Schema;

namespace App.Connectors.Amazon
{
  internal class CloseConnectionHandler : IRequestHandler
  {
    public string GetDescription ()
    {
      string description = "<rsb:info desc=\'Close the alive http connections.\'><input name=\'connectionid\' desc=\'The connection id.\' required=\'true\' /></rsb:info>";
      return description;
    }

    public void CloseConnection (ConnectorContext context)
    {
      oWI.j(context.AZ("connectionid"));
    }

    public CloseConnectionHandler ()
    {
    }
  }
}
