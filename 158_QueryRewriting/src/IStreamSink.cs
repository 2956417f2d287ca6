/*
 * Attaches to a sender, renders into a code builder, and returns its content.
 */
namespace QueryRewriting {
	internal interface IStreamSink
	{
		void Attach(IRowSender sender);

		void Render(CodeBuilderBase builder);

		string GetContent();
	}
}
