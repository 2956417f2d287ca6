/*
 * Supplies result columns that depend on settings: tu gives four columns (AffectedRows, Status,
 * JobId, TableName) when UseAsyncServices is true, else three (InternalId, ExternalId, ListId). nm
 * must be called first, since tu reads the settings it stores, and the same static arrays go to
 * every caller.
 */
namespace dno220A {
	internal sealed class BNa : yyB, ySo {
		lM settings;
		private static yHR[] asyncColumns;
		private static yHR[] syncColumns;

		public yHR[] tu() {
			if (((lR) this.settings).xk("UseAsyncServices", false) == true) {
				return BNa.asyncColumns;
			} else {
				return BNa.syncColumns;
			}
		}

		public void nm(lM value) {
			this.settings = value;
		}

		public lM tI() {
			var current = this.settings;
			return current;
		}

		static BNa() {
			BNa.asyncColumns = new yHR[4];
			BNa.asyncColumns[0] = new yHR("AffectedRows", 16, 255);
			BNa.asyncColumns[1] = new yHR("Status", 16, 30);
			BNa.asyncColumns[2] = new yHR("JobId", 16, 30);
			BNa.asyncColumns[3] = new yHR("TableName", 16, 255);
			BNa.syncColumns = new yHR[3];
			BNa.syncColumns[0] = new yHR("InternalId", 16, 30);
			BNa.syncColumns[1] = new yHR("ExternalId", 16, 30);
			BNa.syncColumns[2] = new yHR("ListId", 16, 1);
		}
	}
}
