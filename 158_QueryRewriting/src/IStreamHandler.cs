/*
 * Begin, end and fail calls that each pair a sender with a stream sink.
 */
namespace QueryRewriting {
	internal interface IStreamHandler
	{
		void Begin(IRowSender sender, IStreamSink sink);

		void End(IRowSender sender, IStreamSink sink);

		void Fail(IRowSender sender, IStreamSink sink, CodedException error);
	}
}
