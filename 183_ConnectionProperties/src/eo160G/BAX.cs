/*
 * Abstract class that passes its name and cryptor to its base; its nh override always returns
 * null.
 */
namespace eo160G {
	internal abstract class BAX : BAS, BAg, BAB {		
		public BAX(string Name, BAg Cryptor) : base(Name, Cryptor) {		}
		
		protected override BUp nh() {
			BUp myOut = null;
			return myOut;
			
		}
	}
}
