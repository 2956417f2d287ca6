/*
 * Response that reads a length through NQ and then exactly that many bytes into data, which W
 * returns.
 */
namespace rcp240Y
{
	internal class CXl : Ciz
	{
		public CXl (Csd connectionReader, Cie bodyReader) : base (connectionReader, bodyReader)
		{
			int length = bodyReader.NQ ();
			data = new byte[length];
			bodyReader.n (data, length);
		}

		public byte[] W ()
		{
			byte[] result = data;

			return result;
		}

		private byte[] data;
	}
}
