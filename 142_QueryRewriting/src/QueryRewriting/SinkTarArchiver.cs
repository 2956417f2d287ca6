/*
 * Subclass of TarArchiver that passes each entry's data bytes from OnEntryData to Sink.m while a
 * TextBuffer is set, and drops them while Sink is null; SetSink and ResetSink replace that buffer.
 */
namespace QueryRewriting
{
	internal sealed class SinkTarArchiver : TarArchiver
	{
		internal TextBuffer Sink;

		public SinkTarArchiver(object listener, object owner) : base(listener, owner)
		{
			Sink = null;
		}

		/// <summary>Sets the buffer that receives entry data.</summary>
		public void SetSink(TextBuffer sink)
		{
			Sink = sink;
			v(Sink != null);
		}

		public void ResetSink()
		{
			ECd();
			SetSink((TextBuffer)null);
		}

		protected internal override void OnEntryData(byte[] data, string name, long position, int percent)
		{
			if (Sink != null) {
				Sink.m(data);
			}
		}
	}
}
