/*
 * Holds a batch of packets taken from a VhN stream and hands them out in arrival order.
 */
using System.Collections.Generic;

namespace dmp200O
{
	internal class Vhh
	{
		private VhN stream;
		private LinkedList<byte[]> packets;

		public Vhh()
		{
			this.packets = new LinkedList<byte[]>();
		}

		internal Vhh(VhN a)
		{
			this.stream = a;
			this.packets = new LinkedList<byte[]>();
		}

		public void H(byte[] a)
		{
			this.packets.AddLast(a);
		}
		public byte[] O(bool a)
		{
			byte[] result = s(a, false);
			return result;
		}
		/// <summary>
		/// Rethrows any stream error first, and b peeks without removing. When the list is empty
		/// and a is set, it waits for the stream's next batch through X, adopts that list and tries
		/// again.
		/// </summary>
		public byte[] s(bool a, bool b)
		{
			byte[] result;

			var l = stream;
			if (l.K() != null)
				throw l.K();

			if (packets.Count > 0)
			{
				byte[] first = packets.First.Value;
				if (!b)
				{
					packets.RemoveFirst();
				}
				result = first;
				return result;
			}
			else
			{
				if (a)
				{
					Vhh next = l.X();
					this.packets = next.packets;
					return s(a, b);
				}
			}

			result = null;
			return result;
		}

		/// <summary>
		/// Returns a consumed packet to the stream, so its bytes stop counting toward the pause
		/// limit.
		/// </summary>
		public void I(byte[] a)
		{
			stream.F(a);
		}


		public LinkedList<byte[]> E()
		{
			LinkedList<byte[]> result = this.packets;
			return result;
		}
	}
}
