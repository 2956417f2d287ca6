/*
 * Shared base for the BSON-to-row writers: it holds the row sink and the settings, and subclasses
 * receive raw BSON through WriteBuffer.
 */
namespace ApiScript.Translation
{
internal abstract class ValueWriterBase {
	protected internal readonly IMessageBuffer sink;
	protected internal readonly ConnectionSettings options;
	public abstract void WriteBuffer(byte[] buffer, int offset, int count);
	protected internal ValueWriterBase(ConnectionSettings settings, IMessageBuffer output) {
		this.sink = output;
		options = settings;
	}
}
}
