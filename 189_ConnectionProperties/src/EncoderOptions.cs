/*
 * Holds encoder settings on an FtpSocketBase owner and routes ReportMessage to the listener passed
 * at construction. The setters store values as given, with no range checks, and Mode starts at 0,
 * which equals ModeStored.
 */
namespace ConnectionProperties
{
	internal sealed class EncoderOptions : FtpSocketBase
	{
		public int Mode = 0;

		private byte[] dictionary = null;

		private string name = "";

		private IResultListener listener = null;

		private MemoryOutputSink outputSink = null;

		private ByteStream inputStream = null;

		private BufferedByteStream bufferedInput = null;

		private CodecFactory codecFactory = null;

		private bool finished = false;

		private ByteBuffer2 buffer = new ByteBuffer2();

		/// <summary>
		/// Starts at 4 and is changed only by SetBlockSize.
		/// </summary>
		private int blockSize = 4;

		private bool streaming = false;

		public EncoderOptions(object listener, object owner) : base(owner)
		{
			// A listener that does not implement IResultListener is dropped, and ReportMessage
			// then does nothing.
			bool notListener = !(listener is IResultListener);
			if (!notListener)
			{
				this.listener = (IResultListener)listener;
			}
		}

		public void SetBlockSize(int size)
		{
			blockSize = size;
		}

		public void SetStreaming(bool enabled)
		{
			streaming = enabled;
		}

		public void SetMode(int mode)
		{
			Mode = mode;
		}

		public void SetDictionary(byte[] data)
		{
			dictionary = data;
		}

		public override void ReportMessage(int code, string message)
		{
			bool missing = listener == null;
			if (!missing)
			{
				listener.AU(code, message);
			}
		}

		public static int ModeStored = 0;

		public static int ModeFast = 1;

		public static int ModeBest = 2;
	}
}
