/*
 * Sets the connector to basic-authentication mode and declares its properties: url, user and
 * password through AddProperty with true, and the basic-auth credentials and client-side paging
 * flag as optional.
 */
namespace QueryEngine
{
    internal class BasicAuthConnector : ConnectorBase
    {
        public override void Initialize(IDocumentNode node, IConnectionContext context, IEntry entry)
        {
            Mode = ConnectorBase.ConnectorMode.BasicAuth;
            base.Initialize(node, context, entry);
        }

        public override void DefineProperties()
        {
            AddOptionalProperty("BasicAuthUser");
            AddOptionalProperty("BasicAuthPassword");
            AddProperty("url", true);
            AddProperty("user", true);
            AddProperty("password", true);
            AddOptionalProperty("UseClientSidePaging");
        }
    }
}
