/*
 * Holds transport parameters with local defaults. v serialises them and Y parses the peer's
 * encoding. v first writes a reserved-style entry whose identifier is 31·N + 27 and whose value is
 * random length bytes from ddq.xc. The string labels in ToString name each field.
 */
using System.Runtime.CompilerServices;

namespace dds240O {
	using dds230O;
	internal sealed class dAg {
		public byte[] n = Ozk.I;
		public int ghz = 30000;
		public byte[] r = Ozk.I;
		public int gia = 1252;
		public int i = 786432;
		public int T = 524288;
		public int h = 524288;
		public int d = 524288;
		public int A = 100;
		public int K = 100;
		public int C = 3;
		public int gib = 26;
		public bool F = false;
		public int P = 0;
		public int s = 4;
		public byte[] gic = Ozk.I;
		public byte[] gid = Ozk.I;
		public byte[] v()
		{
			dAX writer = new dAX();
			int greaseId = 27 + 31 * dPO.F(100);
			int greaseLength = dPO.F(16);
			writer.k(greaseId);
			writer.k(greaseLength);
			writer.J(ddq.xc(greaseLength));
			writer.P(5L, T);
			writer.P(6L, h);
			writer.P(7L, d);
			writer.P(4L, i);
			writer.P(8L, A);
			writer.P(9L, K);
			writer.P(1L, ghz);
			writer.P(3L, gia);
			// gib and C are written only when they differ from 25 and 3, and
			// disable_active_migration is written as id 12 with a zero length.
			if (gib != 25)
			{
				writer.P(11L, gib);
			}
			if (C != 3)
			{
				writer.P(10L, C);
			}
			if (F)
			{
				writer.k(12L);
				writer.k(0L);
			}
			// The reset token is sent only when it is exactly 16 bytes.
			if (r.Length == 16)
			{
				writer.k(2L);
				writer.k(16L);
				writer.J(r);
			}
			if (n.Length > 0)
			{
				writer.k(0L);
				writer.E(n);
			}
			writer.P(14L, s);
			if (gic.Length > 0)
			{
				writer.k(15L);
				writer.E(gic);
			}
			return writer.P();
		}
		public void Y(byte[] data)
		{
			dAX reader = new dAX(data);
			// The numeric fields are zeroed first, so a parameter missing from data reads as 0
			// (gia as 65527), while C, gib, F, n, r and gic keep their previous values.
			ghz = 0;
			gia = 65527;
			i = 0;
			T = 0;
			h = 0;
			d = 0;
			A = 0;
			K = 0;
			s = 0;
			while (reader.s() > 0)
			{
				int id = (int)reader.Y();
				switch (id)
				{
				case 0:
					n = ReadValue(reader);
					break;
				case 1:
					ghz = (int)reader.d();
					break;
				case 2:
					r = ReadValue(reader);
					break;
				case 3:
					gia = (int)reader.d();
					break;
				case 4:
					i = (int)reader.d();
					break;
				case 5:
					T = (int)reader.d();
					break;
				case 6:
					h = (int)reader.d();
					break;
				case 7:
					d = (int)reader.d();
					break;
				case 8:
					A = (int)reader.d();
					break;
				case 9:
					K = (int)reader.d();
					break;
				case 10:
					C = (int)reader.d();
					break;
				case 11:
					gib = (int)reader.d();
					break;
				case 12:
					// Id 12 must carry a zero length, or parsing fails.
					if (reader.Y() != 0L)
					{
						throw new WIk(-1, "wrong length for disable_active_migration");
					}
					F = true;
					break;
				case 13:
					// Id 13 and unknown ids are skipped by consuming their length-prefixed value.
					ReadValue(reader);
					break;
				case 14:
					s = (int)reader.d();
					break;
				case 15:
					gic = ReadValue(reader);
					break;
				default:
					ReadValue(reader);
					break;
				}
			}
		}
		private static byte[] ReadValue(dAX reader)
		{
			long length = (long)reader.Y();
			// A length that is negative or exceeds the remaining bytes fails parsing instead of
			// reading past the end.
			if (length < 0L || length > reader.s())
			{
				throw new WIk(-1, "invalid transport parameter length");
			}
			return reader.rP((int)length);
		}
		public override string ToString()
		{
			return string.Concat(new object[] {
				"original_destination_connection_id(", dPO.B(n),
				") max_idle_timeout(", ghz,
				") stateless_reset_token(", dPO.B(r),
				") max_udp_payload_size(", gia,
				") initial_max_data(", i,
				") initial_max_stream_data_bidi_local(", T,
				") initial_max_stream_data_bidi_remote(", h,
				") initial_max_stream_data_uni(", d,
				") initial_max_streams_bidi(", A,
				") initial_max_streams_uni(", K,
				") ack_delay_exponent(", C,
				") max_ack_delay(", gib,
				") disable_active_migration(", F,
				") preferred_address(...) active_connection_id_limit(", s,
				") initial_source_connection_id(", dPO.B(gic),
				") retry_source_connection_id(", dPO.B(gid),
				")" });
		}
	}
}
