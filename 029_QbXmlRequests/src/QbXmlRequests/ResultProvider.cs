/*
 * Abstract named provider, built under a parent node factory, whose empty result is null.
 */
namespace QbXmlRequests
{
internal abstract class ResultProvider : ProviderBase, INodeFactory, IDescribable
{

	public ResultProvider(string name, INodeFactory parent) : base(name, parent)
	{
	}

	protected override ColumnDescriptor GetEmptyResult()
	{
		// The empty result is null, not an empty descriptor.
		ColumnDescriptor result = null;
		return result;
	}

}

}
