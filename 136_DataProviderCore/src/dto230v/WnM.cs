/*
 * Carries DNS messages over a TCP connection for WnA, using a two-byte big-endian length before
 * each message. tZ frames and sends a query and resets the receive state. GU gathers incoming
 * chunks until a whole message has arrived, hands it to WnA.bj and closes the connection.
 */
using System;
namespace dto230v
{
	internal sealed class WnM : LvP
	{
		private WnA dns;
		private int remainingLength;
		private int lengthBytesRead;
		private tLb pending = new tLb();
		public WnM(object lockObject, WnA owner) : base(null, lockObject)
		{
			dns = owner;
			remainingLength = 0;
			lengthBytesRead = 0;
		}
		public void tZ(byte[] packet)
		{
			remainingLength = 0;
			lengthBytesRead = 0;
			pending = new tLb();
			tLb framed = new tLb();
			framed.i((byte)((packet.Length >> 8) & 255));
			framed.i((byte)(packet.Length & 255));
			framed.A(packet);
			cu(framed.f());
		}
		public override void Gb(int code, string text)
		{
		}
		public override void w(string text)
		{
        }
		public override void N(byte[] certificate, string subject, string issuer, string status, bool[] accept)
		{
		}
		public override void GU(byte[] data, bool startsNewMessage)
		{
			int offset = 0;
			// The length prefix may come split across chunks; bytes 0x00 then 0x1D give
			// remainingLength 29.
			while (!(lengthBytesRead >= 2) && (offset < data.Length))
			{
				lengthBytesRead++;
				remainingLength |= (255 & data[offset]) << (8 * (2 - lengthBytesRead));
				offset++;
			}
			if (lengthBytesRead == 2 && offset < data.Length)
			{
				if (offset > 0)
				{
					byte[] payload = new byte[data.Length - offset];
					tLg.B(data, offset, payload, 0, payload.Length);
					data = payload;
				}
				// Payload is gathered until the announced length is met; a message split across
				// chunks is delivered only once complete.
				pending.A(data);
				remainingLength -= data.Length;
				if (remainingLength > 0)
				{
					return;
				}
				data = pending.f();
				pending = new tLb();
				dns.bj(data, qE(), ph());
				if (remainingLength <= 0)
				{
					try
					{
						Q(false, false);
					}
					catch (OLS)
					{
					}
				}
			}
		}
		public override void GC(int code, string text)
		{
		}
		public override void C(int code, string message)
		{
			dns.C(code, message);
		}
		public override void qx()
		{
		}
	}
}
