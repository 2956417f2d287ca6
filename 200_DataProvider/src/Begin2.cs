/*
 * Holds the list with descriptor 17, reading positions 0 to 4 and writing positions 1 to 4.
 * Position 0, the remote channel, can only be read.
 */
namespace DataProvider
{
	internal sealed class Begin2 : Performative {
		public int RemoteChannel() {
			int result = B(r(0), 0);
			return(result);
		}

		public long NextOutgoingId() {
			long result = W(r(1), 0L);
			return(result);
		}

		public long IncomingWindow() {
			long result = W(r(2), 0L);
			return(result);
		}

		public long OutgoingWindow() {
			long result = W(r(3), 0L);
			return(result);
		}
		public long HandleMax() {
			// This getter passes 0xFFFFFFFF to W, where the other getters pass 0.
			long result = W(r(4), 0xFFFFFFFFL);
			return(result);
		}
		public void SetNextOutgoingId(long value) {
			p(Y(value), 1);
		}
		public void SetIncomingWindow(long value) {
			p(Y(value), 2);
		}
		public void SetOutgoingWindow(long value) {
			p(Y(value), 3);
		}

		public void SetHandleMax(long value) {
			p(Y(value), 4);
		}

		public Begin2 () : base() {
    		d(v(17L));
    		U(192);
  		}
	}
}
