/*
 * Holds an MfC node, its parent MrW, and the position string passed in.
 */
namespace jwo220B {
	internal class MrW {
		internal MrW l = null;
		internal MfC s = null;
		internal string m = null;
		internal string i = null;
		public MrW(MfC node, MrW parent, string pos) {
			this.s = node;
			this.l = parent;
			this.i = pos;
		}
	}
}
