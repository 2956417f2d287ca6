/*
 * Handler with no info text; mD passes a new pTz and context.Xz() to HJ on the context as pwx.
 */
using MelmeTro;
namespace nortedex {
	internal class pKH : Fn {
		public string HD() {
			string value = null;
			return value;
		}
		public void mD(pwE context) {
			((pwx)context).HJ(new pTz(), context.Xz());
		}
	}
}
