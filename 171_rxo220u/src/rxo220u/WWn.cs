/*
 * A reader whose Ps hands p to s.cX and reports that no more data follows. PL does nothing.
 */
using  rxo220u;

namespace rxo220u
{
	internal sealed class WWn : WSe {
		public WWn(SeO source) : base(source) {
		}
		public override bool Ps() {
			s.cX(this.p);
			bool result = false;
			return result;
		}
		public override void PL() {
		}
	}
}
