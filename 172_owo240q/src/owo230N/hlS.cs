/*
 * Wraps a GX table reference in a TABLE call when OK.Ao matches its K().R() name against neither
 * "TABLE" nor "NativeQuery"; other references return unchanged.
 */
namespace owo230N {
internal class hlS : dT {
	protected override gAX Ld(gAX table) {
		if (table.GX()) {
			gAp source = table.K();
			if (!OK.Ao(source.R(), "TABLE") && !OK.Ao(source.R(), "NativeQuery")) {
				gfg<gfN> arguments = new gfg<gfN>();
				arguments.Add(new gbh(source.R(), source.B(), source.O()));
				gAX result = new gAX(new gAp("TABLE" , arguments));
				return result;
			}
		}

		return table;
	}
}
}
