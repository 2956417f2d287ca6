/*
 * Coh error with the fixed rsb:break code and message for an element.
 */
namespace rvp220H{
	internal sealed class Cov : Coh{
		public Cov(CZe a) : base("rsb:break", "rsb:break can only be used within a loop or call.", a){}
	}
}
