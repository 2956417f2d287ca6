/*
 * Supplies one synthetic column, built once by Init and named Document, then the PeriodsSeparator
 * setting, then Id, so Document.Id by default. getSyntheticColumns returns that same cached array,
 * which is null before Init.
 */
using System;

namespace MelmeTro.CouchbaseADOOps
{
	internal sealed class CouchbaseDocumentMembers : IDRSyntheticColumnMember, IDRExtendedSchemaMember
	{
		private DRConnection config;
		private DRField[] fieldCache;
		
		public void Init(DRConnection config) {
			this.config = config;
			string sep = StaticHelper.getString(this.config.GetConfig("PeriodsSeparator"), ".");
			String tmp = "Document" + sep + "Id";
			this.fieldCache = new DRField[]{ new DRField(tmp, tmp, 16, 255) };
		}

		public DRConnection getConfig() {
			DRConnection temp = this.config;
			return temp;
		}

		public DRField[] getSyntheticColumns() {
			DRField[] temp = fieldCache;
			return temp;
		}
	}
}
