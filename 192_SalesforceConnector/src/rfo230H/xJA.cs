/*
 * Chooses the projection builder: an xJy bound to the relationship when one is given and its B()
 * is positive, otherwise a plain xJx.
 */
namespace rfo230H {
	internal class xJA {
		private xJA() {
		}

		public static xJx D(xgJ columnResolver, xgZ formulas, xJo relationship, ft connection, Ifk query) {
			xJx builder;

			if (relationship != null && relationship.B() > 0) {
				builder = new xJy(columnResolver, formulas, relationship, connection, query);
			} else {
				builder = new xJx(columnResolver, formulas, connection, query);
			}

			xJx result = builder;
			return result;
		}
	}
}
