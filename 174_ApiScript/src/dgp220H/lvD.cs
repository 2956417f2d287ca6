using EvdeFen.Db.ADO.Util;
using System.Data.Common;
using System.Data.SqlClient;
using System.Transactions;
using System.Security.Cryptography.X509Certificates;
using EvdeFen.Db.ADO.Util.WebResponse;

namespace dgp220H {
    class lvD : lrc {
	// Fields
	private Xqe<XgX> sortOrder = new Xqe<XgX>();

        public lvD(ba database, lNO properties) : base(database, properties, new aKj()) {
	}

	protected internal override void WM (XbD statement) {
	    base.WM(statement);
	    // The statement is assumed to be a select; the cast throws otherwise.
	    Xgb select = (Xgb) A;
	    SetSort(select.kJ());
	    x = select.X();
	    d = select.o();
	}

	protected internal override byte[] cy() {
	    lrb writer = new lrb(null);

	    writer.h();

	    writer.h("find", 2);
	    writer.h(this.q.Y());
	    writer.G();

	    if (null != this.a) {
		writer.h("filter", 3);

		p(writer, this.a);
		writer.G();
	    }

	    if (null != sortOrder && sortOrder.X() > 0) {
		writer.h("sort", 3);

		using (Xqa<XgX> sorts = sortOrder.R()) {
		    XgX sort;
		    while (sorts.MoveNext()) {
			sort = sorts.Current;

			writer.h(sort.G(), 16);
			// Sort direction 0 means ascending (1); any other value means descending (-1).
			if (sort.K() == 0) {
			    writer.h("1");
			}
			else {
			    writer.h("-1");
			}
			writer.G();
		    }
		}

		writer.G();
	    }

	    // We seem to always want to do "id / projection" mode since it
	    // lets us shred the documents in the document cache.

	    writer.h("projection", 3);
	    // A projection is always sent, even when every field is selected.
	    lga.L(writer, WN(dhw));
	    writer.G();

	    // Skip and limit are written only when positive, so 0 means none.
	    if (d > 0) {
		writer.h("skip", 16);
		writer.h(d + "");
		writer.G();
	    }

	    if (x > 0) {
		writer.h("limit", 16);
		writer.h(x + "");
		writer.G();
	    }

	    n(writer);

	    writer.n();

	    byte[] command = writer.T();

	    return command;
	}

	/// <summary>
	/// Sets the sort order by which to sort retrieved documents.
	/// </summary>
	/// <param name="sort"> the sort criteria </param>
	private void SetSort (Xqe<XgX> sort) {
	    sortOrder = sort;
	}
    }
}
