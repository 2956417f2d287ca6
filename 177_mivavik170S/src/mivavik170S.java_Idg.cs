/*
 * Splits an incoming byte stream into reply messages and routes each one to the reader registered
 * under its request id. Bk joins any leftover bytes to the new chunk and calls Dispatch until the
 * input is used up. Dispatch decodes a 36-byte header when none is active, then forwards body
 * bytes until the message length in the header is reached, and resets for the next message.
 */
namespace mivavik170S
{
	internal class Idg : IdP
	{
		private int remainingBytes;
		private AAz<string, IIR> readers = new AAz<string, IIR>();
		private IIT currentHeader = null;
		private AEc pending = new AEc();
		private IIR currentReader = null;
		public Idg()
		{
			Reset();
		}
		public void X(int requestId, IIR reader)
		{
			readers.j("" + requestId, reader);
		}
		public void j(int requestId)
		{
			readers.h("" + requestId);
		}
		private int Dispatch(byte[] data, int offset, int length)
		{
			int consumed = 0;
			if(null == currentHeader)
			{
				// Fewer than 36 bytes cannot hold a header, so they wait in pending and Bk joins
				// them to the next chunk.
				if(length >= 36)
				{
					IdJ reply = IIX.E(data, offset);
					currentHeader = reply.o();
					if(readers.ContainsKey("" + reply.o().E()))
					{
						currentReader = readers.a("" + reply.o().E());
					} else
					{
						// The header state is reset before throwing on an unknown request id.
						Reset();
						throw IIl.n("ResponseDispatcher", "Unable to find the requestID {0}.", reply.o().E());
					}
					currentReader.G(reply.o().K());
					byte[] header = new byte[36];
					AWq.k(data, offset, header, 0, header.Length);
					currentReader.Bw(header);
					// With a message length of 100, 64 body bytes remain after the header.
					remainingBytes = reply.o().K() - header.Length;
					consumed = consumed + header.Length;
					offset = offset + header.Length;
					length = length - header.Length;
				} else
				{
					pending.HP(data, offset, length);
					return consumed;
				}
			}
			// The message ends inside this input. Only remainingBytes are copied and the state
			// resets, so the following bytes are read as a new header.
			if (remainingBytes <= length)
			{
				byte[] rest = new byte[remainingBytes];
				AWq.k(data, offset, rest, 0, rest.Length);
				currentReader.Bw(rest);
				consumed = consumed + rest.Length;
				Reset();
			}
			else if (offset == 0)
			{
				// At offset 0 the whole array belongs to this message, so it is passed on without
				// copying.
				currentReader.Bw(data);
				remainingBytes = remainingBytes - data.Length;
				consumed = consumed + data.Length;
			} else
			{
				byte[] part = new byte[length];
				AWq.k(data, offset, part, 0, part.Length);
				currentReader.Bw(part);
				remainingBytes = remainingBytes - part.Length;
				consumed = consumed + part.Length;
			}
			return consumed;
		}
		public bool Bk(byte[] data)
		{
			byte[] input;
			if(pending.V() > 0)
			{
				pending.lO(data);
				input = pending.c();
				pending.t();
			} else
			{
			    input = data;
			}
			int offset = 0;
			int consumed;
			int length = input.Length;
			// Dispatch returns 0 when it only buffers a short header, which ends the loop.
			while ((consumed = this.Dispatch(input, offset, length)) > 0)
			{
				offset = offset + consumed;
				length = length - consumed;
				if (length == 0)
				{
					break;
				}
			}
			return true;
		}
		private void Reset()
		{
			currentHeader = null;
			remainingBytes = 0;
			return ;
		}
	}
}
