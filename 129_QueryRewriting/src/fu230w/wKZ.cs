/*
 * fK runs Kl, then the empty J hook, then XS.PP; because ej is emptied, no ddm or ddn is created.
 */
using System.Security.Cryptography;
namespace fu230w
{
	internal abstract class wKZ : wKa, oS {
		public virtual void fK(RoP b) {
			this.Kl(b);
			J();
			XS.PP(b, new RKZ<string, wSZ>(), new object());
	  } 
	  
	  public override void ej() {
	  } 


		public virtual void J(){
		} 


		public string iU() {
			string b = "";
			return b;
		} 
	} 
}
