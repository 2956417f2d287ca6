/*
 * Defines the CQL dialect. The constructor installs a COu renderer that shares its parameter flag
 * and sets the name formats, double-quoting names only when quoteIdentifiers is set. QN returns a
 * fresh instance with the same two flags instead of sharing state.
 */
using System;

namespace rcp240Y {
	internal sealed class COy : KyG {
        private bool quoteIdentifiers = false;

		private bool useParameters = false;

		public COy(bool quoteIdentifiers, bool useParameters) : base(null) {
			this.useParameters = useParameters;
			this.quoteIdentifiers = quoteIdentifiers;
			Y(new COu(this, this.useParameters));
			KsP settings = KsP.o.I();
			if (this.quoteIdentifiers) {
				settings.X("\"{0}\"");
			} else {
				settings.X("{0}");
			}
			settings.T(false);
			settings.j(true);
			settings.I("@{0}");
			LJ(settings);
		}

		public override String Qy() {
			String dialect = "CQL";
			return dialect;
		}

		public override KyG QN() {
			KyG copy = new COy(quoteIdentifiers, useParameters);
			return copy;
		}
	}
}
