using System;
namespace frp200W {
	/// <summary>
	/// Creates the authentication helper: Jlb when PHE.c accepts the mechanism name, otherwise an
	/// exception. c stores the context that Q returns.
	/// </summary>
	abstract class Jll {
		public abstract byte[] Ui(byte[] token);
		public static Jll b(string mechanism) {
			bool supported = PHE.c(mechanism, mechanism);
			Jll result;
			if (supported) {
				result = new Jlb();
			}  else {
				throw new Exception("Not supported GSS authentication");
			}
			return result;
		}
		public void c(JWJ context) {
			this.context = context;
		}
		public JWJ Q() {
			JWJ result = this.context;
			return result;
		}
		JWJ context;
	}
}
