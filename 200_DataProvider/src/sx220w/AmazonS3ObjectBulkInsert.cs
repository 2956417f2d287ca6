/*
 * Reads a table name from the "transform:tableName" key in HO and resolves table info from the
 * "connection" value; Hj then passes each record with that info to oX.Dj.
 */
namespace sx220w {
	internal class AmazonS3ObjectBulkInsert
		: tWE {
		#region Fields

		protected internal nC tableInfo = null;
		protected internal string tableName = null;

		#endregion
		#region Constructor

		public AmazonS3ObjectBulkInsert() {
		}

		#endregion
		#region Methods
		public override void HO(CjM ds) {
			this.tableName = ds.js("transform:tableName");
			this.tableInfo = oX.C((UW)ds.tW("connection"), this.tableName);
		}
		public override void Hj(CnS dr) {
			oX.Dj((Cyh)dr.HB(), tableInfo, "other:internalname");
			this.executed = true;
		}
		/// <summary>
		/// Returns true before Hj has run and false once it has, unless finished is set, in which
		/// case it always returns true.
		/// </summary>
		public override bool cL() {
			if (this.finished) {
				return true;
			} else {
				return !this.executed;
			}
		}
		#endregion
		#region Properties
		protected internal bool executed = false;
		bool finished = false;

		#endregion
	}
}
