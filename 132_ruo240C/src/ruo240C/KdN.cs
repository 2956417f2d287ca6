/*
 * Reads typed values from a chain of packets taken from a KdU stream, so callers never see packet
 * boundaries. ReadNextPacket pulls a packet, parses its 8-byte header into header, leaves position
 * at 8 and sets limit to the declared length. Each read uses the current buffer when the value
 * fits and otherwise goes through wa, which gathers bytes across packets. Finished packets are
 * parked in released and only get y() when I() runs, either directly or at the end of aX.
 */
using System.Text;

namespace ruo240C
{
	internal sealed class KdN : Kdl
	{
		public KdN(KdU stream)
		{
			source = stream;
			limit = -1;
			header = new PacketHeader();
			position = 0;
			scratch = new byte[256];
			// The first packet is loaded at once so reads can start straight away; if source.x()
			// returns null, packet and buffer stay null.
			ReadNextPacket();
		}

		public override void aP()
		{
			packet = null;
			ReadNextPacket();
		}

		public override bool TP()
		{
			// Bit 1 of the status byte marks the last packet; data remains while that bit is clear
			// or the current packet still has unread bytes.
			return ((header.u & 1) == 0) || position < header.dlu;
		}

		public void I()
		{
			for (var index = 0; index < released.Rl(); index++)
			{
				var item = released.Vc(index);
				item.y();
			}
			released.Clear();
		}

		public override void aX()
		{
			// Discards every remaining packet up to and including the one carrying the last-packet
			// bit, calling y() on each at once, then flushes the deferred list through I().
			while ((this.header.u & 1) == 0)
			{
				this.packet = null;
				this.ReadNextPacket();
				if (this.packet != null)
				{
					this.packet.y();
				}
			}
			this.I();
		}

		public override int aK()
		{
			// Peeks one byte by reading it and stepping position back by one.
			var num = this.TX();
			this.position--;
			return num;
		}

		public override int TX()
		{
			int result;
			// Fast path when the byte lies inside the current packet; otherwise wa fetches it into
			// scratch, moving to the next packet if needed.
			if (this.position + 1 <= this.limit)
			{
				var array = this.buffer;
				var num = this.position;
				this.position = num + 1;
				result = (int)(array[num] & byte.MaxValue);
			}
			else
			{
				this.wa(1, this.scratch, 0);
				result = (int)(255 & this.scratch[0]);
			}
			return result;
		}

		public override int TK()
		{
			int result;
			if (this.position + 2 <= this.limit)
			{
				result = KYY.m(this.buffer, this.position);
				this.position += 2;
			}
			else
			{
				var array = this.wa(2, this.scratch, 0);
				result = KYY.m(array, 0);
			}
			return result;
		}

		public override int Tw()
		{
			int result;
			if (this.position + 3 <= this.limit)
			{
				result = KYY.E(this.buffer, this.position);
				this.position += 3;
			}
			else
			{
				var array = this.wa(3, this.scratch, 0);
				result = KYY.E(array, 0);
			}
			return result;
		}

		public override int Tl()
		{
			int result;
			if (this.position + 4 <= this.limit)
			{
				result = KYY.W(this.buffer, this.position);
				this.position += 4;
			}
			else
			{
				var array = this.wa(4, this.scratch, 0);
				result = KYY.W(array, 0);
			}
			return result;
		}

		public override long TY()
		{
			long result;
			if (this.position + 8 <= this.limit)
			{
				result = KYY.x(this.buffer, this.position);
				this.position += 8;
			}
			else
			{
				var array = this.wa(8, this.scratch, 0);
				result = KYY.x(array, 0);
			}
			return result;
		}

		public override float Tg()
		{
			var data = this.buffer;
			var num = this.position;
			// The float and double readers pick the array and offset first and decode once; on the
			// slow path wa moves position itself, so only the fast path advances it here.
			if (this.position + 4 > this.limit)
			{
				data = this.wa(4, this.scratch, 0);
				num = 0;
			}
			else
			{
				this.position += 4;
			}
			return KYY.v(data, num);
		}

		public override double TV()
		{
			var data = this.buffer;
			var num = this.position;
			if (this.position + 8 > this.limit)
			{
				data = this.wa(8, this.scratch, 0);
				num = 0;
			}
			else
			{
				this.position += 8;
			}
			return KYY.t(data, num);
		}

