/*
 * Holds the list with descriptor 23, whose single read entry at position 0 comes back as an Error
 * or null.
 */
namespace DataProvider
{
	internal sealed class End2 : Performative {
		public Error Error() {
			Error result = DataProvider.Error.FromDescribed(r(0));
			return(result);
		}

  		public End2() : base() {
    		d(v(23L));
    		U(192);
  		}
	}
}
