/*
 * Static constructor sets the static fields F, k and E to 0, 1 and 2.
 */
namespace draleRex {
	internal sealed partial class CVU : CRC {
		static CVU() {
			F = 0;
			k = 1;
			E = 2;
		}
	}
}
