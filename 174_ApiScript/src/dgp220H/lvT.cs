using EvdeFen.Db.ADO.Util;
using System.Data.Common;
using System.Data.SqlClient;
using System.Transactions;
using System.Security.Cryptography.X509Certificates;
using EvdeFen.Db.ADO.Util.WebResponse;

namespace dgp220H {
    sealed class lvT : lrc {
	// Constructors

	/**
	 * Constructs a new request to get a count of the documents
	 * in the given collection.
	 *
	 * @param database the database
	 * @param properties the connection properties
	 */
	public lvT(ba database, lNO properties) : base(database, properties, new aKj()) {
	}

	protected internal override byte[] cy() {
	    lrb writer = new lrb(null);

	    writer.h();

	    writer.h("count", 2);
	    writer.h(this.q.Y());
	    writer.G();

	    writer.h("query", 3);

	    // The query document is always written, even when no condition exists.
	    p(writer, this.a);
	    writer.G();

	    n(writer);

	    writer.n();

	    byte[] command = writer.T();

	    return command;
	}
    }
}