		public override int TR()
		{
			int result;
			if (this.position + 2 <= this.limit)
			{
				result = KYY.C(this.buffer, this.position);
				this.position += 2;
			}
			else
			{
				var array = this.wa(2, this.scratch, 0);
				result = KYY.C(array, 0);
			}
			return result;
		}

		public override int TM()
		{
			int result;
			if (this.position + 3 <= this.limit)
			{
				result = KYY.q(this.buffer, this.position);
				this.position += 3;
			}
			else
			{
				var array = this.wa(3, this.scratch, 0);
				result = KYY.q(array, 0);
			}
			return result;
		}

		public override int TN()
		{
			int result;
			if (this.position + 4 <= this.limit)
			{
				result = KYY.z(this.buffer, this.position);
				this.position += 4;
			}
			else
			{
				var array = this.wa(4, this.scratch, 0);
				result = KYY.z(array, 0);
			}
			return result;
		}

		public override long TF()
		{
			long result;
			if (this.position + 8 <= this.limit)
			{
				result = KYY.vH(this.buffer, this.position);
				this.position += 8;
			}
			else
			{
				var array = this.wa(8, this.scratch, 0);
				result = KYY.vH(array, 0);
			}
			return result;
		}

		public override float Tc()
		{
			// Always goes through uR, so a new 4-byte array is allocated even when the value sits
			// inside one packet.
			var array = this.uR(4);
			return KYY.G(array, 0);
		}

		public override double Te()
		{
			var array = this.uR(8);
			return KYY.O(array, 0);
		}

		public override byte[] uR(int count)
		{
			var array = new byte[count];
			var array2 = this.wa(count, array, 0);
			return array2;
		}

		public override byte[] wa(int count, byte[] target, int offset)
		{
			// A position at or past limit means the current packet is used up, so the next one is
			// loaded before any bytes are taken.
			if (position >= limit)
			{
				this.ReleasePacket();
				this.ReadNextPacket();
			}
			if (this.HasBytes(count))
			{
				KtU.I(this.buffer, this.position, target, offset, count);
				this.position += count;
			}
			else
			{
				// Takes the largest piece the current packet still holds, then moves to the next
				// packet until count bytes are gathered. Example: 3 bytes left and count 8 gives 3
				// bytes from this packet, then the next packet is read and 5 bytes follow from its
				// offset 8.
				var num = 0;
				while (num < count)
				{
					var num2 = this.limit - this.position;
					var num3 = count - num;
					var num4 = (num2 > num3) ? num3 : num2;
					KtU.I(this.buffer, this.position, target, num + offset, num4);
					this.position += num4;
					num += num4;
					if (num < count)
					{
						ReleasePacket();
						ReadNextPacket();
					}
				}
			}
			return target;
		}

		public override byte[] RJ(int count, KsE value)
		{
			var array = this.buffer;
			// On the fast path the live packet buffer itself is returned, with value.N and value.A
			// bounding the value inside it; no separate array is made.
			if (this.HasBytes(count))
			{
				value.N = this.position;
				value.A = this.position + count;
				this.position += count;
			}
			else
			{
				// Slow path: the value spans packets, so it is assembled in value.dlj, whose first
				// size depends on the type code value.h.dnc and is 8 bytes, the read count, or the
				// declared length value.h.o.
				if (value.dlj == null)
				{
					var dnc = value.h.dnc;
					switch (dnc)
					{
					case 31:
					case 48:
					case 50:
					case 52:
					case 56:
					case 58:
					case 59:
					case 60:
					case 61:
					case 62:
					case 122:
					case 127:
						value.dlj = new byte[8];
						break;
					case 34:
					case 35:
					case 99:
					case 240:
					case 241:
						value.dlj = new byte[count];
						break;
					case 36:
					case 38:
					case 40:
					case 41:
					case 42:
					case 43:
					case 98:
					case 104:
					case 106:
					case 108:
					case 109:
				    case 110:
					case 111:
					case 165:
					case 175:
					case 239:
						value.dlj = new byte[(int)value.h.o];
						break;
					case 37:
					case 45:
					case 55:
					case 63:
						value.dlj = new byte[count];
						break;
					case 39:
					case 47:
					case 167:
					case 173:
					case 231:
						// A declared length of 65535 gives no fixed size, so the buffer is sized
						// by the read count for those types.
						if (value.h.o != 65535L)
						{
							value.dlj = new byte[(int)value.h.o];
						}
						else
						{
							value.dlj = new byte[count];
						}
						break;
					default:
						value.dlj = new byte[count];
						break;
					}
					array = value.dlj;
				}
				else if (value.dlj.Length >= count)
				{
					array = value.dlj;
				}
				else
				{
					// A buffer that is too small is doubled until it fits; for example, 8 bytes
					// and count 20 grow to 16 and then 32.
					while (value.dlj.Length < count)
					{
						value.dlj = new byte[value.dlj.Length * 2];
					}
					array = value.dlj;
				}
				wa(count, array, 0);
				// The assembled value starts at 0 in the returned array, so N and A become 0 and
				// count.
				value.N = 0;
				value.A = count;
			}
			return array;
		}

