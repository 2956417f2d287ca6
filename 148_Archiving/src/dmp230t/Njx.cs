/*
 * Holds one reply's packets in arrival order and hands them out from the front. When the list is
 * empty and waiting is asked for, M takes the next batch from the owning NjH through h and tries
 * again.
 */
using System.Collections.Generic;

namespace dmp230t
{
	internal class Njx
	{
		private NjH transport;

		private LinkedList<byte[]> packets;

		public Njx()
		{
			this.packets = new LinkedList<byte[]>();
		}

		internal Njx(NjH owner)
		{
			this.transport = owner;
			this.packets = new LinkedList<byte[]>();
		}

		public void j(byte[] packet)
		{
			this.packets.AddLast(packet);
		}

		public byte[] g(bool wait)
		{
			byte[] result = this.M(wait, false);
			return result;
		}

		public byte[] M(bool wait, bool peek)
		{
			// An error stored on the socket is thrown before any packet is returned.
			bool flag = this.transport.P() != null;
			if (flag)
			{
				throw this.transport.P();
			}
			flag = (this.packets.Count > 0);
			byte[] result;
			if (flag)
			{
				byte[] value = this.packets.First.Value;
				flag = !peek;
				if (flag)
				{
					this.packets.RemoveFirst();
				}
				result = value;
			}
			else
			{
				flag = wait;
				if (flag)
				{
					// The empty list is replaced by the new batch.
					this.packets = this.transport.h().packets;
					result = this.M(wait, peek);
				}
				else
				{
					result = null;
				}
			}
			return result;
		}

		public void I(byte[] packet)
		{
			// Handing a packet back lowers the receiver's queued byte count, which can end its
			// paused state.
			this.transport.O(packet);
		}

		public LinkedList<byte[]> q()
		{
			LinkedList<byte[]> result = this.packets;
			return result;
		}
	}
}
