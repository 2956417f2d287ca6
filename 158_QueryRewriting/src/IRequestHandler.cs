/*
 * Exposes request info and handles a given row sender.
 */
namespace QueryRewriting {
	internal interface IRequestHandler
	{
		RequestInfo GetRequestInfo();

		void Handle(IRowSender sender);
	}
}