		public override string RV(int count, Encoding encoding)
		{
			string result = null;
			var array = this.buffer;
			var num = this.position;
			// Strings within the packet are decoded in place; ones crossing a boundary use scratch
			// when they are at most 256 bytes and a new array when longer.
			if (this.position + count <= this.limit)
			{
				this.position += count;
			}
			else if (count <= this.scratch.Length)
			{
				array = wa(count, scratch, 0);
				num = 0;
			}
			else
			{
				array = uR(count);
				num = 0;
			}
			result = KYY.PJ(array, num, count, encoding);
			return result;
		}

		private bool HasBytes(int count)
		{
			return this.position + count <= this.limit;
		}

		private void ReleasePacket()
		{
			// y() on a finished packet is deferred: it is added to released, and only I() calls
			// y() on that list.
			if (this.packet != null)
			{
				this.released.Add(this.packet);
			}
			this.packet = null;
			this.buffer = null;
		}

		private void ReadNextPacket()
		{
			// Does nothing while a packet is held; callers clear packet first, through
			// ReleasePacket or by setting it to null.
			if (this.packet == null)
			{
				this.packet = this.source.x();
				if (this.packet != null)
				{
					this.buffer = this.packet.H();
					this.position = 0;
					this.limit = 8;
					PacketHeader kqm = this.header;
					var array = this.buffer;
					var num = this.position;
					this.position = num + 1;
					// The header is 8 bytes: type, status, a two-byte length with the high byte
					// first, two bytes kept in dlv, then x and dlw; position ends at 8, where the
					// payload begins.
					kqm.I = (short)(array[num] & byte.MaxValue);
					PacketHeader kqm2 = this.header;
					var array2 = this.buffer;
					num = this.position;
					this.position = num + 1;
					kqm2.u = (short)(array2[num] & byte.MaxValue);
					PacketHeader kqm3 = this.header;
					var array3 = this.buffer;
					num = this.position;
					this.position = num + 1;
					var num2 = (array3[num] & byte.MaxValue) << 8;
					var array4 = this.buffer;
					num = this.position;
					this.position = num + 1;
					kqm3.dlu = num2 + (array4[num] & byte.MaxValue);
					PacketHeader kqm4 = this.header;
					var array5 = this.buffer;
					num = this.position;
					this.position = num + 1;
					var num3 = (array5[num] & byte.MaxValue) << 8;
					var array6 = this.buffer;
					num = this.position;
					this.position = num + 1;
					kqm4.dlv = num3 + (array6[num] & byte.MaxValue);
					PacketHeader kqm5 = this.header;
					var array7 = this.buffer;
					num = this.position;
					this.position = num + 1;
					kqm5.x = (short)(array7[num] & byte.MaxValue);
					PacketHeader kqm6 = this.header;
					var array8 = this.buffer;
					num = this.position;
					this.position = num + 1;
					kqm6.dlw = array8[num];
					// The declared length includes the header, so a length of 100 puts the payload
					// at positions 8 to 99.
					this.limit = this.header.dlu;
				}
			}
		}

		private KdU source;

		private byte[] buffer;

		private KWH packet;

		private int position;

		private int limit;

		private PacketHeader header;

		/// <summary>
		/// Holds slow-path values of up to 256 bytes, so short reads that cross a packet need no
		/// new array.
		/// </summary>
		private byte[] scratch;

		private vaG<KWH> released = new vaG<KWH>();
	}
}
