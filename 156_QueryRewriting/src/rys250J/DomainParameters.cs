/*
 * Reads P, Q and G in order, then reads and drops an optional fourth value, so Encode writes only
 * those three back.
 */
namespace rys250J
{
	internal sealed class DomainParameters
	{

		public void Decode(eLX reader)
		{
			reader.eD();
			P = reader.eh();
			Q = reader.eh();
			G = reader.eh();
			if (reader.ex())
			{
				reader.eh();
			}
			reader.ec();
		}

		public void Encode(eLP writer)
		{
			writer.M();
			writer.b(2, P);
			writer.b(2, Q);
			writer.b(2, G);
			writer.T();
		}

		public byte[] P = null;

		public byte[] Q = null;

		public byte[] G = null;
	}
}
