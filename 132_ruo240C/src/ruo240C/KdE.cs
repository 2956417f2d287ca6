/*
 * Holds the socket S, response stream E and spid V that packet writers such as KdP use; D sets Q,
 * which KdP writes through in place of S.
 */
namespace ruo240C
{
	internal abstract class KdE : KWW
	{
		public void D(KWF target)
		{
			Q = target;
		}

		public Kdl n(byte[] data, short packetType)
		{
			var result = this.PB(data, 0, data.Length, packetType);
			return result;
		}

		/// <summary>
		/// Returns the counter before incrementing, wrapped to 0–255; C starts at 1, so sequences
		/// run 1, 2, … 255, 0, 1.
		/// </summary>
		internal short H()
		{
			var c = this.C;
			this.C = (short)(c + 1);
			var result = (short)(c % 256);
			return result;
		}

		public void we(byte[] data, int offset, int count)
		{
			S.v(data, offset, count);
		}

		protected internal KdE(KsH socket, KdU stream, short spid)
		{
			S = socket;
			E = stream;
			V = spid;
		}

		internal abstract byte[] Ri(byte[] data, short packetType);

		internal abstract Kdl PB(byte[] data, int offset, int count, short packetType);

		internal abstract void Td(long id);

		internal abstract void Ts(int size);

		protected internal readonly KsH S;

		protected internal readonly KdU E;

		protected internal readonly short V;

		protected internal KWF Q;

		public tU F;

		public string dla;

		public RG dlb;

		protected internal short C = 1;
	}
}
