/*
 * Cju subclass passing null and the given state to its base.
 */
using System;
using System.Data.Common;
using System.Timers;

namespace ks230A {
	internal sealed class DefaultEntryProvider : Cju {
		public DefaultEntryProvider(
			Object state) : base(null, state) {
		}
	    protected internal override CSe ZN() {
			// Each call makes a new vFg tied to this provider.
			CSe c = new vFg(false, this);
			return c;
		}
	}
} // ks230A
