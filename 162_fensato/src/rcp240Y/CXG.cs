/*
 * Abstract base for outgoing requests: it holds version Y, stream id k and value M, all fixed at
 * construction, and each subclass writes itself to a Cib writer in yU.
 */
namespace rcp240Y
{
	internal abstract class CXG
	{
		public abstract void yU (Cib writer);

		protected internal readonly byte Y;

		protected internal readonly short k;

		protected internal readonly short M;

		protected internal CXG (byte version, short streamId, short value)
		{
			Y = version;
			k = streamId;
			M = value;
		}

		public byte[] P (Cib writer)
		{
			byte[] result = COq.L (writer, Y);

			return result;
		}

		public short P ()
		{
			short streamId = k;

			return streamId;
		}
	}
}
