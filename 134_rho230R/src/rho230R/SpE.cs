namespace rho230R {
	using System;
	
	
	
	internal sealed class SpE : DAK{
	
		/// <summary>
		/// The underlying client connection.
		/// </summary>
		private  SGz session;
	
		/// <summary>
		/// A value indicating whether the underlying client connection
		/// should be freed when the stream is closed.
		/// </summary>
		private bool freeSession = false;
	
		/// <summary>
		/// Creates a new stream with the specified client connection.
		/// </summary>
		/// <param name="session">
		///   The client connection to wrap.
		/// </param>
		/// <param name="freeSession">
		///   Whether the client connection is freed when the stream is closed.
		/// </param>
		public SpE(SGz session, bool freeSession)  {
			this.session = session;
			this.freeSession = freeSession;
		}
	
		public override void iE(int value)  {
	         byte[] data = new byte [1];
	         // Only the low eight bits of the value are written.
	         data[0] = (byte) value;
	         GW(data, 0, 1);
		}
	
		public override void GW(byte[] buffer, int offset, int count)  {
			session.g (buffer, offset, count, false);
		}
	             
		public override void nd ()  {
		try {
				// A zero-length write with the final flag set marks the end of the stream.
				session.g (WQy.dnq, 0, 0, true);
			}
			catch (System.Exception E)  {
				// Any failure is rethrown as the driver's own error, wrapping the original.
				throw new SWO(E);
			}
		finally {
				// The connection is freed even when sending the end-of-stream marker failed, so a
				// failed close never leaves an owned connection open.
				if (freeSession)
					session.He();
			}
		}
	}
}
