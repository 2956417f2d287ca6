/*
 * Three hpm subclasses turn a string into an IK tick value, and a null input returns null. hpX
 * reads the whole string as one long via OK.Aq, with 0L as the fallback, then scales it by hpm.V
 * and offsets it by hpm.c. hpU and hpZ split the string on "." and combine the two parts as
 * (parts[0] * Q + parts[1]) / P + c.
 */
using System.Security.Cryptography;

namespace owo230N {
internal sealed class hpX : hpm {
	public override object vg(string value) {
		long ticks;
		object result;

		if (value != null) {
			ticks = OK.Aq(value, 0L) * hpm.V + hpm.c;
			result = new IK(ticks);
		} else {
			result = null;
		}
		return result;
	}
}

internal sealed class hpU : hpm {
	public override object vg(string value) {
		long[] parts; long ticks; object result;

		if (value != null) {
			parts = W(value, ".", value.Length);
			ticks = hpm.c + ((parts[0] * hpm.Q) + parts[1]) / hpm.P;
			result = new IK(ticks, false, false);
		} else {
			result = null;
		}
		return result;
	}
}

internal sealed class hpZ : hpm {
	public override object vg(string value) {
		long[] parts; long ticks; object result;

		if (value != null) {
			parts = W(value, ".", value.Length);
			ticks = hpm.c + ((parts[0] * hpm.Q) + parts[1]) / hpm.P;
			// The arithmetic is the same as in hpU; only the third IK argument differs, true here.
			result = new IK(ticks, false, true);
		} else {
			result = null;
		}
		return result;
	}
}
}
