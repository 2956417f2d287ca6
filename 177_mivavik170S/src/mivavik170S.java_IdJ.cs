/*
 * Holds a parsed reply header: message header, flags, cursor id, starting position and returned
 * row count. The static i reads the fixed 36-byte header from a reader and decodes it with IIX.E.
 */
namespace mivavik170S
{
	internal class IdJ
    {
		private int flags;
		private IIz cursor;
		private IIT header;
		private long cursorId;
		private int startingFrom;
		private int numberReturned;
		protected internal IdJ(IIT header,int flags, long cursorId, int startingFrom, int numberReturned)
		{
			this.header = header;
			this.flags = flags;
			this.cursorId = cursorId;
			this.startingFrom = startingFrom;
			this.numberReturned = numberReturned;
			InitCursor();
		}
		private void InitCursor()
		{
			cursor = new IIz(cursorId, startingFrom, numberReturned);
		}
		public IIT o()
		{
			IIT result = header;
			return result;
		}
		/// <summary>
		/// Bit value 2 of flags marks failure: flags 6 gives true, flags 4 gives false.
		/// </summary>
		public bool E()
		{
			bool failed = (flags & 2) > 0;
			return failed;
		}
		public int L()
		{
			int count = numberReturned;
			return count;
		}
		public long Y()
		{
			long id = cursorId;
			return id;
		}
		/// <summary>
		/// Throws when BH returns 0 or less. A shorter positive read is still decoded.
		/// </summary>
		public static IdJ i(IIR reader, int requestId)
		{
			byte[] buffer = new byte[36];
			int read  = reader.BH(buffer);
			if (read <= 0)
			{
				throw IIl.n("readHeader", "Unable to read the header of reply message response to {0}.", requestId);
			}
			IdJ reply = IIX.E(buffer, 0);
			IdJ result = reply;
			return result;
		}
	}
}
