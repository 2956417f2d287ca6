/*
 * Base for request writers. It holds the service, the connection, the connection's rc() settings,
 * and a header list T that starts with one UOU entry. m writes a header block, and C patches a
 * block written in that layout.
 */
using System;

namespace ruo220N {
	internal abstract class Uli {
		protected internal readonly UeD G;
		protected internal readonly UHn V;
		protected internal readonly Ult D;

		public abstract USb OT();
		protected internal readonly RMS<UwD> T = new RMS<UwD>();

		protected internal Uli(UeD service, Ult conn) {
			this.G = service;
			this.T.Add(new UOU(conn.rX(), 1L));
			this.D = conn;
			this.V = conn.rc();
		}

		protected internal static void m(RMS<UwD> lst, USM c) {
			
			// The 4 counts the total field itself, so one entry with C = 18 gives a total of 22.
			long b = 4L;
			
			nVO<UwD> enumerator = lst.h();
			try {
				while(enumerator.MoveNext()) {
					UwD item = enumerator.Current;
					b += item.C;
				}
			}
			finally {
				if (enumerator != null) {
					((IDisposable)enumerator).Dispose();
				}
			}
			
			Uwt.B(c, b);
			
			
			nVO<UwD> enumerator2 = lst.h();
			try {
				while(enumerator2.MoveNext()) {
					UwD item2 = enumerator2.Current;
					UYa.K(c, item2.C, item2.X, item2.m);
				}
			}
			finally {
				if (enumerator2 != null) {
					((IDisposable)enumerator2).Dispose();
				}
			}
		}

		public static byte[] C(byte[] bl, long i) {
			int total = USF.v(bl, 0);
			int offset = 4;
			while (offset < total) {
				int length = USF.v(bl, offset);
				int kind = USF.t(bl, offset + 4);
				bool flag = kind == 2;
				if (flag) {
					USw.m(bl, offset + 6, i);
					offset += 18;
				} else {
					// Kind-2 entries are stepped over by a fixed 18 bytes. Other entries are
					// stepped over by their stored length, which must be above zero for the walk
					// to move on.
					offset += length;
				}
			}
			byte[] result = bl;
			return result;
		}
	}
}
