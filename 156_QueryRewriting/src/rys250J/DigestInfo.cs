/*
 * Reads and writes an algorithm identifier followed by the digest bytes, in the same order both
 * ways.
 */
namespace rys250J
{
	internal sealed class DigestInfo
	{

		public void Decode(eLX reader)
		{
			reader.eD();
			Algorithm.G(reader);
			Digest = reader.eN();
			reader.ec();
		}

		public void Encode(eLP writer)
		{
			writer.M();
			Algorithm.V(writer);
			writer.M(Digest);
			writer.T();
		}

		public emY Algorithm = new emY();

		public byte[] Digest = new byte[0];
	}
}
