namespace Ciphers
{
	internal sealed partial class FeedParser : ConfigurationBase
	{
	}
}
