/*
 * Chooses EE's argument by whether the statement's table is named Projects or Datasets.
 */
namespace dbo200c {
	internal class TcH : HI {
		protected internal override Hv li(NSL statement) {
			NIN table = statement.UQ();
			if (table != null && (DZ.tn(table.S(), "Projects") || DZ.tn(table.S(), "Datasets"))) {
				return EE((NJo)2);
			}
			return EE((NJo)0);
		}
	}
}
