/*
 * Base of the server packets. D reads one raw message, picks a packet class from its type byte,
 * hands that class the body, and reports the outcome through Jcd.x when Jcd.h is set. A one-byte
 * message is instead wrapped in JbZ. Subclasses decode their body in Oy and give their kind in UX.
 */
using System;

namespace frp200W
{
	internal abstract class JbI : JJG
	{
		protected JbI()
		{
		}

		public static JbI D(Jcx connection, Jbk reader, string context)
		{
			JTl message = reader.H();
			byte[] data = message.b();
			if (message == null)
			{
				throw new Exception("Failed to read server response");
			}
			JbI result;
			if (message.t() == 1)
			{
				JbZ sslResponse = new JbZ(data[0]);
				message.u();
				result = sslResponse;
			}
			else
			{
				byte packetType = data[0];
				// The length counts itself but not the type byte, so the body is length-4 bytes
				// starting at offset 5. For example, a value of 12 in a 13-byte message gives an
				// 8-byte body.
				int length = JJG.s(data, 1);
				if (length < 4 || length > data.Length - 1)
				{
					throw new Exception("Broken server packet");
				}
				byte[] body = new byte[length - 4];
				PSM.f(data, 5, body, 0, body.Length);
				message.u();
				JbI packet = JbI.CreatePacket(packetType);
				bool succeeded = false;
				try
				{
					if (packet != null)
					{
						packet.g(body, connection);
						succeeded = true;
					}
				}
				finally
				{
					// Reporting runs whether or not decoding threw. Packets of the Jbx.c kind are
					// reported only when Jcd.b is also set.
					if (Jcd.h)
					{
						if (Jcd.b || !packet.UX().t(Jbx.c))
						{
							string format = "Server (" + (succeeded ? "Ok) :" : "Failed) :") + " {0}";
							Jcd.x(6, connection.b(), format, new object[]
							{
								string.Concat(new object[]
								{
									"connection(",
									connection.b().I(),
									") [",
									context,
									"]",
									packet
								})
							});
						}
					}
				}
				result = packet;
			}
			return result;
		}

		private static JbI CreatePacket(byte type)
		{
			// Descriptors are tested in this order and the first match wins. A type that no
			// descriptor accepts throws "Unknown packet".
			JbI packet = null;
			if (Jbx.D.b(type))
			{
				packet = new Jby();
			}
			else if (Jbx.f.b(type))
			{
				packet = new Jon();
			}
			else if (Jbx.K.b(type))
			{
				packet = new JoU();
			}
			else if (Jbx.l.b(type))
			{
				packet = new Jox();
			}
			else if (Jbx.V.b(type))
			{
				packet = new Joc();
			}
			else if (Jbx.c.b(type))
			{
				packet = new JoT();
			}
			else if (Jbx.s.b(type))
			{
				packet = new Jol();
			}
			else if (Jbx.Y.b(type))
			{
				packet = new JbG();
			}
			else if (Jbx.I.b(type))
			{
				packet = new JoJ();
			}
			else if (Jbx.j.b(type))
			{
				packet = new JoP();
			}
			else if (Jbx.r.b(type))
			{
				packet = new JoW();
			}
			else if (Jbx.U.b(type))
			{
				packet = new JoQ();
			}
			else if (Jbx.p.b(type))
			{
				packet = new Joa();
			}
			else if (Jbx.W.b(type))
			{
				packet = new JoS();
			}
			else if (Jbx.E.b(type))
			{
				packet = new JoH();
			}
			else if (Jbx.H.b(type))
			{
				packet = new Job();
			}
			else if (Jbx.Q.b(type))
			{
				packet = new Joo(true);
			}
			if (packet == null)
			{
				throw new Exception(string.Format("Unknown packet {0}", type));
			}
			return packet;
		}

		protected internal override string Bf(Jcx connection)
		{
			string result = connection.n();
			return result;
		}

		protected internal int n(byte[] data, int start)
		{
			// Returns the index just past the zero byte that ends a string. The scan starts one
			// byte after start, and running past the end throws "Broken server packet".
			int position = start;
			do
			{
				position++;
			}
			while (data[position] != 0 && position < data.Length);
			if (position >= data.Length)
			{
				throw new Exception("Broken server packet");
			}
			return position + 1;
		}
	}
}
