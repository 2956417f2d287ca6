/*
 * Adds nothing to Etj, so it performs the same status update and returns the same help text
 * through inherited members.
 */
namespace rto150g {
	internal class EBE : Etj {
		public EBE() {
		}
	}

}
