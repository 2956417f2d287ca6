/*
 * Releases the ReaderRegistry handle given by op.uO("handle"), and throws a ConnectorException
 * instead when StringUtil.Jf flags that value.
 */
using ProviderMetadata;


namespace ProviderMetadata {
internal class CloseOperation : ActionBase
{

	public string GetDescription()
	{
		string description = "";
		return description;
	}

	public void Execute(ActionContext op)
	{
		string sHandle = op.uO("handle");
		if (StringUtil.Jf(sHandle))
		{
			throw new ConnectorException("Close", "Handle required by Close operation");
		}
		ReaderRegistry.ReleaseHandle(sHandle);
	}
}
}
