/*
 * Base connector that fills a request's AuthParameters from the connection settings stored under
 * "connection" in the context. ConfigureConnection checks OrganizationUrl with
 * ConnectionValidator.p and turns it into a service URL through BuildServiceUrl. It adds token
 * parameters using ClientKey and SecondaryKey, then records the version, OData version, URL and
 * user agent. Subclasses override these virtual hooks; here they return "4.0" or null.
 */
using System.CodeDom;
using System.Xml.Serialization;

namespace App.Connector.Metadata {
  internal class ConnectorBase
  {
    static internal byte[] SharedBytes;
    public virtual void ConfigureConnection(ConnectionContext context, AuthParameters parameters)
    {
      ConnectionProperties connection = (ConnectionProperties) context.oC ("connection");

      ConnectionValidator.p (connection, "OrganizationUrl");
      string url = connection.CC ("OrganizationUrl");
      url = BuildServiceUrl (url, connection.CC ("ApiVersion"), connection);

      OAuthParams.AddTokenParamsBasic (connection, parameters, ClientKey (), SecondaryKey ());

      parameters.aI ("version", "2.0");
      // ODataVersion is virtual, so a subclass's version is the one written into the parameters
      // here.
      parameters.aI ("odataversion", ODataVersion (context));
      parameters.aI ("url", url);
      parameters.aI ("useragent", "EvdeFen Data Provider Engine - www.evdefen.example");
    }

    public virtual string ODataVersion (ConnectionContext context)
    {
      string version = "4.0";
      return version;
    }

    public virtual string ClientKey ()
    {
      string key = null;
      return key;
    }

    public virtual string SecondaryKey ()
    {
      string key = null;
      return key;
    }

    public virtual string BuildServiceUrl (string url, string apiVersion, ConnectionProperties connection)
    {
      string serviceUrl = null;
      return serviceUrl;
    }
  }
}
