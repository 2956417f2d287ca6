using EvdeFen.Db.ADO.Util;
using System;
using System.Data.Common;
using System.Data.SqlClient;
using System.Transactions;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using EvdeFen.Db.ADO.Util.WebResponse;

namespace dgp220H {
    sealed class lvX : lrZ {
	/**
	 * The database connection.
	 */
	private readonly ba database;

	/**
	 * Constructs new metadata for the given database and namespace.
	 *
	 * @param database the database connection
	 * @param driver the database driver
	 * @param schema the namespace, or {@code null} to specify all namespaces
	 */
	public lvX(ba database, lmK driver, string schema) : base(driver, schema) {
	    this.database = database;
	}

	/// <summary>
	/// Returns column definitions for the given table from the database.
	/// </summary>
	/// <returns> an aggregated result set </returns>
	protected internal override XFN[] Ar(string table, string column) {
	    try {
		XFN[] columns = database.ux(this.dib, table, column);
		return columns;
	    } catch (System.Exception ex) {
		dhz.Al(yh.FM(ex), 0);
	    }
	    return new XFN[0];
	}

	/// <summary>
	/// Returns column definitions for the fields selected by a query.
	/// </summary>
	/// <returns> an aggregated result set </returns>
	protected internal override XFN[] At(string table, object query) {

	    XbD statement = (XbD)query;
	    Xqe<Xqj> fields = statement.bd();
	    XgD source = statement.bl();

	    OO metadata = null;

	    // fetch the stored metadata of the target collection
	    try {
	        // A lookup failure is reported and treated like missing metadata, so the sampled-type
	        // path below runs instead.
	        metadata = DT.T(database, this.dib, table, source.Y());
	    } catch (System.Exception ex) {
		dhz.Al(yh.FM(ex), 0);
	    }

	    if (null == metadata) {
		// if not found, get data types from implied types
		lve implied = new lve(dhz, this.dib);
		return implied.At(table, query);
	    }

	    // prepare relational metadata
	    XFN[] columns = new XFN[fields.X()];
	    for (int i = 0; i < fields.X(); i++) {
		Xqj field = fields.K(i);
		XFN template = null;
		// Reference fields always get a string column, ignoring stored metadata.
		if (field is XqZ) {
		    columns[i] = Mw.Q(i, (XqZ)field, database);
		    continue;
		}
		// A definition already attached to the field takes priority over the stored metadata for
		// the collection.
		if (null != field.n()) {
		    template = field.n().n();
		}
		else {
		    template = metadata.o(field.K());
		}
		columns[i] = Mw.L(i, this.dib, table, field, source, template);
	    }
            return columns;
	}
    }
}
