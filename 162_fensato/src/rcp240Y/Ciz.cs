/*
 * Base for responses: it keeps the connection and body readers, and q calls G on the body reader
 * only when that reader is a COl.
 */
namespace rcp240Y
{
	internal abstract class Ciz
	{
		protected internal Ciz (Csd connectionReader, Cie bodyReader)
		{
			F = connectionReader;
			f = bodyReader;
		}

		public Csd E ()
		{
			Csd reader = F;

			return reader;
		}

		public void q ()
		{
			if (f is COl) {
				((COl)f).G ();
			}
		}

		protected internal Csd F;

		protected internal Cie f;
	}
}
