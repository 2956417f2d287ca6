namespace mivavik170B {
	/// <summary>
	/// Class that represents the header of a reply message.
	/// </summary>
	internal class gDg {
		/// <summary>
		/// The message header.
		/// </summary>
		private ggz header;
		/// <summary>
		/// The response flags.
		/// </summary>
		private int flags;
		/// <summary>
		/// The server-side cursor id, if any. It is 0 when the cursor was not found or no cursor was requested.
		/// </summary>
		private long cursorId;
		/// <summary>
		/// The starting point for the records returned.
		/// </summary>
		private int startingFrom;
		/// <summary>
		/// The number of documents in the reply
		/// </summary>
		private int numberReturned;
		/// <summary>
		/// The information about the server-side cursor.
		/// </summary>
		private gHM cursorInfo;

		protected internal gDg(ggz header, int flags, long cursorId, int startingFrom, int numberReturned){
			this.header = header;
			this.flags = flags;
			this.cursorId = cursorId;
			this.startingFrom = startingFrom;
			this.numberReturned = numberReturned;

			SaveCursorInfo();
		}
		/// <summary>
		/// Saves the information related to the server-side cursor.
		/// </summary>
		private void SaveCursorInfo(){
			cursorInfo = new gHM(cursorId, startingFrom, numberReturned);
		}
		/// <summary>
		/// Gets the header of a reply message.
		/// </summary>
		public ggz m(){
			ggz result = header;
			return result;
		}
		/// <summary>
		/// True if an error message will be read.
		/// </summary>
		public bool F(){
			// Bit value 2 of the reply flags is the query-failure flag in the MongoDB reply
			// format; the reply body then holds an error document instead of records.
			bool result = (flags & 2) > 0;
			return result;
		}
		/// <summary>
		/// Gets the number of documents in the reply. 
		/// </summary>
		public int b(){
			int result = numberReturned;
			return result;
		}
		/// <summary>
		/// Gets the server-side cursor id. 
		/// </summary>
		public long E(){
			long result = cursorId;
			return result;
		}
		/// <summary>
		/// Reads the header of a reply message.
		/// </summary>
		public static gDg O(ggJ response, int requestId){
			// 36 bytes is the fixed size of the OP_REPLY header: 16 bytes of message header plus 4
			// flags, 8 cursor id, 4 starting from and 4 number returned.
			byte[] buffer = new byte[36];
			int read = response.Yl(buffer);

			// Only a read of zero bytes or fewer counts as a failure; a short read is not detected
			// here.
			bool flag = read > 0;
			if (!flag){
				string source = "readHeader";
				string format = "Unable to read the header of reply message response to {0}.";
				object[] args = new object[1];
				args[0] = requestId;
				throw gHo.h(source, format, args);
			}

			gDg reply = gHu.E(buffer, 0);
			gDg result = reply;
			return result;
		}
	}
}
