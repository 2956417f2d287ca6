/*
 * Forwards character writes and flushes to an inner sink, while CloseChars does nothing, so
 * closing the proxy never reaches the inner sink.
 */
namespace QueryRewriting
{
	internal class JsonWriterProxy : ICharSink
	{
		private ICharSink target;

		public void WriteChars(char[] chars)
		{
			target.WriteChars(chars);
		}

		public void WriteCharRange(char[] chars, int offset, int count)
		{
			target.WriteCharRange(chars, offset, count);
		}

		public void FlushChars()
		{
			target.FlushChars();
		}

		public void CloseChars()
		{
		}
	}
}
