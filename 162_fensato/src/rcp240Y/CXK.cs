/*
 * Response that reads one string from the body reader at construction; T returns it unchanged.
 */
namespace rcp240Y
{
	internal sealed class CXK : Ciz
	{
		public CXK (Csd connectionReader, Cie bodyReader) : base (connectionReader, bodyReader)
		{
			this.value = COq.d (bodyReader);
		}

		public string T ()
		{
			string result = this.value;

			return result;
		}

		private string value;
	}
}
