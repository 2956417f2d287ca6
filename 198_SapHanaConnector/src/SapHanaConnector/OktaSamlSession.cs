/*
 * Retrieves an Okta SAML response through the provider, which must also be a ConnectionInfo for
 * the cast to succeed. The assertion is requested only for logging, and only when a logger exists.
 */
namespace SapHanaConnector;

internal sealed class OktaSamlSession : RedirectorBase
{
	private readonly IProviderInfo provider;

	public OktaSamlSession(ConnectionSettings settings, IProviderInfo provider)
		: base(settings)
	{
		this.provider = provider;
	}

	internal override void Start()
	{
		SamlResponse samlResponse = new SamlResponse((ConnectionInfo)provider);
		Logger logger = provider.GetLogger();
		if (logger != null)
		{
			object assertion = samlResponse.GetAssertion(null);
			logger.Log(5, LogCategories.General, "OKTA SAML Assertion retrieved" + (assertion == null ? " (empty)." : "."));
		}
	}

	public override HanaConnection2 GetConnection()
	{
		HanaConnection2 result = null;
		return result;
	}
}
