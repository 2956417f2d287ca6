/*
 * SessionSettings2 subclass whose constructors pass an optional BufferWriterBase on to the base as
 * IBufferWriter.
 */
namespace Archiving
{
#pragma warning disable

	internal class StoreHandleProxy : SessionSettings2
	{

#pragma warning restore

		public StoreHandleProxy() : this((BufferWriterBase) null) { }

		public StoreHandleProxy(BufferWriterBase writer) : base((IBufferWriter) writer) { }
	}
}
