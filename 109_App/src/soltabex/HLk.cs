using System.Web ;

namespace soltabex {
	internal sealed class HLk : HOs {

		private HwB _cmd;

		/**
		 * Inserts the contents of the last element from rsb:call or rsb:enum to
		 * the output.
		 *
		 * @param _rsCtxt The rsb context.
		 * @throws RSBException.
		 * @see rsb.runtime.RSBElement#sexec(rsb.runtime.RSBContext)
		 */
		public void MB(HLC _rsCtxt) {
			_rsCtxt.H() ;
			_rsCtxt.wd(_cmd.cgg);
			HTG _cmds = _cmd.d();
			for(HTF _enum = _cmds.l(); _enum.MP(); ) {
				HwB _ce = (HwB) _enum.MQ();
				HOs _crse = (HOs) _ce.e;
				if(_crse != null) {
					_crse.MB(_rsCtxt);
				}
			}
		}

		/**
		 * Creates a new RSBLast instance.
		 *
		 * @param _relElement The element from which to create the RSBLast.
		 * @throws RSBException.
		 */
		public HLk(HwB _relElement) {
			_cmd = _relElement;
			// Resolves the parent first, because the type check below reads its e.
			HLy.p(_cmd.v());
			if(!(_cmd.v().e is HOR || _cmd.v().e is Hvj)) {
				throw new HOM("rsb:last", "rsb:last can only be within rsb:call or rsb:enum.", _cmd);
			}
			if(_relElement.l != null && _relElement.l.d() != 0) {
				throw new HOM("rsb:last", "rsb:last should not have any attributes.", _cmd);
			}
		}
	}
}
