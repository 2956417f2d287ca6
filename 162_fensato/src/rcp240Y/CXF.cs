/*
 * Response that reads its whole body into a byte array through COq.O.
 */
namespace rcp240Y
{
	internal sealed class CXF : Ciz
	{
		public CXF (Csd connectionReader, Cie bodyReader) : base (connectionReader, bodyReader)
		{
			body = COq.O (bodyReader);
		}

		private byte[] body;
	}
}
