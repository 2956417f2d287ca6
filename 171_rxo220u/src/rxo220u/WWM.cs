/*
 * Streams one worksheet's data. tF finds the sheet whose name matches and opens its input; tF must
 * run before Ps, since Ps reads from that input. Each Ps call reads up to 4096 bytes, parses them
 * with WSn and passes every item it yields to u.te. When a read produces no data, the input is
 * closed and Ps returns false; PL also closes it.
 */
using System;

using System.IO;


using  rxo220u;

namespace rxo220u
{
	/// <summary>
	/// Reads the contents of a worksheet in a forward-only manner.
	/// </summary>
	internal sealed class WWM : WSe {
		public override void tF(string name) {
			base.tF(name);
			int count = s.BQ();
			int index = 0;
			while (index < count) {
				string sheetName = s.O(index);
				if (pO.QN(name, sheetName)) {
					s.d(index, s.q(index));
					input = (cIZ) s.G(index);
					break;
				}
				index++;
			}
		}
		public override bool Ps() {
			bool more = q();
			return more;
		}
		private bool q() {
			byte[] data = null;
			byte[] buffer = new byte[4096];
			int read;
			try {
				read = input.R(buffer, 0, buffer.Length);
				if (read > 0) {
					// The bytes left over from the previous chunk go first. For example, 10
					// leftover bytes and a 4096-byte read give a 4106-byte buffer.
					if (D != null) {
						data = new byte[read + D.Length];
						cuW.n(D, 0, data, 0, D.Length);
						cuW.n(buffer, 0, data, D.Length, read);
						D = null;
					} else {
						// Only the bytes actually read are copied into data.
						data = new byte[read];
						cuW.n(buffer, 0, data, 0, read);
					}
				}
				if (data != null && data.Length > 0) {
					WSn parser = new WSn(data);
					while (parser.i()) {
						this.u.te(parser.b());
					}
					// Whatever the parser could not use is kept in D and put in front of the next
					// chunk.
					D = parser.A();
					bool more = (read != -1);
					return more;
				}
				d();
				return false;
			} catch (Exception ex) {
				throw new WWf(ex);
			}
		}
		public override void PL() {
			if (s != null)
				d();
		}
		private cIZ input;
		public WWM(SeO source) : base(source) {
		}
		private void d() {
			try {
				if (input != null)
					input.Jt();
			} catch (IOException ex) {
				throw new WWf(ex);
			}
		}
	}
}
