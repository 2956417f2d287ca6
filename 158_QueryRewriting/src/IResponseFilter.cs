/*
 * Sets a filter string, applies it per sender, and opens response streams.
 */
namespace QueryRewriting {
	internal interface IResponseFilter
	{
		void SetFilter(string filter);

		void Apply(IRowSender sender, bool enabled);

		ResponseStream OpenStream(IRowSender sender);
	}
}
