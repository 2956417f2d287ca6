/*
 * Forwards each stream call to D unchanged, except that Shutdown and Detach add steps of their own
 * around the forwarded call.
 */
namespace DataProviders {
	using System.Windows.Forms;
	using System.Xml.Serialization;
	using System.Security.Cryptography.X509Certificates;
	using System.Security.Cryptography;
	using System.Transactions;
	internal sealed class ForwardingStream : StreamBase2, IStreamHandler {
		public void SetEnabled(bool enabled) {
			D.SetEnabled(enabled);
		}
		public void SetBuffered(bool buffered) {
			D.SetBuffered(buffered);
		}
		public override void Shutdown() {
			// The base shutdown runs before D is shut down.
			base.Shutdown();
			D.Shutdown();
		}
		public void Detach(Descriptor descriptor) {
			// A nonzero a is passed to lcs.P, m.j and D.SetPosition before D.r runs, then reset to
			// zero so a later Detach skips this block; D.Detach runs in both cases.
			bool noPending=a==0L;
			if(!noPending){
				lcs.P(a);
				m.j(a);
				D.SetPosition(a);
				D.r();
				a=0L;
			}
			D.Detach(descriptor);
		}
		public void Write(byte[] buffer,int offset,int count) {
			D.Write(buffer,offset,count);
		}
		public void WriteByte(int value) {
			D.WriteByte(value);
		}
		public void SetTimeout(int timeout) {
			D.SetTimeout(timeout);
		}
		public void Flush() {
			D.Flush();
		}
		public void Reset() {
			D.Reset();
		}
		public void WriteString(string text) {
			D.WriteString(text);
		}
		public void SetPosition(long position) {
			D.SetPosition(position);
		}
	}
}
