/*
 * An empty section with descriptor 112, which Message.DecodeSections and Message.CopyFrom fill
 * through rH.
 */
namespace DataProvider
{
	internal sealed class Header : Performative {
		public Header() : base() {
			d(v(112L));
    		U(192);
		}
	}
}
