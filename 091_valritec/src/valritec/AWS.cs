/*
 * Prepares state and security values through Q and G, sets the resolved entityset, then executes
 * the operation built from the connection type.
 */
namespace valritec {
	class AWS: AWW, VV {
		public string wD () {
			return "";
		}

		public void fT(Amj context) {
			this.Q (context);
			ASB operation = ASB.j (cjj);
			this.G (operation);
			this.o.SetAttr ("entityset", this.m (context.Vf ("table")));
			((Ami)context).MT(operation.VK(),o); 
		}
	}
}
