/*
 * Static constructor sets the static fields o, l and w to 0, 1 and 2.
 */
namespace draleRex {
	internal sealed partial class inS : iKo {
		static inS() {
			o = 0;
			l = 1;
			w = 2;
		}
	}
}
