/*
 * Passes sink calls straight through to F, and only Close and Attach add steps of their own. Close
 * runs the base close before closing F.
 */
namespace Aggregates {
	internal sealed class SessionForwarder : SessionBase, ISessionSink {
		public void SetAutoFlush(bool a) {
			F.SetAutoFlush(a);
		}

		public void SetBuffered(bool a) {
			F.SetBuffered(a);
		}

		public override void Close() {
			base.Close();
			F.Close();
		}

		public void Attach(Packet a) {
			// A nonzero lxd is handed to lxb and G, and F is moved to it. It is then reset to
			// zero, so this runs only once before the next packet goes to F.
			if (lxd != 0L) {
				lxb.Q(lxd);
				G.D(lxd);
				F.SetPosition(lxd);
				F.F();
				lxd = 0L;
			}
			F.Attach(a);
		}

		public void Write(byte[] a, int d, int g) {
			F.Write(a, d, g);
		}

		public void WriteValue(int a) {
			F.WriteValue(a);
		}

		public void SetLimit(int a) {
			F.SetLimit(a);
		}

		public void Flush() {
			F.Flush();
		}

		public void Reset() {
			F.Reset();
		}

		public void WriteText(string a) {
			F.WriteText(a);
		}

		public void SetPosition(long a) {
			F.SetPosition(a);
		}
	}

}
