/*
 * A section fixed to descriptor 116 whose Encode chooses its U code from a first-pass byte length.
 */
namespace DataProvider
{
	internal sealed class ApplicationProperties : Performative {
  		public ApplicationProperties() : base() {
			d(v(116L));
			U(193);
  		}

  		public override byte[] Encode() {
    		byte[] result = Vq();
    		// A first pass of 255 bytes or fewer keeps 193, and 256 or more switches to 209. The
    		// bytes returned come only from base.Encode.
    		U((result.Length <= 255) ? 193 : 209);
    		result = base.Encode();
    		return(result);
  		}
	}
}
