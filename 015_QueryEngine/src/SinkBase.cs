/*
 * Defines an abstract sink that gathers output in a LogBuffer and returns it as a string.
 * EncodeWith wraps the encoder's r call between the subclass's BeginWrite and EndWrite, then
 * returns the result of TakeOutput. Write copies bytes into the same buffer only for mode 1. The
 * first ConnectionException is kept in WriteError, and later writes are then skipped.
 */
namespace QueryEngine {
	using System;
	internal abstract class SinkBase {
		protected internal ConnectionException WriteError;
		protected internal abstract void BeginWrite(TextEncoder encoder);

		protected internal abstract void EndWrite(TextEncoder encoder);

		//Charバッファー(Append用)
		protected internal LogBuffer Buffer = new LogBuffer();

		public SinkBase() {
		}

		public string Encode(TextEncoder encoder, string text) {
			return EncodeWith(encoder, text, null);
		}

		public string EncodeWith(TextEncoder encoder, string text, string tail) {
			BeginWrite(encoder);
			encoder.r(text);
			EndWrite(encoder);
			return TakeOutput(tail);
		}

		public string Finish() {
			return TakeOutput(null);
		}

		/// <summary>
		/// StringHelper.Ev(text) picks the path: either the buffer is read with o, or text is added
		/// with d and M gives the result.
		/// </summary>
		public string TakeOutput(string text) {
			if(StringHelper.Ev(text)) {
				return this.Buffer.o();
			}
			else {
				Buffer.d(text);
				return Buffer.M();
			}
		}

		/// <summary>
		/// These handlers have empty bodies and are not virtual, so calls to them do nothing.
		/// </summary>
		public void OnIntString(int number, string text) {
		}

		public void OnStringIntString(string name, int number, string text) {
		}

		public void OnIntStringPair(int number, string text) {
		}

		public void OnInt(int number) {
		}

		public void OnIntLabel(int number, string label) {
		}

		public void OnStringPair(string first, string second) {
		}

		public void OnIntStringPairEx(int number, string first, string second) {
		}

		public void OnStringBools(string text, bool[] flags) {
		}

		public void OnStringsWithFlag(string first, string second, string third, string fourth, string fifth, bool flag) {
		}

		public void OnBytesStrings(byte[] data, string first, string second, string third, bool[] flags) {
		}

		public void OnString(string text) {
		}

		public void OnIntSingle(int number) {
		}

		public void OnStringIntStringAlt(string name, int number, string text) {
		}

		/// <summary>
		/// <para>このExceptionによってAbortされることはない。</para>
		/// </summary>
		public virtual void Write(int mode, byte[] data, int offset, int count) {
			if(mode == 1 && this.WriteError == null) {
				try {
					this.Buffer.S(data, offset, count);
				}
				catch(ConnectionException error) {
					this.WriteError = error;
				}
			}
		}
	}

}
