/*
 * Handler with no info text; mD passes a new pKp and context.Xz() to HJ on the context as pwx.
 */
using MelmeTro;
namespace nortedex {
	internal class pKz : Fn {
		public string HD() {
			string value = null;
			return value;
		}
		public void mD(pwE context) {
			((pwx)context).HJ(new pKp(), context.Xz());
		}
	}
}
