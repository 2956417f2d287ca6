/*
 * Provides UMz as the evaluator that RU returns.
 */
namespace dorvaTor {
	internal sealed class UPU : kV {
		public override Pn RU() {
			Pn eval = new UMz();
			return eval;
		}
	}
}
