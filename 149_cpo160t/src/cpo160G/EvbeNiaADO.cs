/*
 * Hands both vD and iB straight to one private sfT instance and returns its results unchanged.
 */
namespace cpo160g {
	class EvbeNiaADO : fc {
		public override sXB<string> vD() {
			sXB<string> rs = execOps.vD();
			return rs;
		}

		public override string iB(string sExecOp, js jsInputs) {
			string rs = execOps.iB(sExecOp, jsInputs);
			return rs;
		}

		private sfT execOps = new sfT();
	}
}
