/*
 * Keeps a name, plus the parts joined with underscores, or null when parts is null or empty.
 */
namespace rfo230H {
	internal class xgQ {
		public readonly string C;
		public readonly string d;

		public xgQ(string name, IcB<string> parts) {
			this.C = name;

			if (parts == null || parts.Kw() == 0) {
				this.d = null;
			} else {
				xxg builder = new xxg();

				using (xxt<string> enumerator = parts.a()) {
					while (enumerator.MoveNext()) {
						string part = enumerator.get_Current();

						// Whether a separator is added depends on the length built so far, so an
						// empty first part adds none: ["", "b"] gives b.
						if (builder.k() > 0) {
							builder.im("_");
						}

						builder.im(part);
					}
				}

				this.d = builder.ToString();
			}
		}
	}
}
