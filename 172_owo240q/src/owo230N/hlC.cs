/*
 * Runs hbb and hbf statements as file transfers and sends any other statement through hlV's normal
 * execution. Both transfer kinds require doj flag Zw.h, take hlY options from hlb.i on their Cj()
 * location, and finish through vv or vC.
 */
using System.Web;

namespace owo230N {
internal sealed class hlC : hlV {
	public hlC(Af properties, reA command) : base(properties, command) {
		this.g = command.i().It();
	}

	public override dU rk(reV parameters, int mode) {
		gYb statement = Xv().i().Ij();
		if (statement is hbb) {
			if (!doj.FE(Zw.h)) {
				throw new IT("CoreException", "Tht GET command is not available");
			}

			hbb getCommand = (hbb)statement;
			string location = getCommand.Cj();
			hlY options = hlb.i(location, doj);
			hlb transfer = hlb.Xh(getCommand.i(), options, doj);
			return transfer.vv(getCommand);
		} else if (statement is hbf) {
			if (!doj.FE(Zw.h)) {
				throw new IT("CoreException", "Tht GET command is not available");
			}

			hbf putCommand = (hbf)statement;
			string location = putCommand.Cj();
			hlY options = hlb.i(location, doj);
			hlb transfer = hlb.Xh(putCommand.y(), options, doj);
			return transfer.vC(putCommand);
		} else {
			// Any other statement must be an hbY or the cast throws; g takes its Ct() text, which
			// base rk may still replace while preparing.
			Lv(true);
			this.g = ((hbY)statement).Ct();
			return base.rk(parameters, mode);
		}
	}
}
}
