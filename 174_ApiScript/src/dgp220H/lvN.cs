using EvdeFen.Db.ADO.Util;
using System;
using System.Data.Common;
using System.Data.SqlClient;
using System.Transactions;
using System.Security.Cryptography.X509Certificates;
using EvdeFen.Db.ADO.Util.WebResponse;

namespace dgp220H {
    sealed class lvN : lrc {
	// The actual update operator objects.
	private readonly aFr[] updateRows;

	/**
	 * Constructs a new request to update the given collection.
	 *
	 * @param database the database
	 * @param properties the connection properties
	 * @param rows the rows holding the update values
	 */
	public lvN(ba database, lNO properties, aFr[] rows) : base(database, properties, new aKj()) {
	    updateRows = rows;
	}

	protected internal override byte[] cy() {

	    lrb writer = new lrb(null);

	    writer.h();

	    writer.h("update", 2);
	    writer.h(this.q.Y());
	    writer.G();

	    writer.h("updates", 4);

	    if (updateRows != null && updateRows.Length > 0) {
		// Each row is written as its own update operation. The
		// assignments are shared and refilled with the row's values;
		// a selected _id becomes the condition instead of an assignment.
		Xsj idValue = null;
		Xqe<Xqj> assignments = new Xqe<Xqj>();

		// The _id field becomes the match condition and is kept out of the assignments, so an
		// update never rewrites _id.
		for (int i = 0; i < dhw.X(); i++) {
		    Xqj field = dhw.K(i);
		    Xsj value = new Xsj (XsT.m());

		    if (yh.oC("_id", field.K())) {
			idValue = value;
			continue;
		    }

		    XhX assignment = new XhX (field.K(), (XqT) value);

		    assignments.Add(assignment);
		}

		XhX idColumn = new XhX("_id");
		Xqq condition = null;

		// Without a selected _id every operation carries a null condition.
		if (idValue != null) {
		    condition = new Xqq ((XqT) idColumn, XNu.Equal, (XqT) idValue);
		}

		for (int row = 0; row < updateRows.Length; row++) {
		    // The same value objects are refilled for each row before it is written, so each row
		    // must be written before the next row overwrites them.
		    using (Xqa<Xqj> fields = assignments.R()) {
			while (fields.MoveNext()) {
			    Xqj assignment = fields.Current;
			    string text = updateRows[row].xk(assignment.K());
			    Xsj value = (Xsj)assignment.kN();

			    // Empty or missing text becomes the null value rather than an empty string.
			    if (lga.D(text)) {
				value.D(XsT.m());
			    }
			    else {
				value.D(new XsT (Xsw.String, text));
			    }
			}
		    }

		    if (idValue != null) {
			string id = updateRows[row].xk("_id");

			if (lga.D(id)) {
			    idValue.D(XsT.m());
			}
			else {
			    idValue.D(new XsT (Xsw.String, id));
			}
		    }

		    WriteUpdate(writer, row, assignments, condition);
		}
	    } else {
		// With no rows, one operation is written from the statement's own assignments and
		// condition.
		WriteUpdate(writer, 0, dhw, this.a);
	    }

	    writer.G();

	    // The write concern is added only when the connection properties enable it.
	    if (this.l.a) {
		U(writer, this.l.dkw, this.l.P, this.l.dkx);
	    }

	    n(writer);

	    writer.n();

	    byte[] command = writer.T();

	    return command;
	}

        /// <summary>
	/// Writes a partial update operation.
	/// </summary>
	/// <param name="writer"> the command writer </param>
	/// <param name="index"> a counter used as an operation ID </param>
	/// <param name="assignments"> a list of update components </param>
	/// <param name="condition"> a search, or condition </param>
	private void WriteUpdate(lrb writer, int index, Xqe<Xqj> assignments, XqT condition) {
	    // The array key is the operation index, written as text as array elements require.
	    writer.h(index + "", 3);

	    writer.h("q", 3);
	    p(writer, condition);
	    writer.G();

	    writer.h("u", 3);
	    e(writer, assignments);
	    writer.G();

	    writer.h("multi", 8);
	    writer.h(this.l.s + "");
	    writer.G();

	    writer.h("upsert", 8);
	    writer.h(this.l.dkh + "");
	    writer.G();

	    writer.G();
	}
    }
}
