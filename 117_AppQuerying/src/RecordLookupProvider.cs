/*
 * Builds Record arrays for a catalog and schema, or for a RequestContext, by reading field entries
 * from a field source into a FieldSet and handing that set to base-class helpers. Each fetch uses
 * the preset source in l when present, otherwise a new DefaultFieldSource.
 */
using System;

namespace App.Querying
{
	internal sealed class RecordLookupProvider : RecordProviderBase
	{

		protected internal RecordLookupProvider (DataSource sh, string text):base(sh, text) {
		}

		protected internal override Record[] FetchRecords(string catname, string schemaname) {
			IFieldSource dao;
			if (this.l != null) {
				dao = this.l;
			} else {
				dao = new DefaultFieldSource(this.F, catname, schemaname);
			}
			FieldSet from = BuildFieldSet(dao, schemaname);
			RecordList<Record> elements = RecordProviderBase.i(from, this.bwo, catname);
			// When the helper yields no records, one record built on an "_id" index definition is
			// added, so the result is never empty.
			if (0 == elements.Y()) {
				IndexDefinition where = new IndexDefinition(RecordProviderBase.O("_id", AppConstants.b), true);
				where.bwz[7]++;
				elements.Add(RecordProviderBase.DP.j(0, this.bwo, catname, schemaname, where));
			}
			Record[] ret = elements.SI(typeof(Record));
			return ret;
		}

		protected internal override Record[] FetchRecordsFor(string catname, object ist) {
			// Throws InvalidCastException unless ist is a RequestContext.
			RequestContext stmt = (RequestContext)ist;
			SortSpec<SortField> cols = stmt.ST();
			Query from = stmt.Sy();
			IFieldSource dao;
			if (this.l != null) {
				dao = this.l;
			} else {
				dao = new DefaultFieldSource(this.F, catname, from.FB(), cols);
			}
			FieldSet input = BuildFieldSet(dao, from.FB());
			RecordList<Record> lqv = RecordProviderBase.G(bwo, catname, cols, from, input);
			Record[] ret = lqv.SI(typeof(Record));
			return ret;
		}

		private FieldSet BuildFieldSet(IFieldSource db, string child) {
			RecordList<FieldEntry> content = new RecordList<FieldEntry>();
			try {
				content = db.xF();
			} catch (Exception e) {
				this.F.Bz(ExceptionText.op(e), 0);
			}
			FieldSet ret = new FieldSet(child);
			foreach (FieldEntry sqlRow in content) {
				// Only the nested W entries are added; the outer entries themselves are not.
				for (int i = 0; i < sqlRow.W.Y(); i++) {
					FieldEntry field = sqlRow.W.SJ(i);
					if (field.u == gn.z) {
						U(ret, field);
					} else {
						this.v(ret, field, AppConstants.F);
					}
				}
			}
			return ret;
		}
	}

}
